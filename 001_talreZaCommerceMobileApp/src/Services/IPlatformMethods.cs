/*
 * Platform contract for safe-area insets, device id, base URL, app version, update checks, closing
 * the app and disabling SfListView scrolling.
 */
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Services
{
    public interface IPlatformMethods
    {
        Thickness GetSafeAreaInset();
        string GetDeviceID();
        string GetBaseUrl();
        string GetAppVersion();
        Task<bool> NewVersionAvailable();
        void UpdateApp();
        void CloseApp();
        void DisableScrolling(SfListView listView);
    }
}
