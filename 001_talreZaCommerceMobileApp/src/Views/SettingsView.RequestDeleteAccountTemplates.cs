/*
 * Builds the views of a delete-account confirmation. One template returns a padded message warning
 * that personal data and unused loyalty points will be deleted. The other returns a footer grid
 * with Cancel and Confirm buttons bound to the UnconfirmDeleted and ConfirmDeleted commands of the
 * binding context. Styles are looked up by key through FindStaticResource, using the parentValues
 * array each template holds.
 */
#pragma warning disable 1591

namespace talreZa.Commerce.Mobile.App.Views {
	public partial class SettingsView : global::Xamarin.Forms.ContentView {

		/// <summary>
		/// Returns the value from the first VisualElement in parents order whose resources hold the
		/// key, and skips a null array. Otherwise it falls back to the application's resources, and
		/// returns null when neither has the key or no Application is current.
		/// </summary>
		private static object FindStaticResource (object[] parents, string key)
		{
			if (parents != null) {
				foreach (var parent in parents) {
					if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
						return value;
				}
			}
			object appValue = null;
			global::Xamarin.Forms.Application.Current?.Resources?.TryGetValue (key, out appValue);
			return appValue;
		}

		private sealed partial class RequestDeleteAccountFooterTemplate
		{
			internal object LoadDataTemplate()
			{
				var grid = new global::Xamarin.Forms.Grid ();
				var row = new global::Xamarin.Forms.RowDefinition ();
				row.SetValue (global::Xamarin.Forms.RowDefinition.HeightProperty, global::Xamarin.Forms.GridLength.Star);
				grid.RowDefinitions.Add (row);
				var leftColumn = new global::Xamarin.Forms.ColumnDefinition ();
				// The left and right columns both take their width from the binding context's
				// Padding. This leaves the star middle column, which holds the buttons, whatever
				// width remains between two equal gutters.
				leftColumn.SetBinding (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.Binding ("Padding"));
				grid.ColumnDefinitions.Add (leftColumn);
				var middleColumn = new global::Xamarin.Forms.ColumnDefinition ();
				middleColumn.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, global::Xamarin.Forms.GridLength.Star);
				grid.ColumnDefinitions.Add (middleColumn);
				var rightColumn = new global::Xamarin.Forms.ColumnDefinition ();
				rightColumn.SetBinding (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.Binding ("Padding"));
				grid.ColumnDefinitions.Add (rightColumn);

				var buttonStack = new global::Xamarin.Forms.StackLayout ();
				buttonStack.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 1);
				buttonStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				// End packs both buttons against the right of the middle column, Cancel before
				// Confirm in the order they are added. The bottom margin of 20 lifts them off the
				// edge.
				buttonStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
				buttonStack.Margin = new global::Xamarin.Forms.Thickness (0d, 0d, 0d, 20d);

				var cancelButton = new global::Syncfusion.XForms.Buttons.SfButton ();
				cancelButton.SetValue (global::Syncfusion.XForms.Buttons.SfButton.TextProperty, "Cancel");
				cancelButton.SetBinding (global::Syncfusion.XForms.Buttons.SfButton.CommandProperty, new global::Xamarin.Forms.Binding ("UnconfirmDeleted"));
				// parentValues is the field declared in the second partial declaration. If it is
				// null, only application resources are searched, and a missing key leaves Style
				// null.
				cancelButton.Style = (global::Xamarin.Forms.Style)FindStaticResource (parentValues, "ButtonClearData");
				buttonStack.Children.Add (cancelButton);

				var confirmButton = new global::Syncfusion.XForms.Buttons.SfButton ();
				confirmButton.SetValue (global::Syncfusion.XForms.Buttons.SfButton.TextProperty, "Confirm");
				confirmButton.SetBinding (global::Syncfusion.XForms.Buttons.SfButton.CommandProperty, new global::Xamarin.Forms.Binding ("ConfirmDeleted"));
				confirmButton.Style = (global::Xamarin.Forms.Style)FindStaticResource (parentValues, "ButtonClearData");
				buttonStack.Children.Add (confirmButton);

				grid.Children.Add (buttonStack);
				return grid;
			}
			
		}
		private sealed class RequestDeleteAccountContentTemplate
		{
			internal object[] parentValues;
			internal SettingsView root;
			internal object LoadDataTemplate()
			{
				var container = new global::Xamarin.Forms.StackLayout ();
				container.Padding = new global::Xamarin.Forms.Thickness (10d);
				var messageStack = new global::Xamarin.Forms.StackLayout ();
				global::Xamarin.Forms.Label messageLabel = new global::Xamarin.Forms.Label ();
				messageLabel.SetValue (global::Xamarin.Forms.Label.TextProperty, "Are you sure you want your account to be deleted?\nIf you proceed, along with your personal data any unused loyalty points will be irreversibly deleted.");
				messageLabel.Style = (global::Xamarin.Forms.Style)FindStaticResource (parentValues, "LabelSetting");
				// Sets opaque black after the style is applied. As a local value, it overrides any
				// text color the LabelSetting style sets.
				messageLabel.TextColor = new global::Xamarin.Forms.Color (0d, 0d, 0d, 1d);
				messageLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				messageLabel.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
				messageStack.Children.Add (messageLabel);
				container.Children.Add (messageStack);
				return container;
			}
			
		}
		private sealed partial class RequestDeleteAccountFooterTemplate
		{
			internal object[] parentValues;
			internal SettingsView root;
		}
	}
}
#pragma warning restore 1591
