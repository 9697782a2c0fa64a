#pragma warning disable 1591

namespace talreZa.Commerce.Mobile.App.Views {
	public partial class SettingsView : global::Xamarin.Forms.ContentView {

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

		private sealed partial class ch
		{
			internal object LoadDataTemplate()
			{
				var __gd = new global::Xamarin.Forms.Grid ();
				var __rd1 = new global::Xamarin.Forms.RowDefinition ();
				__rd1.SetValue (global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"));
				__gd.RowDefinitions.Add (__rd1);
				var __cd1 = new global::Xamarin.Forms.ColumnDefinition ();
				__cd1.SetBinding (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.Binding ("Padding"));
				__gd.ColumnDefinitions.Add (__cd1);
				var __cd2 = new global::Xamarin.Forms.ColumnDefinition ();
				__cd2.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"));
				__gd.ColumnDefinitions.Add (__cd2);
				var __cd3 = new global::Xamarin.Forms.ColumnDefinition ();
				__cd3.SetBinding (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.Binding ("Padding"));
				__gd.ColumnDefinitions.Add (__cd3);

				var __sl2 = new global::Xamarin.Forms.StackLayout ();
				__sl2.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 1);
				__sl2.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				__sl2.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
				__sl2.Margin = new global::Xamarin.Forms.Thickness (0d, 0d, 0d, 20d);

				var __cancel = new global::Syncfusion.XForms.Buttons.SfButton ();
				__cancel.SetValue (global::Syncfusion.XForms.Buttons.SfButton.TextProperty, "Cancel");
				__cancel.SetBinding (global::Syncfusion.XForms.Buttons.SfButton.CommandProperty, new global::Xamarin.Forms.Binding ("UnconfirmDeleted"));
				__cancel.Style = (global::Xamarin.Forms.Style)FindStaticResource (parentValues, "ButtonClearData");
				__sl2.Children.Add (__cancel);

				var __confirm = new global::Syncfusion.XForms.Buttons.SfButton ();
				__confirm.SetValue (global::Syncfusion.XForms.Buttons.SfButton.TextProperty, "Confirm");
				__confirm.SetBinding (global::Syncfusion.XForms.Buttons.SfButton.CommandProperty, new global::Xamarin.Forms.Binding ("ConfirmDeleted"));
				__confirm.Style = (global::Xamarin.Forms.Style)FindStaticResource (parentValues, "ButtonClearData");
				__sl2.Children.Add (__confirm);

				__gd.Children.Add (__sl2);
				return __gd;
			}
			
		}
		private sealed class ci
		{
			internal object[] parentValues;
			internal SettingsView root;
			internal object LoadDataTemplate()
			{
				var __sl5 = new global::Xamarin.Forms.StackLayout ();
				__sl5.Padding = new global::Xamarin.Forms.Thickness (10d);
				var __sl4 = new global::Xamarin.Forms.StackLayout ();
				global::Xamarin.Forms.Label __element = new global::Xamarin.Forms.Label ();
				__element.SetValue (global::Xamarin.Forms.Label.TextProperty, "Are you sure you want your account to be deleted?\nIf you proceed, along with your personal data any unused loyalty points will be irreversibly deleted.");
				__element.Style = (global::Xamarin.Forms.Style)FindStaticResource (parentValues, "LabelSetting");
				__element.TextColor = new global::Xamarin.Forms.Color (0d, 0d, 0d, 1d);
				__element.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				__element.HorizontalTextAlignment = (global::Xamarin.Forms.TextAlignment)new global::Xamarin.Forms.TextAlignmentConverter ().ConvertFromInvariantString ("Start");
				__sl4.Children.Add (__element);
				__sl5.Children.Add (__sl4);
				return __sl5;
			}
			
		}
		private sealed partial class ch
		{
			internal object[] parentValues;
			internal SettingsView root;
		}
	}
}
#pragma warning restore 1591
