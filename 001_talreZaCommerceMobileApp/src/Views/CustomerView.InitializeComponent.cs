using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talreZa.Commerce.Mobile.App.Common;

namespace talreZa.Commerce.Mobile.App.Views
{
	public partial class CustomerView : ContentView
	{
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
			ImageSource Icon(string name) => (ImageSource)((IMarkupExtension)new ImageSourceExtension { ImageSource = name }).ProvideValue(null);

			loyalty = this;
			barcode = new Syncfusion.SfBarcode.XForms.SfBarcode();
			barcodeSetting = new Syncfusion.SfBarcode.XForms.QRBarcodeSettings();
			popup = new Syncfusion.XForms.PopupLayout.SfPopupLayout();
			busyindicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator();

			global::Xamarin.Forms.Internals.INameScope __namescope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, __namescope);
			__namescope.RegisterName ("loyalty", this);
			if (StyleId == null)
				StyleId="loyalty";
			__namescope.RegisterName ("barcode", barcode);
			if (barcode.StyleId == null)
				barcode.StyleId="barcode";
			__namescope.RegisterName ("barcodeSetting", barcodeSetting);
			__namescope.RegisterName ("popup", popup);
			if (popup.StyleId == null)
				popup.StyleId="popup";
			__namescope.RegisterName ("busyindicator", busyindicator);
			if (busyindicator.StyleId == null)
				busyindicator.StyleId="busyindicator";

			var stackLayout0=new StackLayout ();
			stackLayout0.HorizontalOptions = LayoutOptions.FillAndExpand;
			stackLayout0.VerticalOptions = LayoutOptions.FillAndExpand;

			var grid2=new Grid ();
			grid2.BackgroundColor = (Color)Resource("BackgroundPrimary");
			grid2.SetBinding(VisualElement.IsVisibleProperty, "CustomerLoyaltyVisible");
			grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var columnDefinition1=new ColumnDefinition ();
			columnDefinition1.SetBinding(ColumnDefinition.WidthProperty, "Padding");
			grid2.ColumnDefinitions.Add(columnDefinition1);
			var columnDefinition2=new ColumnDefinition ();
			columnDefinition2.Width = GridLength.Star;
			grid2.ColumnDefinitions.Add(columnDefinition2);
			var columnDefinition3=new ColumnDefinition ();
			columnDefinition3.SetBinding(ColumnDefinition.WidthProperty, "Padding");
			grid2.ColumnDefinitions.Add(columnDefinition3);

			var stackLayout1=new StackLayout ();
			Grid.SetRow (stackLayout1, 0);
			Grid.SetColumn (stackLayout1, 1);
			stackLayout1.SetBinding(VisualElement.IsVisibleProperty, "EnableLoyalty");
			stackLayout1.Orientation = StackOrientation.Horizontal;
			stackLayout1.HorizontalOptions = LayoutOptions.Center;
			stackLayout1.VerticalOptions = LayoutOptions.Center;
			stackLayout1.SetBinding(VisualElement.HeightRequestProperty, "LoyaltyCaptionHeight");
			var label1=new Label ();
			label1.SetBinding(Label.TextProperty, "LoyaltyPointTitle");
			label1.Style = (Style)Resource("CaptionLoyalty");
			stackLayout1.Children.Add(label1);
			var label2=new Label ();
			label2.SetBinding(VisualElement.IsVisibleProperty, "IsFinishedLoading");
			label2.AutomationId = "LoyaltyPoint";
			label2.SetBinding(Label.TextProperty, "CurrentPoints");
			label2.Style = (Style)Resource("CaptionLoyaltyPoints");
			stackLayout1.Children.Add(label2);
			var label3=new Label ();
			label3.SetBinding(VisualElement.IsVisibleProperty, "IsError");
			label3.SetBinding(Label.TextProperty, "ErrorMessage");
			label3.Style = (Style)Resource("CaptionLoyalty");
			stackLayout1.Children.Add(label3);
			grid2.Children.Add(stackLayout1);

