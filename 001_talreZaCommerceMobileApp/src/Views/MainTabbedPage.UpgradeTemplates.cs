/*
 * Builds two data templates in code for an upgrade prompt: a content area showing bound update
 * text, and a footer with No and Yes buttons bound to reject and accept commands. Bindings resolve
 * against whatever binding context the template's view receives. Both templates get their named
 * styles from FindStyle, which searches page resources before application resources.
 */
using Xamarin.Forms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.Buttons;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : ContentPage
    {
        #region Fields

        #endregion Fields

        #region Templates

        private DataTemplate CreateUpgradeContentTemplate()
        {
            // The factory runs each time the template is inflated, so each use gets fresh views,
            // and styles are looked up at that moment.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The fixed 5-unit side columns act as margins, and the stack goes in the star
                // column at index 1.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetColumn(stack, 1);

                var label = new Label();
                // No binding source is set, so the path resolves against the binding context
                // inherited by the created grid.
                label.SetBinding(Label.TextProperty, "ContentUpdateText");
                // If the key is not found, FindStyle returns null and the label keeps its default
                // look.
                label.Style = FindStyle("LabelUpgradeApp");
                stack.Children.Add(label);

                grid.Children.Add(stack);
                return grid;
            });
        }

        private DataTemplate CreateUpgradeFooterTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });

                var leftColumn = new ColumnDefinition();
                // Both side columns take their width from the same bound Padding value, so the
                // buttons stay evenly inset.
                leftColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
                grid.ColumnDefinitions.Add(leftColumn);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                var rightColumn = new ColumnDefinition();
                rightColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
                grid.ColumnDefinitions.Add(rightColumn);

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End
                };
                // Row 1 and column 1 keep the buttons inside the 5-unit top and bottom rows and
                // the padded side columns.
                Grid.SetRow(stack, 1);
                Grid.SetColumn(stack, 1);

                var noButton = new SfButton { Text = "No" };
                noButton.SetBinding(SfButton.CommandProperty, "RejectUpgrade");
                noButton.Style = FindStyle("ButtonClearData");
                stack.Children.Add(noButton);

                var yesButton = new SfButton { Text = "Yes" };
                yesButton.SetBinding(SfButton.CommandProperty, "AcceptUpgrade");
                yesButton.Style = FindStyle("ButtonClearData");
                stack.Children.Add(yesButton);

                grid.Children.Add(stack);
                return grid;
            });
        }

        private Style FindStyle(string key)
        {
            // A page entry under the key always wins, even when it is not a Style; in that case
            // the as cast returns null and application resources are not checked.
            if (Resources != null && Resources.TryGetValue(key, out object pageValue))
                return pageValue as Style;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out object appValue))
                return appValue as Style;
            // Reached when neither dictionary holds the key.
            return null;
        }

        #endregion Templates
    }
}
