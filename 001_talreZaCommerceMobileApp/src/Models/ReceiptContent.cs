/*
 * An order id paired with an invoice URL.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class ReceiptContent
    {
        public string OrderId { get; set; }
        public string InvoiceUrl { get; set; }
    }
}
