/*
 * Backs a transaction-history screen: it loads the user's recent orders from the loyalty service
 * into TransactionModel rows and drives a popup that shows a receipt image and can email the
 * receipt. ShowReceipt resets the email form, opens the popup and derives the image URI from the
 * invoice path. SendEmail validates the address and records the outcome in SendSuccess, SendFail
 * and SendEnabled, which the popup binds to. The constructor wires these commands and starts
 * loading the history.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    /// <summary>
    /// TransactionHistoryViewModel handling abstraction of TransactionHistory information for UI
    /// </summary>
    public class TransactionHistoryViewModel : BaseViewModel
    {
        private Columns sfGridColumns;
        private bool _displayPopup = false;
        private Uri _imageSourceUri;
        private Uri _receiptSource;
        private string _receiptHtml = "<html><body></body></html>";
        private bool _sendEnabled = true;
        private string _email;
        private string _receiptOrderId;
        private string _message;
        private bool _sendSuccess;
        private bool _sendFail;

        /// <summary>
        /// Transactions property
        /// </summary>
        public ObservableCollection<TransactionModel> Transactions { get; set; }

        /// <summary>
        /// SfGridColumns property
        /// </summary>
        public Columns SfGridColumns
        {
            get
            {
                return sfGridColumns;
            }

            set
            {
                sfGridColumns = value;
            }
        }

        public bool DisplayPopup
        {
            get => _displayPopup;
            set => SetProperty(ref _displayPopup, value);
        }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public bool SendSuccess
        {
            get => _sendSuccess;
            set => SetProperty(ref _sendSuccess, value);
        }

        public bool SendFail
        {
            get => _sendFail;
            set => SetProperty(ref _sendFail, value);
        }
        public string ReceiptOrderId
        {
            get => _receiptOrderId;
            set => SetProperty(ref _receiptOrderId, value);
        }

        public Uri ReceiptSource
        {
            get => _receiptSource;
            set => SetProperty(ref _receiptSource, value);
        }

        public ICommand SendEmail { get; set; }
        public ICommand ShowReceipt { get; set; }
        public ICommand ClosePopup { get; set; }

        public string ReceiptHtml
        {
            get => _receiptHtml;
            set => SetProperty(ref _receiptHtml, value);
        }

        public bool SendEnabled
        {
            get => _sendEnabled;
            set => SetProperty(ref _sendEnabled, value);
        }

        /// <summary>
        /// TransactionHistoryViewModel constructor
        /// </summary>
        public TransactionHistoryViewModel()
        {
            // The parameter must be a string receipt number; any other type is ignored without
            // changing state.
            SendEmail = new Command<object>(async (object param) =>
            {
                try
                {
                    if (param.GetType() == typeof(string))
                    {
                        // The pattern requires a local part of allowed characters in dot-separated
                        // segments, an @, then one or more dot-separated labels that start and end
                        // with a letter or digit, anchored at both ends.
                        var emailValidation = new System.Text.RegularExpressions.Regex(@"\A(?:[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)\Z");    // email validation
                        if (emailValidation.Match(Email).Success)                                                                                           // email format is valid
                        {
                            var receiptNo = param.ToString();
                            // On success the send button is disabled to stop a repeat send; after
                            // a failed send it stays enabled for a retry.
                            var sentSuccess = await LoyaltyService.Instance.SendReceipt(receiptNo, Email);
                            SendSuccess = sentSuccess;
                            SendFail = !sentSuccess;
                            SendEnabled = !sentSuccess;
                        }
                        else                                                                                                                                // email format is invalid
                        {
                            // An invalid address shows the failure state without calling the
                            // service.
                            SendSuccess = false;
                            SendFail = true;
                            SendEnabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _ = ex;
                    await App.Current.MainPage.DisplayAlert("Send Receipt", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
            });
            ShowReceipt = new Command<object>((object param) =>
            {    
                // Opening a receipt resets the form to the stored user email, with neither success
                // nor failure shown.
                if (param.GetType() == typeof(ReceiptContent)) {
                    Email = Settings.UserEmail;
                    SendSuccess = false;
                    SendFail = false;
                    SendEnabled = true;
                    var receipt = param as ReceiptContent;
                    DisplayPopup = true;
                    // The invoice path must split into exactly three dot-separated parts; e.g.
                    // "receipts.42.png" becomes BaseAPIServiceUrl + "/receipts/42.png", turning
                    // the first dot into a path separator.
                    string[] urlSplit = receipt.InvoiceUrl.Split('.');
                    // Any other shape leaves the popup open with the previous receipt source, HTML
                    // and order id.
                    if(urlSplit != null && urlSplit.Length == 3) {
                        _imageSourceUri = new Uri(App.BaseAPIServiceUrl + "/" + urlSplit[0] + "/" + urlSplit[1] + "." + urlSplit[2]);
                        ReceiptSource = _imageSourceUri;
                        ReceiptHtml = $"<html><body style=\"width:100%\"><div><img style=\"width:100%\" src=\"{_imageSourceUri}\" alt='receipt'/></div></body></html>";
                        ReceiptOrderId = receipt.OrderId;
                    }
                }
            });
            ClosePopup = new Command(() =>
            {
                DisplayPopup = false;
            });
            // The load is started but not awaited, so rows arrive after construction.
            LoadTransactionHistory();
        }

        public void ShowedReceipt(object sender)
        {
            DisplayPopup = true;
        }

        /// <summary>
        /// LoadTransactionHistory method
        /// </summary>
        /// <returns></returns>
        public async Task LoadTransactionHistory()
        {
            try {
                Transactions = new ObservableCollection<TransactionModel>();
                // The service is asked for the last five transactions for Settings.UserId, with
                // the two other filters left empty.
                string take = "LastFiveTransactions";

                List<ServerTransactionModel> orders = await LoyaltyService.Instance.GetOrderHistories(Settings.UserId, string.Empty, string.Empty, take);
                if (orders != null) {
                    foreach (ServerTransactionModel order in orders) {
                        // Collection time defaults to now; a value with exactly two
                        // colon-separated parts is mapped onto today's date instead.
                        DateTime collectionDateTime = DateTime.Now;
                        string[] collectionDateSplit = order.CollectionDate.Split(':');
                        if (collectionDateSplit != null && collectionDateSplit.Length == 2) {
                            int hour = 0;
                            int minute = 0;
                            // A non-numeric part parses as 0, and an out-of-range hour or minute
                            // makes the DateTime constructor throw into the catch below, stopping
                            // the load.
                            int.TryParse(collectionDateSplit[0], out hour);
                            int.TryParse(collectionDateSplit[1], out minute);
                            collectionDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 0);
                        }
                        // Collection time is shown in 12-hour form, e.g. "14:30" becomes "02:30
                        // PM" with the current culture's designator; a payment status of exactly
                        // "Refunded" marks a refund, and anything else a purchase.
                        Transactions.Add(new TransactionModel {
                            OrderId = order.Id.ToString(),
                            ReceiptNumber = "#" + order.Id.ToString(),
                            TotalAmount = order.OrderTotal,
                            TransactionDate = order.CreatedOn,
                            CollectionDate = collectionDateTime.ToString("hh:mm tt"),
                            TransactionType = order.PaymentStatus == "Refunded" ? "Refund" : "Purchase",
                            ReceiptContents = order.InvoiceImageUrl,
                            Content = new ReceiptContent {
                                OrderId = order.Id.ToString(),
                                InvoiceUrl = order.InvoiceImageUrl
                            }
                        });
                    }
                }
            }
            catch (Exception ex) {
                _ = ex;
                await App.Current.MainPage.DisplayAlert("Load Transaction", "You have internet outage issue, please try again later or fix the connection problem", "OK"); 
            }
        }
    }
}