			var grid3=new Grid ();
			Grid.SetRow (grid3, 1);
			Grid.SetColumn (grid3, 1);
			grid3.BackgroundColor = (Color)Resource("WhiteBackground");
			grid3.SetBinding(VisualElement.IsVisibleProperty, "EnableLoyalty");
			grid3.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			barcode.SetBinding(Syncfusion.SfBarcode.XForms.SfBarcode.TextProperty, "BarcodeText");
			barcode.Symbology = Syncfusion.SfBarcode.XForms.BarcodeSymbolType.QRCode;
			barcode.BackgroundColor = Color.Transparent;
			barcode.ShowText = false;
			barcode.HorizontalOptions = LayoutOptions.CenterAndExpand;
			barcode.VerticalOptions = LayoutOptions.Start;
			barcode.SetBinding(VisualElement.HeightRequestProperty, "BarcodeHeight");
			barcodeSetting.SetBinding(Syncfusion.SfBarcode.XForms.Barcode2DSettings.XDimensionProperty, "XDimension");
			barcode.SymbologySettings = barcodeSetting;
			grid3.Children.Add(barcode);
			grid2.Children.Add(grid3);

			var stackLayout2=new StackLayout ();
			Grid.SetRow (stackLayout2, 2);
			Grid.SetColumn (stackLayout2, 1);
			stackLayout2.HorizontalOptions = LayoutOptions.Center;
			stackLayout2.VerticalOptions = LayoutOptions.Center;
			stackLayout2.SetBinding(VisualElement.HeightRequestProperty, "LoyaltyNameHeight");
			var label4=new Label ();
			label4.SetBinding(Label.TextProperty, "CustomerFullName");
			label4.Style = (Style)Resource("CaptionLoyaltyCustomer");
			stackLayout2.Children.Add(label4);
			var button1=new Syncfusion.XForms.Buttons.SfButton ();
			button1.AutomationId = "LoyaltyBenefits";
			button1.SetBinding(VisualElement.IsVisibleProperty, "EnableLoyalty");
			button1.Text = "Loyalty Benefits";
			button1.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "LoyaltyBenefits");
			button1.ShowIcon = true;
			button1.ImageSource = Icon("loyaltybenefits");
			button1.Style = (Style)Resource("ButtonLoyaltyBenefit");
			button1.HorizontalOptions = LayoutOptions.Center;
			stackLayout2.Children.Add(button1);

			var title1=new Grid ();
			title1.HorizontalOptions = LayoutOptions.Center;
			title1.AutomationId = "TermsAndCondition";
			title1.SetBinding(VisualElement.HeightRequestProperty, "TermsCondHeight");
			var tapGestureRecognizer1=new TapGestureRecognizer ();
			tapGestureRecognizer1.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TermCondCommand", source: this));
			title1.GestureRecognizers.Add(tapGestureRecognizer1);
			title1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			title1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			title1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
			title1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			var stackLayout7=new StackLayout ();
			Grid.SetRow (stackLayout7, 0);
			Grid.SetColumn (stackLayout7, 1);
			var label5=new Label ();
			label5.Text = "Terms & Conditions";
			label5.Style = (Style)Resource("CaptionUnderlined");
			stackLayout7.Children.Add(label5);
			var boxView1=new BoxView ();
			boxView1.BackgroundColor = (Color)Resource("Underline");
			boxView1.HeightRequest = 1;
			boxView1.Margin = new Thickness (0, -8, 0, 0);
			stackLayout7.Children.Add(boxView1);
			title1.Children.Add(stackLayout7);
			stackLayout2.Children.Add(title1);
			grid2.Children.Add(stackLayout2);

			var stackLayout3=new StackLayout ();
			Grid.SetRow (stackLayout3, 4);
			Grid.SetColumn (stackLayout3, 1);
			stackLayout3.SetBinding(VisualElement.HeightRequestProperty, "ExtraButtonHeight");
			var stackLayout8=new StackLayout ();
			stackLayout8.HorizontalOptions = LayoutOptions.Center;
			stackLayout8.Orientation = StackOrientation.Horizontal;
			stackLayout8.VerticalOptions = LayoutOptions.Start;
			var button2=new Syncfusion.XForms.Buttons.SfButton ();
			button2.Text = "Add User";
			button2.SetBinding(VisualElement.IsVisibleProperty, "ShowAddUser");
			button2.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "AddUser");
			button2.ShowIcon = true;
			button2.ImageSource = Icon("add_user");
			button2.Style = (Style)Resource("ButtonHomeLogin");
			stackLayout8.Children.Add(button2);
			var button3=new Syncfusion.XForms.Buttons.SfButton ();
			button3.Text = "Change User";
			button3.SetBinding(VisualElement.IsVisibleProperty, "ShowChangeUser");
			button3.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "ChangeUser");
			button3.ShowIcon = true;
			button3.ImageSource = Icon("switch_cust");
			button3.Style = (Style)Resource("ButtonHomeLogin");
			stackLayout8.Children.Add(button3);
			stackLayout3.Children.Add(stackLayout8);
			var stackLayout4=new StackLayout ();
			stackLayout4.HorizontalOptions = LayoutOptions.Center;
			stackLayout4.VerticalOptions = LayoutOptions.Center;
			var button4=new Syncfusion.XForms.Buttons.SfButton ();
			button4.VerticalOptions = LayoutOptions.Start;
			button4.Text = "View History";
			button4.AutomationId = "BtnViewHistory";
			button4.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "ViewHistory");
			button4.ShowIcon = true;
			button4.ImageSource = Icon("history");
			button4.Style = (Style)Resource("ButtonHistory");
			stackLayout4.Children.Add(button4);
			stackLayout3.Children.Add(stackLayout4);
			var stackLayout5=new StackLayout ();
			stackLayout5.HorizontalOptions = LayoutOptions.Center;
			stackLayout5.VerticalOptions = LayoutOptions.CenterAndExpand;
			var button5=new Syncfusion.XForms.Buttons.SfButton ();
			button5.VerticalOptions = LayoutOptions.Start;
			button5.SetBinding(Syncfusion.XForms.Buttons.SfButton.TextProperty, "ShopOnlineButtonText");
			button5.SetBinding(VisualElement.IsVisibleProperty, "ShowShopOnlineButton");
			button5.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "ShopOnline");
			button5.ShowIcon = true;
			button5.ImageSource = Icon("shoppingcart_btn");
			button5.Style = (Style)Resource("ButtonShopOnline");
			stackLayout5.Children.Add(button5);
			stackLayout3.Children.Add(stackLayout5);
			grid2.Children.Add(stackLayout3);

			popup.SetBinding(Syncfusion.XForms.PopupLayout.SfPopupLayout.IsOpenProperty, "DisplayPopup");
			popup.ClosePopupOnBackButtonPressed = false;
			popup.StaysOpen = true;
			var popupView1=new Syncfusion.XForms.PopupLayout.PopupView ();
			popupView1.Style = (Style)Resource("Popup");
			var headerLoader = new PopupHeaderTemplate { root = this };
			var headerTemplate = new DataTemplate(headerLoader.LoadDataTemplate);
			headerLoader.parentValues = new object[] { headerTemplate, popupView1, popup, grid2, stackLayout0, this };
			popupView1.HeaderTemplate = headerTemplate;
			var contentLoader = new PopupContentTemplate { root = this };
			var contentTemplate = new DataTemplate(contentLoader.LoadDataTemplate);
			contentLoader.parentValues = new object[] { contentTemplate, popupView1, popup, grid2, stackLayout0, this };
			popupView1.ContentTemplate = contentTemplate;
			var footerLoader = new PopupFooterTemplate { root = this };
			var footerTemplate = new DataTemplate(footerLoader.LoadDataTemplate);
			footerLoader.parentValues = new object[] { footerTemplate, popupView1, popup, grid2, stackLayout0, this };
			popupView1.FooterTemplate = footerTemplate;
			popup.PopupView = popupView1;
			grid2.Children.Add(popup);
			stackLayout0.Children.Add(grid2);

			var stackLayout6=new StackLayout ();
			stackLayout6.VerticalOptions = LayoutOptions.CenterAndExpand;
			stackLayout6.HorizontalOptions = LayoutOptions.CenterAndExpand;
			stackLayout6.SetBinding(VisualElement.IsVisibleProperty, "HomeVisible");
			busyindicator.AnimationType = Syncfusion.SfBusyIndicator.XForms.AnimationTypes.Box;
			busyindicator.ViewBoxWidth = 100;
			busyindicator.ViewBoxHeight = 100;
			busyindicator.BackgroundColor = (Color)Resource("BackgroundPrimary");
			busyindicator.TextColor = (Color)Resource("BackgroundSelected");
			stackLayout6.Children.Add(busyindicator);
			stackLayout0.Children.Add(stackLayout6);

			Content = stackLayout0;
		}

		private void __InitComponentRuntime() => throw new System.NotSupportedException();
	}
}
