/*
 * Builds one row of a recurring pickup list in code: a cell holding a six-column grid with a day
 * label, a checkbox, a time label, a clock button and a dialog time picker. Most bindings use the
 * row's own binding context. The button command and the picker's minute interval instead bind
 * through the element named "recurringPickupOptions", which is found among parentValues. The
 * picker header colors are looked up in the resource dictionaries of parentValues and then in the
 * application's. parentValues must be assigned before LoadDataTemplate is called, because both
 * lookup helpers loop over it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Pickers;
using talreZa.Commerce.Mobile.App.Common;

namespace talreZa.Commerce.Mobile.App.Views {
    public partial class CheckoutView : ContentView {
        private sealed partial class RecurringPickupItemTemplate {
            /// <summary>
            /// Candidate ancestors, searched in array order by FindReference and FindResource, so
            /// earlier entries win when names or keys repeat.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                var grid = new Grid();
                var recurringTimePickup = new SfTimePicker();

                // Each row gets its own name scope attached to the cell, so the picker's name is
                // registered per row and not shared across rows.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("recurringTimePickup", recurringTimePickup);
                // An existing StyleId is kept, and only a missing one is set to the registered
                // name.
                if (recurringTimePickup.StyleId == null)
                    recurringTimePickup.StyleId = "recurringTimePickup";

                // Widths are 5, 100, 40, star, 40 and 5, so columns 0 and 5 stay empty as fixed
                // margins and the time label takes the leftover width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

                var dayLabel = new Label();
                Grid.SetColumn(dayLabel, 1);
                dayLabel.SetBinding(Label.TextProperty, "Day");
                grid.Children.Add(dayLabel);

                var dayCheckBox = new CheckBox();
                Grid.SetColumn(dayCheckBox, 2);
                grid.Children.Add(dayCheckBox);

                var timeLabel = new Label();
                Grid.SetColumn(timeLabel, 3);
                timeLabel.SetBinding(Label.TextProperty, "RecurringTime");
                grid.Children.Add(timeLabel);

                // The options element is resolved once here, and the same result serves as the
                // binding source for both the command and the minute interval.
                var pickupOptions = FindReference("recurringPickupOptions");

                var timeButton = new ImageButton();
                Grid.SetColumn(timeButton, 4);
                timeButton.WidthRequest = 40d;
                timeButton.HeightRequest = 40d;
                timeButton.BackgroundColor = Color.Transparent;
                // The command comes from the options element's context, while the parameter is
                // this row's Day, so a single shared command learns which day was tapped.
                timeButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.RecurringTimePickupCommand", source: pickupOptions));
                timeButton.SetBinding(ImageButton.CommandParameterProperty, "Day");
                timeButton.Source = (ImageSource)new ImageResourceExtension { Source = "talreZa.Commerce.Mobile.App.Icons.time.png" }.ProvideValue(null);
                grid.Children.Add(timeButton);

                recurringTimePickup.PickerMode = PickerMode.Dialog;
                // The dialog opens and closes as the row's OpenRecurringTimePickup value changes.
                recurringTimePickup.SetBinding(SfTimePicker.IsOpenProperty, "OpenRecurringTimePickup");
                recurringTimePickup.SetBinding(SfTimePicker.MinuteIntervalProperty, new Binding("BindingContext.MinutesTimeInterval", source: pickupOptions));
                recurringTimePickup.HeaderBackgroundColor = (Color)FindResource("BackgroundSelected");
                recurringTimePickup.HeaderTextColor = (Color)FindResource("ForegroundSelected");
                grid.Children.Add(recurringTimePickup);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Skips entries that are not Elements and returns the first non-null match from
            /// FindByName, or null when no ancestor has the name.
            /// </summary>
            private object FindReference(string name) {
                foreach (var parent in parentValues) {
                    if (parent is Element element) {
                        var found = element.FindByName<object>(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// Checks only the Resources of VisualElement entries, then falls back to the current
            /// Application; it returns null if the key appears nowhere.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
