/*
 * Shows one alert of one unit on a map, with the alert message and coordinates above it and a
 * horizontally scrolling bar of four buttons below. The constructor stores the unit and alert in
 * fields that the button handlers and OnAppearing read later. The buttons start external
 * navigation to the alert position, share the message with a generated map link, call the driver,
 * or email the driver. Calling and emailing run their checks in a fixed order: the contact must
 * exist and must pass the RegExp check, and the user must confirm, before a tel: or mailto: URI is
 * opened. Each check that fails shows an alert and stops. OnAppearing logs an analytics event with
 * the unit label and the alert time.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.MapUtils;
using WelreNix.Style;
using WelreNix.Utils;
using NavCenterCore.Utils;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Share;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace WelreNix.Pages
{
    public class AlertMapPage : ContentPage
    {
        NVCAPISmartAlertLog _alert;
        NVCAPIUnit _unit;
        /// <summary>
        /// Both arguments are dereferenced here (unit label, alert position), so neither may be
        /// null when the page is built.
        /// </summary>
        public AlertMapPage(NVCAPIUnit unit,NVCAPISmartAlertLog alert)
        {           
            _unit = unit;
            _alert = alert;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);    
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            this.Title = _unit.Label + " " + AppResources.Alert.ToLower();

            // The map centres on the alert position and spans 0.05 degrees of latitude and of
            // longitude.
            Map map = new Map(new MapSpan(new Position(_alert.Lat, alert.Lon), 0.05, 0.05));
            // The stored setting is cast straight to the MapType enum, so it has to hold one of
            // that enum's numeric values.
            map.MapType = (MapType)Settings.MapTypeSettings;

            Pin pin = new Pin
            {
                Position = new Position(_alert.Lat, _alert.Lon),
                Label = _unit.Label + " " + AppResources.Alert.ToLower(),
                Address = _alert.DateWithDayString
            };
            map.Pins.Add(pin);

            // Android uses the Small named size and every other platform uses Micro.
            Label lblSensor = new Label
            {
                FontSize = Device.RuntimePlatform== Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.None,
                Text = _alert.Message,
                HorizontalTextAlignment = TextAlignment.Start
            };

            ParamValueStack CoordinatesStack = new ParamValueStack(StackOrientation.Horizontal);
            CoordinatesStack.ParamLabel.Text = string.Format("{0}:", AppResources.Coordinates);
            CoordinatesStack.ValueLabel.Text = _alert.CoordString;

            StackLayout centerInfo = new StackLayout
            {
                BackgroundColor = WELNOLIOColors.BackgroundGrey,
                Margin = new Thickness(10,5),
                Children = { lblSensor, CoordinatesStack }
            };

            var buttonBar = CreateButtonBar();

            StackLayout stack = new StackLayout
            {
                Children = { centerInfo, map, buttonBar }
            };

            Content = stack;
        }

       

        /// <summary>
        /// The grid has one 80-unit row and four 80-unit columns, a fixed 320 units wide. Wrapping
        /// it in a horizontal ScrollView lets narrow screens scroll the buttons instead of
        /// squeezing them.
        /// </summary>
        ScrollView CreateButtonBar()
        {
            Grid grid = new Grid
            {
                RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(80, GridUnitType.Absolute) }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                       new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) }
                    }
            };

            CommandButton btnRoute = new CommandButton(AppResources.Navigation, new Image { Source= "navigate.png" });         
            btnRoute.Tapped += async (s, e) =>
            {
                if (_alert == null)
                    return;

                // The alert message becomes the destination name handed to the external maps app,
                // with the platform's default navigation type.
                await CrossExternalMaps.Current.NavigateTo(_alert.Message, _alert.Lat, _alert.Lon, NavigationType.Default);
            };

            CommandButton btnShare = new CommandButton(AppResources.Share, new Image { Source = "share.png" });          
            btnShare.Tapped += async (s, e) =>
            {
                if (_alert == null)
                    return;
                var service = DependencyService.Get<Plugin.Share.Abstractions.IShare>();
                await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Title = "VelriZa",
                    Text = _alert.Message,
                    Url = MapURLGenerator.GeneratePinOSMURL(_alert.Lat, _alert.Lon, 15)
                });
            };

            CommandButton btnCallDriver = new CommandButton(AppResources.CallDriver, new Image { Source = "call.png" });
            
            btnCallDriver.Tapped += async (s, e) =>
            {
                if (_alert == null)
                    return;

                await CallDriver();
            };

            CommandButton btnEmailDriver = new CommandButton(AppResources.MailDriver, new Image { Source = "mail.png" });
          
            btnEmailDriver.Tapped += async (s, e) =>
            {
                if (_alert == null)
                    return;

                await EmailDriver();
            };

            // The column indices 0 to 3 match the four column definitions, so adding a button also
            // needs another ColumnDefinition.
            grid.Children.Add(btnRoute, 0, 0);
            grid.Children.Add(btnShare, 1, 0);
            grid.Children.Add(btnCallDriver, 2, 0);
            grid.Children.Add(btnEmailDriver, 3, 0);

            return new ScrollView { Margin = new Thickness(10, 0, 10, 10), Orientation = ScrollOrientation.Horizontal, Content = grid };
        }

        /// <summary>
        /// Checks run from cheapest to strictest: first the phone must exist, then it must pass
        /// RegExp.CheckTelephoneNumber, and on Android the user must confirm. Only then is the
        /// number dialled.
        /// </summary>
        async Task CallDriver()
        {
            if (!_unit.HasDriverPhone)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.DriverPhoneIsMissing);
                return;
            }

            if (!RegExp.CheckTelephoneNumber(_unit.DriverPhone))
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.PhoneNumberNotValid);
                return;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                bool agree = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.SurePhoneCall, "VelriZa Plus", AppResources.Yes, AppResources.No);
                if (!agree)
                    return;
            }

            Device.OpenUri(new Uri("tel:" + _unit.DriverPhone));
        }

        /// <summary>
        /// Same order as CallDriver with the email fields, except that confirmation is asked on
        /// every platform.
        /// </summary>
        async Task EmailDriver()
        {
            if (!_unit.HasDriverEmail)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.EmailNotDefined);
                return;
            }

            if (!RegExp.CheckEmailAddress(_unit.DriverEmail))
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.EmailNotValid);
                return;
            }

            bool agree = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.SureWriteEmail, "VelriZa Plus", AppResources.Yes, AppResources.No);
            if (!agree)
                return;

            Device.OpenUri(new Uri("mailto:" + _unit.DriverEmail));
        }

        /// <summary>
        /// This runs on every appearance, not only the first, so one view of the page can log
        /// several events.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackEvent("AlertMapPage", new System.Collections.Generic.Dictionary<string, string>
            {
                { "Server", Settings.ServerURLSettings },
                { "UserName",Settings.UserNameSettings  },
                { "Unit", _unit.Label },
                { "Date", _alert.Date_Time.ToString() }
                
            });
        }
    }
}
