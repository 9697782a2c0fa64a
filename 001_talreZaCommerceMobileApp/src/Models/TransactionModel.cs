/*
 * Describes one transaction with its amounts and dates held as strings; ReceiptContents is a
 * string, and Content holds a ReceiptContent object beside it.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class TransactionModel
    {
        public string OrderId { get; set; }
        public string ReceiptNumber { get; set; }
        public string TotalAmount { get; set; }
        public string TransactionDate { get; set; }
        public string CollectionDate { get; set; }
        public string TransactionType { get; set; }
        public string ReceiptContents { get; set; }
        public ReceiptContent Content { get; set; }
    }
}
