/*
 * Builds, in code, the footer of a receipt popup: an email entry, a success message, a failure
 * message, and Send and Close buttons, placed in a padded stack inside a scroll view. The controls
 * get their values through bindings resolved against the inherited binding context. That bound
 * object supplies the email text, the send outcome flags, the send and close commands, and the
 * order id passed to the send command. Styles are looked up by resource key as dynamic resources,
 * so they follow resource changes at runtime.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Views {
	public partial class TransactionHistoryView : ContentView {
		private sealed partial class ReceiptPopupFooterTemplate {
			internal TransactionHistoryView root;
			/// <summary>
			/// Creates a fresh view tree on each call and returns its outermost StackLayout;
			/// nothing is cached, so separate calls never share controls.
			/// </summary>
			internal object LoadDataTemplate () {
				var contentLayout = new StackLayout {
					Padding = new Thickness (10, 10, 0, 0)
				};

				var grid = new Grid ();
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (2) });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (0.5, GridUnitType.Star) });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1.5) });
				var leftColumn = new ColumnDefinition ();
				// Both side columns take their width from the bound Padding value, and the middle
				// star column takes whatever width remains.
				leftColumn.SetBinding (ColumnDefinition.WidthProperty, "Padding");
				grid.ColumnDefinitions.Add (leftColumn);
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				var rightColumn = new ColumnDefinition ();
				rightColumn.SetBinding (ColumnDefinition.WidthProperty, "Padding");
				grid.ColumnDefinitions.Add (rightColumn);
				contentLayout.Children.Add (grid);

				var emailEntry = new Entry {
					Placeholder = "Enter Email",
					Keyboard = Keyboard.Email
				};
				Grid.SetRow (emailEntry, 0);
				Grid.SetColumn (emailEntry, 1);
				// Entry.Text binds two-way by default, so typed text flows back to the bound Email
				// property.
				emailEntry.SetBinding (Entry.TextProperty, "Email");
				emailEntry.SetDynamicResource (VisualElement.StyleProperty, "EntryEmail");
				emailEntry.Margin = new Thickness (2.25);
				contentLayout.Children.Add (emailEntry);

				var messageLayout = new StackLayout ();
				Grid.SetRow (messageLayout, 1);
				Grid.SetColumn (messageLayout, 1);

				var successLabel = new Label {
					Text = "Your receipt has been sent to your email"
				};
				successLabel.SetDynamicResource (VisualElement.StyleProperty, "LabelSendReceiptSuccess");
				// Each message has its own visibility flag, so when both SendSuccess and SendFail
				// are false, neither message shows.
				successLabel.SetBinding (VisualElement.IsVisibleProperty, "SendSuccess");
				messageLayout.Children.Add (successLabel);

				var failedLabel = new Label {
					Text = "Failed to send the Receipt, Please check your connection & email address or contact the store if required."
				};
				failedLabel.SetDynamicResource (VisualElement.StyleProperty, "LabelSendReceiptFailed");
				failedLabel.SetBinding (VisualElement.IsVisibleProperty, "SendFail");
				messageLayout.Children.Add (failedLabel);
				contentLayout.Children.Add (messageLayout);

				var buttonLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness (0, 0, 0, 20),
					HorizontalOptions = LayoutOptions.EndAndExpand
				};
				Grid.SetRow (buttonLayout, 2);
				Grid.SetColumn (buttonLayout, 1);

				var sendButton = new SfButton {
					Text = "Send"
				};
				sendButton.SetBinding (SfButton.CommandProperty, "SendEmail");
				// When Send is tapped, the bound ReceiptOrderId goes to the SendEmail command as
				// its parameter.
				sendButton.SetBinding (SfButton.CommandParameterProperty, "ReceiptOrderId");
				sendButton.SetDynamicResource (VisualElement.StyleProperty, "ButtonReceipt");
				// Send is hidden whenever SendEnabled is false, while Close has no visibility
				// binding and stays shown.
				sendButton.SetBinding (VisualElement.IsVisibleProperty, "SendEnabled");
				buttonLayout.Children.Add (sendButton);

				var closeButton = new SfButton {
					Text = "Close",
					AutomationId = "CloseReceipt"
				};
				closeButton.SetBinding (SfButton.CommandProperty, "ClosePopup");
				closeButton.SetDynamicResource (VisualElement.StyleProperty, "ButtonReceipt");
				buttonLayout.Children.Add (closeButton);
				contentLayout.Children.Add (buttonLayout);

				// The scroll view lets the content scroll when it is taller than the space it is
				// given.
				var scrollView = new ScrollView {
					Content = contentLayout
				};

				var rootLayout = new StackLayout ();
				rootLayout.Children.Add (scrollView);
				return rootLayout;
			}
		}
	}
}
