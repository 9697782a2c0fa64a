/*
 * Drives the settings screen: force logout, clearing local data behind a confirmation popup, and
 * deleting the account in three steps. DeleteAccount requests a token and shows the request
 * prompt. ConfirmDeleted swaps to a PIN prompt naming the phone's last digits.
 * ProceedDeleteAccount sends the token with PINNumber, so it depends on DeleteAccount having run
 * first. The IsRequestDeleteAccount and IsConfirmDeleteAccount flags decide which prompt is
 * visible. After a successful logout, clear or deletion, the same sequence resets the main tabbed
 * page to the logged-out home tab.
 */
using System.Windows.Input;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.Views;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
	public class SettingsViewModel : BaseViewModel
	{
		#region Fields
		bool _displayPopup;
		bool _isRequestDeleteAccount;
		bool _isConfirmDeleteAccount;

		string _appVersion = string.Empty;
		string _deleteAccountToken = string.Empty;
		string _verificationDeleteAccountMessage = string.Empty;
		#endregion

		#region Constructor
		public SettingsViewModel()
		{
			// Expects the current page to be a MainTabbedPage inside a NavigationPage. The three
			// awaited calls refresh the authentication state, swap the home content to its
			// logged-out version and select the Home tab, in that order.
			ForceLogoutCommand = new Command(async () =>
			{
				bool result = await SettingsService.Instance.HandleForceLogout();
				if (result)
				{
					var page = (Application.Current.MainPage as NavigationPage).CurrentPage as MainTabbedPage;
					await page.UpdateAuthentication();
					await page.ActivateHomeNotLogin();
					await page.ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
				}
			});

			// Only opens the confirmation popup. Accept does the clearing, and Reject just closes
			// the popup.
			ClearData = new Command(() =>
			{
				DisplayPopup = true;
			});

			Accept = new Command(async () =>
			{
				// The popup is closed before awaiting the service, so it does not stay on screen
				// while data is being cleared.
				DisplayPopup = false;
				bool result = await SettingsService.Instance.HandleClearData();
				if (result)
				{
					var page = (Application.Current.MainPage as NavigationPage).CurrentPage as MainTabbedPage;
					await page.UpdateAuthentication();
					await page.ActivateHomeNotLogin();
					await page.ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
				}
			});

			Reject = new Command(() =>
			{
				DisplayPopup = false;
			});

			DeleteAccount = new Command(async () =>
			{
				// A null or empty token counts as failure. On success the token is kept for
				// ProceedDeleteAccount, and the request prompt is shown while the confirm prompt
				// is hidden.
				string token = await SettingsService.Instance.RequestDeleteAccount();
				if (!string.IsNullOrEmpty(token))
				{
					DeleteAccountToken = token;
					IsRequestDeleteAccount = true;
					IsConfirmDeleteAccount = false;
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Request Delete Account Error", "Failed to request delete account. Please retry again later.", "OK");
				}
			});

			ConfirmDeleted = new Command(async () =>
			{
				IsRequestDeleteAccount = false;
				IsConfirmDeleteAccount = true;
                // Local storage is queried only when Settings has no phone number, and a found
                // number is cached back into Settings for later calls.
                if (string.IsNullOrEmpty(Settings.UserPhone))
                {
                    var user = await StorageService.Instance.GetUniqueUserAsync(Settings.UserId);
                    if (user != null)
						Settings.UserPhone = user.Phone;
				}
                if (!string.IsNullOrEmpty(Settings.UserPhone))
                {
                    // Keeps the last three characters, so a stored number ending in 4567 shows as
                    // 567.
                    string phoneLastDigits = Settings.UserPhone.Substring(Settings.UserPhone.Length - 3, 3);
                    VerificationDeleteAccountMessage = "To proceed with account deletion, please enter the SMS code we have sent to your mobile number ending in " + phoneLastDigits;
                }
            });

			UnconfirmDeleted = new Command(() =>
			{
				// Hides the request prompt but leaves DeleteAccountToken as it was.
				IsRequestDeleteAccount = false;
			});

			ProceedDeleteAccount = new Command(async () =>
			{
				IsConfirmDeleteAccount = false;
				// A null result, or a status other than Success or Error, shows nothing and leaves
				// both prompts hidden.
				ResultStatus result = await SettingsService.Instance.DeleteAccount(DeleteAccountToken, PINNumber);
				if (result != null)
				{
					if (result.StatusCode == StatusCode.Success)
					{
						await Application.Current.MainPage.DisplayAlert("Delete Account", "Your account has been deleted. If you wish to stop receiving push notifications, please uninstall the app.", "OK");
						//Force Logout User
						bool forceLogoutResult = await SettingsService.Instance.HandleClearData();
						if (forceLogoutResult)
						{
							var page = (Application.Current.MainPage as NavigationPage).CurrentPage as MainTabbedPage;
							await page.UpdateAuthentication();
							await page.ActivateHomeNotLogin();
							await page.ChangeTabAsync("Home", App.TabContents["HomeNotLogin"]);
						}
					}
					else if (result.StatusCode == StatusCode.Error)
					{
						await Application.Current.MainPage.DisplayAlert("Delete Account", result.Message, "OK");
					}
				}
			});

			CancelDeleteAccount = new Command(() =>
			{
				IsConfirmDeleteAccount = false;
			});

			//Get the app version and build our the display string
			DependencyService.Get<IPlatformMethods>().GetAppVersion();

			// The displayed text comes from Config.AppVersion, so a value of 1.2.3 shows as
			// v1.2.3.
			AppVersion = "v" + Config.AppVersion;
		}

		#endregion

		#region Commands
		public ICommand ForceLogoutCommand { get; set; }
		public ICommand ClearData { get; set; }
		public ICommand Reject { get; set; }
		public ICommand Accept { get; set; }
		public ICommand DeleteAccount { get; set; }
		public ICommand ConfirmDeleted { get; set; }
		public ICommand UnconfirmDeleted { get; set; }
		public ICommand CancelDeleteAccount {get; set; }
		public ICommand ProceedDeleteAccount { get; set; }

		/// <summary>
		/// A plain property with no change notification. The view writes it, and
		/// ProceedDeleteAccount reads it.
		/// </summary>
		public string PINNumber { get; set; }
		#endregion

		#region Properties
		public bool DisplayPopup
		{
			get => _displayPopup;
			set => SetProperty(ref _displayPopup, value);
		}

		public string AppVersion
		{
			get => _appVersion;
			set => SetProperty(ref _appVersion, value);
		}

		public string DeleteAccountToken
		{
			get => _deleteAccountToken;
			set => SetProperty(ref _deleteAccountToken, value);
		}

		public bool IsRequestDeleteAccount
		{
			get => _isRequestDeleteAccount;
			set => SetProperty(ref _isRequestDeleteAccount, value);
		}

		public bool IsConfirmDeleteAccount
		{
			get => _isConfirmDeleteAccount;
			set => SetProperty(ref _isConfirmDeleteAccount, value);
		}

		public string VerificationDeleteAccountMessage
		{
			get => _verificationDeleteAccountMessage;
			set => SetProperty(ref _verificationDeleteAccountMessage, value);
		}
		#endregion
	}
}
