/*
 * Exposes one shared SmallDevicesStyle resource dictionary, created during type initialization.
 */
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Styles
{
    public partial class SmallDevicesStyle : ResourceDictionary
    {
        public static SmallDevicesStyle SharedInstance { get; } = new SmallDevicesStyle();
    }
}
