/*
 * Base for the view models: holds the shared bindable state (busy and loading flags, title, mode
 * flags, padding, visibility). Each setter goes through ObservableObject.SetProperty so bound
 * views are notified.
 */
using System.Runtime.CompilerServices;

using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class BaseViewModel : ObservableObject
    {
        bool isBusy = false;
        bool isLoyalty = true;
        bool isXpress = false;
        int padding = 10;

        bool isLoading = false;
        bool active = false;
        string loadingText = string.Empty;
        string title = string.Empty;


        /// <summary>
        /// Read once when the view model is created; a later login changes it only if something
        /// sets HomeVisible.
        /// </summary>
        bool _homeVisible = !Models.Settings.IsLoggedIn;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public bool IsLoyalty
        {
            get { return isLoyalty; }
            set { SetProperty(ref isLoyalty, value); }
        }

        public bool IsXpress
        {
            get { return isXpress; }
            set { SetProperty(ref isXpress, value); }
        }

        public int Padding
        {
            get { return padding; }
            set { SetProperty(ref padding, value); }
        }

        public bool IsLoading { get => isLoading; set => SetProperty(ref isLoading, value); }
        public bool Active { get => active; set => SetProperty(ref active, value); }
        public string LoadingText { get => loadingText; set => SetProperty(ref loadingText, value); }

        public bool HomeVisible { get => _homeVisible; set => SetProperty(ref _homeVisible, value); }

        /// <summary>
        /// Reads the settings on every get; with no setter it raises no change notification of its
        /// own.
        /// </summary>
        public bool CustomerLoyaltyVisible => Models.Settings.IsLoggedIn;
    }
}
