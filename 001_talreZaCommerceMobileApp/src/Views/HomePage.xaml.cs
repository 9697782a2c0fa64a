/*
 * Shows the home screen from compiled XAML and, on construction, subscribes the view to the
 * NavigateButton event of its HomeViewModel binding context.
 */
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using System;
using talreZa.Commerce.Mobile.App.ViewModels;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile), DesignTimeVisible(false)]
    public partial class HomePage : ContentView
    {
        public HomePage()
        {
            // This runs before the subscription because the cast below needs BindingContext to
            // already be a HomeViewModel. If it is null or another type, `as` yields null and the
            // subscription throws NullReferenceException.
            InitializeComponent();
            (BindingContext as HomeViewModel).NavigateButton += HomePage_NavigateButton;
        }

        private void HomePage_NavigateButton(object sender, EventArgs e)
        {
        }
    }
}
