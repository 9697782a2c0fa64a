/*
 * Prepares the order screen each time it appears: it stores the safe-area top inset on the bound
 * OrderViewModel, reloads cart and catalog data in sequence, then passes the cart view to the view
 * model. The back button never leaves the page; during payment it first asks for confirmation.
 */
using System;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Services;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class OrderPage : ContentPage
    {
        WebView browser;

        public OrderPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override async void OnAppearing()
        {
            // The cast assumes BindingContext is an OrderViewModel set before the page appears.
            OrderViewModel viewModel = (OrderViewModel)BindingContext;

            Thickness inset = DependencyService.Get<IPlatformMethods>().GetSafeAreaInset();
            viewModel.SafeAreaTop = Convert.ToInt32(inset.Top);

            // These are awaited in order, so the catalog model is initialized before the catalog
            // control loads.
            await viewModel.ReloadCartIcon(true);
            await viewModel.InitializeCatalogModel();
            await catalog.LoadCatalog();

            viewModel.CartView = cart;

            cart.GetListView(viewModel);
        }

        public async Task LoadCatalog()
        {
            // Takes the view model from the navigation stack's current page, so an OrderPage must
            // be on top.
            OrderViewModel viewModel = (OrderViewModel)(((NavigationPage)Application.Current.MainPage).CurrentPage as OrderPage).BindingContext;

            await viewModel.LoadCatalogViewState();

            await catalog.LoadCatalog();
        }

        protected override bool OnBackButtonPressed()
        {
            if (BindingContext != null && ((OrderViewModel)BindingContext).OrderViewState == OrderViewState.PaymentView)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await DisplayAlert("Payment", "Do you really want to leave the payment page?", "Yes", "No");
                    if (answer)
                    {
                        //Resetting the page
                        ((OrderViewModel)BindingContext).PaymentViewModel.PaymentUrl = "about:page";
                    }
                });
                // Returning true keeps the page open while the prompt runs.
                return true;
            }
            else
            {
                return true;
            }
        }
    }
}
