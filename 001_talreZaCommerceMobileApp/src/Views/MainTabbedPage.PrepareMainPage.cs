/*
 * Prepares the main screen each time it is shown, and builds the pop-up templates that the
 * constructor in the other part of MainTabbedPage attaches. PrepareMainPage pads the root grid by
 * the platform safe-area inset. Then, only when some network access exists, it records device
 * details, runs a one-time new-version check that fills the update pop-up text on
 * MainPageViewModel, and asks SettingsService to reload settings. The template builders create
 * views lazily through DataTemplate factories, bind them to IsLoading and HeaderUpdateText, and
 * resolve styles and colours through GetStaticResource.
 */
using System;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using talreZa.Commerce.Mobile.App.ViewModels;
using talreZa.Commerce.Mobile.App.Common;

namespace talreZa.Commerce.Mobile.App.Views
{
    public partial class MainTabbedPage : ContentPage
    {
        /// <summary>
        /// Declared async void so OnAppearing can start it without awaiting it; it casts
        /// BindingContext to MainPageViewModel throughout, so that view model must already be set
        /// when the page appears.
        /// </summary>
        private async void PrepareMainPage()
        {
            Settings.FirstInstallation = false;
            
            // Set safe area based on device
            Thickness safeInsetThickness = Xamarin.Forms.DependencyService.Get<IPlatformMethods>().GetSafeAreaInset();
            // Padding the root grid by the returned inset keeps every child of mainGrid inside the
            // area the platform reports as usable.
            mainGrid.Padding = safeInsetThickness;

            // Any access level other than None, such as local or constrained access, counts as
            // online here, and IsLoading is only cleared on this branch.
            if (Connectivity.NetworkAccess != NetworkAccess.None)
            {
                // Get Run time properties
                Settings.DeviceId = DependencyService.Get<IPlatformMethods>().GetDeviceID();
                Settings.DeviceModel = DeviceInfo.Model;
                Settings.DevicePlatform = DeviceInfo.Platform.ToString();

                if (Settings.RunCheckVersion)
                {
                    // The flag is cleared before the await, so a second OnAppearing while the
                    // check is still running skips the check instead of starting another.
                    Settings.RunCheckVersion = false; // Try once, do not run again while you are at main page

                    bool isNewer = await DependencyService.Get<IPlatformMethods>().NewVersionAvailable();
                    if (isNewer) // New version
                    {
                        // ForceUpgradeApp only chooses the wording; both cases raise the same
                        // DisplayUpdateMessage flag afterwards.
                        if (!Settings.ForceUpgradeApp)
                        {
                            ((MainPageViewModel)BindingContext).HeaderUpdateText = "New Version Available";
                            ((MainPageViewModel)BindingContext).ContentUpdateText = "You are not running the latest version of this app. Do you want to update now?";
                        }
                        else
                        {
                            ((MainPageViewModel)BindingContext).HeaderUpdateText = "New Version Available - Upgrade Required";
                            ((MainPageViewModel)BindingContext).ContentUpdateText = "You must update this app to the latest version to continue using it. Do you want to update now?";
                        }
                        ((MainPageViewModel)this.BindingContext).DisplayUpdateMessage = true;
                    }
                }

                // Update Settings from API Service
                SettingsService.Instance.ReloadSettingFromAPIService();
                ((MainPageViewModel)this.BindingContext).IsLoading = false;
            }
        }

        /// <summary>
        /// Factory for the busy pop-up content: a transparent, unpadded Frame holding a
        /// box-animated indicator whose visibility follows IsLoading.
        /// </summary>
        private DataTemplate CreateBusyIndicatorTemplate()
        {
            return new DataTemplate(() =>
            {
                var busyIndicator = new SfBusyIndicator
                {
                    StyleId = "busyindicator",
                    AnimationType = AnimationTypes.Box,
                    ViewBoxWidth = 100,
                    ViewBoxHeight = 100,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                    TextColor = (Color)GetStaticResource("BackgroundSelected")
                };
                // Bound by path name, so it reads IsLoading from whatever binding context the
                // templated view ends up with.
                busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

                return new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    Content = busyIndicator
                };
            });
        }

        /// <summary>
        /// Builds a one-row, three-column grid with fixed 5-unit gutters on both sides; the header
        /// label sits in the middle star column and shows HeaderUpdateText.
        /// </summary>
        private DataTemplate CreateUpdateHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });

                var headerStack = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
                Grid.SetColumn(headerStack, 1);

                var headerLabel = new Label { Style = (Style)GetStaticResource("LabelUpgradeAppTitle") };
                headerLabel.SetBinding(Label.TextProperty, "HeaderUpdateText");

                headerStack.Children.Add(headerLabel);
                grid.Children.Add(headerStack);
                return grid;
            });
        }

        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application dictionary, so
        /// a page-level key shadows an app-level key of the same name.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
