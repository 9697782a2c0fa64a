/*
 * Builds a data template whose content is a centered, transparent Syncfusion box-animation busy
 * indicator for the cart. It is visible while the bound IsCartLoading value is true. Its colour
 * comes from a "BackgroundSelected" resource when one can be found.
 */
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
	public partial class OrderPage : ContentPage
	{
		private DataTemplate CreateCartBusyIndicatorTemplate()
		{
			return new DataTemplate(() =>
			{
				var busyindicatorCart = new SfBusyIndicator
				{
					StyleId = "busyindicatorCart",
					AnimationType = AnimationTypes.Box,
					ViewBoxWidth = 100,
					ViewBoxHeight = 100,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					BackgroundColor = Color.Transparent
				};

				// The page's own resources are checked before the application's. If neither holds
				// the key, TextColor keeps the control's default.
				if ((Resources != null && Resources.TryGetValue("BackgroundSelected", out var selectedColor))
					|| (Application.Current != null && Application.Current.Resources.TryGetValue("BackgroundSelected", out selectedColor)))
				{
					busyindicatorCart.TextColor = (Color)selectedColor;
				}

				// Resolves against whatever binding context the templated content receives.
				busyindicatorCart.SetBinding(VisualElement.IsVisibleProperty, "IsCartLoading");
				return busyindicatorCart;
			});
		}
	}
}
