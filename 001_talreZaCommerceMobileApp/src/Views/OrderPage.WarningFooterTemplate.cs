/*
 * Builds in code the footer of an order page dialog: a three-by-three Grid whose centre cell holds
 * a right-aligned row of OK, No and Yes buttons. Each button's command and visibility are bound to
 * properties of the binding context the grid receives. OK appears with WarningStyle, and No and
 * Yes appear with ConfirmationStyle. Button styles come from FindStyle, so parentValues should be
 * set before LoadDataTemplate runs if ancestor styles are to be found.
 */
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class OrderPage : ContentPage
    {
        private sealed class WarningFooterTemplate
        {
            /// <summary>
            /// Ancestor objects that FindStyle searches in array order. When null, only application
            /// resources are consulted.
            /// </summary>
            internal object[] parentValues;

            internal OrderPage root;

            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();

                // Rows 0 and 2 are fixed 5-unit spacers, and row 1 takes the remaining height for
                // the buttons.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });

                ColumnDefinition leftColumn = new ColumnDefinition();
                // Both outer columns bind their width to the context's Padding, giving equal side
                // margins around the star-sized middle column.
                leftColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("Padding"));
                grid.ColumnDefinitions.Add(leftColumn);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                ColumnDefinition rightColumn = new ColumnDefinition();
                rightColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("Padding"));
                grid.ColumnDefinitions.Add(rightColumn);

                StackLayout buttonStack = new StackLayout();
                // Row 1, column 1 is the centre cell, and LayoutOptions.End pushes the buttons to
                // its right edge.
                buttonStack.SetValue(Grid.RowProperty, 1);
                buttonStack.SetValue(Grid.ColumnProperty, 1);
                buttonStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                buttonStack.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);

                Syncfusion.XForms.Buttons.SfButton okButton = new Syncfusion.XForms.Buttons.SfButton();
                okButton.SetValue(Syncfusion.XForms.Buttons.SfButton.TextProperty, "OK");
                okButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding("CloseWarningAddToCart"));
                okButton.Style = FindStyle("ButtonClearData");
                // Shown only while WarningStyle is true, so OK acts as the dismiss button of a
                // warning.
                okButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("WarningStyle"));
                buttonStack.Children.Add(okButton);

                Syncfusion.XForms.Buttons.SfButton noButton = new Syncfusion.XForms.Buttons.SfButton();
                noButton.SetValue(Syncfusion.XForms.Buttons.SfButton.TextProperty, "No");
                noButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding("ConfirmationNo"));
                noButton.Style = FindStyle("ButtonClearData");
                // No and Yes share the ConfirmationStyle binding, so they show or hide together.
                noButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConfirmationStyle"));
                buttonStack.Children.Add(noButton);

                Syncfusion.XForms.Buttons.SfButton yesButton = new Syncfusion.XForms.Buttons.SfButton();
                yesButton.SetValue(Syncfusion.XForms.Buttons.SfButton.TextProperty, "Yes");
                yesButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding("ConfirmationYes"));
                // Yes is the only button that passes CommandParam to its command.
                yesButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandParameterProperty, new Binding("CommandParam"));
                yesButton.Style = FindStyle("ButtonClearData");
                yesButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConfirmationStyle"));
                buttonStack.Children.Add(yesButton);

                grid.Children.Add(buttonStack);
                return grid;
            }

            private Style FindStyle(string key)
            {
                // Example: if the first parent has no "ButtonClearData" entry but the second does,
                // the second parent's value is returned and application resources are never
                // checked.
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return (Style)value;
                        }
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return (Style)appValue;
                }
                // With no match in any parent or in the application, the button's Style is set to
                // null.
                return null;
            }
        }

        private sealed partial class RemoveCartItemHeaderTemplate
        {
            /// <summary>
            /// Holds the same ancestor array and page reference as WarningFooterTemplate.
            /// </summary>
            internal object[] parentValues;

            internal OrderPage root;
        }
    }
}
