/*
 * Xamarin.Forms resource dictionary whose entries come from its paired XAML file.
 */
namespace talreZa.Commerce.Mobile.App.Styles
{
	public partial class MediumDevicesStyle : Xamarin.Forms.ResourceDictionary
	{
		public MediumDevicesStyle()
		{
			// Loads the XAML-declared entries into this dictionary when it is constructed.
			InitializeComponent();
		}
	}
}
