/*
 * Builds the three parts of the terms-and-conditions popup in code: a header with a styled title,
 * a content area with a WebView bound to HtmlSource, and a footer with a Close button bound to the
 * CloseTermsAndCond command. Each part is a DataTemplate whose factory builds a new Grid every
 * time it is invoked. Styles are looked up by key, first in the view's own resources and then in
 * the application's. Three nested holder classes each keep a CustomerView in root and expose
 * LoadDataTemplate, which builds the matching template and creates its content at once, so root
 * must be set before that call.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class CustomerView : ContentView
    {
        private DataTemplate CreateTermsHeaderTemplate ()
        {
            return new DataTemplate (() =>
            {
                var grid = new Grid ();
                // The 1:9 star ratio gives the first row a tenth of the height, e.g. 20 of 200
                // units, with 180 left for row 1.
                grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
                grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (9, GridUnitType.Star) });
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End
                };
                // VerticalOptions End places the title at the bottom of the larger row, just above
                // the content.
                Grid.SetRow (stack, 1);
                Grid.SetColumn (stack, 0);

                var title = new Label
                {
                    Text = "Term & Conditions",
                    Style = FindStyle ("PopupTitle")
                };
                stack.Children.Add (title);

                grid.Children.Add (stack);
                return grid;
            });
        }

        private DataTemplate CreateTermsContentTemplate ()
        {
            return new DataTemplate (() =>
            {
                var grid = new Grid ();
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
                // The fixed 5-unit second column holds no child and only leaves a gap to the right
                // of the WebView.
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (5) });

                var content = new WebView
                {
                    AutomationId = "TermsAndConditionContent"
                };
                Grid.SetColumn (content, 0);
                // No source is set on this binding, so HtmlSource is read from the BindingContext
                // the created grid inherits.
                content.SetBinding (WebView.SourceProperty, "HtmlSource");

                grid.Children.Add (content);
                return grid;
            });
        }

        private DataTemplate CreateTermsFooterTemplate ()
        {
            return new DataTemplate (() =>
            {
                var grid = new Grid ();
                // The button sits in the star row between a fixed 1-unit top row and a fixed
                // 5-unit bottom row.
                grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1) });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (5) });

                var leftColumn = new ColumnDefinition ();
                // Both side columns bind their Width to the same Padding property, so the button
                // area is inset equally on each side.
                leftColumn.SetBinding (ColumnDefinition.WidthProperty, "Padding");
                grid.ColumnDefinitions.Add (leftColumn);
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
                var rightColumn = new ColumnDefinition ();
                rightColumn.SetBinding (ColumnDefinition.WidthProperty, "Padding");
                grid.ColumnDefinitions.Add (rightColumn);

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow (stack, 1);
                Grid.SetColumn (stack, 1);

                var closeButton = new SfButton
                {
                    Text = "Close",
                    AutomationId = "BtnCloseTermsAndCond"
                };
                // Tapping Close runs whatever command the binding context exposes as
                // CloseTermsAndCond.
                closeButton.SetBinding (SfButton.CommandProperty, "CloseTermsAndCond");
                closeButton.Style = FindStyle ("ButtonTermsAndCondition");
                stack.Children.Add (closeButton);

                grid.Children.Add (stack);
                return grid;
            });
        }

        private Style FindStyle (string key)
        {
            // A key in the view's resources wins over the application's. If that value is not a
            // Style, null is returned without checking the application. A key missing from both
            // also gives null.
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out value))
                return value as Style;
            return null;
        }

        private sealed class PopupHeaderTemplate
        {
            internal CustomerView root;
            internal object[] parentValues;
            /// <summary>
            /// Each call builds a new template and new content, so no views are shared between
            /// calls.
            /// </summary>
            internal object LoadDataTemplate () => root.CreateTermsHeaderTemplate ().CreateContent ();
        }

        private sealed class PopupContentTemplate
        {
            internal CustomerView root;
            internal object[] parentValues;
            internal object LoadDataTemplate () => root.CreateTermsContentTemplate ().CreateContent ();
        }

        private sealed class PopupFooterTemplate
        {
            internal CustomerView root;
            internal object[] parentValues;
            internal object LoadDataTemplate () => root.CreateTermsFooterTemplate ().CreateContent ();
        }
    }
}
