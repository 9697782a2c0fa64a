using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
  public partial class SettingsView : ContentView
  {
  }
}
