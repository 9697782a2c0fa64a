/*
 * Builds a product detail view in code: a scroll view holding a grid whose two side columns take
 * their width from Padding, around a product image, a quantity spinner, an item list and a
 * condiment list. The view shows or hides itself from Active. Taps and loads on the lists reach
 * commands through event-to-command behaviors.
 */
using talreZa.Commerce.Mobile.App.Common;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using System;
using System.Data.SqlTypes;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class ProductView : ContentView
    {
        private ProductView productDetailView;
        private SfNumericUpDown quantity;
        private SfListView productDetail;
        private SfListView condiments;

        public CultureInfo cultureInfo;
        public ProductView()
        {
            InitializeComponent();
            this.InitializeGroupDescriptor();
            cultureInfo = ConstantSettings.CULTURE;
            // NumericUp Down view https://help.syncfusion.com/xamarin/numeric-textbox/button-customization#increment-and-decrement-icon
        }

        /// <summary>
        /// The converters are added to Resources before any FindResource call, so later lookups can
        /// find them locally.
        /// </summary>
        private void InitializeComponent()
        {
            productDetailView = this;
            this.SetBinding(IsVisibleProperty, "Active");

            var eventArgsConverter = new EventArgsConverter();
            Resources.Add("EventArgs", eventArgsConverter);
            Resources.Add("ListViewColorConverter", new ListViewIndexToColorConverter());
            Resources.Add("LeftNavigationVisibilityConverter", new LeftNavigationVisibilityConverter());
            Resources.Add("RightNavigationVisibilityConverter", new RightNavigationVisibilityConverter());
            Resources.Add("ProductListHeightConverter", new ProductListviewHeightConverter());
            Resources.Add("ImageProductVisibilityConverter", new ImageProductVisibilityConverter());

            var scrollView = new ScrollView
            {
                BackgroundColor = (Color)FindResource("WhiteBackground")
            };

            var grid = new Grid
            {
                BackgroundColor = (Color)FindResource("WhiteBackground")
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var leftColumn = new ColumnDefinition();
            leftColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
            grid.ColumnDefinitions.Add(leftColumn);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var rightColumn = new ColumnDefinition();
            rightColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
            grid.ColumnDefinitions.Add(rightColumn);

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };
            Grid.SetRow(content, 1);
            Grid.SetColumn(content, 1);

            // Product image
            var imageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };
            var productImage = new Image();
            productImage.SetBinding(Image.SourceProperty, "SelectedProductImageUrl");
            productImage.Style = (Style)FindResource("ImageProduct");
            productImage.SetBinding(IsVisibleProperty, "IsProductImageVisible");
            imageLayout.Children.Add(productImage);
            content.Children.Add(imageLayout);

            // Quantity
            quantity = new SfNumericUpDown();
            quantity.SetBinding(SfNumericUpDown.ValueProperty, "Quantity", BindingMode.TwoWay);
            quantity.SpinButtonAlignment = SpinButtonAlignment.Both;
            quantity.Minimum = 1;
            quantity.MaximumDecimalDigits = 0;
            quantity.ValueChanged += quantity_ValueChanged;
            quantity.ValueChangeMode = ValueChangeMode.OnKeyFocus;
            quantity.StepValue = 1;
            quantity.AutoReverse = false;
            quantity.SelectAllOnFocus = true;
            quantity.IsEnabled = true;
            quantity.Style = (Style)FindResource("QtyNumeric");

            var incrementSettings = new UpDownButtonSettings
            {
                Style = (Style)FindResource("UpDownButton")
            };
            var plusImage = new Image
            {
                Source = (ImageSource)new ImageSourceExtension { ImageSource = "plus_icon" }.ProvideValue(null),
                Aspect = Aspect.AspectFit,
                Style = (Style)FindResource("QtyImageButton")
            };
            incrementSettings.SetValue(UpDownButtonSettings.ButtonViewProperty, plusImage);
            quantity.SetValue(SfNumericUpDown.IncrementButtonSettingsProperty, incrementSettings);

            var decrementSettings = new UpDownButtonSettings
            {
                Style = (Style)FindResource("UpDownButton")
            };
            var minusImage = new Image
            {
                Source = (ImageSource)new ImageSourceExtension { ImageSource = "minus_icon" }.ProvideValue(null),
                Aspect = Aspect.AspectFit,
                Style = (Style)FindResource("QtyImageButton")
            };
            decrementSettings.SetValue(UpDownButtonSettings.ButtonViewProperty, minusImage);
            quantity.SetValue(SfNumericUpDown.DecrementButtonSettingsProperty, decrementSettings);
            content.Children.Add(quantity);

            // Item selection title
            var titleFrame = new Frame
            {
                CornerRadius = 0,
                BorderColor = (Color)FindResource("Border"),
                Padding = new Thickness(1),
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, -8),
                Content = new Label
                {
                    Text = "Item Selection",
                    Style = (Style)FindResource("LabelCondimentTitle")
                }
            };
            content.Children.Add(titleFrame);

            // Product items
            productDetail = new SfListView();
            productDetail.SetBinding(SfListView.ItemsSourceProperty, "Items");
            productDetail.SetBinding(SfListView.SelectedItemProperty, "SelectedItem");
            productDetail.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            productDetail.IsScrollingEnabled = false;
            productDetail.AutoFitMode = AutoFitMode.DynamicHeight;
            productDetail.Style = (Style)FindResource("ProductListView");
            productDetail.SetBinding(HeightRequestProperty, "ProductListHeight");
            productDetail.ItemTemplate = new DataTemplate(LoadProductItemTemplate);
            productDetail.SelectedItemTemplate = new DataTemplate(LoadSelectedProductItemTemplate);
            productDetail.Behaviors.Add(CreateEventToCommandBehavior("Loaded", "LoadedCommand", eventArgsConverter));
            productDetail.Behaviors.Add(CreateEventToCommandBehavior("ItemTapped", "TapCommand", eventArgsConverter));
            content.Children.Add(productDetail);

            // Condiments
            condiments = new SfListView();
            condiments.SetBinding(IsVisibleProperty, "IsCondimentExist");
            condiments.SetBinding(SfListView.ItemsSourceProperty, "CondimentGroups");
            condiments.AutoFitMode = AutoFitMode.DynamicHeight;
            condiments.Margin = new Thickness(0);
            condiments.IsScrollingEnabled = false;
            condiments.HorizontalOptions = LayoutOptions.FillAndExpand;
            condiments.VerticalOptions = LayoutOptions.FillAndExpand;
            condiments.SetBinding(HeightRequestProperty, "CondimentListHeight");
            condiments.GroupHeaderTemplate = new DataTemplate(LoadCondimentGroupHeaderTemplate);
            condiments.ItemTemplate = new DataTemplate(LoadCondimentItemTemplate);
            condiments.Behaviors.Add(CreateEventToCommandBehavior("ItemTapped", "CondimentTapCommand", eventArgsConverter));
            condiments.Behaviors.Add(CreateEventToCommandBehavior("Loaded", "CondimentLoadedCommand", eventArgsConverter));
            content.Children.Add(condiments);

            grid.Children.Add(content);
            scrollView.Content = grid;
            Content = scrollView;
        }

        private object LoadCondimentItemTemplate()
        {
            return new CondimentItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
        }

        private sealed partial class CondimentItemTemplate
        {
            internal object[] parentValues;
        }

        /// <summary>
        /// The command is bound by path on the binding context. Event arguments are passed through
        /// the shared converter.
        /// </summary>
        private static EventToCommandBehavior CreateEventToCommandBehavior(string eventName, string commandPath, IValueConverter converter)
        {
            var behavior = new EventToCommandBehavior();
            behavior.SetValue(EventToCommandBehavior.EventNameProperty, eventName);
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            behavior.Converter = converter;
            return behavior;
        }

        /// <summary>
        /// Local resources take precedence over application resources with the same key. Returns
        /// null when neither dictionary has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
