/*
 * Builds, in code, the row layout for one condiment choice: a bordered frame holding a grid with
 * the description, the price caption and a checkbox, each bound by path to the row's binding
 * context. Every colour and style comes through FindResource, which searches the parentValues
 * elements in order before the application resources, so one of them must hold each key before a
 * row is built.
 */
using Syncfusion.XForms.Buttons;
using System.Collections.Generic;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class ProductView : ContentView
    {
        private sealed partial class CondimentItemTemplate
        {
            /// <summary>
            /// Each call returns a new ViewCell, so no view is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell cell = new ViewCell();

                Frame frame = new Frame();
                frame.CornerRadius = 0f;
                frame.VerticalOptions = LayoutOptions.FillAndExpand;
                frame.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The cast throws if the resource found under this key is not a Color.
                frame.BorderColor = (Color)FindResource("Border");
                frame.BackgroundColor = (Color)FindResource("CondimentItemColor");
                frame.Padding = new Thickness(1.0);

                Grid grid = new Grid();
                grid.BackgroundColor = Color.Transparent;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Columns are a 1-unit edge, the description taking the remainder, 60 for the
                // price, 30 for the checkbox and another 1-unit edge; a 300-wide row leaves 300 -
                // 92 = 208 for the description.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

                Label descriptionLabel = new Label();
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, "CondimentDescription");
                descriptionLabel.Style = (Style)FindResource("LabelProductDetail");
                grid.Children.Add(descriptionLabel);

                Label priceLabel = new Label();
                Grid.SetColumn(priceLabel, 2);
                priceLabel.SetBinding(Label.TextProperty, "PriceCaption");
                priceLabel.Style = (Style)FindResource("LabelProductDetailPrice");
                grid.Children.Add(priceLabel);

                SfCheckBox selectedCheckBox = new SfCheckBox();
                Grid.SetColumn(selectedCheckBox, 3);
                selectedCheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Selected", BindingMode.TwoWay));
                // Touches pass through the checkbox, so it only shows Selected; the two-way
                // binding still updates it when Selected changes elsewhere.
                selectedCheckBox.InputTransparent = true;
                selectedCheckBox.HorizontalOptions = LayoutOptions.End;
                selectedCheckBox.SetValue(SfCheckBox.CornerRadiusProperty, 10.0);
                selectedCheckBox.Scale = 1.0;
                selectedCheckBox.CheckedColor = (Color)FindResource("CheckboxCheckedColor");
                selectedCheckBox.UncheckedColor = (Color)FindResource("CheckboxUnheckedColor");
                grid.Children.Add(selectedCheckBox);

                frame.Content = grid;
                cell.View = frame;
                return cell;
            }

            /// <summary>
            /// Returns the first match: parentValues entries are tried in order, skipping any that
            /// is not a VisualElement or lacks the key, then the application resources.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                    return applicationValue;

                // A missing key stops the whole template from being built instead of falling back
                // to a default value.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
