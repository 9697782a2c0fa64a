/*
 * Holds one order's payment state and turns each payment outcome into a MessagingCenter broadcast,
 * with this view model as sender. PaymentCompleted also builds the completion URL from the base
 * service URL, OrderGuid and AccessCode, so both should be set before it runs. The async methods
 * contain no awaits and complete synchronously.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class PaymentViewModel : BaseViewModel
    {
        /// <summary>
        /// Until set, every Guid-carrying message sends Guid.Empty.
        /// </summary>
        private Guid _orderGuid = Guid.Empty;
        private string _paymentUrl;
        public string PaymentUrl
        {
            get => _paymentUrl;
            set => SetProperty(ref _paymentUrl, value);
        }
        public Guid OrderGuid
        {
            get => _orderGuid;
            set => SetProperty(ref _orderGuid, value);
        }

        private string _accessCode;
        public string AccessCode
        {
            get => _accessCode;
            set => SetProperty(ref _accessCode, value);
        }

        public async Task PaymentCompleted()
        {
            // The URL is assigned before sending, so subscribers that read PaymentUrl see the new
            // value.
            PaymentUrl = $"{App.BaseAPIServiceUrl}/PaymentComplete?isMobileApp=true&id={OrderGuid}&AccessCode={AccessCode}";
            MessagingCenter.Send<PaymentViewModel, Guid>(this, nameof(PaymentCompleted), OrderGuid);
        }

        public async Task PaymentConfirmed()
        {
            MessagingCenter.Send<PaymentViewModel, Guid>(this, nameof(PaymentConfirmed), OrderGuid);
        }

        public async Task PaymentNotCompleted(bool isCancel = false)
        {
            // For example, true sends "PaymentCancelled" instead, still carrying the Guid.
            if (isCancel == false)
            {
                MessagingCenter.Send<PaymentViewModel, Guid>(this, nameof(PaymentNotCompleted), OrderGuid);
            }
            else
            {
                MessagingCenter.Send<PaymentViewModel, Guid>(this, "PaymentCancelled", OrderGuid);
            }
        }

        public async Task PaymentFailed(string message = "")
        {
            // A non-empty message switches the payload type to string, so subscribers must
            // register for string, not Guid.
            if (string.IsNullOrEmpty(message))
            {
                MessagingCenter.Send<PaymentViewModel, Guid>(this, nameof(PaymentFailed), OrderGuid);
            }
            else
            {
                MessagingCenter.Send<PaymentViewModel, string>(this, "PaymentFailedWithSpecificMessage", message);
            }
        }

        public async Task PaymentPageOpened()
        {
            var isPaymentPage = true;
            MessagingCenter.Send<PaymentViewModel, bool>(this, "PaymentURLNavigated", isPaymentPage);
        }
    }
}
