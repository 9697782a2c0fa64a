/*
 * Builds, in code, the order page's warning view: a three-column grid whose middle column stacks
 * labels and a web view, each bound by property name to whatever binding context the returned grid
 * receives.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
	public partial class OrderPage : ContentPage
	{
		private object LoadWarningTemplate()
		{
			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			// Fixed 5-unit columns on either side act as margins, and the star column between them
			// takes the remaining width.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

			StackLayout panel = new StackLayout();
			// Column 1 is the star column, so the panel sits between the two margins.
			panel.SetValue(Grid.ColumnProperty, 1);
			panel.HorizontalOptions = LayoutOptions.FillAndExpand;
			panel.VerticalOptions = LayoutOptions.FillAndExpand;

			Label label = new Label();
			label.SetBinding(Label.TextProperty, new Binding("SubTitleWarning"));
			label.Style = (Style)FindResource(new object[] { this }, "LabelUpgradeAppTitle");
			// These local values take precedence over the same properties set by the style.
			label.FontSize = 14;
			label.TextColor = (Color)FindResource(new object[] { this }, "ForegroundPrimary");
			// Shares the WarningStyle binding with the sub-content label, so both show or hide
			// together.
			label.SetBinding(Label.IsVisibleProperty, new Binding("WarningStyle"));
			panel.Children.Add(label);

			Label contentWarning = new Label();
			contentWarning.SetBinding(Label.TextProperty, new Binding("ContentWarning"));
			contentWarning.SetBinding(Label.IsVisibleProperty, new Binding("CommonLabelEnable"));
			contentWarning.Style = (Style)FindResource(new object[] { this }, "LabelUpgradeApp");
			panel.Children.Add(contentWarning);

			Label subContentWarning = new Label();
			subContentWarning.SetBinding(Label.TextProperty, new Binding("SubContentWarning"));
			subContentWarning.SetBinding(Label.IsVisibleProperty, new Binding("WarningStyle"));
			subContentWarning.Style = (Style)FindResource(new object[] { this }, "LabelUpgradeApp");
			subContentWarning.FontAttributes = FontAttributes.Bold;
			panel.Children.Add(subContentWarning);

			WebView pdfView = new WebView();
			// IsVisibleProperty here is the inherited VisualElement property, which also applies
			// to the WebView.
			pdfView.SetBinding(IsVisibleProperty, new Binding("HtmlEnable"));
			pdfView.WidthRequest = 400;
			pdfView.HeightRequest = 400;

			HtmlWebViewSource html = new HtmlWebViewSource();
			// Binding the source's Html keeps the web view's content in step with HTMLContent.
			html.SetBinding(HtmlWebViewSource.HtmlProperty, new Binding("HTMLContent"));
			pdfView.Source = html;
			panel.Children.Add(pdfView);

			grid.Children.Add(panel);

			return grid;
		}
	}
}
