/*
 * Shows one unit's active smart alert as a page with three rows: a grey header with the alert
 * message and coordinates, a map view, and a horizontally scrolling bar of four action buttons.
 * The constructor stores the unit and the alert, then builds the whole layout. The alert is handed
 * to the map only after the map raises its ready event. The buttons open turn-by-turn navigation
 * to the alert position, share an OpenStreetMap pin link, or call or email the unit's driver after
 * validation and confirmation dialogs.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using Acr.UserDialogs;

using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.Messaging;
using Plugin.Settings;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;

using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Style;
using WelreNix.Helpers;
using WelreNix.MapUtils;
using WelreNix.MapCat;

namespace WelreNix.Pages
{
    /// <summary>
    /// Represents a <see cref="ContentPage"/> that shows a map and the details related to
    /// the active smart alert of a given <see cref="NVCAPIUnit"/>
    /// </summary>
    public class AlertMapPageByMapCat : ContentPage
    {
        #region Fields

        /// <summary>
        /// Created in the constructor; its Alert property is set later, from the MapCatMapReady
        /// handler.
        /// </summary>
        private MapCatMapView _mapCatMap;

        /// <summary>
        /// Read by the header label, the coordinates row, the map, and the navigation and share
        /// handlers.
        /// </summary>
        private NVCAPISmartAlertLog _alert;
        /// <summary>
        /// Supplies the page title and the driver phone and email used by CallDriver and
        /// EmailDriver.
        /// </summary>
        private NVCAPIUnit _unit;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AlertMapPageByMapCat"/> class.
        /// </summary>
        /// <param name="unit">Selected unit</param>
        /// <param name="alert">Active smart alert</param>
        public AlertMapPageByMapCat(NVCAPIUnit unit, NVCAPISmartAlertLog alert)
        {
            _unit = unit;
            _alert = alert;

            // Sets an empty back-button title on this page, so pages pushed on top of it show only
            // the back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // For example, with label "Truck 7" and the Alert resource "Alert", the title becomes
            // "Truck 7 alert".
            this.Title = $"{_unit.Label} {AppResources.Alert.ToLower()}";

            Label message = new Label
            {
                FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.None,
                HorizontalTextAlignment = TextAlignment.Start,
                BackgroundColor = Color.Transparent,
                Text = _alert.Message
            };

            var markerParamValueStack = new ParamValueStack(StackOrientation.Horizontal);
            markerParamValueStack.ParamLabel.Text = $"{AppResources.Coordinates}:";
            // CoordString is shown as text under a "Coordinates:" caption, on the same line.
            markerParamValueStack.ValueLabel.Text = _alert.CoordString;

            var grayHeadingStack = new StackLayout
            {
                BackgroundColor = WELNOLIOColors.BackgroundGrey,
                Margin = new Thickness(10, 5),
                Children = {message, markerParamValueStack}
            };

            _mapCatMap = new MapCatMapView
            {
                MapType = Settings.MapTypeSettings                
            };
            // The alert is assigned only inside the ready handler, so the map receives it once the
            // map reports it is ready.
            _mapCatMap.MapCatMapReady += (s, e) =>
            {
                _mapCatMap.Alert = _alert;
            };

            var foldButtonBar = CreateButtonBar();

            // The Auto rows size to the header and the button bar, and the Star row gives the map
            // all remaining height.
            Grid grid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength (1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}
                }
            };

            grid.Children.Add(grayHeadingStack, 0, 0);            
            grid.Children.Add(_mapCatMap, 0, 1);           
            grid.Children.Add(foldButtonBar, 0, 2);

            this.Content = grid;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds four fixed 80-by-80 cells, 320 units wide in all, inside a horizontal ScrollView,
        /// so screens narrower than that can scroll to the last buttons.
        /// </summary>
        private ScrollView CreateButtonBar()
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength (80, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength (80, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength (80, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength (80, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength (80, GridUnitType.Absolute)}
                }
            };

            var gotoButton = new CommandButton(AppResources.Navigation, new Image { Source = "navigate.png" });
            gotoButton.Tapped += async (s, e) =>
            {
                // Each handler returns without doing anything when no alert is set.
                if (_alert == null) return;

                // Hands the alert's latitude and longitude to the platform's external maps app,
                // using the alert message as the destination name.
                await CrossExternalMaps.Current.NavigateTo(_alert.Message, _alert.Lat, _alert.Lon, NavigationType.Default);                
            };

            var shareButton = new CommandButton(AppResources.Share, new Image { Source = "share.png" });
            shareButton.Tapped += async (s, e) =>
            {
                if (_alert == null) return;

                var ishare = DependencyService.Get<IShare>();

                await CrossShare.Current.Share(new ShareMessage
                {
                    Title = "NavCenter",
                    Text = _alert.Message,
                    Url = MapURLGenerator.GeneratePinOSMURL(_alert.Lat, _alert.Lon, 15)
                });
            };

            var phoneButton = new CommandButton(AppResources.CallDriver, new Image { Source = "call.png" });
            phoneButton.Tapped += async (s, e) =>
            {
                if (_alert == null) return;

                await this.CallDriver();
            };

            var emailButton = new CommandButton(AppResources.MailDriver, new Image { Source = "mail.png" });
            emailButton.Tapped += async (s, e) =>
            {
                if (_alert == null) return;

                await this.EmailDriver();
            };

            grid.Children.Add(gotoButton, 0, 0);
            grid.Children.Add(shareButton, 1, 0);
            grid.Children.Add(phoneButton, 2, 0);
            grid.Children.Add(emailButton, 3, 0);

            return new ScrollView
            {
                Margin = new Thickness(10, 0, 10, 10),
                Orientation = ScrollOrientation.Horizontal,
                Content = grid                
            };
        }

        /// <summary>
        /// Runs three checks in order and stops at the first that fails, showing an alert dialog: a
        /// driver phone exists, then it passes the telephone regex check, then, on Android only,
        /// the user confirms.
        /// </summary>
        private async Task CallDriver()
        {
            if (!_unit.HasDriverPhone)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.DriverPhoneIsMissing);                
                return;
            }

            if (!NavCenterCore.Utils.RegExp.CheckTelephoneNumber(_unit.DriverPhone))
            {
                await UserDialogs.Instance.AlertAsync(AppResources.PhoneNumberNotValid);
                return;
            }

            // Only Android asks for confirmation; on other platforms the tel: URI is opened
            // straight away.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (!await UserDialogs.Instance.ConfirmAsync(AppResources.SurePhoneCall, "NavCenter Plus", AppResources.Yes, AppResources.No))
                    return;
            }

            // Opening a tel: URI hands the number to the platform's dialer.
            Device.OpenUri(new Uri("tel:" + _unit.DriverPhone));
        }

        /// <summary>
        /// Follows the same steps as CallDriver: the email must exist and pass the regex check. The
        /// confirmation dialog is shown on every platform, not just Android.
        /// </summary>
        private async Task EmailDriver()
        {
            if (!_unit.HasDriverEmail)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.EmailNotDefined);
                return;
            }

            if (!NavCenterCore.Utils.RegExp.CheckEmailAddress(_unit.DriverEmail))
            {
                await UserDialogs.Instance.AlertAsync(AppResources.EmailNotValid);
                return;
            }

            if (!await UserDialogs.Instance.ConfirmAsync(AppResources.SureWriteEmail, "NavCenter Plus", AppResources.Yes, AppResources.No))
                return;

            // Opening a mailto: URI hands the address to the platform's mail client.
            Device.OpenUri(new Uri("mailto:" + _unit.DriverEmail));
        }
        #endregion
    }
}
