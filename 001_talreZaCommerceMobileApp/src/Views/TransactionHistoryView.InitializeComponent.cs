/*
 * Builds the transaction history screen in code rather than XAML. The view makes its own
 * TransactionHistoryViewModel the binding context, so the data grid reads its rows from
 * Transactions, the receipt popup opens on DisplayPopup and the loading popup opens on IsLoading.
 * Each grid column and popup part gets its content from a small nested loader class. That class
 * keeps a reference to the view and calls one of the view's factory methods whenever the template
 * is instantiated.
 */
namespace talreZa.Commerce.Mobile.App.Views
{
    using talreZa.Commerce.Mobile.App.Common;
    using talreZa.Commerce.Mobile.App.Services;
    using talreZa.Commerce.Mobile.App.ViewModels;

    using Syncfusion.SfDataGrid.XForms;
    using Syncfusion.XForms.PopupLayout;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Transaction history view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionHistoryView : ContentView
    {
        private TransactionHistoryView transactionHistory;
        private TransactionHistoryViewModel transactionVM;
        private SfDataGrid dataGrid;
        private SfPopupLayout popup;
        private SfPopupLayout indicator;

        private void InitializeComponent()
        {
            transactionHistory = this;
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("transactionHistory", this);
            if (StyleId == null)
            {
                StyleId = "transactionHistory";
            }

            transactionVM = new TransactionHistoryViewModel();
            BindingContext = transactionVM;

            var layoutGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["BackgroundPrimary"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

            dataGrid = new SfDataGrid
            {
                StyleId = "dataGrid",
                AutomationId = "HistoryGrid",
                AutoGenerateColumns = false,
                Style = (Style)Application.Current.Resources["GridHistory"],
                DefaultColumnWidth = 105d
            };
            dataGrid.SetBinding(SfDataGrid.ItemsSourceProperty, "Transactions");

            dataGrid.Columns.Add(new GridTemplateColumn
            {
                MappingName = "ReceiptNumber",
                Padding = new Thickness(0d),
                ColumnSizer = ColumnSizer.Star,
                HeaderTemplate = new DataTemplate(new ReceiptNumberHeaderTemplate { root = this }.LoadDataTemplate),
                CellTemplate = new DataTemplate(new ReceiptNumberCellTemplate { root = this }.LoadDataTemplate)
            });
            dataGrid.Columns.Add(new GridTemplateColumn
            {
                MappingName = "TransactionType",
                Padding = new Thickness(0d),
                ColumnSizer = ColumnSizer.Star,
                HeaderTemplate = new DataTemplate(new TransactionTypeHeaderTemplate { root = this }.LoadDataTemplate),
                CellTemplate = new DataTemplate(new TransactionTypeCellTemplate { root = this }.LoadDataTemplate)
            });
            dataGrid.Columns.Add(new GridTemplateColumn
            {
                MappingName = "TotalAmount",
                Padding = new Thickness(0d),
                ColumnSizer = ColumnSizer.Star,
                HeaderTemplate = new DataTemplate(new TotalAmountHeaderTemplate { root = this }.LoadDataTemplate),
                CellTemplate = new DataTemplate(new TotalAmountCellTemplate { root = this }.LoadDataTemplate)
            });
            dataGrid.Columns.Add(new GridTemplateColumn
            {
                MappingName = "ReceiptContents",
                HeaderText = " ",
                Padding = new Thickness(0d),
                Width = 53d,
                ColumnSizer = ColumnSizer.Star,
                HeaderTemplate = new DataTemplate(new ReceiptContentsHeaderTemplate { root = this }.LoadDataTemplate),
                CellTemplate = new DataTemplate(new ReceiptContentsCellTemplate { root = this }.LoadDataTemplate)
            });

            var gridFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d),
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Content = dataGrid
            };
            Grid.SetColumn(gridFrame, 1);
            layoutGrid.Children.Add(gridFrame);

            popup = new SfPopupLayout
            {
                StyleId = "popup",
                ClosePopupOnBackButtonPressed = false,
                StaysOpen = true
            };
            popup.SetBinding(SfPopupLayout.IsOpenProperty, "DisplayPopup");
            popup.PopupView = new PopupView
            {
                ShowCloseButton = false,
                Style = (Style)Application.Current.Resources["ReceiptPopup"],
                HeaderTemplate = new DataTemplate(new ReceiptPopupHeaderTemplate { root = this }.LoadDataTemplate),
                FooterTemplate = new DataTemplate(new ReceiptPopupFooterTemplate { root = this }.LoadDataTemplate),
                ContentTemplate = new DataTemplate(new ReceiptPopupContentTemplate { root = this }.LoadDataTemplate)
            };
            popup.Content = new StackLayout();
            layoutGrid.Children.Add(popup);

            indicator = new SfPopupLayout
            {
                StyleId = "indicator",
                ClosePopupOnBackButtonPressed = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StaysOpen = true
            };
            indicator.SetBinding(SfPopupLayout.IsOpenProperty, "IsLoading");
            indicator.PopupView = new PopupView
            {
                ShowCloseButton = false,
                ShowFooter = false,
                ShowHeader = false,
                ContentTemplate = new DataTemplate(new LoadingPopupContentTemplate { root = this }.LoadDataTemplate)
            };
            layoutGrid.Children.Add(indicator);

            Content = layoutGrid;
        }

        /// <summary>
        /// Each loader class is created once per template, and its LoadDataTemplate runs again for
        /// every header, cell or popup part that the template produces.
        /// </summary>
        private sealed class ReceiptNumberHeaderTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateReceiptHeaderTemplate().CreateContent();
        }

        private sealed class ReceiptNumberCellTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateTransactionItemView();
        }

        private sealed class TransactionTypeHeaderTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateTransactionHeaderTemplate().CreateContent();
        }

        private sealed class TransactionTypeCellTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate()
            {
                // Looks up the label style by key through the view, then binds the label text to
                // the TransactionType of the row item.
                var transactionTypeLabel = new Label { Style = (Style)root.FindStaticResource("TransactionGridLabel") };
                transactionTypeLabel.SetBinding(Label.TextProperty, "TransactionType");
                return transactionTypeLabel;
            }
        }

        private sealed class TotalAmountHeaderTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateAmountHeaderTemplate().CreateContent();
        }

        private sealed class TotalAmountCellTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateTotalAmountTemplate().CreateContent();
        }

        private sealed class ReceiptContentsHeaderTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateSelectionTemplate().CreateContent();
        }

        private sealed class ReceiptContentsCellTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateReceiptButtonCell();
        }

        private sealed class ReceiptPopupHeaderTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateReceiptPopupHeaderTemplate().CreateContent();
        }

        private sealed class ReceiptPopupContentTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateReceiptTemplate().CreateContent();
        }

        private sealed class LoadingPopupContentTemplate
        {
            internal TransactionHistoryView root;
            internal object LoadDataTemplate() => root.CreateBusyIndicatorTemplate().CreateContent();
        }
    }
}
