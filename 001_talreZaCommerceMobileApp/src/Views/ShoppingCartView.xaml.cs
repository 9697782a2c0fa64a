/*
 * Code-behind for a cart view that builds its XAML controls, then makes sure the list control
 * named cart groups items by their ID. LoadCart hands loading to the ShoppingCartViewModel bound
 * as context, and GetListView gives that same list control to an OrderViewModel.
 */
using System;
using System.Linq;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using talreZa.Commerce.Mobile.App.ViewModels;
using talreZa.Commerce.Mobile.App.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingCartView : ContentView
    {
        public ShoppingCartView()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because the cart control only exists once the
            // XAML has been built.
            InitializeGroupDescriptor();            
        }

        public void InitializeGroupDescriptor()
        {
            // The check keeps a second ID descriptor from being added if this public method runs
            // again.
            if (!cart.DataSource.GroupDescriptors.Any(x => x.PropertyName == "ID"))
            {
                cart.DataSource.GroupDescriptors.Add(new GroupDescriptor()
                {
                    PropertyName = "ID",
                    KeySelector = (object obj) =>
                    {
                        // Items that return the same ID fall into one group.
                        var item = (obj as CartItemModel);
                        return item.ID;
                    },
                });
            }
        }

        public async Task LoadCart()
        {
            // With no binding context set, nothing is loaded.
            if(BindingContext != null)
                await ((ShoppingCartViewModel)BindingContext).LoadShoppingCart(false);
        }

        public void GetListView(OrderViewModel model)
        {
            // The model gets a reference to this view's own list control.
            model.CartListView = cart;
        }
    }
}
