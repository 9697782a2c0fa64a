/*
 * Displays a user's access-code details by passing load requests to the AccessCodeViewModel held
 * as its binding context.
 */
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessCodePage : ContentView
    {
        public AccessCodePage()
        {
            InitializeComponent();
        }

        public AccessCodePage(AccessCodeViewModel model)
        {
            // Set before InitializeComponent so the children built from XAML inherit this context.
            BindingContext = model;
            InitializeComponent();
        }

        private void accessCode_BindingContextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Requires the binding context to be an AccessCodeViewModel; otherwise the cast throws.
        /// </summary>
        public void LoadAccessCode(UniqueUser user)
        {
            ((AccessCodeViewModel)BindingContext).LoadAccessCodeInfo(user);
        }
    }
}
