/*
 * Builds, in code rather than markup, the header and footer views of a delete-account popup shown
 * by SettingsView. Each template's LoadDataTemplate builds a fresh Grid on every call and looks up
 * named styles through FindStyle. FindStyle searches the template's parentValues in order and then
 * the application resources. The header shows a titled label, and the footer shows Cancel and
 * Proceed buttons whose commands and side column widths come from the binding context. The header
 * class is split into two partial declarations, so its LoadDataTemplate reads the parentValues
 * field declared in the second part.
 */
namespace talreZa.Commerce.Mobile.App.Views {
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    
    
    public partial class SettingsView : Xamarin.Forms.ContentView {
        
        /// <summary>
        /// Returns on the first element whose resources contain the key, so earlier parents
        /// override later ones and the application. If that value is not a Style, the as-cast
        /// yields null and the search stops there instead of falling through.
        /// </summary>
        private static Style FindStyle(object[] parentValues, string key) {
            if (parentValues != null) {
                foreach (object parent in parentValues) {
                    VisualElement element = parent as VisualElement;
                    object value;
                    if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        return value as Style;
                }
            }
            // Reached when parentValues is null or no parent holds the key.
            Application application = Application.Current;
            object appValue;
            if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out appValue))
                return appValue as Style;
            // A null result leaves the control's Style unset.
            return null;
        }
        
        private sealed partial class DeleteAccountHeaderTemplate {
            
            internal object LoadDataTemplate() {
                Grid grid = new Grid();
                // Star rows split the height 1:9, so at a height of 100 the first row gets 10 and
                // the second 90.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(9, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                
                // The title sits in the second row, leaving the first tenth of the header empty.
                StackLayout outerStack = new StackLayout { Margin = new Thickness(20, 0, 0, 0) };
                Grid.SetRow(outerStack, 1);
                Grid.SetColumn(outerStack, 0);
                
                StackLayout titleStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                
                Label titleLabel = new Label { Text = "Delete Account" };
                // When parentValues is null, the loop is skipped and only application resources
                // are searched.
                titleLabel.Style = FindStyle(parentValues, "PopupTitle");
                
                titleStack.Children.Add(titleLabel);
                outerStack.Children.Add(titleStack);
                grid.Children.Add(outerStack);
                return grid;
            }
        }
        
        private sealed class DeleteAccountFooterTemplate {
            
            /// <summary>
            /// Should hold the view's ancestors in lookup order, and be assigned before
            /// LoadDataTemplate runs.
            /// </summary>
            internal object[] parentValues;
            
            internal global::talreZa.Commerce.Mobile.App.Views.SettingsView root;
            
            public DeleteAccountFooterTemplate() {
            }
            
            internal object LoadDataTemplate() {
                Grid grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                
                ColumnDefinition leftColumn = new ColumnDefinition();
                // The binding resolves "Padding" on the binding context, and both side columns use
                // the same path, so they stay equal in width.
                leftColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
                grid.ColumnDefinitions.Add(leftColumn);
                // The star column takes whatever width the two bound columns leave.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                ColumnDefinition rightColumn = new ColumnDefinition();
                rightColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
                grid.ColumnDefinitions.Add(rightColumn);
                
                // End alignment pushes both buttons to the right edge of the middle column.
                StackLayout buttonStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 20)
                };
                Grid.SetColumn(buttonStack, 1);
                
                SfButton cancelButton = new SfButton { Text = "Cancel" };
                // The command names resolve against the binding context, and both buttons share
                // one style.
                cancelButton.SetBinding(SfButton.CommandProperty, "CancelDeleteAccount");
                cancelButton.Style = FindStyle(parentValues, "ButtonClearData");
                buttonStack.Children.Add(cancelButton);
                
                SfButton proceedButton = new SfButton { Text = "Proceed" };
                proceedButton.SetBinding(SfButton.CommandProperty, "ProceedDeleteAccount");
                proceedButton.Style = FindStyle(parentValues, "ButtonClearData");
                buttonStack.Children.Add(proceedButton);
                
                grid.Children.Add(buttonStack);
                return grid;
            }
        }
        
        private sealed partial class DeleteAccountHeaderTemplate {
            
            /// <summary>
            /// Read by this class's LoadDataTemplate when it resolves the title style.
            /// </summary>
            internal object[] parentValues;
            
            internal global::talreZa.Commerce.Mobile.App.Views.SettingsView root;
            
            public DeleteAccountHeaderTemplate() {
            }
        }
    }
}
