/*
 * Builds the order page's visual tree in code. It loads the page's XAML resource, sets a new
 * OrderViewModel as the binding context, and replaces the page content with a three-row grid. The
 * grid holds a safe-area strip, a header, the stacked stage views and four popup layouts. Row
 * heights, visibility, popup open state, button commands and each stage's binding context come
 * from bindings to view-model properties named by string. Factory helpers build the repeated
 * frames, buttons and loading popups. Every element is created before the final step registers
 * them by name in the page's name scope.
 */
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.ViewModels;
using Syncfusion.XForms.BadgeView;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : ContentPage
    {
        /// <summary>
        /// Filled during InitializeComponent. orderBadge is assigned in CreateHeader and catalog
        /// through payment in CreateStages, so these stay null until those calls have run.
        /// </summary>
        private Grid mainOrderGrid;
        private SfBadgeView orderBadge;
        private CatalogView catalog;
        private ProductView product;
        private ShoppingCartView cart;
        private CheckoutView checkout;
        private PaymentView payment;
        private SfPopupLayout warning;
        private SfPopupLayout removeCartItemConfirmation;
        private SfPopupLayout indicator;
        private SfPopupLayout indicatorCart;

        /// <summary>
        /// Order matters here. CreateHeader and CreateStages must run before registration, because
        /// they assign orderBadge and the stage fields, and a null there would fail when
        /// RegisterName reads StyleId. Each popup gets a header, content or footer DataTemplate,
        /// and its LoadTemplate points at LoadDataTemplate on a template object. That object
        /// receives the template, popup view, popup layout, grid and page as parentValues, with the
        /// page as root. The page Content is set to the grid only as the last step.
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadFromXaml(Extensions.GetXamlResource(typeof(OrderPage).Assembly, "src/Views/OrderPage.xaml"));
            BindingContext = new OrderViewModel();

            mainOrderGrid = new Grid
            {
                BackgroundColor = Resource<Color>("BackgroundPrimary"),
                RowSpacing = 0
            };
            var safeAreaRow = new RowDefinition();
            safeAreaRow.SetBinding(RowDefinition.HeightProperty, "SafeAreaTop");
            mainOrderGrid.RowDefinitions.Add(safeAreaRow);
            var headerRow = new RowDefinition();
            headerRow.SetBinding(RowDefinition.HeightProperty, "HeaderHeight");
            mainOrderGrid.RowDefinitions.Add(headerRow);
            mainOrderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var safeAreaFrame = new Frame
            {
                BackgroundColor = Resource<Color>("BackgroundSelected"),
                CornerRadius = 0
            };
            Grid.SetRow(safeAreaFrame, 0);
            mainOrderGrid.Children.Add(safeAreaFrame);

            mainOrderGrid.Children.Add(CreateHeader());
            mainOrderGrid.Children.Add(CreateStages());

            // Warning popup
            warning = new SfPopupLayout
            {
                ClosePopupOnBackButtonPressed = false,
                StaysOpen = true
            };
            warning.SetBinding(SfPopupLayout.IsOpenProperty, "DisplayWarning");
            var warningView = new PopupView
            {
                HeightRequest = 400,
                WidthRequest = 300,
                ShowCloseButton = false
            };
            var warningHeader = new DataTemplate();
            ((IDataTemplate)warningHeader).LoadTemplate = new WarningHeaderTemplate
            {
                parentValues = new object[] { warningHeader, warningView, warning, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            warningView.HeaderTemplate = warningHeader;
            var warningContent = new DataTemplate();
            ((IDataTemplate)warningContent).LoadTemplate = new WarningContentTemplate
            {
                parentValues = new object[] { warningContent, warningView, warning, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            warningView.ContentTemplate = warningContent;
            var warningFooter = new DataTemplate();
            ((IDataTemplate)warningFooter).LoadTemplate = new WarningFooterTemplate
            {
                parentValues = new object[] { warningFooter, warningView, warning, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            warningView.FooterTemplate = warningFooter;
            warning.PopupView = warningView;
            mainOrderGrid.Children.Add(warning);

            // Remove cart item confirmation popup
            removeCartItemConfirmation = new SfPopupLayout
            {
                ClosePopupOnBackButtonPressed = false,
                StaysOpen = true
            };
            removeCartItemConfirmation.SetBinding(SfPopupLayout.IsOpenProperty, "DisplayRemoveCartItemConfirmation");
            var confirmationView = new PopupView
            {
                HeightRequest = 200,
                WidthRequest = 300,
                ShowCloseButton = false
            };
            var confirmationHeader = new DataTemplate();
            ((IDataTemplate)confirmationHeader).LoadTemplate = new RemoveCartItemHeaderTemplate
            {
                parentValues = new object[] { confirmationHeader, confirmationView, removeCartItemConfirmation, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            confirmationView.HeaderTemplate = confirmationHeader;
            var confirmationContent = new DataTemplate();
            ((IDataTemplate)confirmationContent).LoadTemplate = new RemoveCartItemContentTemplate
            {
                parentValues = new object[] { confirmationContent, confirmationView, removeCartItemConfirmation, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            confirmationView.ContentTemplate = confirmationContent;
            var confirmationFooter = new DataTemplate();
            ((IDataTemplate)confirmationFooter).LoadTemplate = new RemoveCartItemFooterTemplate
            {
                parentValues = new object[] { confirmationFooter, confirmationView, removeCartItemConfirmation, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            confirmationView.FooterTemplate = confirmationFooter;
            removeCartItemConfirmation.PopupView = confirmationView;
            mainOrderGrid.Children.Add(removeCartItemConfirmation);

            // Loading indicator popup
            indicator = CreateLoadingPopup("IsLoading");
            var indicatorView = CreateLoadingView();
            var indicatorContent = new DataTemplate();
            ((IDataTemplate)indicatorContent).LoadTemplate = new LoadingContentTemplate
            {
                parentValues = new object[] { indicatorContent, indicatorView, indicator, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            indicatorView.ContentTemplate = indicatorContent;
            indicator.PopupView = indicatorView;
            mainOrderGrid.Children.Add(indicator);

            // Cart loading indicator popup
            indicatorCart = CreateLoadingPopup("IsCartLoading");
            var indicatorCartView = CreateLoadingView();
            var indicatorCartContent = new DataTemplate();
            ((IDataTemplate)indicatorCartContent).LoadTemplate = new CartLoadingContentTemplate
            {
                parentValues = new object[] { indicatorCartContent, indicatorCartView, indicatorCart, mainOrderGrid, this },
                root = this
            }.LoadDataTemplate;
            indicatorCartView.ContentTemplate = indicatorCartContent;
            indicatorCart.PopupView = indicatorCartView;
            mainOrderGrid.Children.Add(indicatorCart);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterName(nameScope, "mainOrderGrid", mainOrderGrid);
            RegisterName(nameScope, "orderBadge", orderBadge);
            RegisterName(nameScope, "catalog", catalog);
            RegisterName(nameScope, "product", product);
            RegisterName(nameScope, "cart", cart);
            RegisterName(nameScope, "checkout", checkout);
            RegisterName(nameScope, "payment", payment);
            RegisterName(nameScope, "warning", warning);
            RegisterName(nameScope, "removeCartItemConfirmation", removeCartItemConfirmation);
            RegisterName(nameScope, "indicator", indicator);
            RegisterName(nameScope, "indicatorCart", indicatorCart);

            Content = mainOrderGrid;
        }

        /// <summary>
        /// Builds grid row 1, which is shown only while NonPaymentStage is true. Previous-step
        /// buttons go in the left column, the two bound title labels in the middle, and next-step
        /// buttons with the cart icon on the right.
        /// </summary>
        private Grid CreateHeader()
        {
            var header = new Grid
            {
                BackgroundColor = Resource<Color>("BackgroundSelected")
            };
            Grid.SetRow(header, 1);
            header.SetBinding(VisualElement.IsVisibleProperty, "NonPaymentStage");
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // All three columns are 3*, so each gets an equal third; a 360-unit-wide header gives
            // 120 per column.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            // Previous step buttons
            var previousButtons = new StackLayout { HorizontalOptions = LayoutOptions.Center };
            Grid.SetRow(previousButtons, 0);
            Grid.SetColumn(previousButtons, 0);
            // All four buttons invoke the same PrevCommand. Only each frame's visibility binding
            // decides which label appears, so the view model picks the step.
            previousButtons.Children.Add(CreateHeaderFrame("IsHomeVisible", CreateHeaderButton("HomeButton", "Home", "PrevCommand")));
            previousButtons.Children.Add(CreateHeaderFrame("IsMenuVisible", CreateHeaderButton("MenuButton", "Menu", "PrevCommand")));
            previousButtons.Children.Add(CreateHeaderFrame("IsCancelVisible", CreateHeaderButton("CancelButton", "Cancel", "PrevCommand")));
            previousButtons.Children.Add(CreateHeaderFrame("IsCartVisible", CreateHeaderButton("CartButton", "Cart", "PrevCommand")));
            header.Children.Add(previousButtons);

            // Titles
            var titles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            };
            Grid.SetRow(titles, 0);
            Grid.SetColumn(titles, 1);
            var topHeader = new Label
            {
                Style = Resource<Style>("TopHeaderText"),
                HorizontalOptions = LayoutOptions.Center
            };
            topHeader.SetBinding(Label.TextProperty, "TopHeaderText");
            titles.Children.Add(topHeader);
            var lowerHeader = new Label
            {
                Style = Resource<Style>("LowerHeaderText"),
                HorizontalOptions = LayoutOptions.Center
            };
            lowerHeader.SetBinding(Label.TextProperty, "LowerHeaderText");
            titles.Children.Add(lowerHeader);
            header.Children.Add(titles);

            // Next step buttons and cart icon
            var nextButtons = new StackLayout { HorizontalOptions = LayoutOptions.Center };
            Grid.SetRow(nextButtons, 0);
            Grid.SetColumn(nextButtons, 2);
            // The text starts as null and comes from NextCommandText, so this button's caption
            // changes with the view model. The other two next buttons have fixed text.
            var addToCartButton = CreateHeaderButton("CartButton", null, "NextCommand");
            addToCartButton.SetBinding(Button.TextProperty, "NextCommandText");
            nextButtons.Children.Add(CreateHeaderFrame("IsAddToCartVisible", addToCartButton));
            nextButtons.Children.Add(CreateHeaderFrame("IsCheckoutVisible", CreateHeaderButton("CheckoutButton", "Checkout", "NextCommand")));
            nextButtons.Children.Add(CreateHeaderFrame("IsPaymentVisible", CreateHeaderButton("PaymentButton", "Payment", "NextCommand")));

            // This wrapper's ShowCartIcon binding hides the badge and the total together, even
            // when DisplayBadgeCatalog is true.
            var cartIcon = new StackLayout { VerticalOptions = LayoutOptions.Center };
            cartIcon.SetBinding(VisualElement.IsVisibleProperty, "ShowCartIcon");

            // ImageResourceExtension resolves the embedded-resource path into an ImageSource at
            // build time, with no service provider passed.
            var cartButton = new ImageButton
            {
                Source = (ImageSource)new ImageResourceExtension
                {
                    Source = "talreZa.Commerce.Mobile.App.Icons.shoppingcart.png"
                }.ProvideValue(null),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40,
                BackgroundColor = Color.Transparent
            };
            cartButton.SetBinding(ImageButton.CommandProperty, "LoadOrderCommand");

            // BadgeType.None leaves the colour to the CatalogBadgeColor binding. The offset is the
            // same on phone and tablet, and only the font size differs: 12 versus 14.
            var badgeSetting = new BadgeSetting
            {
                BadgeType = BadgeType.None,
                CornerRadius = new Thickness(5),
                Offset = new OnIdiom<Point> { Phone = new Point(-13, 10), Tablet = new Point(-13, 10) },
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 14 }
            };
            badgeSetting.SetBinding(BadgeSetting.BackgroundColorProperty, "CatalogBadgeColor");

            orderBadge = new SfBadgeView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 0, 0),
                Content = cartButton,
                BadgeSettings = badgeSetting
            };
            // The badge and the order total are both bound to DisplayBadgeCatalog, so they appear
            // and disappear together.
            orderBadge.SetBinding(VisualElement.IsVisibleProperty, "DisplayBadgeCatalog");
            orderBadge.SetBinding(SfBadgeView.BadgeTextProperty, "CatalogBadgeText");
            cartIcon.Children.Add(orderBadge);

            var orderTotal = new Label { Style = Resource<Style>("LowerHeaderText") };
            orderTotal.SetBinding(Label.TextProperty, "OrderTotalText");
            orderTotal.SetBinding(VisualElement.IsVisibleProperty, "DisplayBadgeCatalog");
            cartIcon.Children.Add(orderTotal);

            nextButtons.Children.Add(cartIcon);
            header.Children.Add(nextButtons);

            return header;
        }

        /// <summary>
        /// Stacks the five stage views in grid row 2. Each view's BindingContext is bound to a
        /// sub-view-model property of OrderViewModel, so bindings inside each view resolve against
        /// its own model. This method sets no visibility on them.
        /// </summary>
        private StackLayout CreateStages()
        {
            var stages = new StackLayout { Margin = new Thickness(0) };
            Grid.SetRow(stages, 2);

            catalog = new CatalogView { BackgroundColor = Resource<Color>("BackgroundPrimary") };
            catalog.SetBinding(BindingContextProperty, "CatalogViewModel");
            stages.Children.Add(catalog);

            product = new ProductView
            {
                BackgroundColor = Resource<Color>("WhiteBackground"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            product.SetBinding(BindingContextProperty, "ProductOrderViewModel");
            stages.Children.Add(product);

            cart = new ShoppingCartView { BackgroundColor = Resource<Color>("BackgroundPrimary") };
            cart.SetBinding(BindingContextProperty, "ShoppingCartViewModel");
            stages.Children.Add(cart);

            checkout = new CheckoutView { BackgroundColor = Resource<Color>("BackgroundPrimary") };
            checkout.SetBinding(BindingContextProperty, "CheckoutViewModel");
            stages.Children.Add(checkout);

            payment = new PaymentView { BackgroundColor = Resource<Color>("BackgroundPrimary") };
            payment.SetBinding(BindingContextProperty, "PaymentViewModel");
            stages.Children.Add(payment);

            return stages;
        }

        /// <summary>
        /// Wraps a header button in a rounded, shadowless frame. The frame's IsVisible is bound to
        /// visibilityPath, so the frame, not the button, is what hides.
        /// </summary>
        private static Frame CreateHeaderFrame(string visibilityPath, Button button)
        {
            var frame = new Frame
            {
                BackgroundColor = Resource<Color>("BackgroundOrderHeader"),
                BorderColor = Resource<Color>("Border"),
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(5),
                Margin = new Thickness(10),
                CornerRadius = 7,
                HasShadow = false,
                Content = button
            };
            frame.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return frame;
        }

        /// <summary>
        /// commandPath resolves against the inherited binding context, the OrderViewModel. A null
        /// text leaves the caption to be bound by the caller.
        /// </summary>
        private static Button CreateHeaderButton(string automationId, string text, string commandPath)
        {
            var button = new Button
            {
                AutomationId = automationId,
                HorizontalOptions = LayoutOptions.Center,
                Text = text,
                Style = Resource<Style>("ButtonOrder")
            };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        /// <summary>
        /// Because StaysOpen is true and the back button does not close it, only the bound
        /// isOpenPath property can dismiss the popup.
        /// </summary>
        private static SfPopupLayout CreateLoadingPopup(string isOpenPath)
        {
            var popup = new SfPopupLayout
            {
                ClosePopupOnBackButtonPressed = false,
                BackgroundColor = Color.Transparent,
                StaysOpen = true
            };
            popup.SetBinding(SfPopupLayout.IsOpenProperty, isOpenPath);
            return popup;
        }

        /// <summary>
        /// Header and footer are hidden, so only the content template assigned by the caller is
        /// shown. The border is transparent, with thickness and corner radius of 1.
        /// </summary>
        private static PopupView CreateLoadingView()
        {
            var popupStyle = new PopupStyle { BorderColor = Color.Transparent };
            popupStyle.BorderThickness = 1;
            popupStyle.CornerRadius = 1;

            return new PopupView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ShowCloseButton = false,
                ShowFooter = false,
                ShowHeader = false,
                BackgroundColor = Color.Transparent,
                PopupStyle = popupStyle
            };
        }

        /// <summary>
        /// Registers the element under the name and copies that name into StyleId only when StyleId
        /// is unset, so an existing StyleId is kept.
        /// </summary>
        private static void RegisterName(INameScope scope, string name, Element element)
        {
            scope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        /// <summary>
        /// Looks up the key directly in the application's resource dictionary and casts the result.
        /// A missing key or a value of another type throws instead of returning a default.
        /// </summary>
        private static T Resource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }
    }
}
