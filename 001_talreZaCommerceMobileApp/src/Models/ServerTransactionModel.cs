/*
 * A past transaction; its total, dates and payment status arrive as strings and are not parsed
 * here.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class ServerTransactionModel
    {
        public int Id { get; set; }
        public string OrderTotal { get; set; }
        public string CreatedOn { get; set; }
        public string CollectionDate { get; set; }
        public string PaymentStatus { get; set; }
        public string InvoiceImageUrl { get; set; }
    }
}
