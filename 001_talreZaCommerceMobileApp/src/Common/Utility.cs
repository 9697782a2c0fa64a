/*
 * Sorts the device into bands by App.ScreenSizeInInches: below 5.5 is small, and from 5.5 up to
 * but not including 6.5 is medium.
 */
namespace talreZa.Commerce.Mobile.App.Common
{
    public static class Utility
    {
        private const double _smallDeviceMaxInches = 5.5;
        private const double _mediumDeviceMaxInches = 6.5;

        public static bool IsASmallDevice()
        {
            return App.ScreenSizeInInches < _smallDeviceMaxInches;
        }

        public static bool IsAMediumDevice()
        {
            return App.ScreenSizeInInches >= _smallDeviceMaxInches && App.ScreenSizeInInches < _mediumDeviceMaxInches;
        }
    }
}
