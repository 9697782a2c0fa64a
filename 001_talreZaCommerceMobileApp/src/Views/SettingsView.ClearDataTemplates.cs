/*
 * Builds in code the header and footer templates of a clear-data confirmation popup. The header
 * centers a title in the lower row of a two-row grid. The footer puts No and Yes buttons, bound to
 * Reject and Accept commands on the binding context, in a middle column between two columns whose
 * widths bind to Padding. Both templates get their styles through FindStyle.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Essentials;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.Xaml.Internals;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class SettingsView : ContentView
	{
		private DataTemplate CreateClearDataHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				// Row 0 takes one tenth of the height and row 1 nine tenths, so a 100-unit header
				// gives 10 and 90, and the title sits in the larger row.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(9, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var content = new StackLayout
				{
					Margin = new Thickness(20, 0, 0, 0)
				};
				Grid.SetRow(content, 1);
				Grid.SetColumn(content, 0);

				var titleRow = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Center
				};

				var title = new Label
				{
					Text = "Clear Data",
					Style = FindStyle("PopupTitle")
				};

				titleRow.Children.Add(title);
				content.Children.Add(titleRow);
				grid.Children.Add(content);
				return grid;
			});
		}

		private DataTemplate CreateClearDataFooterTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

				var leftColumn = new ColumnDefinition();
				// The width binds to a Padding property of the binding context. Because both side
				// columns use the same binding, the buttons are inset equally on each side.
				leftColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
				grid.ColumnDefinitions.Add(leftColumn);
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				var rightColumn = new ColumnDefinition();
				rightColumn.SetBinding(ColumnDefinition.WidthProperty, "Padding");
				grid.ColumnDefinitions.Add(rightColumn);

				var buttons = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.End,
					Margin = new Thickness(0, 0, 0, 20)
				};
				Grid.SetColumn(buttons, 1);

				var noButton = new SfButton { Text = "No" };
				noButton.SetBinding(SfButton.CommandProperty, "Reject");
				noButton.Style = FindStyle("ButtonClearData");
				buttons.Children.Add(noButton);

				var yesButton = new SfButton { Text = "Yes" };
				yesButton.SetBinding(SfButton.CommandProperty, "Accept");
				yesButton.Style = FindStyle("ButtonClearData");
				buttons.Children.Add(yesButton);

				grid.Children.Add(buttons);
				return grid;
			});
		}

		private Style FindStyle(string key)
		{
			// Local resources win over application resources. If the key is found but its value is
			// not a Style, the as cast returns null instead of going on to the application
			// resources.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as Style;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as Style;
			// Neither dictionary has the key, so callers assign a null Style.
			return null;
		}
	}
}
