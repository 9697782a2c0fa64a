/*
 * Backs the catalog list on the order screen. LoadCatalog fetches categories from ProductService,
 * caches them in Config and flattens them into one row per product for the list, and its
 * visibility flags follow the store-closed setting. The list stays hidden at opacity 0 until
 * OnListViewLoaded, or a later LoadCatalog, shows it. Both of those then clear the loading flag on
 * the OrderViewModel behind the current page. Tapping a row sets that flag again and broadcasts
 * the product id through MessagingCenter.
 */
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Models;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class CatalogViewModel : BaseViewModel
    {
        private bool _isCatalogHasItem;
        private bool _isCatalogHasNoItem;
        private bool _isDisplayCatalogList;
        private bool _catalogLoaded;
        /// <summary>
        /// Starts at 0, so the list is invisible until OnListViewLoaded sets it to 1.
        /// </summary>
        private int _catalogOpacity;

        public CatalogViewModel()
        {
            IsXpress = true;
            TapCommand = new Command<ItemTappedEventArgs>(OnTapped);
            LoadedCommand = new Command<SfListView>(OnListViewLoaded);
            CatalogLoaded = false;
        }

        #region Public properties

        /// <summary>
        /// Flat list of rows, replaced with a new collection on each LoadCatalog call rather than
        /// cleared.
        /// </summary>
        public ObservableCollection<CategoryViewModel> Categories { get; set; }
        #endregion

        public async Task LoadCatalog()
        {
            IsBusy = true;
            IsDisplayCatalogList = false;
            // When the store is closed no service call is made, so these two flags stay as set
            // here and the list is never displayed.
            IsCatalogHasNoItem = Settings.StoreClosed;
            IsCatalogHasItem = !Settings.StoreClosed;
            Categories = new ObservableCollection<CategoryViewModel>();

            if (!Settings.StoreClosed)
            {
                var categories = await ProductService.Instance.GetCategories();

                // Config.Categories is only replaced when the service returns at least one
                // category; on null or empty, the check below uses whatever an earlier load left
                // there.
                if (categories != null && categories.Count > 0)
                {
                    Config.IsCategoryAvailable = true;
                    Config.Categories = new ObservableCollection<Category>();

                    foreach (Category cat in categories)
                    {
                        Config.Categories.Add(cat);
                    }
                }
                if (Config.Categories != null && Config.Categories.Count > 0)
                {
                    IsCatalogHasItem = true;
                    IsCatalogHasNoItem = false;
                    foreach (var category in Config.Categories)
                    {
                        if (category.Products.Count > 0)
                        {
                            foreach (var product in category.Products)
                            {
                                // One row per product; the price gets a dollar sign and two
                                // decimals, so an OriginalPrice of 3.5 becomes "$3.50".
                                CategoryViewModel cvm = new CategoryViewModel { CategoryId = category.CategoryID, CategoryName = category.CategoryName, ProductId = product.ID, ProductName = product.Description, Price = "$" + string.Format("{0:0.00}", product.OriginalPrice) };
                                Categories.Add(cvm);
                            }
                        }
                        else
                        {
                            // A category with no products still gets a row, carrying only its id
                            // and name, so ProductId stays 0.
                            CategoryViewModel cg = new CategoryViewModel { CategoryId = category.CategoryID, CategoryName = category.CategoryName };
                            Categories.Add(cg);
                        }
                    }
                }
                else
                {
                    IsCatalogHasNoItem = true;
                    IsCatalogHasItem = false;
                }
            }
            IsBusy = false;
            // IsBusy was just cleared, so this ends up equal to IsCatalogHasItem.
            IsDisplayCatalogList = IsCatalogHasItem && !IsBusy;
            // Once the list control has loaded, a reload shows the list at once instead of waiting
            // for OnListViewLoaded again.
            if (CatalogLoaded)
            {
                CatalogOpacity = 1;
            }

            if (CatalogOpacity == 1)
            {
                // Reaches the OrderViewModel bound to the page on top of the navigation stack to
                // turn off its loading flag.
                OrderViewModel topOrderViewModel = (OrderViewModel)(((NavigationPage)Application.Current.MainPage).CurrentPage as OrderPage).BindingContext;
                if (topOrderViewModel != null)
                {
                    topOrderViewModel.IsLoading = false;
                }
            }
        }

        #region ICommands & Methods
        public ICommand SelectItemCommand { get; set; }
        public Command<ItemTappedEventArgs> TapCommand { get; protected set; }
        public Command<SfListView> LoadedCommand { get; protected set; }
        public void ExecuteSelectItemCommand(string productId)
        {
            // Subscribers to the "SelectItem" message receive the id as a string; nothing here
            // waits for them.
            MessagingCenter.Send<CatalogViewModel, string>(this, "SelectItem", productId);
        }

        public void OnTapped(ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.ItemData != null)
            {
                if (eventArgs.ItemData is CategoryViewModel)
                {
                    // Sets the order page's loading flag before sending, so it is already on while
                    // a subscriber handles the selection.
                    OrderViewModel topOrderViewModel = (OrderViewModel)(((NavigationPage)Application.Current.MainPage).CurrentPage as OrderPage).BindingContext;
                    if (topOrderViewModel != null)
                    {
                        topOrderViewModel.IsLoading = true;
                    }
                    var vmItem = eventArgs.ItemData as CategoryViewModel;
                    if (vmItem != null)
                    {
                        // For a category-only row ProductId is 0, so "0" is sent.
                        ExecuteSelectItemCommand(vmItem.ProductId.ToString());
                    }
                }
            }
        }

        public void OnListViewLoaded(SfListView listView)
        {
            // Runs on the UI thread. After a one-second delay it collapses all groups, shows the
            // list, clears the order page's loading flag and sets CatalogLoaded, so later
            // LoadCatalog calls restore the opacity themselves.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1000);
                listView.CollapseAll();
                CatalogOpacity = 1;
                OrderViewModel topOrderViewModel = (OrderViewModel)(((NavigationPage)Application.Current.MainPage).CurrentPage as OrderPage).BindingContext;
                if (topOrderViewModel != null)
                {
                    topOrderViewModel.IsLoading = false;
                }
                CatalogLoaded = true;
            });
        }
        #endregion

        #region Properties
        /// <summary>
        /// These properties store their values through the base class SetProperty instead of
        /// assigning the fields directly.
        /// </summary>
        public bool IsCatalogHasItem
        {
            get
            {
                return this._isCatalogHasItem;
            }

            set
            {
                this.SetProperty(ref _isCatalogHasItem, value);
            }
        }

        public bool IsCatalogHasNoItem
        {
            get
            {
                return this._isCatalogHasNoItem;
            }

            set
            {
                this.SetProperty(ref _isCatalogHasNoItem, value);
            }
        }

        public bool IsDisplayCatalogList
        {
            get
            {
                return this._isDisplayCatalogList;
            }

            set
            {
                this.SetProperty(ref _isDisplayCatalogList, value);
            }
        }

        public bool CatalogLoaded
        {
            get
            {
                return this._catalogLoaded;
            }

            set
            {
                this.SetProperty(ref _catalogLoaded, value);
            }
        }

        public int CatalogOpacity
        {
            get
            {
                return this._catalogOpacity;
            }
            set
            {
                this.SetProperty(ref _catalogOpacity, value);
            }
        }
        #endregion
    }
}
