using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Styles
{
    /// <summary>
    /// SmallDevicesStyle class
    /// </summary>
    public partial class SmallDevicesStyle : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the SmallDevicesStyle class.
        /// </summary>
        public SmallDevicesStyle()
        {
            // Loads the styles declared in the paired XAML; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
