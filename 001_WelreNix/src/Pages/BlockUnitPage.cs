/*
 * Builds a page that shows one unit's label read-only and offers two buttons that ask the server
 * to block or unblock that unit, then reports the outcome in an alert. The constructor looks up
 * the unit in App.OnlineDataFetcher.OnlinePositions only to fill the label. The stored _unitId is
 * what both button handlers pass through PutBlockingStateAsync to DataFetcher.PutBlockStateAsync.
 * Each request builds a new DataFetcher from the saved user name, password and server settings. It
 * shows a loading overlay while it waits, then turns the returned integer code into a localized
 * message.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using WelreNix.Helpers;
using WelreNix.API;
using WelreNix.Style;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using System.Collections.Generic;

namespace WelreNix.Pages
{
    public class BlockUnitPage : ContentPage
    {
        #region Private members

        /// <summary>
        /// Unit id taken from the constructor; every block or unblock request uses it, even when no
        /// matching online position was found for the label.
        /// </summary>
        private int _unitId;

        #endregion

        #region Constructor

        public BlockUnitPage(int unitId)
        {
            On<iOS>().SetUseSafeArea(true);

            this.Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.BlockUnit;

            _unitId = unitId;

            // FirstOrDefault yields null when no position has this unit id; the label then shows
            // empty text, but both buttons still send requests for _unitId.
            var pos = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(p => p.Unit.UnitId == unitId);

            // Disabled entry, so the label can be read but not edited.
            var unitLabelEntry = new Entry
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontAttributes = FontAttributes.Bold,
                Placeholder = AppResources.LicPlateNumber,
                Text = (pos != null) ? pos.Unit.Label : string.Empty,
                IsEnabled = false
            };

            var actionsGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
                }
            };

            var blockButton = new Button
            {
                Text = AppResources.Block,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White
            };

            // The block button sends state 1 and the unblock button below sends state 0; both
            // await the same request method.
            blockButton.Clicked += async (s, e) =>
            {
                await PutBlockingStateAsync(1);
            };

            var unblockButton = new Button
            {
                Text = AppResources.Unblock,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White
            };

            unblockButton.Clicked += async (s, e) =>
            {
                await PutBlockingStateAsync(0);
            };

            actionsGrid.Children.Add(blockButton, 0, 0);
            actionsGrid.Children.Add(unblockButton, 1, 0);

            // Three rows: the label sits in the top auto row, the middle star row stays empty and
            // takes the spare height, and the button grid is placed in the bottom auto row.
            var content = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowSpacing = 0,
                ColumnSpacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) }
                }
            };

            content.Children.Add(unitLabelEntry, 0, 0);
            content.Children.Add(actionsGrid, 0, 2);

            Content = content;
        }

        #endregion

        #region Overrides    
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Logs an analytics event with server and user name each time the page appears, not
            // only on first display.
            Analytics.TrackEvent("BlockUnitPage", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sends the given state for _unitId and alerts the result; the overlay is shown and a
        /// one-second delay passes before the DataFetcher is created and the request starts.
        /// </summary>
        private async Task PutBlockingStateAsync(int state)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                await Task.Delay(1000);

                var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings,
                    APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                var result = await dataFetcher.PutBlockStateAsync(_unitId, state);
                UserDialogs.Instance.HideLoading();

                string resultMessage = string.Empty;
                // Maps the server code to a message: 0 is success and -1 to -5 have their own
                // messages. Any other value, for example 2 or -6, falls to the unspecified-error
                // message.
                switch (result)
                {
                    case 0:
                        resultMessage = AppResources.CompletedSuccessfully;
                        break;
                    case -1:
                        resultMessage = AppResources.FailedBySMSSending;
                        break;
                    case -2:
                        resultMessage = AppResources.FailedBySMSFeatureIsMissing;
                        break;
                    case -3:
                        resultMessage = AppResources.UnitNotFound;
                        break;
                    case -4:
                        resultMessage = AppResources.FailedByUnitNoBlockingFunctionality;
                        break;
                    case -5:
                        resultMessage = AppResources.FailedByNoRightToBlockUnit;
                        break;
                    default:
                        resultMessage = AppResources.FailedByUnspecifiedError;
                        break;
                }

                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(resultMessage);

            }
            catch (Exception ex)
            {
                // Any exception from the delay, the fetcher or the request is reported to Crashes
                // with server and user name, and its raw message is shown to the user.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings }});
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                // Runs on every path, so the loading overlay is dismissed whether the request
                // succeeded, returned an error code or threw.
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion

    }
}
