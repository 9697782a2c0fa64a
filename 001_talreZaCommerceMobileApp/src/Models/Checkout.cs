/*
 * Pairs a shipping option with a status code.
 */
using talreZa.Commerce.Mobile.App.Services;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class Checkout
    {
        public ShippingOption ShippingOption { get; set; }
        public StatusCode StatusCode { get; set; }
    }
}
