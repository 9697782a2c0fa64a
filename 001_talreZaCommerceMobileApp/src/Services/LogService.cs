/*
 * Static logging entry points with a settable DebugTag; Info, Error and Debug return completed
 * tasks and do nothing with their arguments.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Essentials;

namespace talreZa.Commerce.Mobile.App.Services
{
    public static class LogService
    {
        public static string DebugTag { get; set; }

        public static async Task Info(string title, string logMessage)
        {
        }

        public static async Task Error(string title, string errorMessage, ErrorSeverity errorSeverity)
        {
        }

        public static async Task Debug(string tag, string debugMessage)
        {
        }
    }
}
