using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class OrderPage : ContentPage
    {
        private sealed class bo
        {
            internal object[] parentValues;

            internal OrderPage root;

            internal object LoadDataTemplate()
            {
                Grid grid2 = new Grid();

                RowDefinition rowDefinition4 = new RowDefinition
                {
                    Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5")
                };
                grid2.RowDefinitions.Add(rowDefinition4);
                RowDefinition rowDefinition3 = new RowDefinition
                {
                    Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")
                };
                grid2.RowDefinitions.Add(rowDefinition3);
                RowDefinition rowDefinition2 = new RowDefinition
                {
                    Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5")
                };
                grid2.RowDefinitions.Add(rowDefinition2);

                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.SetBinding(ColumnDefinition.WidthProperty, new Binding("Padding"));
                grid2.ColumnDefinitions.Add(columnDefinition);
                ColumnDefinition columnDefinition2 = new ColumnDefinition
                {
                    Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")
                };
                grid2.ColumnDefinitions.Add(columnDefinition2);
                ColumnDefinition columnDefinition3 = new ColumnDefinition();
                columnDefinition3.SetBinding(ColumnDefinition.WidthProperty, new Binding("Padding"));
                grid2.ColumnDefinitions.Add(columnDefinition3);

                StackLayout stackLayout = new StackLayout();
                stackLayout.SetValue(Grid.RowProperty, 1);
                stackLayout.SetValue(Grid.ColumnProperty, 1);
                stackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                stackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);

                Syncfusion.XForms.Buttons.SfButton okButton = new Syncfusion.XForms.Buttons.SfButton();
                okButton.SetValue(Syncfusion.XForms.Buttons.SfButton.TextProperty, "OK");
                okButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding("CloseWarningAddToCart"));
                okButton.Style = FindStyle("ButtonClearData");
                okButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("WarningStyle"));
                stackLayout.Children.Add(okButton);

                Syncfusion.XForms.Buttons.SfButton noButton = new Syncfusion.XForms.Buttons.SfButton();
                noButton.SetValue(Syncfusion.XForms.Buttons.SfButton.TextProperty, "No");
                noButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding("ConfirmationNo"));
                noButton.Style = FindStyle("ButtonClearData");
                noButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConfirmationStyle"));
                stackLayout.Children.Add(noButton);

                Syncfusion.XForms.Buttons.SfButton yesButton = new Syncfusion.XForms.Buttons.SfButton();
                yesButton.SetValue(Syncfusion.XForms.Buttons.SfButton.TextProperty, "Yes");
                yesButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding("ConfirmationYes"));
                yesButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandParameterProperty, new Binding("CommandParam"));
                yesButton.Style = FindStyle("ButtonClearData");
                yesButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConfirmationStyle"));
                stackLayout.Children.Add(yesButton);

                grid2.Children.Add(stackLayout);
                return grid2;
            }

            private Style FindStyle(string key)
            {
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
                return null;
            }
        }

        private sealed partial class bp
        {
            internal object[] parentValues;

            internal OrderPage root;
        }
    }
}
