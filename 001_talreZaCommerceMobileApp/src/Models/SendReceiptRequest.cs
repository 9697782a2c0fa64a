/*
 * An order id and an email address for a receipt.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class SendReceiptRequest
    {
        public string OrderId { get; set; }
        public string Email { get; set; }
    }
}
