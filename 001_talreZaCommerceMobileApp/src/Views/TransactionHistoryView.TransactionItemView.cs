/*
 * Builds one transaction row in code, with the date and receipt number bound by path into a
 * bordered grid. Colors and styles come from FindStaticResource, which checks this view's
 * resources before the application's.
 */
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Views;

public partial class TransactionHistoryView : ContentView
{
    private View CreateTransactionItemView()
    {
        // The one-unit padding lets the Border background show around the grid as a thin outline.
        var stackLayout = new StackLayout
        {
            BackgroundColor = (Color)FindStaticResource("Border"),
            Padding = new Thickness(1.0, 1.0, 1.0, 1.0)
        };

        var grid = new Grid
        {
            BackgroundColor = (Color)FindStaticResource("BackgroundPrimary"),
            HeightRequest = 70.0,
            VerticalOptions = LayoutOptions.StartAndExpand
        };
        // Fixed 2-unit edge rows and 1-unit edge columns act as inner margins. The two equal star
        // rows split what remains, so from a height of 70 each gets (70 - 4) / 2 = 33.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });

        var transactionDateLabel = new Label();
        Grid.SetRow(transactionDateLabel, 1);
        Grid.SetColumn(transactionDateLabel, 1);
        // The path resolves against whatever BindingContext the row receives.
        transactionDateLabel.SetBinding(Label.TextProperty, "TransactionDate");
        transactionDateLabel.Style = (Style)FindStaticResource("TransactionGridLabel");
        grid.Children.Add(transactionDateLabel);

        var receiptNumberLabel = new Label();
        Grid.SetRow(receiptNumberLabel, 2);
        Grid.SetColumn(receiptNumberLabel, 1);
        receiptNumberLabel.SetBinding(Label.TextProperty, "ReceiptNumber");
        receiptNumberLabel.Style = (Style)FindStaticResource("TransactionGridLabel");
        grid.Children.Add(receiptNumberLabel);

        stackLayout.Children.Add(grid);
        return stackLayout;
    }

    private object FindStaticResource(string key)
    {
        // Local resources are checked first, so a key defined here overrides the same key at
        // application level. A key found in neither place yields null.
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        return null;
    }
}
