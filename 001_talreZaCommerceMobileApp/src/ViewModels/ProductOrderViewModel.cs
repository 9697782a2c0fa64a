/*
 * Backs an ordering screen with two Syncfusion list views: a product list, and a list of condiment
 * rows for the current product. A product becomes current when the product list loads, when a
 * product is tapped, when a selected product row appears, or through the next/previous commands.
 * Each time, its condiment groups are flattened into one CondimentGroupViewModel row per
 * condiment, the condiment list height is recomputed from those rows, and a "ProductChange"
 * message carrying the product Id goes out through MessagingCenter. Tapping a condiment row
 * toggles it and keeps the product's SelectedCondiment list in step, clearing other picks in
 * single-choice groups, then sends an "UpdateItemTotal" message with the recomputed line total.
 * Both list views are captured from their Loaded commands and must be stored before the paths that
 * dereference them run.
 */
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.ViewModels;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBarcode.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using ScrollToPosition = Syncfusion.ListView.XForms.ScrollToPosition;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    /// <summary>
    /// Outside the view, this class talks to the rest of the app in two ways: MessagingCenter
    /// messages, and the IPlatformMethods service obtained from DependencyService.
    /// </summary>
    public class ProductOrderViewModel : BaseViewModel
    {
        #region declarations

        /// <summary>
        /// Products on offer. ExecuteScroll takes a position from the product list view's display
        /// items and uses it to index this collection, so the two are expected to share the same
        /// order.
        /// </summary>
        private ObservableRangeCollection<Item> _items;
        private Item _selectedItem;
        /// <summary>
        /// Starts at 1 and is overwritten from the current product's Quantity whenever a product is
        /// loaded. The line total in OnCondimentTapped uses the product's own Quantity, not this
        /// field.
        /// </summary>
        private int _quantity = 1;
        /// <summary>
        /// Default height, kept until a product with at least one condiment row recalculates it. A
        /// product with no rows leaves the previous height in place.
        /// </summary>
        private double _condimentListHeight = 300;
        private double _productDescriptionHeight = 40;
        /// <summary>
        /// Flattened condiment rows for the current product. Each entry is one condiment carrying
        /// its group's id, description and multiple-choice flag, added group by group so rows of
        /// one group sit together.
        /// </summary>
        private ObservableRangeCollection<CondimentGroupViewModel> _condimentGroups;
        private bool _isProductImageVisible = true;
        /// <summary>
        /// Set only by OnTapped, from the tapped product's ImageUrl. The other selection paths
        /// leave it unchanged.
        /// </summary>
        private string _selectedProductImageUrl = string.Empty;
        private bool _isQuantityVisible;
        private int _itemHeight;
        private bool _updateMode;
        /// <summary>
        /// Choices offered by the quantity picker, filled in the constructor.
        /// </summary>
        private ObservableCollection<int> _quantities;
        private bool _isCondimentExist;
        /// <summary>
        /// Raised only while ScrollNextItem or ScrollPreviousItem is running ExecuteScroll, then
        /// lowered again.
        /// </summary>
        private bool _useNavigationButton = false;
        private bool _startScroll = false;
        private int _counterDraggingScroll = 0;
        /// <summary>
        /// Set in OnListViewLoaded from Items.Count: true when there is more than one product.
        /// </summary>
        private bool _isMultiSKU = false;
        private Command<SfListView> _loadedCommand;
        private Command<ItemTappedEventArgs> _tapCommand;
        private Command<ItemAppearingEventArgs> _itemAppearingCommand;
        private Command<ItemTappedEventArgs> _condimentTapCommand;
        private Command<SfListView> _condimentLoadedCommand;
        private Command<ScrollStateChangedEventArgs> _itemScrolledCommand;
        /// <summary>
        /// Captured by OnCondimentListViewLoaded and null until then. The single-choice branch of
        /// OnCondimentTapped reads its SelectedItems.
        /// </summary>
        private SfListView _condimentListView;
        /// <summary>
        /// Captured by OnListViewLoaded and null until then. OnProductItemAppearing returns early
        /// while it is null, and ExecuteScroll dereferences it.
        /// </summary>
        private SfListView _productListView;
        private double _productListHeight = 300;
        private double _previousOffset = 0.0d;
        private bool _isScrollToRight = false;
        /// <summary>
        /// Position of the current product. It is recomputed from the list view's display items on
        /// each move, then stepped one place and kept within 0 to Items.Count - 1.
        /// </summary>
        private int _selectedItemIndex;
        private bool _scrollInitiated = false;

        #endregion declarations

        #region properties

        public ObservableRangeCollection<Item> Items
        {
            get
            {
                return _items;
            }
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public ObservableRangeCollection<CondimentGroupViewModel> CondimentGroups
        {
            get
            {
                return _condimentGroups;
            }
            set
            {
                SetProperty(ref _condimentGroups, value);
            }
        }

        /// <summary>
        /// Current product. The setter only stores the value through SetProperty; the condiment
        /// rows are rebuilt by LoadCondiment, OnProductItemAppearing or CondimentChanged, not here.
        /// </summary>
        public Item SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }

        /// <summary>
        /// Recalculated as (rows + distinct groups) * 50, which gives one 50-unit slot per
        /// condiment row plus one per group.
        /// </summary>
        public double CondimentListHeight
        {
            get { return _condimentListHeight; }
            set
            {
                SetProperty(ref _condimentListHeight, value);
            }
        }

        public double ProductListHeight
        {
            get { return _productListHeight; }
            set
            {
                SetProperty(ref _productListHeight, value);
            }
        }

        /// <summary>
        /// Turned on by ShowQuantityCommand, and turned off again by CondimentChanged whenever
        /// next/previous moves to another product.
        /// </summary>
        public bool IsQuantityVisible
        {
            get
            {
                return _isQuantityVisible;
            }
            set
            {
                SetProperty(ref _isQuantityVisible, value);
            }
        }

        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                SetProperty(ref _quantity, value);
            }
        }

        public bool UpdateMode
        {
            get
            {
                return _updateMode;
            }
            set
            {
                SetProperty(ref _updateMode, value);
            }
        }

        public int ItemHeight
        {
            get { return _itemHeight; }
            set
            {
                SetProperty(ref _itemHeight, value);
            }
        }

        public ObservableCollection<int> Quantities
        {
            get
            {
                return _quantities;
            }
            set
            {
                SetProperty(ref _quantities, value);
            }
        }

        /// <summary>
        /// Bound to the product list view's Loaded event. The setter is protected, so this handler
        /// and the ones below can be replaced only from this class or a subclass.
        /// </summary>
        public Command<SfListView> LoadedCommand
        {
            get
            {
                return _loadedCommand;
            }
            protected set
            {
                _loadedCommand = value;
            }
        }

        /// <summary>
        /// Product tap handler; non-Item rows are ignored by OnTapped.
        /// </summary>
        public Command<ItemTappedEventArgs> TapCommand
        {
            get
            {
                return _tapCommand;
            }
            protected set
            {
                _tapCommand = value;
            }
        }

        /// <summary>
        /// Fires as product rows come into view; only rows whose product is flagged Selected change
        /// state.
        /// </summary>
        public Command<ItemAppearingEventArgs> ItemAppearingCommand
        {
            get
            {
                return _itemAppearingCommand;
            }
            protected set
            {
                _itemAppearingCommand = value;
            }
        }

        /// <summary>
        /// Condiment row tap handler that toggles a pick and republishes the line total.
        /// </summary>
        public Command<ItemTappedEventArgs> CondimentTapCommand
        {
            get
            {
                return _condimentTapCommand;
            }
            protected set
            {
                _condimentTapCommand = value;
            }
        }

        public Command<SfListView> CondimentLoadedCommand
        {
            get
            {
                return _condimentLoadedCommand;
            }
            protected set
            {
                _condimentLoadedCommand = value;
            }
        }

        public Command<ScrollStateChangedEventArgs> ItemScrolledCommand
        {
            get
            {
                return _itemScrolledCommand;
            }
            protected set
            {
                _itemScrolledCommand = value;
            }
        }

        public SfListView CondimentListView
        {
            get { return _condimentListView; }
            set
            {
                SetProperty(ref _condimentListView, value);
            }
        }

        public SfListView ProductListView
        {
            get { return _productListView; }
            set
            {
                SetProperty(ref _productListView, value);
            }
        }

        public double PreviousOffset
        {
            get { return _previousOffset; }
            set
            {
                SetProperty(ref _previousOffset, value);
            }
        }

        public bool IsScrollToRight
        {
            get { return _isScrollToRight; }
            set
            {
                SetProperty(ref _isScrollToRight, value);
            }
        }

        public int SelectedItemIndex
        {
            get { return _selectedItemIndex; }
            set
            {
                SetProperty(ref _selectedItemIndex, value);
            }
        }

        public bool ScrollInitiated
        {
            get { return _scrollInitiated; }
            set
            {
                SetProperty(ref _scrollInitiated, value);
            }
        }

        public bool StartScroll
        {
            get { return _startScroll; }
            set
            {
                SetProperty(ref _startScroll, value);
            }
        }

        public bool IsCondimentExist
        {
            get { return _isCondimentExist; }
            set
            {
                SetProperty(ref _isCondimentExist, value);
            }
        }

        public bool UseNavigationButton
        {
            get { return _useNavigationButton; }
            set
            {
                SetProperty(ref _useNavigationButton, value);
            }
        }

        public bool IsMultiSKU
        {
            get { return _isMultiSKU; }
            set
            {
                SetProperty(ref _isMultiSKU, value);
            }
        }

        public bool IsProductImageVisible
        {
            get
            {
                return _isProductImageVisible;
            }
            set
            {
                SetProperty(ref _isProductImageVisible, value);
            }
        }

        public string SelectedProductImageUrl
        {
            get
            {
                return _selectedProductImageUrl;
            }
            set
            {
                SetProperty(ref _selectedProductImageUrl, value);
            }
        }

        #endregion properties

        #region Commands

        public ICommand ShowQuantityCommand { get; set; }
        /// <summary>
        /// Both navigation commands take no parameter and funnel into ExecuteScroll; they differ
        /// only in the direction set through IsScrollToRight.
        /// </summary>
        public ICommand ScrollNextItem { get; set; }
        public ICommand ScrollPreviousItem { get; set; }

        #endregion Commands

        /// <summary>
        /// Creates Items and CondimentGroups before any command is wired, since every selection
        /// path reads one of them.
        /// </summary>
        public ProductOrderViewModel()
        {
            Items = new ObservableRangeCollection<Item>();
            CondimentGroups = new ObservableRangeCollection<CondimentGroupViewModel>();

            LoadedCommand = new Command<SfListView>(OnListViewLoaded);
            TapCommand = new Command<ItemTappedEventArgs>(OnTapped);
            CondimentTapCommand = new Command<ItemTappedEventArgs>(OnCondimentTapped);
            CondimentLoadedCommand = new Command<SfListView>(OnCondimentListViewLoaded);
            ItemAppearingCommand = new Command<ItemAppearingEventArgs>(OnProductItemAppearing);
            // Product row height. The condiment height formula also allots 50 per row.
            ItemHeight = 50;

            #region Quantity Collection
            Quantities = new ObservableCollection<int>();

            // Fills the quantity picker with 1 through 50 inclusive. A product Quantity outside
            // this range still becomes Quantity but has no matching picker entry.
            for (int index = 1; index <= 50; index++)
            {
                Quantities.Add(index);
            }

            // The command parameter is ignored; the command only reveals the quantity picker.
            ShowQuantityCommand = new Command(prm =>
            {
                IsQuantityVisible = true;
            });

            ScrollNextItem = new Command(() =>
            {
                // UseNavigationButton reads true only while ExecuteScroll runs for a button press.
                UseNavigationButton = true;
                IsScrollToRight = true;
                ExecuteScroll();
                UseNavigationButton = false;
            });

            ScrollPreviousItem = new Command(() =>
            {
                UseNavigationButton = true;
                IsScrollToRight = false;
                ExecuteScroll();
                UseNavigationButton = false;
            });

            #endregion Quantity Collection
        }

        /// <summary>
        /// Runs once the product list view has loaded. It stores the view, records whether there
        /// are several products, selects the first product already flagged Selected and loads its
        /// condiments, then asks the platform service to switch off the view's own scrolling. If no
        /// product is flagged, nothing is selected and the condiment list stays empty.
        /// </summary>
        public void OnListViewLoaded(SfListView listView)
        {
            ProductListView = listView;
            // Counts Items rather than the view's ItemsSource: three products give true, one gives
            // false.
            IsMultiSKU = Items.Count > 1;

            // Only an ObservableRangeCollection<Item> source is handled. Any other ItemsSource
            // type skips selection but still reaches DisableScrolling.
            if (listView.ItemsSource is ObservableRangeCollection<Item> items)
            {
                var dataSource = listView.ItemsSource as ObservableRangeCollection<Item>;
                if (dataSource != null && dataSource.Count > 0)
                {
                    // If several products are flagged Selected, only the first in source order is
                    // used.
                    var selectedItem = dataSource.FirstOrDefault(x => x.Selected);
                    if (selectedItem != null)
                    {
                        listView.SelectedItem = selectedItem;
                        LoadCondiment(selectedItem);
                    }
                }
            }

            // Runs whether or not a product was selected above.
            DependencyService.Get<IPlatformMethods>().DisableScrolling(listView);
        }

        private void ProductListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            switch (e.ScrollState)
            {
                case ScrollState.Dragging:
                    {
                        _counterDraggingScroll++;

                        if (Device.RuntimePlatform == "Android")
                        {
                            if (_counterDraggingScroll < 2 && !UseNavigationButton)
                                StartScroll = true;
                        }
                        else if (Device.RuntimePlatform == "iOS")
                        {
                            if (_counterDraggingScroll == 1 && !UseNavigationButton)
                                StartScroll = true;
                        }

                        break;
                    }
                case ScrollState.Fling:
                    {
                        if (Device.RuntimePlatform == "iOS" && _counterDraggingScroll >= 1)
                        {
                            _counterDraggingScroll = 0;
                        }
                        break;
                    }
                case ScrollState.Idle:
                    {
                        if (Device.RuntimePlatform == "Android" && _counterDraggingScroll >= 2)
                        {
                            _counterDraggingScroll = 0;
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Product tap: records the tapped product and its image, then rebuilds its condiment rows
        /// through LoadCondiment. A null or non-Item row does nothing.
        /// </summary>
        public void OnTapped(ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.ItemData != null && eventArgs.ItemData is Item)
            {
                // Get the touched item 
                Item item = eventArgs.ItemData as Item;
                SelectedItem = item;
                SelectedProductImageUrl = item.ImageUrl;
                LoadCondiment(item);
            }
        }

        /// <summary>
        /// Builds condiment rows from each condiment's own Selected flag, and copies every flagged
        /// condiment into SelectedItem.SelectedCondiment. CondimentChanged and
        /// OnProductItemAppearing instead derive row state from SelectedCondiment. A null product
        /// does nothing.
        /// </summary>
        public void LoadCondiment(Item selected)
        {
            if (selected != null)
            {
                SelectedItem = selected;
                IsCondimentExist = selected.CondimentGroups != null && selected.CondimentGroups.Count > 0;
                // Switching products shows the quantity stored on that product.
                Quantity = selected.Quantity;

                var dataList = new ObservableRangeCollection<CondimentGroupViewModel>();

                if (selected.CondimentGroups != null && selected.CondimentGroups.Count > 0)
                {
                    foreach (var item in selected.CondimentGroups)
                    {
                        foreach (var condiment in item.Condiments)
                        {
                            // One row per condiment, carrying its group's id, description and
                            // multiple-choice flag.
                            CondimentGroupViewModel condimentItem = new CondimentGroupViewModel
                            {
                                UID = condiment.UID,
                                CondimentGroupID = item.CondimentGroupID,
                                IsMultiple = item.IsMultipleOption,
                                Description = item.Description,
                                CondimentId = condiment.CondimentID,
                                CondimentDescription = condiment.Description,
                                IsChargeable = condiment.IsChargeable,
                                PLUId = condiment.PLUID,
                                PriceCaption = condiment.Price > 0.0m ? "$" + string.Format("{0:0.00}", condiment.Price) : string.Empty,
                                Price = condiment.Price,
                                Selected = condiment.Selected
                            };

                            // Every condiment gets a row, selected or not.
                            dataList.Add(condimentItem);

                            if (condiment.Selected)
                            {
                                CondimentItem selectedCondiment = new CondimentItem
                                {
                                    UID = condimentItem.UID,
                                    CondimentGroupId = condimentItem.CondimentGroupID.ToString(),
                                    CondimentID = condimentItem.CondimentId,
                                    Description = condimentItem.CondimentDescription,
                                    Price = condimentItem.Price,
                                    PriceCaption = condimentItem.PriceCaption,
                                    PLUID = condimentItem.PLUId
                                };

                                // Matches on group id (compared as a string) and condiment id, so
                                // loading the same product twice with one flagged condiment leaves
                                // one entry, not two.
                                var existing = SelectedItem.SelectedCondiment.Any(x => x.CondimentGroupId == selectedCondiment.CondimentGroupId && x.CondimentID == selectedCondiment.CondimentID);
                                if (!existing)
                                {
                                    SelectedItem.SelectedCondiment.Add(selectedCondiment);
                                }
                            }
                        }
                    }
                }

                if (dataList.Count > 0)
                {
                    // Height example: 5 condiments spread over 2 groups gives (5 + 2) * 50 = 350.
                    // With no rows, the height from the previous product is kept.
                    var groupCount = dataList.GroupBy(x => x.CondimentGroupID).Count();
                    CondimentListHeight = (double.Parse(dataList.Count.ToString()) + groupCount) * 50;
                }

                // Replaces the contents of the existing collection rather than assigning a new
                // one, so bindings to CondimentGroups keep the same instance.
                CondimentGroups.Clear();
                CondimentGroups.AddRange(dataList);
                // Listeners receive the product's Id string under "ProductChange". It is sent even
                // when the product has no condiments.
                MessagingCenter.Send<ProductOrderViewModel, string>(this, "ProductChange", selected.Id);
            }
        }

        /// <summary>
        /// When a product row comes into view and that product is flagged Selected, this makes it
        /// current. It selects the product in the list view, rebuilds the condiment rows and their
        /// height, takes its quantity and sends "ProductChange". It does nothing before
        /// OnListViewLoaded has stored the list view, or for rows that are not selected products.
        /// </summary>
        public void OnProductItemAppearing(ItemAppearingEventArgs eventArgs)
        {
            if (ProductListView == null) return;

            if (eventArgs.ItemData is Item)
            {
                Item item = eventArgs.ItemData as Item;
                if (item != null && item.Selected)
                {
                    ProductListView.SelectedItem = item;
                    SelectedItem = item;
                    // An empty or null group list hides the condiment area through
                    // IsCondimentExist, and the rows become empty.
                    IsCondimentExist = item.CondimentGroups != null && item.CondimentGroups.Count > 0;

                    var dataList = new ObservableRangeCollection<CondimentGroupViewModel>();

                    if (item.CondimentGroups != null && item.CondimentGroups.Count > 0)
                    {
                        foreach (var condimentGroup in item.CondimentGroups)
                        {
                            foreach (var condiment in condimentGroup.Condiments)
                            {
                                CondimentGroupViewModel condimentItem = new CondimentGroupViewModel
                                {
                                    UID = condiment.UID,
                                    CondimentGroupID = condimentGroup.CondimentGroupID,
                                    IsMultiple = condimentGroup.IsMultipleOption,
                                    Description = condimentGroup.Description,
                                    CondimentId = condiment.CondimentID,
                                    CondimentDescription = condiment.Description,
                                    IsChargeable = condiment.IsChargeable,
                                    PLUId = condiment.PLUID,
                                    PriceCaption = condiment.Price > 0.0m ? "$" + string.Format("{0:0.00}", condiment.Price) : "",
                                    Price = condiment.Price,
                                    Selected = item.SelectedCondiment.Any(x => x.CondimentGroupId == condimentGroup.CondimentGroupID.ToString() && x.CondimentID == condiment.CondimentID)
                                };

                                dataList.Add(condimentItem);
                            }
                        }
                    }

                    // ReplaceRange fills the existing collection instance rather than assigning a
                    // new one, as in LoadCondiment.
                    CondimentGroups.ReplaceRange(dataList);
                    if (CondimentGroups.Count > 0)
                    {
                        var groupCount = CondimentGroups.GroupBy(x => x.CondimentGroupID).Count();
                        // Same sizing rule as LoadCondiment, for example 3 rows in 1 group give (3
                        // + 1) * 50 = 200.
                        CondimentListHeight = (double.Parse(CondimentGroups.Count.ToString()) + groupCount) * 50;
                    }

                    Quantity = item.Quantity;
                    MessagingCenter.Send<ProductOrderViewModel, string>(this, "ProductChange", item.Id);
                }
            }
        }

        /// <summary>
        /// Toggles the tapped condiment row and mirrors the change into
        /// SelectedItem.SelectedCondiment. It then recomputes the product's line total and sends it
        /// as "UpdateItemTotal". A null or non-condiment tap does nothing.
        /// </summary>
        public void OnCondimentTapped(ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.ItemData != null && eventArgs.ItemData is CondimentGroupViewModel)
            {
                CondimentGroupViewModel condiment = eventArgs.ItemData as CondimentGroupViewModel;
                // The row's new state decides the branch: true adds a pick, false removes one.
                condiment.Selected = !condiment.Selected;

                if (condiment.Selected)
                {
                    if (SelectedItem != null && SelectedItem.SelectedCondiment != null)
                    {
                        // Remove other condiment and selected item based on condiment group id if condiment group multiple status is false
                        if (!condiment.IsMultiple)
                        {
                            // All current picks in the tapped row's group. In a single-choice
                            // group these are cleared before the new pick is added; with Small
                            // already picked, tapping Large removes Small first.
                            var singleCondimentList = SelectedItem.SelectedCondiment.Where(x => x.CondimentGroupId == condiment.CondimentGroupID.ToString()).ToList();
                            if (singleCondimentList != null && singleCondimentList.Count > 0)
                            {
                                var singleCondiment = new List<CondimentGroupViewModel>();
                                var condimentSelectedItem = new List<CondimentItem>();

                                foreach (var rc in singleCondimentList)
                                {
                                    // For each existing pick, every row of the same group is
                                    // collected, so with several picks a group's rows are gathered
                                    // more than once. The removal loop below finds no match for a
                                    // row already removed.
                                    var cg = CondimentGroups.Where(x => x.CondimentGroupID.ToString() == rc.CondimentGroupId);
                                    if (cg != null && cg.Count() > 0)
                                    {
                                        singleCondiment.AddRange(cg);
                                    }

                                    condimentSelectedItem.Add(rc);
                                }

                                foreach (var rc in singleCondiment)
                                {
                                    // Rows are matched by group id and condiment id, not by
                                    // reference. Each match has its Selected flag cleared and is
                                    // dropped from the list view's selection.
                                    var deselectItem = CondimentListView.SelectedItems.FirstOrDefault(x => ((CondimentGroupViewModel)x).CondimentGroupID == rc.CondimentGroupID && ((CondimentGroupViewModel)x).CondimentId == rc.CondimentId);
                                    if (deselectItem != null)
                                    {
                                        ((CondimentGroupViewModel)deselectItem).Selected = false;
                                        CondimentListView.SelectedItems.Remove(deselectItem);
                                    }

                                    // Stops once the list view holds no selected rows, since no
                                    // further matches can be found.
                                    if (CondimentListView.SelectedItems.Count == 0)
                                        break;
                                }

                                foreach (var rc in condimentSelectedItem)
                                {
                                    // Removes the gathered picks, which are the entries taken from
                                    // SelectedCondiment by the Where above.
                                    SelectedItem.SelectedCondiment.Remove(rc);

                                    if (SelectedItem.SelectedCondiment.Count == 0)
                                        break;
                                }
                            }
                        }

                        // Select the item
                        CondimentItem selectedCondiment = new CondimentItem
                        {
                            UID = condiment.UID,
                            CondimentGroupId = condiment.CondimentGroupID.ToString(),
                            CondimentID = condiment.CondimentId,
                            Description = condiment.CondimentDescription,
                            Price = condiment.Price,
                            PriceCaption = condiment.PriceCaption,
                            PLUID = condiment.PLUId
                        };

                        // Adds the new pick; in a multiple-choice group earlier picks stay. If
                        // SelectedItem or its list is null, the row is toggled but no pick is
                        // recorded.
                        SelectedItem.SelectedCondiment.Add(selectedCondiment);
                    }
                }
                else
                {
                    // Deselect the item
                    var deselectedItemCondiment = SelectedItem.SelectedCondiment.FirstOrDefault(x => x.CondimentGroupId == condiment.CondimentGroupID.ToString() && x.CondimentID == condiment.CondimentId);
                    // When there is no matching pick, the list is left unchanged.
                    if (deselectedItemCondiment != null)
                    {
                        SelectedItem.SelectedCondiment.Remove(deselectedItemCondiment);
                    }
                }

                // Total = product Quantity * (product Price + sum of positive condiment prices).
                // For example, quantity 2, price 4.50 and picks of 0.75 and 0.50 give 2 * (4.50 +
                // 1.25) = 11.50. Zero or negative condiment prices add nothing.
                decimal condimentPrice = 0.0m;
                decimal itemTotal = 0.0m;
                foreach (var item in SelectedItem.SelectedCondiment)
                {
                    if (item.Price > 0.0m)
                        condimentPrice += item.Price;
                }

                itemTotal = (decimal)SelectedItem.Quantity * (SelectedItem.Price + condimentPrice);
                // Sent after every toggle, even when the total has not changed.
                MessagingCenter.Send<ProductOrderViewModel, decimal>(this, "UpdateItemTotal", itemTotal);
            }
        }

        /// <summary>
        /// Stores the condiment list view, makes the first row already flagged Selected the view's
        /// SelectedItem, then disables the view's scrolling. If the source is not an
        /// ObservableRangeCollection&lt;CondimentGroupViewModel&gt;, it returns before
        /// DisableScrolling, so scrolling stays on.
        /// </summary>
        public void OnCondimentListViewLoaded(SfListView listView)
        {
            CondimentListView = listView;

            var dataSource = listView.ItemsSource as ObservableRangeCollection<CondimentGroupViewModel>;

            if (dataSource == null) return;

            // Only the first flagged row is handed to the list view, even if several rows are
            // flagged.
            var selectedItem = dataSource.FirstOrDefault(x => x.Selected);
            if (selectedItem != null)
            {
                listView.SelectedItem = selectedItem;
            }

            DependencyService.Get<IPlatformMethods>().DisableScrolling(listView);
        }

        #region Scroll Item

        private void Scrollview_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollX == 0)
            {
                return;
            }

            //// The start scroll will initialize the next/previous item selection

            if (StartScroll)
            {
                StartScroll = false;
                SelectedItemIndex = ProductListView.DataSource.DisplayItems.IndexOf(SelectedItem);
                IsScrollToRight = e.ScrollX > PreviousOffset;

                if (IsScrollToRight)
                {

                    if (SelectedItemIndex < Items.Count - 1)
                        SelectedItemIndex += 1;
                }
                else
                {
                    if (SelectedItemIndex > 0)
                        SelectedItemIndex -= 1;
                }

                if (SelectedItemIndex < 0)
                    return;

                //// Deselect other items
                foreach (var item in Items)
                {
                    item.Selected = false;
                }

                var selectedItem = Items[SelectedItemIndex];

                if (selectedItem != null)
                    selectedItem.Selected = true;

                SelectedItem = selectedItem;
                CondimentChanged(SelectedItem);
                ProductListView.SelectedItem = selectedItem;
                ProductListView.ScrollTo(SelectedItem, ScrollToPosition.Center, true);
                ProductListView.RefreshView();
            }

            PreviousOffset = e.ScrollX;
        }

        /// <summary>
        /// Moves the selection one product right or left according to IsScrollToRight, held at the
        /// ends. With 4 products at index 3, moving right stays at 3 and the last product is
        /// reselected. If SelectedItem is not among the display items, IndexOf gives -1: moving
        /// right then selects index 0, while moving left stays at -1 and returns with nothing
        /// changed.
        /// </summary>
        private void ExecuteScroll()
        {
            SelectedItemIndex = ProductListView.DataSource.DisplayItems.IndexOf(SelectedItem);

            if (IsScrollToRight)
            {

                if (SelectedItemIndex < Items.Count - 1)
                    SelectedItemIndex += 1;
            }
            else
            {
                if (SelectedItemIndex > 0)
                    SelectedItemIndex -= 1;
            }

            if (SelectedItemIndex < 0)
                return;

            //// Deselect other items
            foreach (var item in Items)
            {
                item.Selected = false;
            }

            // After the loop above, exactly this product carries the Selected flag, which
            // OnListViewLoaded and OnProductItemAppearing look for.
            var selectedItem = Items[SelectedItemIndex];

            if (selectedItem != null)
                selectedItem.Selected = true;

            SelectedItem = selectedItem;
            // The condiment rows are rebuilt before the product list view is updated.
            CondimentChanged(SelectedItem);
            ProductListView.SelectedItem = selectedItem;
            // Centres the new product with animation, then refreshes the view.
            ProductListView.ScrollTo(SelectedItem, ScrollToPosition.Center, true);
            ProductListView.RefreshView();
        }

        /// <summary>
        /// Rebuilds the condiment rows for a product reached by next or previous, taking each row's
        /// state from the product's SelectedCondiment list. That list is first created empty if
        /// null, so the lookups below have a list to search. It also hides the quantity picker,
        /// loads the product's quantity and sends "ProductChange".
        /// </summary>
        private void CondimentChanged(Item item)
        {
            item.SelectedCondiment = item.SelectedCondiment ?? new ObservableRangeCollection<CondimentItem>();

            var dataList = new ObservableRangeCollection<CondimentGroupViewModel>();
            IsCondimentExist = item.CondimentGroups != null && item.CondimentGroups.Count > 0;

            if (item.CondimentGroups != null && item.CondimentGroups.Count > 0)
            {
                foreach (var condimentGroup in item.CondimentGroups)
                {
                    foreach (var condiment in condimentGroup.Condiments)
                    {
                        CondimentGroupViewModel condimentItem = new CondimentGroupViewModel
                        {
                            UID = condiment.UID,
                            CondimentGroupID = condimentGroup.CondimentGroupID,
                            IsMultiple = condimentGroup.IsMultipleOption,
                            Description = condimentGroup.Description,
                            CondimentId = condiment.CondimentID,
                            CondimentDescription = condiment.Description,
                            IsChargeable = condiment.IsChargeable,
                            PLUId = condiment.PLUID,
                            PriceCaption = condiment.Price > 0.0m ? "$" + string.Format("{0:0.00}", condiment.Price) : "",
                            Price = condiment.Price,
                            Selected = item.SelectedCondiment.Any(x => x.CondimentGroupId == condimentGroup.CondimentGroupID.ToString() && x.CondimentID == condiment.CondimentID)
                        };

                        dataList.Add(condimentItem);
                    }
                }
            }

            // Fills the existing collection instance, as the other selection paths do.
            CondimentGroups.ReplaceRange(dataList);
            if (CondimentGroups.Count > 0)
            {
                var groupCount = CondimentGroups.GroupBy(x => x.CondimentGroupID).Count();
                // Same sizing rule as the other paths; a product with no rows keeps the previous
                // product's height.
                CondimentListHeight = (double.Parse(CondimentGroups.Count.ToString()) + groupCount) * 50;
            }

            // Moving to another product closes any open quantity picker.
            IsQuantityVisible = false;
            Quantity = item.Quantity;
            MessagingCenter.Send<ProductOrderViewModel, string>(this, "ProductChange", item.Id);
        }

        #endregion Scroll Item
    }
}
