/*
 * Supplies one shared Australian English culture for formatting.
 */
using System.Globalization;

namespace talreZa.Commerce.Mobile.App.Common
{
    public static class ConstantSettings
    {
        public static readonly CultureInfo CULTURE = new CultureInfo("en-AU");
    }
}
