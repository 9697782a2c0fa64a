/*
 * A customer's loyalty points, held as a string, with a logged-out flag.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class LoyaltyPoint
    {
        public string CustomerID { get; set; }
        public string LoyaltyPoints { get; set; }
        public bool HasLoggedOut { get; set; }
    }
}
