/*
 * Builds two popup bodies in code for the settings screen: a padded prompt asking the user to
 * confirm clearing local data, and a two-row grid holding a centered Delete Account title. Both
 * look up named styles through FindStyle and return the finished layout as object.
 */
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class SettingsView : ContentView
    {
        //Methods
        #region Load Data Template
        private object LoadClearDataContentTemplate()
        {
            var container = new StackLayout();
            container.Padding = new Thickness(10);
            // The black TextColor set here takes precedence over any color the LabelSetting style
            // supplies.
            var promptLabel = new Label() { Style = FindStyle("LabelSetting"), TextColor = Color.FromRgb(0, 0, 0), Text = "Are you sure you want to clear your data? Your local data will be cleared completely from this device", HorizontalOptions = LayoutOptions.Fill, };
            container.Children.Add(promptLabel);
            return container;
        }

        private object LoadDeleteAccountTemplate()
        {
            // Star heights 1 and 9 split the height in a 10 to 90 ratio, so a 400-unit popup gets
            // rows of 40 and 360.
            var container = new Grid()
            {
                RowDefinitions = new RowDefinitionCollection { new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition() { Height = new GridLength(9, GridUnitType.Star) }, },
                ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
            };

            // The 20-unit left margin means the title centers within the remaining width, slightly
            // right of the popup's middle.
            var contentLayout = new StackLayout()
            {
                Margin = new Thickness(20, 0, 0, 0)
            };

            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };

            var popupTitleLabel = new Label()
            {
                Text = "Delete Account",
                Style = FindStyle("PopupTitle"),
            };

            stackLayout.Children.Add(popupTitleLabel);
            contentLayout.Children.Add(stackLayout);
            // Column 0, row 1 puts the title in the larger row and leaves the top tenth empty.
            container.Children.Add(contentLayout, 0, 1);
            return container;
        }
        #endregion
    }
}
