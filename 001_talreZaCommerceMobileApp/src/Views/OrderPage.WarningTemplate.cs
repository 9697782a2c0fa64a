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
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

			StackLayout panel = new StackLayout();
			panel.SetValue(Grid.ColumnProperty, 1);
			panel.HorizontalOptions = LayoutOptions.FillAndExpand;
			panel.VerticalOptions = LayoutOptions.FillAndExpand;

			Label label = new Label();
			label.SetBinding(Label.TextProperty, new Binding("SubTitleWarning"));
			label.Style = (Style)FindResource(new object[] { this }, "LabelUpgradeAppTitle");
			label.FontSize = 14;
			label.TextColor = (Color)FindResource(new object[] { this }, "ForegroundPrimary");
			label.SetBinding(Label.IsVisibleProperty, new Binding("WarningStyle"));
			panel.Children.Add(label);

			Label contentWarnig = new Label();
			contentWarnig.SetBinding(Label.TextProperty, new Binding("ContentWarning"));
			contentWarnig.SetBinding(Label.IsVisibleProperty, new Binding("CommonLabelEnable"));
			contentWarnig.Style = (Style)FindResource(new object[] { this }, "LabelUpgradeApp");
			panel.Children.Add(contentWarnig);

			Label SubContentWarning = new Label();
			SubContentWarning.SetBinding(Label.TextProperty, new Binding("SubContentWarning"));
			SubContentWarning.SetBinding(Label.IsVisibleProperty, new Binding("WarningStyle"));
			SubContentWarning.Style = (Style)FindResource(new object[] { this }, "LabelUpgradeApp");
			SubContentWarning.FontAttributes = FontAttributes.Bold;
			panel.Children.Add(SubContentWarning);

			WebView pDFView = new WebView();
			pDFView.SetBinding(IsVisibleProperty, new Binding("HtmlEnable"));
			pDFView.WidthRequest = 400;
			pDFView.HeightRequest = 400;

			HtmlWebViewSource html = new HtmlWebViewSource();
			html.SetBinding(HtmlWebViewSource.HtmlProperty, new Binding("HTMLContent"));
			pDFView.Source = html;
			panel.Children.Add(pDFView);

			grid.Children.Add(panel);

			return grid;
		}
	}
}
