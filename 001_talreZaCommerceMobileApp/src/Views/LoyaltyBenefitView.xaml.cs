/*
 * Code-behind for a loyalty benefit view that hands its refresh work to the bound view model.
 */
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class LoyaltyBenefitView
    {
        public LoyaltyBenefitView()
        {
            InitializeComponent();
        }

       public async Task UpdateLoyaltyBenefit()
        {
            // BindingContext must already hold a LoyaltyBenefitViewModel, because the cast throws
            // for any other type.
            await ((LoyaltyBenefitViewModel)BindingContext).UpdateLoyaltyBenefit();

        }
    }
}
