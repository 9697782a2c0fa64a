/*
 * Builds the settings screen, binds it to a new SettingsViewModel, and fills in the header,
 * content and footer templates of its three popups: clearing data, requesting account deletion,
 * and confirming it. Each DataTemplate is given a factory, so the popup's view is created when the
 * template is used.
 */
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class SettingsView : ContentView
    {
        public SettingsView()
        {
            // InitializeComponent must run first, because it sets up the named popups from XAML;
            // reading them earlier would throw.
            InitializeComponent();

            BindingContext = new SettingsViewModel();

            // The template objects all get this one array and root set to this view, so the views
            // they build can reach the settings view.
            var parents = new object[] { this };
            popup.PopupView.HeaderTemplate = CreateClearDataHeaderTemplate();
            popup.PopupView.ContentTemplate = new DataTemplate(LoadClearDataContentTemplate);
            popup.PopupView.FooterTemplate = CreateClearDataFooterTemplate();
            popupDeleteAccount.PopupView.HeaderTemplate = new DataTemplate(new DeleteAccountHeaderTemplate { parentValues = parents, root = this }.LoadDataTemplate);
            popupDeleteAccount.PopupView.ContentTemplate = new DataTemplate(new RequestDeleteAccountContentTemplate { parentValues = parents, root = this }.LoadDataTemplate);
            popupDeleteAccount.PopupView.FooterTemplate = new DataTemplate(new RequestDeleteAccountFooterTemplate { parentValues = parents, root = this }.LoadDataTemplate);
            popupConfirmDeleteAccount.PopupView.HeaderTemplate = new DataTemplate(LoadDeleteAccountTemplate);
            // This content is read from a XAML resource each time the template is used, looked up
            // in the assembly of this view's runtime type.
            popupConfirmDeleteAccount.PopupView.ContentTemplate = new DataTemplate(() => new ContentView().LoadFromXaml(Extensions.GetXamlResource(GetType().Assembly, "Views/SettingsView.ConfirmDeleteAccount.xaml")));
            popupConfirmDeleteAccount.PopupView.FooterTemplate = new DataTemplate(new DeleteAccountFooterTemplate { parentValues = parents, root = this }.LoadDataTemplate);
        }
    }
}
