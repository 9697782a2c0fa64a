/*
 * Builds the customer loyalty view in code, binding its points, QR barcode, buttons and popup to
 * the binding context by property name.
 */
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talreZa.Commerce.Mobile.App.Common;

namespace talreZa.Commerce.Mobile.App.Views
{
	public partial class CustomerView : ContentView
	{
		/// <summary>
		/// When a resource loader or XAML file provider can supply this view's XAML, it calls
		/// __InitComponentRuntime and builds nothing here.
		/// </summary>
		private void InitializeComponent()
		{
			if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled && global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof (talreZa.Commerce.Mobile.App.Views.CustomerView).GetTypeInfo().Assembly.GetName (), ResourcePath = "Views/CustomerView.xaml", Instance = this }))
			{
				__InitComponentRuntime();
				return;
			}
			if ((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null) && (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider (base.GetType ()) != null))
			{
				__InitComponentRuntime();
				return;
			}

			object Resource(string key) => Application.Current.Resources[key];
			ImageSource Icon(string name) => (ImageSource)new ImageSourceExtension { ImageSource = name }.ProvideValue(null);

			loyalty = this;
			barcode = new Syncfusion.SfBarcode.XForms.SfBarcode();
			barcodeSetting = new Syncfusion.SfBarcode.XForms.QRBarcodeSettings();
			popup = new Syncfusion.XForms.PopupLayout.SfPopupLayout();
			busyindicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator();

			global::Xamarin.Forms.Internals.INameScope nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName ("loyalty", this);
			if (StyleId == null)
				StyleId="loyalty";
			nameScope.RegisterName ("barcode", barcode);
			if (barcode.StyleId == null)
				barcode.StyleId="barcode";
			nameScope.RegisterName ("barcodeSetting", barcodeSetting);
			nameScope.RegisterName ("popup", popup);
			if (popup.StyleId == null)
				popup.StyleId="popup";
			nameScope.RegisterName ("busyindicator", busyindicator);
			if (busyindicator.StyleId == null)
				busyindicator.StyleId="busyindicator";

			var rootLayout=new StackLayout ();
			rootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			rootLayout.VerticalOptions = LayoutOptions.FillAndExpand;

			var loyaltyGrid=new Grid ();
			loyaltyGrid.BackgroundColor = (Color)Resource("BackgroundPrimary");
			loyaltyGrid.SetBinding(VisualElement.IsVisibleProperty, "CustomerLoyaltyVisible");
			loyaltyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			loyaltyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			loyaltyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			loyaltyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			loyaltyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var leftColumn=new ColumnDefinition ();
			leftColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
			loyaltyGrid.ColumnDefinitions.Add(leftColumn);
			var centerColumn=new ColumnDefinition ();
			centerColumn.Width = GridLength.Star;
			loyaltyGrid.ColumnDefinitions.Add(centerColumn);
			var rightColumn=new ColumnDefinition ();
			rightColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
			loyaltyGrid.ColumnDefinitions.Add(rightColumn);

			var pointsLayout=new StackLayout ();
			Grid.SetRow (pointsLayout, 0);
			Grid.SetColumn (pointsLayout, 1);
			pointsLayout.SetBinding(VisualElement.IsVisibleProperty, "EnableLoyalty");
			pointsLayout.Orientation = StackOrientation.Horizontal;
			pointsLayout.HorizontalOptions = LayoutOptions.Center;
			pointsLayout.VerticalOptions = LayoutOptions.Center;
			pointsLayout.SetBinding(VisualElement.HeightRequestProperty, "LoyaltyCaptionHeight");
			var pointsTitleLabel=new Label ();
			pointsTitleLabel.SetBinding(Label.TextProperty, "LoyaltyPointTitle");
			pointsTitleLabel.Style = (Style)Resource("CaptionLoyalty");
			pointsLayout.Children.Add(pointsTitleLabel);
			var pointsLabel=new Label ();
			pointsLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFinishedLoading");
			pointsLabel.AutomationId = "LoyaltyPoint";
			pointsLabel.SetBinding(Label.TextProperty, "CurrentPoints");
			pointsLabel.Style = (Style)Resource("CaptionLoyaltyPoints");
			pointsLayout.Children.Add(pointsLabel);
			var errorLabel=new Label ();
			errorLabel.SetBinding(VisualElement.IsVisibleProperty, "IsError");
			errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
			errorLabel.Style = (Style)Resource("CaptionLoyalty");
			pointsLayout.Children.Add(errorLabel);
			loyaltyGrid.Children.Add(pointsLayout);

			var barcodeGrid=new Grid ();
			Grid.SetRow (barcodeGrid, 1);
			Grid.SetColumn (barcodeGrid, 1);
			barcodeGrid.BackgroundColor = (Color)Resource("WhiteBackground");
			barcodeGrid.SetBinding(VisualElement.IsVisibleProperty, "EnableLoyalty");
			barcodeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			barcodeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			barcode.SetBinding(Syncfusion.SfBarcode.XForms.SfBarcode.TextProperty, "BarcodeText");
			barcode.Symbology = Syncfusion.SfBarcode.XForms.BarcodeSymbolType.QRCode;
			barcode.BackgroundColor = Color.Transparent;
			barcode.ShowText = false;
			barcode.HorizontalOptions = LayoutOptions.CenterAndExpand;
			barcode.VerticalOptions = LayoutOptions.Start;
			barcode.SetBinding(VisualElement.HeightRequestProperty, "BarcodeHeight");
			barcodeSetting.SetBinding(Syncfusion.SfBarcode.XForms.Barcode2DSettings.XDimensionProperty, "XDimension");
			barcode.SymbologySettings = barcodeSetting;
			barcodeGrid.Children.Add(barcode);
			loyaltyGrid.Children.Add(barcodeGrid);

			var customerLayout=new StackLayout ();
			Grid.SetRow (customerLayout, 2);
			Grid.SetColumn (customerLayout, 1);
			customerLayout.HorizontalOptions = LayoutOptions.Center;
			customerLayout.VerticalOptions = LayoutOptions.Center;
			customerLayout.SetBinding(VisualElement.HeightRequestProperty, "LoyaltyNameHeight");
			var customerNameLabel=new Label ();
			customerNameLabel.SetBinding(Label.TextProperty, "CustomerFullName");
			customerNameLabel.Style = (Style)Resource("CaptionLoyaltyCustomer");
			customerLayout.Children.Add(customerNameLabel);
			var loyaltyBenefitsButton=new Syncfusion.XForms.Buttons.SfButton ();
			loyaltyBenefitsButton.AutomationId = "LoyaltyBenefits";
			loyaltyBenefitsButton.SetBinding(VisualElement.IsVisibleProperty, "EnableLoyalty");
			loyaltyBenefitsButton.Text = "Loyalty Benefits";
			loyaltyBenefitsButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "LoyaltyBenefits");
			loyaltyBenefitsButton.ShowIcon = true;
			loyaltyBenefitsButton.ImageSource = Icon("loyaltybenefits");
			loyaltyBenefitsButton.Style = (Style)Resource("ButtonLoyaltyBenefit");
			loyaltyBenefitsButton.HorizontalOptions = LayoutOptions.Center;
			customerLayout.Children.Add(loyaltyBenefitsButton);

			var termsGrid=new Grid ();
			termsGrid.HorizontalOptions = LayoutOptions.Center;
			termsGrid.AutomationId = "TermsAndCondition";
			termsGrid.SetBinding(VisualElement.HeightRequestProperty, "TermsCondHeight");
			var termsTap=new TapGestureRecognizer ();
			termsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TermCondCommand", source: this));
			termsGrid.GestureRecognizers.Add(termsTap);
			termsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			termsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			termsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
			termsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			var termsLayout=new StackLayout ();
			Grid.SetRow (termsLayout, 0);
			Grid.SetColumn (termsLayout, 1);
			var termsLabel=new Label ();
			termsLabel.Text = "Terms & Conditions";
			termsLabel.Style = (Style)Resource("CaptionUnderlined");
			termsLayout.Children.Add(termsLabel);
			var termsUnderline=new BoxView ();
			termsUnderline.BackgroundColor = (Color)Resource("Underline");
			termsUnderline.HeightRequest = 1;
			termsUnderline.Margin = new Thickness (0, -8, 0, 0);
			termsLayout.Children.Add(termsUnderline);
			termsGrid.Children.Add(termsLayout);
			customerLayout.Children.Add(termsGrid);
			loyaltyGrid.Children.Add(customerLayout);

			var buttonsLayout=new StackLayout ();
			Grid.SetRow (buttonsLayout, 4);
			Grid.SetColumn (buttonsLayout, 1);
			buttonsLayout.SetBinding(VisualElement.HeightRequestProperty, "ExtraButtonHeight");
			var userButtonsLayout=new StackLayout ();
			userButtonsLayout.HorizontalOptions = LayoutOptions.Center;
			userButtonsLayout.Orientation = StackOrientation.Horizontal;
			userButtonsLayout.VerticalOptions = LayoutOptions.Start;
			var addUserButton=new Syncfusion.XForms.Buttons.SfButton ();
			addUserButton.Text = "Add User";
			addUserButton.SetBinding(VisualElement.IsVisibleProperty, "ShowAddUser");
			addUserButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "AddUser");
			addUserButton.ShowIcon = true;
			addUserButton.ImageSource = Icon("add_user");
			addUserButton.Style = (Style)Resource("ButtonHomeLogin");
			userButtonsLayout.Children.Add(addUserButton);
			var changeUserButton=new Syncfusion.XForms.Buttons.SfButton ();
			changeUserButton.Text = "Change User";
			changeUserButton.SetBinding(VisualElement.IsVisibleProperty, "ShowChangeUser");
			changeUserButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "ChangeUser");
			changeUserButton.ShowIcon = true;
			changeUserButton.ImageSource = Icon("switch_cust");
			changeUserButton.Style = (Style)Resource("ButtonHomeLogin");
			userButtonsLayout.Children.Add(changeUserButton);
			buttonsLayout.Children.Add(userButtonsLayout);
			var historyLayout=new StackLayout ();
			historyLayout.HorizontalOptions = LayoutOptions.Center;
			historyLayout.VerticalOptions = LayoutOptions.Center;
			var viewHistoryButton=new Syncfusion.XForms.Buttons.SfButton ();
			viewHistoryButton.VerticalOptions = LayoutOptions.Start;
			viewHistoryButton.Text = "View History";
			viewHistoryButton.AutomationId = "BtnViewHistory";
			viewHistoryButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "ViewHistory");
			viewHistoryButton.ShowIcon = true;
			viewHistoryButton.ImageSource = Icon("history");
			viewHistoryButton.Style = (Style)Resource("ButtonHistory");
			historyLayout.Children.Add(viewHistoryButton);
			buttonsLayout.Children.Add(historyLayout);
			var shopOnlineLayout=new StackLayout ();
			shopOnlineLayout.HorizontalOptions = LayoutOptions.Center;
			shopOnlineLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			var shopOnlineButton=new Syncfusion.XForms.Buttons.SfButton ();
			shopOnlineButton.VerticalOptions = LayoutOptions.Start;
			shopOnlineButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.TextProperty, "ShopOnlineButtonText");
			shopOnlineButton.SetBinding(VisualElement.IsVisibleProperty, "ShowShopOnlineButton");
			shopOnlineButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "ShopOnline");
			shopOnlineButton.ShowIcon = true;
			shopOnlineButton.ImageSource = Icon("shoppingcart_btn");
			shopOnlineButton.Style = (Style)Resource("ButtonShopOnline");
			shopOnlineLayout.Children.Add(shopOnlineButton);
			buttonsLayout.Children.Add(shopOnlineLayout);
			loyaltyGrid.Children.Add(buttonsLayout);

			popup.SetBinding(Syncfusion.XForms.PopupLayout.SfPopupLayout.IsOpenProperty, "DisplayPopup");
			popup.ClosePopupOnBackButtonPressed = false;
			popup.StaysOpen = true;
			var popupView=new Syncfusion.XForms.PopupLayout.PopupView ();
			popupView.Style = (Style)Resource("Popup");
			var headerLoader = new PopupHeaderTemplate { root = this };
			var headerTemplate = new DataTemplate(headerLoader.LoadDataTemplate);
			headerLoader.parentValues = new object[] { headerTemplate, popupView, popup, loyaltyGrid, rootLayout, this };
			popupView.HeaderTemplate = headerTemplate;
			var contentLoader = new PopupContentTemplate { root = this };
			var contentTemplate = new DataTemplate(contentLoader.LoadDataTemplate);
			contentLoader.parentValues = new object[] { contentTemplate, popupView, popup, loyaltyGrid, rootLayout, this };
			popupView.ContentTemplate = contentTemplate;
			var footerLoader = new PopupFooterTemplate { root = this };
			var footerTemplate = new DataTemplate(footerLoader.LoadDataTemplate);
			footerLoader.parentValues = new object[] { footerTemplate, popupView, popup, loyaltyGrid, rootLayout, this };
			popupView.FooterTemplate = footerTemplate;
			popup.PopupView = popupView;
			loyaltyGrid.Children.Add(popup);
			rootLayout.Children.Add(loyaltyGrid);

			var busyLayout=new StackLayout ();
			busyLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			busyLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
			busyLayout.SetBinding(VisualElement.IsVisibleProperty, "HomeVisible");
			busyindicator.AnimationType = Syncfusion.SfBusyIndicator.XForms.AnimationTypes.Box;
			busyindicator.ViewBoxWidth = 100;
			busyindicator.ViewBoxHeight = 100;
			busyindicator.BackgroundColor = (Color)Resource("BackgroundPrimary");
			busyindicator.TextColor = (Color)Resource("BackgroundSelected");
			busyLayout.Children.Add(busyindicator);
			rootLayout.Children.Add(busyLayout);

			Content = rootLayout;
		}

		/// <summary>
		/// Throws NotSupportedException on every call.
		/// </summary>
		private void __InitComponentRuntime() => throw new System.NotSupportedException();
	}
}
