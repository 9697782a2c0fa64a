using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration;

using Device = Xamarin.Forms.Device;
using Xamarin.Essentials;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.BadgeView;
using talreZa.Commerce.Mobile.App.Views;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentView
    {
    }
}
