/*
 * Drives a multi-step ordering screen with five steps: catalog, product options, cart, checkout
 * and payment. Each step is backed by a child view model whose Active flag this class switches so
 * that only the current step is active. Input arrives through PrevCommand and NextCommand, whose
 * effect depends on the current OrderViewState, and through MessagingCenter messages sent by the
 * child view models. Each step loader fills the header texts, calls SetViewState to set button
 * labels and menu flags, and then toggles the Active flags. Server calls go through
 * ShoppingCartService, and a Forbidden status from any of them forces a logout and a return to the
 * home page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    /// <summary>
    /// The order page's BindingContext is an instance of this class; ReloadCartIcon relies on that
    /// cast. The instance creates its five child view models once and keeps them for its whole
    /// life. The stage flags, header texts, badge values and menu visibility properties are outputs
    /// for the page, and they are rewritten as a group whenever SetViewState runs.
    /// </summary>
    public class OrderViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// After any case of SetViewStateSafe runs, exactly one of CatalogStage, OrderStage,
        /// CartStage and CheckoutStage is true. The two checkout variants and the plain checkout
        /// state all share CheckoutStage.
        /// </summary>
        private bool _catalogStage;
        private bool _cartStage;
        private bool _orderStage;
        private bool _orderOptionStage;
        private bool _checkoutStage;
        private bool _allowPrevCommand;
        private bool _allowNextCommand;
        /// <summary>
        /// HasPendingOrder and HasShoppingCart are filled by ReloadCartIcon and LoadShoppingCart.
        /// When both are true, the catalog view state reads the cart first, so the cart badge wins
        /// over the pending-order badge.
        /// </summary>
        private bool _hasPendingOrder;
        private bool _hasShoppingCart;
        private bool _displayWarning;
        private bool _showCartIcon;
        private bool _nonPaymentStage;
        private int _orderId;
        /// <summary>
        /// A value of zero means no customer is known. It is read from Settings.UserId in
        /// InitializeModels and read again in LoadShoppingCart if it is still zero. The
        /// ProductChange message is ignored while it stays zero.
        /// </summary>
        private int _customerId;
        private int _headerHeight;
        private bool _displayBadgeCatalog;
        public int _safeAreaTop;
        private bool _displayRemoveCartItemConfirmation;
        private bool _isOrderSubmitted;

        private CatalogViewModel _catalogViewModel;
        private ProductOrderViewModel _productOrderViewModel;
        private ShoppingCartViewModel _shoppingCartViewModel;
        private CheckoutViewModel _checkoutViewModel;
        private PaymentViewModel _paymentViewModel;

        /// <summary>
        /// Created in InitializeServices, the last step of the constructor. ReloadCartIcon and
        /// LoadCheckoutViewState do not use this field; they resolve a ShoppingCartService through
        /// DependencyService instead, and that object need not be this one.
        /// </summary>
        private ShoppingCartService _shoppingCartService;

        /// <summary>
        /// Holds the incomplete or newly placed order. Its OrderGuid is what CancelOrder,
        /// ProceedIncompleteOrder and the payment page address all use.
        /// </summary>
        private Order _order;
        private ShoppingCart _cart;
        /// <summary>
        /// When ReloadCart is set, LoadShoppingCartViewState rebuilds the cart list and puts it
        /// into this view's Content.
        /// </summary>
        private ContentView _cartView;
        private SfListView _cartListView;
        private bool _confirmationStyle;
        private bool _warningStyle;
        /// <summary>
        /// Holds the marker "CancelOrder" after Prev is pressed on a pending-order checkout.
        /// ConfirmationYes acts only on that text.
        /// </summary>
        private object _commandParam;
        private string _htmlContent;
        private bool _htmlEnable;
        private bool _commonLabelEnable;
        private bool _isCartLoading;
        private bool _isMultiSKU;

        #endregion

        /// <summary>
        /// The order matters only in that commands, child view models and message handlers must all
        /// exist before the page can call in. Every command and handler dereferences the child view
        /// models, and those are never null once InitializeModels has run.
        /// </summary>
        public OrderViewModel()
        {
            InitializeCommands();
            InitializeModels();
            SubscribeMessaging();
            InitializeServices();
        }

        #region Commands
        /// <summary>
        /// Prev and Next are the two footer actions. ExecutePrevCommand and ExecuteNextCommand
        /// choose their effect from OrderViewState rather than from the button text.
        /// </summary>
        public ICommand PrevCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand CloseWarningAddToCart { get; set; }
        public ICommand LoadOrderCommand { get; set; }
        public ICommand ConfirmRemoveCartItem { get; set; }
        public ICommand CancelRemoveCartItem { get; set; }
        public ICommand ConfirmationYes { get; set; }
        public ICommand ConfirmationNo { get; set; }
        #endregion
        #region Models
        /// <summary>
        /// The five child view model properties are assigned once in InitializeModels. Their Active
        /// flags act as the on-screen switch between steps, and every step loader sets all five.
        /// </summary>
        public CatalogViewModel CatalogViewModel
        {
            get
            {
                return _catalogViewModel;
            }
            set
            {
                SetProperty(ref _catalogViewModel, value);
            }
        }

        public ProductOrderViewModel ProductOrderViewModel
        {
            get
            {
                return _productOrderViewModel;
            }
            set
            {
                SetProperty(ref _productOrderViewModel, value);
            }
        }

        public ShoppingCartViewModel ShoppingCartViewModel
        {
            get
            {
                return _shoppingCartViewModel;
            }
            set
            {
                SetProperty(ref _shoppingCartViewModel, value);
            }
        }

        public CheckoutViewModel CheckoutViewModel
        {
            get
            {
                return _checkoutViewModel;
            }
            set
            {
                SetProperty(ref _checkoutViewModel, value);
            }
        }

        public PaymentViewModel PaymentViewModel
        {
            get
            {
                return _paymentViewModel;
            }
            set
            {
                SetProperty(ref _paymentViewModel, value);
            }
        }
        #endregion

        #region Order Properties
        /// <summary>
        /// TopHeaderText is the caption: "Menu", "Item Total" or "Total". LowerHeaderText below it
        /// is the money amount, formatted with "###,##0.00", so 1234.5 becomes "$1,234.50". The
        /// catalog view leaves the amount empty.
        /// </summary>
        private string _topHeaderText = string.Empty;
        public string TopHeaderText
        {
            get
            {
                return _topHeaderText;
            }
            set
            {
                SetProperty(ref _topHeaderText, value);
            }
        }
        private string _lowerHeaderText = string.Empty;
        public string LowerHeaderText
        {
            get
            {
                return _lowerHeaderText;
            }
            set
            {
                SetProperty(ref _lowerHeaderText, value);
            }
        }
        public int OrderId
        {
            get
            {
                return _orderId;
            }
            set
            {
                SetProperty(ref _orderId, value);
            }
        }

        public int CustomerId
        {
            get
            {
                return _customerId;
            }
            set
            {
                SetProperty(ref _customerId, value);
            }
        }

        /// <summary>
        /// All dialog texts share the warning fields: add-to-cart validation, order cancel
        /// confirmation and result, and the payment outcomes. Every path that raises DisplayWarning
        /// also sets WarningStyle against ConfirmationStyle, and HtmlEnable against
        /// CommonLabelEnable. It clears or refills SubTitleWarning and SubContentWarning so that
        /// text from an earlier dialog does not remain.
        /// </summary>
        private string _titleWarning = string.Empty;
        public string TitleWarning
        {
            get
            {
                return _titleWarning;
            }
            set
            {
                SetProperty(ref _titleWarning, value);
            }
        }

        private string _subTitleWarning = string.Empty;
        public string SubTitleWarning
        {
            get
            {
                return _subTitleWarning;
            }
            set
            {
                SetProperty(ref _subTitleWarning, value);
            }
        }

        private string _contentWarning = string.Empty;
        public string ContentWarning
        {
            get
            {
                return _contentWarning;
            }
            set
            {
                SetProperty(ref _contentWarning, value);
            }
        }

        private string _subContentWarning = string.Empty;
        public string SubContentWarning
        {
            get
            {
                return _subContentWarning;
            }
            set
            {
                SetProperty(ref _subContentWarning, value);
            }
        }

        /// <summary>
        /// Setting this to true shows the shared dialog. CloseWarningAddToCart, ConfirmationNo and
        /// ConfirmationYes all reset it to false.
        /// </summary>
        public bool DisplayWarning
        {
            get
            {
                return _displayWarning;
            }
            set
            {
                SetProperty(ref _displayWarning, value);
            }
        }

        /// <summary>
        /// ShowCartIcon is turned on by ReloadCartIcon when a cart or pending order exists. The
        /// catalog state turns it on only while Settings.StoreClosed is false, and most other
        /// states turn it off.
        /// </summary>
        public bool ShowCartIcon
        {
            get
            {
                return _showCartIcon;
            }
            set
            {
                SetProperty(ref _showCartIcon, value);
            }
        }

        public bool HasPendingOrder
        {
            get
            {
                return _hasPendingOrder;
            }
            set
            {
                SetProperty(ref _hasPendingOrder, value);
            }
        }

        public bool HasShoppingCart
        {
            get
            {
                return _hasShoppingCart;
            }
            set
            {
                SetProperty(ref _hasShoppingCart, value);
            }
        }

        public bool CatalogStage
        {
            get
            {
                return _catalogStage;
            }
            set
            {
                SetProperty(ref _catalogStage, value);
            }
        }

        public bool OrderStage
        {
            get
            {
                return _orderStage;
            }
            set
            {
                SetProperty(ref _orderStage, value);
            }
        }

        public bool OrderOptionStage
        {
            get
            {
                return _orderOptionStage;
            }
            set
            {
                SetProperty(ref _orderOptionStage, value);
            }
        }

        public bool CartStage
        {
            get
            {
                return _cartStage;
            }
            set
            {
                SetProperty(ref _cartStage, value);
            }
        }

        public bool CheckoutStage
        {
            get
            {
                return _checkoutStage;
            }
            set
            {
                SetProperty(ref _checkoutStage, value);
            }
        }

        /// <summary>
        /// The Allow flags are set in SetViewStateSafe. The Is*Visible menu flags for the current
        /// state are copied from them, so enabling a footer action also shows its menu entry.
        /// </summary>
        public bool AllowPrevCommand
        {
            get
            {
                return _allowPrevCommand;
            }
            set
            {
                SetProperty(ref _allowPrevCommand, value);
            }
        }

        public bool AllowNextCommand
        {
            get
            {
                return _allowNextCommand;
            }
            set
            {
                SetProperty(ref _allowNextCommand, value);
            }
        }

        private string _prevCommandText = string.Empty;
        public string PrevCommandText
        {
            get
            {
                return _prevCommandText;
            }
            set
            {
                SetProperty(ref _prevCommandText, value);
            }
        }

        private string _nextCommandText = string.Empty;
        public string NextCommandText
        {
            get
            {
                return _nextCommandText;
            }
            set
            {
                SetProperty(ref _nextCommandText, value);
            }
        }

        /// <summary>
        /// IncompleteOrderTotal is copied as-is from the server's SummaryTotal.OrderTotal of the
        /// first incomplete order. It becomes "$0.00" when there is none.
        /// </summary>
        private string _incompleteOrderTotal = string.Empty;
        public string IncompleteOrderTotal
        {
            get
            {
                return _incompleteOrderTotal;
            }
            set
            {
                SetProperty(ref _incompleteOrderTotal, value);
            }
        }

        private string _shoppingCartTotal = string.Empty;
        /// <summary>
        /// CartTotal is the server's cart.Total string, shown unformatted. It is cleared to "$0.00"
        /// or empty when ReloadCartIcon finds no cart.
        /// </summary>
        public string CartTotal
        {
            get
            {
                return _shoppingCartTotal;
            }
            set
            {
                SetProperty(ref _shoppingCartTotal, value);
            }
        }

        private string _orderTotalText = string.Empty;
        public string OrderTotalText
        {
            get
            {
                return _orderTotalText;
            }
            set
            {
                SetProperty(ref _orderTotalText, value);
            }
        }

        /// <summary>
        /// NumberOfCartItems counts server cart lines, not the rows in CartItems. A line with three
        /// condiments gives three rows but counts as one here.
        /// </summary>
        private string _numberOfCartItems = string.Empty;
        public string NumberOfCartItems
        {
            get
            {
                return _numberOfCartItems;
            }
            set
            {
                SetProperty(ref _numberOfCartItems, value);
            }
        }

        private string _numberOfIncompleteOrders = string.Empty;
        public string NumberOfIncompleteOrders
        {
            get
            {
                return _numberOfIncompleteOrders;
            }
            set
            {
                SetProperty(ref _numberOfIncompleteOrders, value);
            }
        }
        /// <summary>
        /// The catalog badge shows NumberOfCartItems in teal when a cart exists, or
        /// NumberOfIncompleteOrders in orange when only pending orders exist.
        /// </summary>
        public bool DisplayBadgeCatalog
        {
            get
            {
                return _displayBadgeCatalog;
            }
            set
            {
                SetProperty(ref _displayBadgeCatalog, value);
            }
        }

        private string _catalogBadgeText = string.Empty;
        public string CatalogBadgeText
        {
            get
            {
                return _catalogBadgeText;
            }
            set
            {
                SetProperty(ref _catalogBadgeText, value);
            }
        }

        public bool DisplayRemoveCartItemConfirmation
        {
            get
            {
                return _displayRemoveCartItemConfirmation;
            }
            set
            {
                SetProperty(ref _displayRemoveCartItemConfirmation, value);
            }
        }

        private Color _catalogBadgeColor = Color.Transparent;
        public Color CatalogBadgeColor
        {
            get
            {
                return _catalogBadgeColor;
            }
            set
            {
                SetProperty(ref _catalogBadgeColor, value);
            }
        }

        /// <summary>
        /// A plain auto-property, unlike its neighbours, which go through SetProperty. SetViewState
        /// writes it before the matching UI flags are applied. Every Prev or Next press and every
        /// reload is dispatched on its value.
        /// </summary>
        public OrderViewState OrderViewState { get; set; }
        public Order Order
        {
            get
            {
                return _order;
            }
            set
            {
                SetProperty(ref _order, value);
            }
        }
        public ShoppingCart Cart
        {
            get
            {
                return _cart;
            }
            set
            {
                SetProperty(ref _cart, value);
            }
        }

        /// <summary>
        /// NonPaymentStage and HeaderHeight change together. They are false and 0 while the payment
        /// page is active, and true and 80 otherwise. All payment outcome handlers restore both.
        /// </summary>
        public bool NonPaymentStage
        {
            get
            {
                return _nonPaymentStage;
            }
            set
            {
                SetProperty(ref _nonPaymentStage, value);
            }
        }

        public int HeaderHeight
        {
            get
            {
                return _headerHeight;
            }
            set
            {
                SetProperty(ref _headerHeight, value);
            }
        }

        public int SafeAreaTop
        {
            get
            {
                return _safeAreaTop;
            }
            set
            {
                SetProperty(ref _safeAreaTop, value);
            }
        }

        /// <summary>
        /// Set to true as soon as a checkout Next starts. ReloadOrderPage checks it in the checkout
        /// state and returns to the catalog instead of calling Checkout again. It is cleared when
        /// the page is reloaded into any other state.
        /// </summary>
        public bool IsOrderSubmitted
        {
            get
            {
                return _isOrderSubmitted;
            }
            set
            {
                SetProperty(ref _isOrderSubmitted, value);
            }
        }

        public bool WarningStyle
        {
            get
            {
                return _warningStyle;
            }
            set
            {
                SetProperty(ref _warningStyle, value);
            }
        }

        public bool ConfirmationStyle
        {
            get
            {
                return _confirmationStyle;
            }
            set
            {
                SetProperty(ref _confirmationStyle, value);
            }
        }

        public object CommandParam
        {
            get
            {
                return _commandParam;
            }
            set
            {
                SetProperty(ref _commandParam, value);
            }
        }

        /// <summary>
        /// A complete HTML document is built by the payment outcome handlers. It is shown when
        /// HtmlEnable is true, in place of the plain ContentWarning label.
        /// </summary>
        public string HTMLContent
        {
            get
            {
                return _htmlContent;
            }
            set
            {
                SetProperty(ref _htmlContent, value);
            }
        }

        public bool HtmlEnable
        {
            get
            {
                return _htmlEnable;
            }
            set
            {
                SetProperty(ref _htmlEnable, value);
            }
        }

        public bool CommonLabelEnable
        {
            get
            {
                return _commonLabelEnable;
            }
            set
            {
                SetProperty(ref _commonLabelEnable, value);
            }
        }

        public ContentView CartView
        {
            get
            {
                return _cartView;
            }
            set
            {
                SetProperty(ref _cartView, value);
            }
        }

        public SfListView CartListView
        {
            get
            {
                return _cartListView;
            }
            set
            {
                SetProperty(ref _cartListView, value);
            }
        }
        #endregion

        #region Menu Properties
        /// <summary>
        /// These menu flags mirror the footer actions. Exactly one Is*Visible entry may be true for
        /// Prev and one for Next in each state, and the rest are forced to false.
        /// </summary>
        private bool _isHomeVisible;
        public bool IsHomeVisible
        {
            get { return _isHomeVisible; }
            set
            {
                SetProperty(ref _isHomeVisible, value);
            }
        }
        private bool _isMenuVisible;
        public bool IsMenuVisible
        {
            get { return _isMenuVisible; }
            set
            {
                SetProperty(ref _isMenuVisible, value);
            }
        }
        private bool _isCancelVisible;
        public bool IsCancelVisible
        {
            get { return _isCancelVisible; }
            set
            {
                SetProperty(ref _isCancelVisible, value);
            }
        }
        private bool _isCartVisible;
        public bool IsCartVisible
        {
            get { return _isCartVisible; }
            set
            {
                SetProperty(ref _isCartVisible, value);
            }
        }
        private bool _isAddToCartVisible;
        public bool IsAddToCartVisible
        {
            get { return _isAddToCartVisible; }
            set
            {
                SetProperty(ref _isAddToCartVisible, value);
            }
        }
        private bool _isCheckoutVisible;
        public bool IsCheckoutVisible
        {
            get { return _isCheckoutVisible; }
            set
            {
                SetProperty(ref _isCheckoutVisible, value);
            }
        }
        private bool _isPaymentVisible;
        public bool IsPaymentVisible
        {
            get { return _isPaymentVisible; }
            set
            {
                SetProperty(ref _isPaymentVisible, value);
            }
        }
        // set catalog label when load catalog view
        public async Task InitializeCatalogModel()
        {
            // Marshals LoadCatalogViewState onto the main thread so that callers on other threads
            // can reset the screen to the catalog.
            await Device.InvokeOnMainThreadAsync(async () => await LoadCatalogViewState());
        }
        #endregion

        #region Cart Properties
        // set cart items
        public async Task InitializeCartModel(ContentView view)
        {
            // Binds the supplied cart view to the shared ShoppingCartViewModel, so the cart view
            // and this class read the same CartItems collection.
            view.BindingContext = ShoppingCartViewModel;
        }
        #endregion

        public bool IsCartLoading
        {
            get
            {
                return _isCartLoading;
            }
            set
            {
                SetProperty(ref _isCartLoading, value);
            }
        }

        public bool IsMultiSKU
        {
            get
            {
                return _isMultiSKU;
            }
            set
            {
                SetProperty(ref _isMultiSKU, value);
            }
        }

        /// <summary>
        /// Fetches the customer's cart from the server and rebuilds ShoppingCartViewModel.CartItems
        /// as a new collection. A product with condiments becomes one row per condiment, and a
        /// product without condiments becomes a single row. If the cart or its item list comes back
        /// null, nothing changes, including the previous rows and totals.
        /// </summary>
        public async Task LoadShoppingCart()
        {
            // CustomerId can still be zero if the user signed in after this view model was built,
            // so Settings.UserId is read again. An unparsable id leaves zero.
            if (CustomerId == 0)
            {
                var customerId = 0;
                int.TryParse(Settings.UserId, out customerId);
                CustomerId = customerId;
            }

            var cart = await _shoppingCartService.GetShoppingCart(CustomerId);

            if (cart?.ShoppingCartItems != null)
            {
                ShoppingCartViewModel.CartItems = new ObservableCollection<CartItemModel>();
                foreach (var item in cart.ShoppingCartItems)
                {
                    decimal condimentItemTotal = 0;

                    if (item.Condiments != null && item.Condiments.Count > 0)
                    {
                        // Only condiments with a non-zero price add to the total. Free options
                        // still get their own row in the loop below.
                        var tmpCondimentItems = item.Condiments.Where(x => x.Price != decimal.Zero).ToList();

                        decimal itemCondimentTotal = 0;

                        foreach (var condItem in tmpCondimentItems)
                        {
                            itemCondimentTotal += (Convert.ToDecimal(item.Quantity) * condItem.Price);
                        }

                        // Worked example: quantity 2, price 10.00, and condiments priced 1.50 and
                        // 0.00. The priced condiments give 2 × 1.50 = 3.00, so the line total is 2
                        // × 10.00 + 3.00 = 23.00. Each row of this line carries that same 23.00 as
                        // ItemTotal.
                        condimentItemTotal = (Convert.ToDecimal(item.Quantity) * item.Price) + itemCondimentTotal;

                        foreach (var cond in item.Condiments)
                        {
                            // The per-row figure is quantity times that one condiment's price. In
                            // the example it is $3.00 for the 1.50 option and $0.00 for the free
                            // one, while CondimentPrice shows the unit price.
                            var tmpItemCondimentTotal = (Convert.ToDecimal(item.Quantity) * cond.Price);

                            var cartItem = new CartItemModel()
                            {
                                ID = item.ID,
                                ProductId = item.ProductId,
                                Description = item.Description,
                                Price = item.Price,
                                Quantity = item.Quantity,
                                ItemTotal = condimentItemTotal,
                                CondimentGroupId = cond.CondimentGroupId,
                                CondimentName = cond.Description,
                                CondimentPrice = "$" + cond.Price.ToString("###,##0.00"),
                                CondimentTotalPrice = "$" + tmpItemCondimentTotal.ToString("###,##0.00")
                            };

                            // Every row receives the full condiment list of its line, not only its
                            // own condiment. AddToCart compares a new selection against this list.
                            foreach (var condDetail in item.Condiments)
                            {
                                cartItem.Condiments.Add(new CondimentItemModel()
                                {
                                    CondimentGroupId = condDetail.CondimentGroupId,
                                    Description = condDetail.Description,
                                    CondimentID = condDetail.CondimentID,
                                    PLUID = condDetail.PLUID,
                                    Price = condDetail.Price,
                                    PriceExclTax = condDetail.PriceExclTax,
                                    PriceInclTax = condDetail.PriceInclTax,
                                    UID = condDetail.UID
                                });
                            }

                            // Rows are deduplicated by line ID, product and condiment name,
                            // compared case-insensitively after trimming. Repeated condiment names
                            // on one line therefore produce only one row.
                            if (!ShoppingCartViewModel.CartItems.Any(x => x.ID == item.ID && x.ProductId == item.ProductId && x.CondimentName.ToLower().Trim() == cond.Description.ToLower().Trim()))
                            {
                                ShoppingCartViewModel.CartItems.Add(cartItem);
                            }
                        }
                    }
                    else
                    {
                        // Lines without condiments are deduplicated by ID alone, with empty
                        // condiment fields. LoadShoppingCartViewState skips condiment parsing for
                        // these rows.
                        if (!ShoppingCartViewModel.CartItems.Any(x => x.ID == item.ID))
                        {
                            ShoppingCartViewModel.CartItems.Add(new CartItemModel()
                            {
                                ID = item.ID,
                                ProductId = item.ProductId,
                                Description = item.Description,
                                Price = item.Price,
                                Quantity = item.Quantity,
                                ItemTotal = (Convert.ToDecimal(item.Quantity) * item.Price),
                                CondimentGroupId = string.Empty,
                                CondimentName = string.Empty,
                                CondimentPrice = string.Empty
                            });
                        }
                    }
                }

                // The totals and counts are taken from the server cart, not from the rebuilt rows.
                // NumberOfCartItems therefore counts lines.
                Cart = cart;
                CartTotal = cart.Total;
                OrderTotalText = cart.Total;
                HasShoppingCart = cart.ShoppingCartItems.Count > 0;
                NumberOfCartItems = cart.ShoppingCartItems.Count.ToString();
                // The preview text depends on the rows built here. A server cart whose item list
                // is empty gets the empty-cart message.
                ShoppingCartViewModel.CartPreviewText = ShoppingCartViewModel.CartItems.Count > 0 ? "Review / adjust your order & proceed to checkout" : "There are no products in your cart.";
            }
        }

        #region Functions
        /// <summary>
        /// A non-null selection enables Next with the label "Add To Cart". A null selection leaves
        /// the label and the Allow flag as they were.
        /// </summary>
        private void ProductOrderViewModel_SelectedItemChange(object sender, EventArgs e)
        {
            if (ProductOrderViewModel.SelectedItem != null)
            {
                NextCommandText = "Add To Cart";
                AllowNextCommand = true;
            }
        }

        /// <summary>
        /// Creates the bound commands. Prev, Next and LoadOrder delegate to the async Execute
        /// methods. The dialog commands are small lambdas that close dialogs and move the flow back
        /// to the catalog.
        /// </summary>
        private void InitializeCommands()
        {
            PrevCommand = new Command(async () => await ExecutePrevCommand());
            NextCommand = new Command(async () => await ExecuteNextCommand());
            LoadOrderCommand = new Command(async () => await ExecuteLoadOrderCommand());
            CloseWarningAddToCart = new Command(() =>
                                      {
                                          DisplayWarning = false;
                                      });
            CancelRemoveCartItem = new Command(() =>
            {
                DisplayRemoveCartItemConfirmation = false;
            });
            // Confirms leaving the update-cart-item screen. It drops the product selection,
            // refreshes the cart badge from the server, and returns to the catalog without
            // changing the cart.
            ConfirmRemoveCartItem = new Command(async () =>
            {
                CatalogViewModel.Active = true;
                ProductOrderViewModel.SelectedItem = null;
                ProductOrderViewModel.Active = false;
                LowerHeaderText = "";
                DisplayRemoveCartItemConfirmation = false;
                await ReloadCartIcon();
                await LoadCatalogViewState();
            });
            ConfirmationNo = new Command(() =>
            {
                DisplayWarning = false;
            });
            // Acts only when the command parameter's text is "CancelOrder", the value
            // ExecutePrevCommand places in CommandParam. Any other value just closes the dialog. A
            // null parameter would fail on ToString.
            ConfirmationYes = new Command<object>(async c =>
            {
                DisplayWarning = false;
                SubTitleWarning = string.Empty;
                SubContentWarning = string.Empty;

                if (c.ToString() == "CancelOrder")
                {
                    // Cancels the order held in Order. That property is only set in the
                    // pending-order or payment paths that lead to this confirmation.
                    var response = await _shoppingCartService.CancelOrder(CustomerId, Order.OrderGuid);

                    // The outcome dialog appears only if the response carries at least one order.
                    // Errors on the first order become the failure text, joined with line breaks.
                    // An empty or null response shows nothing but still returns to the catalog.
                    if (response != null && response.Data != null && response.Data.Count > 0)
                    {
                        Order cancelledOrder = response.Data.First();

                        if (cancelledOrder.Errors != null && cancelledOrder.Errors.Count > 0)
                        {
                            TitleWarning = "Failed to Cancel Order";
                            ContentWarning = "Your Order cannot be cancelled. Message: " + string.Join("\r\n", cancelledOrder.Errors);
                            WarningStyle = true;
                            ConfirmationStyle = false;
                            DisplayWarning = true;
                            CommonLabelEnable = true;
                            HtmlEnable = false;
                        }
                        else
                        {
                            TitleWarning = "Success to Cancel Order";
                            ContentWarning = "Your Order has been cancelled.";
                            WarningStyle = true;
                            ConfirmationStyle = false;
                            DisplayWarning = true;
                            CommonLabelEnable = true;
                            HtmlEnable = false;
                        }
                    }

                    // This runs whether cancelling succeeded or not. The checkout view is closed,
                    // and the badge is refreshed from the server so that it reflects whether the
                    // order still exists.
                    CatalogViewModel.Active = true;
                    CheckoutViewModel.Active = false;
                    LowerHeaderText = "";
                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                }
            });
        }

        private void InitializeModels()
        {
            // compose view models
            CatalogViewModel = new CatalogViewModel();
            // The child view models are created before the commands or messages can run, because
            // every handler reaches into them.
            ProductOrderViewModel = new ProductOrderViewModel();
            ShoppingCartViewModel = new ShoppingCartViewModel();
            CheckoutViewModel = new CheckoutViewModel();
            PaymentViewModel = new PaymentViewModel();

            // Settings
            var customerId = 0;
            // CustomerId is only assigned when Settings.UserId parses to a non-zero number.
            // Otherwise it keeps its default of zero until LoadShoppingCart reads the setting
            // again.
            int.TryParse(Settings.UserId, out customerId);
            if (customerId != 0)
            {
                CustomerId = customerId;
            }

            // Starts in the non-payment layout with an 80-unit header. These are the same values
            // every payment outcome restores.
            NonPaymentStage = true;
            HeaderHeight = 80;
        }

        private void InitializeServices()
        {
            _shoppingCartService = new ShoppingCartService();
        }

        /// <summary>
        /// Registers MessagingCenter handlers with this instance as subscriber. Each handler is
        /// keyed by sender type and message name, so only messages from the matching child view
        /// model type reach them. These handlers are how the child views move the flow between
        /// steps.
        /// </summary>
        private void SubscribeMessaging()
        {
            // The catalog sends the selected product id as a string. Here it is wrapped in an Item
            // holding only that Id, and the product page opens without update mode.
            Xamarin.Forms.MessagingCenter.Subscribe<CatalogViewModel, string>(this, "SelectItem", async (sender, arg) =>
              {
                  await LoadProductViewState(new Item()
                  {
                      Id = arg
                  }, false);
              });

            // Sent when the product selection changes. It is ignored when nobody is logged in or
            // no customer id is known, which keeps the Add to Cart state unavailable to anonymous
            // users.
            Xamarin.Forms.MessagingCenter.Subscribe<ProductOrderViewModel, string>(this, "ProductChange", async (sender, arg) =>
            {

                if (!Settings.IsLoggedIn)
                {
                    return;
                }

                if (CustomerId == 0)
                {
                    return;
                }

                if (ProductOrderViewModel.SelectedItem != null)
                {
                    // With a selection, the state becomes OrderViewSelected, which enables Add to
                    // Cart when logged in. Without one, it falls back to OrderView at "$0.00".
                    await SetViewState(OrderViewState.OrderViewSelected);

                    decimal selectedItemTotal = 0M;
                    decimal optionTotal = 0M;

                    if (ProductOrderViewModel.SelectedItem.SelectedCondiment != null && ProductOrderViewModel.SelectedItem.SelectedCondiment.Count > 0)
                    {
                        optionTotal = ProductOrderViewModel.SelectedItem.SelectedCondiment.Sum(x => x.Price);
                    }

                    // Options are added once per unit. For example, quantity 3, price 5.00 and
                    // options 1.00 + 0.50 give 3 × 6.50 = 19.50, shown as "$19.50".
                    selectedItemTotal = ProductOrderViewModel.SelectedItem.Quantity * (ProductOrderViewModel.SelectedItem.Price + optionTotal);

                    LowerHeaderText = "$" + selectedItemTotal.ToString("###,##0.00");
                }
                else
                {
                    await SetViewState(OrderViewState.OrderView);
                    LowerHeaderText = "$0.00";
                }
            });

            // The product view sends an already computed decimal total, which only replaces the
            // header amount.
            Xamarin.Forms.MessagingCenter.Subscribe<ProductOrderViewModel, decimal>(this, "UpdateItemTotal", (sender, arg) =>
            {
                LowerHeaderText = "$" + arg.ToString("###,##0.00");
            });

            // After a row is removed from the cart, the new total is shown. The cart view is
            // rebuilt and re-entered only while ReloadCart is set.
            Xamarin.Forms.MessagingCenter.Subscribe<ShoppingCartViewModel, decimal>(this, "UpdateItemTotalAfterRemoveItem", async (sender, arg) =>
            {
                LowerHeaderText = "$" + arg.ToString("###,##0.00");
                if (ShoppingCartViewModel.ReloadCart)
                    await LoadShoppingCartViewState();
            });

            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentCompleted", (sender, arg) =>
            {
                
            });

            // The payment page reports success here. The flow returns to the menu with the default
            // header, and the badge state is cleared locally before ReloadCartIcon refetches it. A
            // success dialog is then shown using the configured message, or a default text when
            // none is set.
            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentConfirmed", async (sender, arg) =>
            {
                PaymentViewModel.Active = false;
                CatalogViewModel.Active = true;
                TopHeaderText = "Menu";
                LowerHeaderText = "";
                HeaderHeight = 80;
                NonPaymentStage = true;
                HasPendingOrder = false;
                ShowCartIcon = false;
                DisplayBadgeCatalog = false;
                CatalogBadgeText = "";

                var content = !string.IsNullOrEmpty(Settings.PaymentSucceedMessage) ? Settings.PaymentSucceedMessage : "Your payment has completed. Thank You";

                // The message is wrapped in a minimal HTML page with a viewport meta tag, so HTML
                // inside the configured message is rendered as markup by the HTML view.
                HTMLContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body><div style=\"padding:5px !important;\">" + content + "</div></body></html>";

                HtmlEnable = true;
                CommonLabelEnable = false;
                WarningStyle = true;
                TitleWarning = "Payment Completed";
                ContentWarning = content;
                DisplayWarning = true;
                SubTitleWarning = string.Empty;
                SubContentWarning = string.Empty;

                await ReloadCartIcon();
                await LoadCatalogViewState();
            });

            // Opens a cart line for editing. LoadProductViewState runs in update mode so the
            // line's quantity and condiments come back pre-selected. UpdateCartItem is set last,
            // which overrides the OrderViewSelected state set inside LoadProductViewState and
            // gives Next the "Update" label.
            Xamarin.Forms.MessagingCenter.Subscribe<ShoppingCartViewModel, Item>(this, "UpdateCartItem", async (sender, arg) =>
                                                                                 {
                                                                                     if (arg != null)
                                                                                     {
                                                                                         await LoadProductViewState(arg, true);

                                                                                         ProductOrderViewModel.Active = true;
                                                                                         ShoppingCartViewModel.Active = false;
                                                                                         TopHeaderText = "Item Total";

                                                                                         // update item total
                                                                                         var itemTotal = ShoppingCartViewModel.CartItems.Sum(x => x.ItemTotal);
                                                                                         // The header is recomputed as the sum of ItemTotal
                                                                                         // over every row in CartItems. This replaces the
                                                                                         // amount LoadProductViewState just wrote.
                                                                                         LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");

                                                                                         // ReloadCart tells LoadShoppingCartViewState and the
                                                                                         // removal handler to rebuild the cart view the next
                                                                                         // time it is shown.
                                                                                         ShoppingCartViewModel.ReloadCart = true;
                                                                                         await SetViewState(OrderViewState.UpdateCartItem);
                                                                                     }
                                                                                 });

            // When the payment was not completed, every step is deactivated except the catalog.
            // The header and badge are reset, and the flow returns to the menu with no dialog.
            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentNotCompleted", async (sender, arg) =>
                                                                               {
                                                                                   CatalogViewModel.Active = true;
                                                                                   ProductOrderViewModel.Active = false;
                                                                                   ShoppingCartViewModel.Active = false;
                                                                                   CheckoutViewModel.Active = false;
                                                                                   PaymentViewModel.Active = false;
                                                                                   TopHeaderText = "Menu";
                                                                                   LowerHeaderText = "";
                                                                                   HeaderHeight = 80;
                                                                                   NonPaymentStage = true;
                                                                                   HasPendingOrder = false;
                                                                                   ShowCartIcon = false;
                                                                                   DisplayBadgeCatalog = false;
                                                                                   CatalogBadgeText = "";
                                                                                   await ReloadCartIcon();
                                                                                   await LoadCatalogViewState();
                                                                               });

            // When payment is cancelled, the flow returns to checkout rather than the menu. The
            // payment address is cleared, and pickup data is reloaded when a shipping option
            // exists. LoadCheckoutViewState(false, true) is called while the state is still
            // PaymentView, so it reloads the incomplete orders and ends in
            // CheckoutViewOnCancelPayment.
            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentCancelled", async (sender, arg) =>
                                                                            {
                                                                                CatalogViewModel.Active = false;
                                                                                ProductOrderViewModel.Active = false;
                                                                                ShoppingCartViewModel.Active = false;
                                                                                PaymentViewModel.Active = false;
                                                                                CheckoutViewModel.Active = true;
                                                                                TopHeaderText = "Total";
                                                                                HeaderHeight = 80;
                                                                                NonPaymentStage = true;
                                                                                HasPendingOrder = false;
                                                                                ShowCartIcon = false;
                                                                                DisplayBadgeCatalog = false;
                                                                                CatalogBadgeText = "";
                                                                                PaymentViewModel.PaymentUrl = "";
                                                                                await ReloadCartIcon();

                                                                                if (CheckoutViewModel.ShippingOption != null)
                                                                                {
                                                                                    await CheckoutViewModel.SetPickup();
                                                                                }

                                                                                await LoadCheckoutViewState(false, true);
                                                                            });

            // Payment failure follows the success path but with failure texts. The configured
            // failure message is used when present, otherwise a default asking the user to contact
            // the administrator.
            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, Guid>(this, "PaymentFailed", async (sender, arg) =>
                                                                                {
                                                                                    PaymentViewModel.Active = false;
                                                                                    CatalogViewModel.Active = true;
                                                                                    TopHeaderText = "Menu";
                                                                                    LowerHeaderText = "";
                                                                                    HeaderHeight = 80;
                                                                                    NonPaymentStage = true;
                                                                                    HasPendingOrder = false;
                                                                                    ShowCartIcon = false;
                                                                                    DisplayBadgeCatalog = false;
                                                                                    CatalogBadgeText = "";

                                                                                    var content = !string.IsNullOrEmpty(Settings.PaymentFailedMessage) ? Settings.PaymentFailedMessage : "Payment cannot be made, please contact administrator.";

                                                                                    HTMLContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body><div style=\"padding:5px !important;\">" + content + "</div></body></html>";

                                                                                    HtmlEnable = true;
                                                                                    CommonLabelEnable = false;
                                                                                    WarningStyle = true;
                                                                                    TitleWarning = "Payment Failed";
                                                                                    ContentWarning = content;
                                                                                    DisplayWarning = true;
                                                                                    SubTitleWarning = string.Empty;
                                                                                    SubContentWarning = string.Empty;

                                                                                    await ReloadCartIcon();
                                                                                    await LoadCatalogViewState();
                                                                                });

            // The argument tells whether the payment page finished navigating. True hides the
            // loading indicator and false shows it.
            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, bool>(this, "PaymentURLNavigated", (sender, arg) =>
            {
                IsLoading = !arg;
            });

            // The message arrives URL-encoded. It is decoded and then HTML-encoded before going
            // into the HTML body, so any markup in it appears as text. ContentWarning receives the
            // raw message unchanged.
            Xamarin.Forms.MessagingCenter.Subscribe<PaymentViewModel, string>(this, "PaymentFailedWithSpecificMessage", async (sender, message) =>
                                                                              {
                                                                                  PaymentViewModel.Active = false;
                                                                                  CatalogViewModel.Active = true;
                                                                                  TopHeaderText = "Menu";
                                                                                  LowerHeaderText = "";
                                                                                  HeaderHeight = 80;
                                                                                  NonPaymentStage = true;
                                                                                  HasPendingOrder = false;
                                                                                  ShowCartIcon = false;
                                                                                  DisplayBadgeCatalog = false;
                                                                                  CatalogBadgeText = "";
                                                                                  SubTitleWarning = string.Empty;
                                                                                  SubContentWarning = string.Empty;
                                                                                  HTMLContent = "<html><head><meta name=\"viewport\" content=\"initial-scale=1.0\" /></head><body><div style=\"padding:5px !important;\">" + WebUtility.HtmlEncode(WebUtility.UrlDecode(message)) + "</div></body></html>";
                                                                                  HtmlEnable = true;
                                                                                  CommonLabelEnable = false;
                                                                                  WarningStyle = true;
                                                                                  TitleWarning = "Payment Failed";
                                                                                  ContentWarning = message;
                                                                                  DisplayWarning = true;
                                                                                  await ReloadCartIcon();
                                                                                  await LoadCatalogViewState();
                                                                              });
        }

        /// <summary>
        /// Switches to the catalog step. SetViewState applies the catalog button and badge flags
        /// first, and then the child Active flags leave only the catalog active.
        /// </summary>
        public async Task LoadCatalogViewState()
        {
            TopHeaderText = "Menu";
            LowerHeaderText = "";
            await SetViewState(OrderViewState.CatalogView);
            CatalogViewModel.Active = true;
            ProductOrderViewModel.Active = false;
            ShoppingCartViewModel.Active = false;
            CheckoutViewModel.Active = false;
            PaymentViewModel.Active = false;
        }

        /// <summary>
        /// Public entry point that opens a product in add mode, meaning it is not updating an
        /// existing cart line.
        /// </summary>
        public async Task LoadProductView(Item item)
        {
            await LoadProductViewState(item);
        }

        /// <summary>
        /// Builds the product step for one item. It loads all SKUs for the product id, turns each
        /// into a selectable Item with its condiment groups, picks the initial selection, sets the
        /// view state, and computes the header total. With isUpdate, the quantity and condiments of
        /// an existing cart line are restored. A null item shows an alert and leaves the current
        /// step unchanged.
        /// </summary>
        private async Task LoadProductViewState(Item item, bool isUpdate = false)
        {
            if (item == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Catalog", "Invalid item", "OK");
                return;
            }

            var prodId = 0;
            decimal itemTotal = 0;

            // Item.Id is a string. If it cannot be parsed, prodId stays zero, and no SKU is
            // matched as the selected one.
            int.TryParse(item.Id, out prodId);

            var products = await ProductService.Instance.GetProductDetail(prodId);
            // SKUs are sorted by OriginalPrice ascending, so the cheapest appears first. A null
            // result stays null and skips the whole list-building block.
            products = products?.OrderBy(x => x.OriginalPrice).ToList();

            if (products != null && products.Count > 0)
            {
                ProductOrderViewModel.IsMultiSKU = products.Count > 1;

                var items = new ObservableRangeCollection<Item>();
                foreach (var product in products)
                {
                    // In add mode, the SKU whose ID equals the requested id starts selected with
                    // quantity 1. In update mode, it is selected only if the incoming item was
                    // also selected, and it keeps the cart line's quantity when that quantity is
                    // positive.
                    var selected = product.ID == prodId ? true : false;
                    var quantity = 1;

                    if (isUpdate)
                    {
                        if (item.Quantity > 0 && selected)
                        {
                            quantity = item.Quantity;
                        }

                        selected = selected && item.Selected;
                    }

                    var productItem = new Item()
                    {
                        Id = product.ID.ToString(),
                        Text = product.FullDescription,
                        Description = product.Description,
                        Price = product.OriginalPrice,
                        PriceCaption = "$" + product.OriginalPrice.ToString("###,##0.00"),
                        ImageUrl = product.ImageUrl,
                        Selected = selected,
                        Quantity = quantity
                    };

                    // The selected SKU becomes ProductOrderViewModel.SelectedItem and supplies the
                    // product image. itemTotal starts at price × quantity, before options, and is
                    // recomputed below when the incoming item is marked selected.
                    if (productItem.Selected)
                    {
                        itemTotal += productItem.Price * quantity;
                        ProductOrderViewModel.SelectedItem = productItem;
                        ProductOrderViewModel.SelectedProductImageUrl = productItem.ImageUrl;
                    }

                    // Condiment groups are copied into fresh objects, so selection changes on this
                    // screen do not write back to the service data. The group id is stored as a
                    // string on each option so it can be compared with the string ids held by cart
                    // rows.
                    foreach (var cond in product.CondimentGroups)
                    {
                        var condGroup = new CondimentGroup()
                        {
                            CondimentGroupID = cond.CondimentGroupID,
                            ProductId = cond.ProductId,
                            Description = cond.Description,
                            IsMultipleOption = cond.IsMultipleOption
                        };
                        condGroup.Condiments = new List<CondimentItem>();
                        foreach (var condOption in cond.Condiments)
                        {
                            var selectedCond = false;
                            if (isUpdate)
                            {
                                // In update mode, an option is pre-selected when the cart line has
                                // a condiment with the same group id and a description that
                                // matches ignoring case.
                                selectedCond = item.SelectedCondiment.FirstOrDefault(x => x.CondimentGroupId == cond.CondimentGroupID.ToString() && x.Description.ToLower() == condOption.Description.ToLower()) != null;
                            }

                            condGroup.Condiments.Add(new CondimentItem()
                            {
                                CondimentGroupId = cond.CondimentGroupID.ToString(),
                                CondimentID = condOption.CondimentID,
                                Description = condOption.Description,
                                UID = condOption.UID,
                                IsChargeable = condOption.IsChargeable,
                                PLUID = condOption.PLUID,
                                Price = condOption.Price,
                                Selected = selectedCond
                            });
                        }

                        productItem.CondimentGroups.Add(condGroup);
                    }

                    items.Add(productItem);
                }

                // Every SKU row is given 50 units of height. For example, three SKUs give a list
                // height of 150.
                ProductOrderViewModel.ProductListHeight = double.Parse(items.Count.ToString()) * 50;

                ProductOrderViewModel.Items.Clear();

                ProductOrderViewModel.Items.AddRange(items);

                // The product image area is hidden only when every SKU's image URL contains
                // "default-image". One real image is enough to show it.
                var defaultImageProducts = products.Where(x => x.ImageUrl.Contains("default-image")).ToList();
                ProductOrderViewModel.IsProductImageVisible = defaultImageProducts.Count == products.Count ? false : true;
            }

            // If the list controls already exist, they are re-initialised with the new items. The
            // first time, the lists are not yet loaded and this is skipped.
            if (ProductOrderViewModel.ProductListView != null)
            {
                ProductOrderViewModel.ProductListView.SelectedItem = item;
                ProductOrderViewModel.OnListViewLoaded(ProductOrderViewModel.ProductListView);
            }

            if(ProductOrderViewModel.CondimentListView != null)
            {
                ProductOrderViewModel.OnCondimentListViewLoaded(ProductOrderViewModel.CondimentListView);
            }

            // Update mode always enters OrderViewSelected so Next stays available. In add mode,
            // OrderViewSelected requires one of the loaded SKUs to be selected.
            if (ProductOrderViewModel.Items.Any(x => x.Selected) || isUpdate)
            {
                await SetViewState(OrderViewState.OrderViewSelected);
            }
            else
            {
                await SetViewState(OrderViewState.OrderView);
            }

            var optionTotal = 0M;

            // For a selected incoming item, the total is recomputed from its own price, quantity
            // and selected condiments, each condiment counted per unit. For example, 2 × 8.00 plus
            // 2 × 1.25 gives 18.50.
            if (item.Selected)
            {
                foreach (var cond in item.SelectedCondiment)
                {
                    optionTotal += decimal.Parse(item.Quantity.ToString()) * cond.Price;
                }

                itemTotal = decimal.Parse(item.Quantity.ToString()) * item.Price + optionTotal;
            }

            TopHeaderText = "Item Total";
            LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");
            CatalogViewModel.Active = false;
            ProductOrderViewModel.Active = true;
            ShoppingCartViewModel.Active = false;
            CheckoutViewModel.Active = false;
            PaymentViewModel.Active = false;

            // Finds the page currently shown in the NavigationPage. If it is the order page, its
            // view model's loading indicator is cleared, which may be this same instance.
            var currentPage = ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
            var orderPageInstance = currentPage as talreZa.Commerce.Mobile.App.Views.OrderPage;
            var viewModel = (OrderViewModel)orderPageInstance?.BindingContext;
            if (viewModel != null)
            {
                viewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Handles the back or cancel action according to the current step. In the catalog it goes
        /// home. From the product step it drops the selection and returns to the catalog. From the
        /// cart it goes to the catalog, and from checkout it goes back to the cart. In PaymentView
        /// there is no case, so Prev does nothing.
        /// </summary>
        private async Task ExecutePrevCommand()
        {
            switch (OrderViewState)
            {
                case OrderViewState.CatalogView:
                    await NavigateToHome();

                    break;

                case OrderViewState.OrderView:
                case OrderViewState.OrderViewSelected:
                    ProductOrderViewModel.SelectedItem = null;
                    await ReloadCartIcon();
                    await LoadCatalogViewState();

                    break;

                case OrderViewState.CartView:
                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                    break;

                case OrderViewState.CheckoutView:
                    // Only plain checkout, reached from the cart, goes back to the cart. The
                    // pending-order checkout variants ask about cancelling the order instead.
                    await LoadShoppingCartViewState();
                    break;

                case OrderViewState.CheckoutViewOnCancelPayment:
                case OrderViewState.CheckoutViewOnPendingOrder:
                    TitleWarning = "Cancel Order";
                    ContentWarning = "Are you sure you want to cancel your order?";
                    WarningStyle = false;
                    ConfirmationStyle = true;
                    DisplayWarning = true;
                    CommonLabelEnable = true;
                    HtmlEnable = false;
                    // Marks the dialog as a cancel-order confirmation. ConfirmationYes only calls
                    // CancelOrder when it receives this exact text.
                    CommandParam = "CancelOrder";
                    SubTitleWarning = string.Empty;
                    SubContentWarning = string.Empty;

                    break;

                case OrderViewState.UpdateCartItem:
                    // Leaving the edit screen of a cart line asks for confirmation first.
                    // ConfirmRemoveCartItem then returns to the catalog.
                    DisplayRemoveCartItemConfirmation = true;

                    break;
            }
        }

        /// <summary>
        /// Handles the forward action according to the current step. From a product it validates
        /// and adds to the cart, from the cart it checks out, and from checkout it submits the
        /// order and opens payment. Every branch first requires Settings.IsLoggedIn, and it does
        /// nothing in the catalog and in the unselected product view.
        /// </summary>
        private async Task ExecuteNextCommand()
        {
            switch (OrderViewState)
            {
                case OrderViewState.OrderViewSelected:
                case OrderViewState.UpdateCartItem:
                    IsLoading = true;
                    if (!Settings.IsLoggedIn)
                    {
                        return;
                    }

                    if (ProductOrderViewModel.SelectedItem != null)
                    {
                        // check condiments
                        var canAdd = true;
                        // Groups without IsMultipleOption are treated as requiring a choice. Each
                        // one needs at least one selected condiment whose CondimentGroupId equals
                        // the group id as a string.
                        var requiredCondimentGroups = ProductOrderViewModel.SelectedItem.CondimentGroups.Where(x => !x.IsMultipleOption);

                        if (requiredCondimentGroups != null)
                        {
                            var requiredCondimentGroupsNeeded = "";
                            var selectedCondiments = ProductOrderViewModel.SelectedItem.SelectedCondiment;

                            foreach (var cg in requiredCondimentGroups)
                            {
                                // Each missing group is added as a "- " line. For example, missing
                                // "Size" and "Sauce" give "- Size", a newline, then "- Sauce".
                                if (!selectedCondiments.Any(x => x.CondimentGroupId == cg.CondimentGroupID.ToString()))
                                {
                                    if (!string.IsNullOrEmpty(requiredCondimentGroupsNeeded))
                                    {
                                        requiredCondimentGroupsNeeded += Environment.NewLine;
                                    }

                                    requiredCondimentGroupsNeeded += "- " + cg.Description;
                                }
                            }

                            // The dialog texts are filled even when nothing is missing. They are
                            // shown only when canAdd is false, which happens when at least one
                            // required group is missing.
                            canAdd = string.IsNullOrEmpty(requiredCondimentGroupsNeeded);

                            TitleWarning = "Cannot add item to the cart";
                            WarningStyle = true;
                            ConfirmationStyle = false;
                            ContentWarning = "Please make a selection from the following options: " + Environment.NewLine;
                            SubContentWarning = requiredCondimentGroupsNeeded;
                            CommonLabelEnable = true;
                            HtmlEnable = false;
                        }

                        if (!canAdd)
                        {
                            DisplayWarning = true;
                            IsLoading = false;
                            return;
                        }

                        // AddToCart posts the line and reloads the cart rows. The cart step is
                        // then shown with totals computed from those rows.
                        await AddToCart();

                        await LoadShoppingCartViewState();
                    }
                    IsLoading = false;
                    break;

                case OrderViewState.CartView:
                    if (!Settings.IsLoggedIn)
                    {
                        return;
                    }

                    // Checkout returns the shipping option the checkout step needs. Forbidden
                    // forces logout. A null response or a missing shipping option shows an error
                    // and stays on the cart.
                    var response = await _shoppingCartService.Checkout(CustomerId);

                    if (response != null && response.StatusCode == StatusCode.Forbidden)
                    {
                        await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                        await SettingsService.Instance.HandleForceLogout();
                        await NavigateToHome(true);
                        return;
                    }
                    else if (response != null && response.ShippingOption != null)
                    {
                        CheckoutViewModel.ShippingOption = response.ShippingOption;

                        await LoadCheckoutViewState();
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Failed to Checkout", "Cannot checkout the item. Please contact the store.", "OK");
                        return;
                    }

                    break;

                case OrderViewState.CheckoutView:
                case OrderViewState.CheckoutViewOnCancelPayment:
                case OrderViewState.CheckoutViewOnPendingOrder:
                    if (!Settings.IsLoggedIn)
                    {
                        return;
                    }

                    // IsOrderSubmitted is set before the request so that a reload during
                    // submission will not call Checkout again.
                    IsLoading = true;
                    LoadingText = "Processing Order.\r\nPlease Wait.";
                    IsOrderSubmitted = true;

                    // IsBusy blocks a second submission while one is running. It is reset at the
                    // end of this block whatever the server answered.
                    if (!IsBusy)
                    {
                        IsBusy = true;

                        // With no cart rows but a known Order, the pending order is resubmitted by
                        // its OrderGuid. Otherwise a new order is created from the cart with the
                        // chosen shipping option and recurring setting.
                        if ((this.ShoppingCartViewModel.CartItems == null || this.ShoppingCartViewModel.CartItems.Count == 0) && Order != null)
                        {
                            var proceedResult = await _shoppingCartService.ProceedIncompleteOrder(Order.OrderGuid, CheckoutViewModel.ShippingOption, CustomerId);

                            if (proceedResult != null)
                            {
                                if (proceedResult.Data != null)
                                {
                                    // The incomplete-order call reports success as a boolean in
                                    // the first data entry. False, or an empty list, only clears
                                    // the loading flags and stays on checkout.
                                    if (proceedResult.Data.Count > 0 && proceedResult.Data[0])
                                    {
                                        PaymentViewModel.OrderGuid = Order.OrderGuid;
                                        CheckoutViewModel.ShippingOption = Order.ShippingOption;
                                        // The payment page address is built from
                                        // App.BaseAPIServiceUrl and the order's GUID, marked for
                                        // the mobile app. PaymentViewModel loads this address.
                                        PaymentViewModel.PaymentUrl = string.Format("{0}/Plugins/eWayRapid/Payment?id={1}&isMobileApp=true", App.BaseAPIServiceUrl, Order.OrderGuid);

                                        CatalogViewModel.Active = false;
                                        ProductOrderViewModel.Active = false;
                                        ShoppingCartViewModel.Active = false;
                                        CheckoutViewModel.Active = false;
                                        PaymentViewModel.Active = true;
                                        NonPaymentStage = false;
                                        // A header height of zero and NonPaymentStage false give
                                        // the payment page the full screen.
                                        HeaderHeight = 0;
                                        await SetViewState(OrderViewState.PaymentView);
                                    }
                                    else
                                    {
                                        IsLoading = false;
                                        IsBusy = false;
                                    }
                                }
                                else
                                {
                                    IsLoading = false;
                                    IsBusy = false;
                                    // With no data, ResultStatus decides what happens. Forbidden
                                    // logs out, Warning shows its message and returns to the
                                    // catalog, and any other status shows its message only if one
                                    // is set.
                                    if (proceedResult.ResultStatus != null)
                                    {
                                        if (proceedResult.ResultStatus.StatusCode == StatusCode.Forbidden)
                                        {
                                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                                            await SettingsService.Instance.HandleForceLogout();
                                            await NavigateToHome(true);
                                            return;
                                        }
                                        else if (proceedResult.ResultStatus.StatusCode == StatusCode.Warning)
                                        {
                                            var responseMessage = proceedResult.ResultStatus.Message;
                                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Proceed Order", responseMessage, "OK");

                                            await ReloadCartIcon();
                                            await LoadCatalogViewState();

                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(proceedResult.ResultStatus.Message))
                                            {
                                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Proceed Order", proceedResult.ResultStatus.Message, "OK");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A successful new order becomes Order, so a later cancel or resubmit
                            // can use its OrderGuid. The local cart rows are then cleared, because
                            // the server has turned the cart into this order.
                            var proceedOrderResult = await _shoppingCartService.ProceedOrder(CustomerId, CheckoutViewModel.ShippingOption, CheckoutViewModel.RecurringOrder);

                            if (proceedOrderResult != null)
                            {
                                if (proceedOrderResult.Data != null)
                                {
                                    if (proceedOrderResult.Data.Count > 0)
                                    {
                                        var result = proceedOrderResult.Data[0];
                                        Order = result;

                                        // clear items
                                        this.ShoppingCartViewModel.CartItems.Clear();

                                        PaymentViewModel.OrderGuid = result.OrderGuid;
                                        PaymentViewModel.PaymentUrl = string.Format("{0}/Plugins/eWayRapid/Payment?id={1}&isMobileApp=true", App.BaseAPIServiceUrl, result.OrderGuid);

                                        CatalogViewModel.Active = false;
                                        ProductOrderViewModel.Active = false;
                                        ShoppingCartViewModel.Active = false;
                                        CheckoutViewModel.Active = false;
                                        PaymentViewModel.Active = true;
                                        NonPaymentStage = false;
                                        HeaderHeight = 0;

                                        await SetViewState(OrderViewState.PaymentView);
                                    }
                                    else
                                    {
                                        IsLoading = false;
                                    }
                                }
                                else
                                {
                                    IsLoading = false;
                                    IsBusy = false;
                                    if (proceedOrderResult.ResultStatus != null)
                                    {
                                        if (proceedOrderResult.ResultStatus.StatusCode == StatusCode.Forbidden)
                                        {
                                            await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                                            await SettingsService.Instance.HandleForceLogout();
                                            await NavigateToHome(true);
                                            return;
                                        }
                                        else if (proceedOrderResult.ResultStatus.StatusCode == StatusCode.Warning)
                                        {
                                            var responseMessage = proceedOrderResult.ResultStatus.Message;
                                            await Application.Current.MainPage.DisplayAlert("Proceed Order", responseMessage, "OK");

                                            // When the server's warning text is "cart is empty",
                                            // ignoring case, the local rows are cleared too. This
                                            // keeps this view model in line with the server before
                                            // the badge is reloaded.
                                            if (responseMessage.ToLower() == "cart is empty")
                                            {
                                                this.ShoppingCartViewModel.CartItems.Clear();
                                            }

                                            await ReloadCartIcon();
                                            await LoadCatalogViewState();

                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(proceedOrderResult.ResultStatus.Message))
                                            {
                                                await Application.Current.MainPage.DisplayAlert("Placing Order", proceedOrderResult.ResultStatus.Message, "OK");
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        IsBusy = false;
                    }

                    break;
                case OrderViewState.CatalogView:
                    break;
                case OrderViewState.OrderView:
                    break;
            }
        }

        /// <summary>
        /// Opens whatever is pending from the cart icon. A cart takes priority and opens the cart
        /// step. Otherwise a pending Order opens checkout in pending-order mode using its stored
        /// shipping option. Without a shipping option it shows an error and returns early. The
        /// indicator is cleared after a 300 ms pause.
        /// </summary>
        private async Task ExecuteLoadOrderCommand()
        {
            IsLoading = true;
            if (Cart != null)
            {
                TopHeaderText = "Total";
                LowerHeaderText = CartTotal;
                await LoadShoppingCartViewState();
            }
            else if (Order != null)
            {
                TopHeaderText = "Total";
                LowerHeaderText = IncompleteOrderTotal;

                PrevCommandText = "Menu";

                CheckoutViewModel.ShippingOption = Order.ShippingOption;

                if (Order.ShippingOption != null)
                {
                    await LoadCheckoutViewState(false);
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Failed to Checkout", "Cannot checkout the item. Please contact the store.", "OK");
                    return;
                }
            }
            Thread.Sleep(300);
            IsLoading = false;
        }

        /// <summary>
        /// OrderViewState is stored first, because SetViewStateSafe and the later command handlers
        /// read it. Applying the matching UI flags is then dispatched to the main thread.
        /// </summary>
        public async Task SetViewState(OrderViewState orderViewState)
        {
            this.OrderViewState = orderViewState;
            await Device.InvokeOnMainThreadAsync(SetViewStateSafe);
        }

        /// <summary>
        /// Sets the button texts, stage flags, badge and menu visibility for the current
        /// OrderViewState. The switch runs inside Task.Run, so the setters execute on a thread-pool
        /// thread. The Thread.Sleep calls in the cart and checkout cases hold that thread for 200
        /// or 300 ms between hiding the other menu entries and showing the new ones. PaymentView
        /// has no case and leaves the flags unchanged.
        /// </summary>
        private async Task SetViewStateSafe()
        {
            await Task.Run(() =>
            {
                switch (OrderViewState)
                {
                    case OrderViewState.CatalogView:
                        PrevCommandText = "Home";
                        NextCommandText = "";
                        CatalogStage = true;
                        OrderStage = false;
                        CartStage = false;
                        CheckoutStage = false;

                        // The badge appears only while the store is open. A cart gives a teal
                        // badge with the cart line count, and only pending orders give an orange
                        // badge with the order count. With neither, the badge is hidden.
                        if (HasShoppingCart)
                        {
                            OrderTotalText = CartTotal;
                            ShowCartIcon = !Settings.StoreClosed;
                            DisplayBadgeCatalog = !Settings.StoreClosed;
                            CatalogBadgeText = NumberOfCartItems;
                            CatalogBadgeColor = Color.Teal;
                        }
                        else if (HasPendingOrder)
                        {
                            OrderTotalText = IncompleteOrderTotal;
                            ShowCartIcon = !Settings.StoreClosed;
                            DisplayBadgeCatalog = !Settings.StoreClosed;
                            CatalogBadgeText = NumberOfIncompleteOrders;
                            CatalogBadgeColor = Color.Orange;
                        }
                        else
                        {
                            DisplayBadgeCatalog = false;
                        }

                        AllowPrevCommand = true;
                        AllowNextCommand = false;

                        //menus
                        IsMenuVisible = false;
                        IsCancelVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;
                        IsHomeVisible = AllowPrevCommand;
                        break;
                    case OrderViewState.OrderView:
                        PrevCommandText = "Cancel";
                        NextCommandText = "";
                        CatalogStage = false;
                        OrderStage = true;
                        CartStage = false;
                        CheckoutStage = false;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;

                        AllowPrevCommand = true;
                        AllowNextCommand = false;

                        //menus
                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;
                        IsCancelVisible = AllowPrevCommand;
                        break;
                    case OrderViewState.OrderViewSelected:
                        PrevCommandText = "Cancel";
                        // Add to Cart is offered only to a logged-in user. A guest gets an empty
                        // label and AllowNextCommand false, so the add menu entry stays hidden.
                        NextCommandText = Settings.IsLoggedIn ? "Add to Cart" : "";
                        CatalogStage = false;
                        OrderStage = true;
                        CartStage = false;
                        CheckoutStage = false;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;

                        AllowPrevCommand = true;
                        AllowNextCommand = Settings.IsLoggedIn ? true : false;

                        //menus
                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;
                        IsCancelVisible = AllowPrevCommand;
                        IsAddToCartVisible = AllowNextCommand;
                        break;
                    case OrderViewState.CartView:
                        PrevCommandText = "Menu";
                        NextCommandText = "Checkout";
                        CatalogStage = false;
                        OrderStage = false;
                        CartStage = true;
                        CheckoutStage = false;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;

                        AllowPrevCommand = true;
                        AllowNextCommand = true;

                        //menus
                        IsHomeVisible = false;
                        IsCancelVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false;
                        IsPaymentVisible = false;

                        // The cart and checkout cases hide the other entries, wait, and then show
                        // their own. The pending-order checkout case shows its entries without
                        // waiting.
                        Thread.Sleep(200);

                        IsMenuVisible = AllowPrevCommand;
                        IsCheckoutVisible = AllowNextCommand;
                        break;
                    case OrderViewState.CheckoutView:
                        PrevCommandText = "Cart";
                        NextCommandText = "Payment";
                        CatalogStage = false;
                        OrderStage = false;
                        CartStage = false;
                        CheckoutStage = true;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;

                        AllowPrevCommand = true;
                        AllowNextCommand = true;

                        //menus
                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCancelVisible = false;
                        IsAddToCartVisible = false;
                        IsCheckoutVisible = false;

                        Thread.Sleep(300);

                        IsCartVisible = AllowPrevCommand;
                        IsPaymentVisible = AllowNextCommand;
                        break;
                    case OrderViewState.CheckoutViewOnCancelPayment:
                    case OrderViewState.CheckoutViewOnPendingOrder:
                        PrevCommandText = "Cancel";
                        NextCommandText = "Payment";
                        CatalogStage = false;
                        OrderStage = false;
                        CartStage = false;
                        CheckoutStage = true;
                        ShowCartIcon = false;
                        DisplayBadgeCatalog = false;

                        AllowPrevCommand = true;
                        AllowNextCommand = true;

                        //menus
                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsAddToCartVisible = false;
                        IsCheckoutVisible = false;
                        IsCancelVisible = AllowPrevCommand;
                        IsPaymentVisible = AllowNextCommand;
                        break;
                    case OrderViewState.UpdateCartItem:
                        PrevCommandText = "Cancel";
                        NextCommandText = Settings.IsLoggedIn ? "Update" : "";
                        CatalogStage = false;
                        OrderStage = true;
                        CartStage = false;
                        CheckoutStage = false;
                        // On the edit screen of a cart line, the cart icon stays visible while a
                        // cart or pending order exists, unlike the other product states.
                        ShowCartIcon = HasShoppingCart || HasPendingOrder;
                        DisplayBadgeCatalog = false;

                        AllowPrevCommand = true;
                        AllowNextCommand = Settings.IsLoggedIn ? true : false;

                        //menus
                        IsHomeVisible = false;
                        IsMenuVisible = false;
                        IsCartVisible = false;
                        IsCheckoutVisible = false;
                        IsPaymentVisible = false;
                        IsCancelVisible = AllowPrevCommand;
                        IsAddToCartVisible = AllowNextCommand;
                        break;
                }
            });
        }

        private async Task AddToCart()
        {
            IsLoading = true;
            try
            {
                // Looks for an existing cart row with the same product id. If that row's condiment
                // set differs from the new selection, it is treated as no match.
                var existingProduct = ShoppingCartViewModel.CartItems.Where(c => c.ProductId == this.ProductOrderViewModel.SelectedItem.Id).FirstOrDefault();

                if (existingProduct != null)
                {
                    var matchingCondimentCount = 0;

                    foreach (var cond in existingProduct.Condiments)
                    {
                        if (this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Any(x => x.CondimentGroupId == cond.CondimentGroupId && x.CondimentID == cond.CondimentID))
                        {
                            matchingCondimentCount++;
                        }
                    }

                    // The two sets match only when they have the same size and every existing
                    // condiment is found in the selection by group and condiment id. For example,
                    // existing {G1:C1, G2:C5} against a selection of {G1:C1} differ in count, so a
                    // new line is posted.
                    if (((existingProduct.Condiments.Count != this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Count) || matchingCondimentCount != existingProduct.Condiments.Count))
                    {
                        existingProduct = null;
                    }
                }

                // When a matching row exists, no request is sent and the cart is left unchanged.
                if (existingProduct == null)
                {
                    var newCartItem = new CartItemModel()
                    {
                        ProductId = this.ProductOrderViewModel.SelectedItem.Id,
                        Quantity = this.ProductOrderViewModel.SelectedItem.Quantity,
                        CustomerId = CustomerId,
                    };

                    if (this.ProductOrderViewModel.SelectedItem.SelectedCondiment.Count > 0)
                    {
                        foreach (var cond in this.ProductOrderViewModel.SelectedItem.SelectedCondiment)
                        {
                            newCartItem.Condiments.Add(new CondimentItemModel()
                            {
                                UID = cond.UID,
                                CondimentID = cond.CondimentID,
                                Description = cond.Description,
                                PLUID = cond.PLUID,
                                Price = cond.Price,
                                CondimentGroupId = cond.CondimentGroupId,
                            });
                        }

                    }

                    // The service receives only product, quantity, customer and condiments; prices
                    // are sent per condiment. Forbidden logs out. Any other non-null response
                    // triggers LoadShoppingCart so the rows match the server.
                    var response = await _shoppingCartService.AddProductToCart(newCartItem);

                    if (response != null)
                    {
                        if (response.StatusCode == StatusCode.Forbidden)
                        {
                            await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                            await SettingsService.Instance.HandleForceLogout();
                            await NavigateToHome(true);
                            IsLoading = false;
                            return;
                        }
                        
                        await LoadShoppingCart();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the lookup or the request ends in this alert. IsLoading is
                // cleared afterwards either way.
                await Application.Current.MainPage.DisplayAlert("Add to Cart", "Failed to add item to cart. Exception Occurred", "OK");
            }
            IsLoading = false;
        }
        /// <summary>
        /// Refreshes cart and pending-order state from the server. It writes either to the
        /// OrderViewModel bound to the page registered as "OrderPage", which may not be this
        /// instance, or, with updateHomePage, to the home MainTabbedPage. A cart with items takes
        /// priority. Otherwise incomplete orders are loaded. IsBusy is held for the duration.
        /// </summary>
        public async Task ReloadCartIcon(bool updateHomePage = false)
        {
            IsBusy = true;

            ContentPage orderPage = null;
            ContentPage homePage = null;

            // Pages are looked up in the App.PageContents registry by key. An unregistered page
            // stays null, and the branches that guard on it skip their update.
            if (App.PageContents.ContainsKey("OrderPage"))
            {
                orderPage = App.PageContents["OrderPage"];
            }

            if (App.PageContents.ContainsKey("MainPage"))
            {
                homePage = App.PageContents["MainPage"];
            }

            var service = DependencyService.Resolve<ShoppingCartService>();

            var customerId = 0;
            int.TryParse(Settings.UserId, out customerId);

            // With no parsable user id, the order page's cart state is reset before the request.
            // The server is still queried with customer id zero afterwards.
            if (customerId == 0)
            {
                ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = false;
                ((OrderViewModel)orderPage.BindingContext).Cart = null;
                ((OrderViewModel)orderPage.BindingContext).CartTotal = string.Empty;
                ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = string.Empty;
                ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = false;
            }

            var cart = await service.GetShoppingCart(customerId);

            // Forbidden from the cart request ends the session: an alert, forced logout,
            // navigation home, and IsBusy cleared before returning.
            if (cart != null && cart.StatusCode == StatusCode.Forbidden)
            {
                await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                await SettingsService.Instance.HandleForceLogout();
                await NavigateToHome(true);
                IsBusy = false;
                return;
            }
            else if (cart != null && cart.ShoppingCartItems != null && cart.ShoppingCartItems.Count > 0)
            {
                // A cart with items fills the order page's cart fields when updating the order
                // page, or is passed to the home page when updateHomePage is set. One call never
                // updates both.
                if (orderPage != null && !updateHomePage)
                {
                    ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = true;
                    ((OrderViewModel)orderPage.BindingContext).Cart = cart;
                    ((OrderViewModel)orderPage.BindingContext).CartTotal = cart.Total;
                    ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = cart.ShoppingCartItems.Count.ToString();
                    ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = true;
                }

                if (homePage != null && updateHomePage)
                {
                    await ((MainTabbedPage)homePage).SetShoppingCart(cart);
                }
            }
            else
            {
                // With no cart items, the first incomplete order drives the pending-order badge.
                // NumberOfIncompleteOrders holds the number of orders returned.
                var orders = await service.GetIncompleteOrders(customerId);

                if (orders != null && orders.Count > 0)
                {
                    // Any order in the list carrying Forbidden ends the session, and no order
                    // field is written.
                    if (orders.Any(x => x.StatusCode == StatusCode.Forbidden))
                    {
                        await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                        await SettingsService.Instance.HandleForceLogout();
                        await NavigateToHome(true);
                    }
                    else
                    {
                        // Only the first order in the returned list becomes Order. Its total is
                        // copied only when SummaryTotal is present; otherwise the earlier
                        // IncompleteOrderTotal stays.
                        var order = orders[0];

                        if (orderPage != null && !updateHomePage)
                        {
                            ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = false;
                            ((OrderViewModel)orderPage.BindingContext).Cart = null;
                            ((OrderViewModel)orderPage.BindingContext).CartTotal = "$0.00";
                            ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = "";

                            if (order.SummaryTotal != null)
                            {
                                ((OrderViewModel)orderPage.BindingContext).IncompleteOrderTotal = order.SummaryTotal.OrderTotal;
                            }
                            ((OrderViewModel)orderPage.BindingContext).Order = order;
                            ((OrderViewModel)orderPage.BindingContext).HasPendingOrder = true;
                            ((OrderViewModel)orderPage.BindingContext).NumberOfIncompleteOrders = orders.Count.ToString();
                            ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = true;
                        }
                    }
                }
                else
                {
                    ((OrderViewModel)orderPage.BindingContext).HasShoppingCart = false;
                    ((OrderViewModel)orderPage.BindingContext).Cart = null;
                    ((OrderViewModel)orderPage.BindingContext).CartTotal = "$0.00";
                    ((OrderViewModel)orderPage.BindingContext).NumberOfCartItems = "0";

                    ((OrderViewModel)orderPage.BindingContext).IncompleteOrderTotal = "$0.00";
                    ((OrderViewModel)orderPage.BindingContext).Order = null;
                    ((OrderViewModel)orderPage.BindingContext).HasPendingOrder = false;
                    ((OrderViewModel)orderPage.BindingContext).NumberOfIncompleteOrders = "0";
                    ((OrderViewModel)orderPage.BindingContext).ShowCartIcon = false;
                }

                // The home page receives the incomplete-order list as returned, which may be null
                // or empty, so it can clear its own display.
                if (homePage != null && updateHomePage)
                {
                    await ((MainTabbedPage)homePage).SetPendingOrders(orders);
                }
            }

            IsBusy = false;
        }
        /// <summary>
        /// Rebuilds the screen for a given state, for example when the order page appears again.
        /// Most states refresh the badge and reload the step. Checkout re-runs Checkout unless an
        /// order was already submitted, and payment returns to the menu. Checkout and payment need
        /// a logged-in user and fall back to the catalog otherwise.
        /// </summary>
        public async Task ReloadOrderPage(OrderViewState orderViewState)
        {
            switch (orderViewState)
            {
                case OrderViewState.CatalogView:
                    IsOrderSubmitted = false;

                    await ReloadCartIcon();
                    await LoadCatalogViewState();

                    break;

                case OrderViewState.OrderView:
                case OrderViewState.OrderViewSelected:
                    IsOrderSubmitted = false;
                    // The product step is rebuilt from the current selection in add mode. A null
                    // selection shows the "Invalid item" alert and leaves the screen as it was.
                    await LoadProductViewState(ProductOrderViewModel.SelectedItem, false);

                    break;

                case OrderViewState.CartView:
                    IsOrderSubmitted = false;
                    await ReloadCartIcon();
                    await LoadShoppingCart();
                    await LoadShoppingCartViewState();
                    break;

                case OrderViewState.CheckoutView:
                    if (!Settings.IsLoggedIn)
                    {
                        IsOrderSubmitted = false;
                        await LoadCatalogViewState();
                        return;
                    }

                    // Before submission, the server is asked again for the shipping option. After
                    // submission the order has already moved on, so the flow returns to the
                    // catalog instead.
                    if (!IsOrderSubmitted)
                    {
                        var response = await _shoppingCartService.Checkout(CustomerId);

                        if (response != null && response.StatusCode == StatusCode.Forbidden)
                        {
                            await Application.Current.MainPage.DisplayAlert("Login Required", "Your session has expired. Please re-login.", "OK");
                            await SettingsService.Instance.HandleForceLogout();
                            await NavigateToHome(true);
                            return;
                        }
                        else if (response != null && response.ShippingOption != null)
                        {
                            CheckoutViewModel.ShippingOption = response.ShippingOption;

                            await LoadCheckoutViewState();
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Failed to Checkout", "Cannot checkout the item. Please contact the store.", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await ReloadCartIcon();
                        await LoadCatalogViewState();
                    }

                    break;

                // Coming back to the payment state, for example after leaving the payment page,
                // drops the payment step and returns to the menu. It uses the same resets as a
                // confirmed payment but shows no dialog.
                case OrderViewState.PaymentView:
                    if (!Settings.IsLoggedIn)
                    {
                        await LoadCatalogViewState();
                        return;
                    }

                    IsOrderSubmitted = false;
                    PaymentViewModel.Active = false;
                    TopHeaderText = "Menu";
                    LowerHeaderText = "";
                    HeaderHeight = 80;
                    NonPaymentStage = true;
                    HasPendingOrder = false;
                    ShowCartIcon = false;
                    DisplayBadgeCatalog = false;
                    CatalogBadgeText = "";
                    await ReloadCartIcon();
                    await LoadCatalogViewState();
                    break;
            }
        }

        /// <summary>
        /// Shows the cart step. When ReloadCart is set, it first rebuilds the cart view. It then
        /// totals the rows per distinct line ID, shows that total, and activates only the cart view
        /// model.
        /// </summary>
        private async Task LoadShoppingCartViewState()
        {
            decimal itemTotal = 0;
            // A new ShoppingCartView is created and loaded only when a host view exists and
            // ReloadCart is set. Otherwise the existing cart view is kept.
            if (CartView != null && ShoppingCartViewModel.ReloadCart)
            {
                var contentCart = new ShoppingCartView();
                contentCart.BindingContext = ShoppingCartViewModel;
                await contentCart.LoadCart();

                CartView.Content = contentCart;
            }

            var tmpProducts = new List<string>();

            foreach (var item in ShoppingCartViewModel.CartItems)
            {

                // Each line ID is counted once even though it may have several condiment rows. The
                // first row supplies quantity and price, and all of that ID's rows supply
                // condiment prices.
                if (!tmpProducts.Any(x => x == item.ID.ToString()))
                {
                    decimal itemCondimentTotal = 0;
                    var tmpItems = ShoppingCartViewModel.CartItems.Where(x => x.ID == item.ID).ToList();
                    if (tmpItems != null && tmpItems.Count > 0)
                    {
                        foreach (var tmpItem in tmpItems)
                        {
                            if (!string.IsNullOrEmpty(tmpItem.CondimentName) && !string.IsNullOrEmpty(tmpItem.CondimentPrice))
                            {
                                decimal itemCondiment = 0;
                                // The unit condiment price is read back from the CondimentPrice
                                // text by trimming "$". Text that does not parse counts as zero.
                                decimal.TryParse(tmpItem.CondimentPrice.Trim('$'), out itemCondiment);

                                itemCondimentTotal += itemCondiment;
                            }
                        }
                    }

                    // Worked example: one line with quantity 2, price 10.00 and condiment rows at
                    // $1.50 and $0.00 gives 2 × (10.00 + 1.50) = 23.00. This matches the ItemTotal
                    // set in LoadShoppingCart.
                    itemTotal += ((decimal)item.Quantity * (item.Price + itemCondimentTotal)); //update with condiment
                    tmpProducts.Add(item.ID.ToString());
                }
            }

            TopHeaderText = "Total";
            LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");

            // The view state is set before the Active flags switch, so the cart buttons are in
            // place when the cart view becomes active.
            await SetViewState(OrderViewState.CartView);

            CatalogViewModel.Active = false;
            ProductOrderViewModel.Active = false;
            CheckoutViewModel.Active = false;
            PaymentViewModel.Active = false;
            ShoppingCartViewModel.Active = true;
        }

        /// <summary>
        /// Shows the checkout step in one of three states. With cartEnabled it is the plain
        /// CheckoutView, totalled from the cart rows or the pending order. Coming from payment it
        /// is CheckoutViewOnCancelPayment, after reloading incomplete orders. Otherwise it is
        /// CheckoutViewOnPendingOrder. A failure while loading pickup data shows an alert and
        /// leaves the step unchanged.
        /// </summary>
        private async Task LoadCheckoutViewState(bool cartEnabled = true, bool isCancelPayment = false)
        {
            if (CheckoutViewModel.ShippingOption != null)
            {
                try
                {
                    // Pickup places and times must load before PreviousDateSelected is copied from
                    // the shipping option's PickupDate. An exception from either call stops the
                    // step.
                    await CheckoutViewModel.SetPickup();
                    await CheckoutViewModel.SetPickupTime();

                    CheckoutViewModel.PreviousDateSelected = CheckoutViewModel.ShippingOption.PickupDate;
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Failed to Checkout", "Unable to checkout items. Error:" + ex.Message, "OK");
                    return;
                }
            }

            // The cart path recomputes the total per distinct line ID, the same way
            // LoadShoppingCartViewState does. Without a cart, the pending order's server total
            // string is used.
            if (cartEnabled)
            {
                if (HasShoppingCart)
                {
                    var tmpProducts = new List<string>();
                    decimal itemTotal = 0;
                    foreach (var item in ShoppingCartViewModel.CartItems)
                    {
                        if (!tmpProducts.Any(x => x == item.ID.ToString()))
                        {
                            decimal itemCondimentTotal = 0;
                            var tmpItems = ShoppingCartViewModel.CartItems.Where(x => x.ID == item.ID).ToList();
                            if (tmpItems != null && tmpItems.Count > 0)
                            {
                                foreach (var tmpItem in tmpItems)
                                {
                                    if (!string.IsNullOrEmpty(tmpItem.CondimentName) && !string.IsNullOrEmpty(tmpItem.CondimentPrice))
                                    {
                                        decimal itemCondiment = 0;
                                        decimal.TryParse(tmpItem.CondimentPrice.Trim('$'), out itemCondiment);

                                        itemCondimentTotal += itemCondiment;
                                    }
                                }
                            }

                            itemTotal += ((decimal)item.Quantity * (item.Price + itemCondimentTotal)); //update with condiment
                            tmpProducts.Add(item.ID.ToString());
                        }
                    }

                    LowerHeaderText = "$" + itemTotal.ToString("###,##0.00");
                }
                else if (HasPendingOrder && Order != null)
                {
                    LowerHeaderText = Order.SummaryTotal.OrderTotal;
                }

                TopHeaderText = "Total";
                await SetViewState(OrderViewState.CheckoutView);
            }
            else if (OrderViewState == OrderViewState.PaymentView)
            {
                // This branch runs only while the state is still PaymentView, which is how the
                // PaymentCancelled handler arrives here. The header amount comes from the server
                // copy of the current order when that copy is found.
                var service = DependencyService.Resolve<ShoppingCartService>();

                var customerId = 0;
                int.TryParse(Settings.UserId, out customerId);

                var orders = await service.GetIncompleteOrders(customerId);

                if (orders != null && orders.Count > 0)
                {
                    if (!orders.Any(x => x.StatusCode == StatusCode.Forbidden))
                    {
                        var currentOrder = orders.FirstOrDefault(x => x.OrderGuid == Order.OrderGuid);
                        if (currentOrder != null)
                        {
                            LowerHeaderText = currentOrder.SummaryTotal.OrderTotal;
                        }
                    }

                    if (isCancelPayment)
                    {
                        // On a cancelled payment, Order is replaced with the incomplete order that
                        // has the highest OrderId. This happens even when that order was not the
                        // one being paid.
                        Order = orders.OrderByDescending(x => x.OrderId).FirstOrDefault();
                    }
                }

                await SetViewState(OrderViewState.CheckoutViewOnCancelPayment);
            }
            else
            {
                // The pending-order variant is reached from the cart icon through
                // ExecuteLoadOrderCommand. In this state Prev offers to cancel the order instead
                // of going back to the cart.
                await SetViewState(OrderViewState.CheckoutViewOnPendingOrder);
            }

            // Whatever the variant, only the checkout view model is left active.
            CatalogViewModel.Active = false;
            ProductOrderViewModel.Active = false;
            ShoppingCartViewModel.Active = false;
            CheckoutViewModel.Active = true;
            PaymentViewModel.Active = false;
        }

        // Main Screen
        private async Task NavigateToHome(bool hasLoggedOut = false)
        {
            // Returns to the home page. If the caller did not report a logout, the current login
            // state decides whether the home cart badge is refreshed. The logged-in Customer tab
            // is used when registered, otherwise the HomeNotLogin tab. The catalog is faded out,
            // and finally this page is popped from the navigation stack.
            if (!hasLoggedOut)
            {
                hasLoggedOut = !Settings.IsLoggedIn;
            }

            if (App.PageContents.ContainsKey("MainPage"))
            {
                var homePage = App.PageContents["MainPage"];
                if (homePage != null)
                {
                    ((MainPageViewModel)homePage.BindingContext).IsLoading = true;

                    // The customer tab's data is reloaded before switching to it. A logged-out
                    // user gets the anonymous home tab instead.
                    if (Settings.IsLoggedIn && App.TabContents.ContainsKey("Customer"))
                    {
                        await ((CustomerView)App.TabContents["Customer"]).LoadCustomerInfo();
                        await (homePage as MainTabbedPage).ChangeTabAsync("Home", App.TabContents["Customer"]);
                    }
                    else if (App.TabContents.ContainsKey("HomeNotLogin"))
                    {
                        await (homePage as MainTabbedPage).ActivateHomeNotLogin();
                        await (homePage as MainTabbedPage).ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
                    }

                    CatalogViewModel.CatalogOpacity = 0;

                    if (!hasLoggedOut)
                    {
                        // After a logout the home page badge is not refreshed, because the cart
                        // request would need a valid session.
                        await ReloadCartIcon(true);
                    }

                    await Application.Current.MainPage.Navigation.PopAsync(true);
                }
            }
        }
        #endregion
    }
}
