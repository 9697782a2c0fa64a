/*
 * Watches the embedded web view's navigation and turns recognised URLs into payment outcomes on
 * the PaymentViewModel set as BindingContext. The Navigating handler tests URL patterns in a fixed
 * order, and the first match decides. Most matches cancel the navigation so the target page never
 * loads. The Navigated handler reports when the payment page has opened.
 */
using System;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentView : ContentView
	{
		public PaymentView()
		{
			InitializeComponent();
			webPayment.Navigated += WebPayment_Navigated;
			webPayment.Navigating += WebPayment_Navigating;
		}

		void WebPayment_Navigating(object sender, WebNavigatingEventArgs e)
		{
			// Without a binding context, every navigation proceeds untouched.
			if (BindingContext != null)
			{
				if (e.Url.Contains("PaymentComplete?isMobileApp=True&AccessCode=")
					&& e.Url.Contains("localhost"))
				{
					// Takes everything after "AccessCode=", so any trailing parameters stay in the
					// code. For example, "...AccessCode=abc&x=1" yields "abc&x=1".
					var split = e.Url.Substring(e.Url.IndexOf("AccessCode="));
					((PaymentViewModel)BindingContext).AccessCode = split.Replace("AccessCode=", "");
					((PaymentViewModel)BindingContext).PaymentCompleted();
					e.Cancel = true;

					return;
				}

				// The sync URL loads normally without cancelling and skips all later checks.
				if (e.Url.Contains("Plugins/Integrator/Order/Synch"))
				{
					return;
				}

				if (e.Url.Contains("PaymentCompleteMobile"))
				{
					if (e.Url.Contains("error=1")) 
					{
						((PaymentViewModel)BindingContext).PaymentFailed("");
					}
					else 
					{
                        ((PaymentViewModel)BindingContext).PaymentConfirmed();
					}

					e.Cancel = true;
					return;
				}

				////Payment successful
				if (e.Url.EndsWith("plugins"))
				{
					((PaymentViewModel)BindingContext).PaymentConfirmed();
					e.Cancel = true;
					return;
				}

				//Payment cancelled
				if (e.Url.Contains("about:page"))
				{
					((PaymentViewModel)BindingContext).PaymentNotCompleted(false);
					e.Cancel = true;
					return;
				}

				if (e.Url.EndsWith("CancelPayment"))
				{
					((PaymentViewModel)BindingContext).PaymentNotCompleted(true);
					e.Cancel = true;
					return;
				}

				//Payment failed
				if (e.Url.Contains("?message=")) 
				{
					// Takes the raw text after the first "message=" without URL-decoding it.
					var message = e.Url.Substring(e.Url.IndexOf("message=")).Replace("message=", "");
					((PaymentViewModel)BindingContext).PaymentFailed(message);
					e.Cancel = true;
					return;
				}
			}
		}

		void WebPayment_Navigated(object sender, WebNavigatedEventArgs e)
		{
			if (e.Url.Contains("Plugins/eWayRapid/Payment"))
			{
				((PaymentViewModel)BindingContext).PaymentPageOpened();
			}
		}
	}
}
