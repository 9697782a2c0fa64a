/*
 * Provides a single shared MediumDevicesStyle resource dictionary.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Styles
{
    public partial class MediumDevicesStyle : ResourceDictionary
    {
        /// <summary>
        /// Created once when the type initializes, and every read returns that same object.
        /// </summary>
        public static MediumDevicesStyle SharedInstance { get; } = new MediumDevicesStyle();
    }
}
