/*
 * Lets the user pick a vehicle unit, a nearby parking zone and a mobile provider, then start or
 * stop mobile parking by sending an SMS to a number built from the provider's call prefix and the
 * zone's SMS code. After the SMS, the page reports the parking state to the server through a new
 * DataFetcher, reloads the unit's active parkings and shows the last one in a status label. The
 * button handlers write _stateByLastClick, _parkingInfo and the picker selections, and the
 * server-reporting code reads them later. A unit chosen on UnitsPage arrives through a
 * MessagingCenter message. SMS results from App are handled only between OnAppearing and
 * OnDisappearing.
 */
using System;
using Syncfusion.ListView.XForms;
using WelreNix.Style;
using System.Collections.Generic;
using Xamarin.Forms;
using WelreNix.DependencyServices;
using System.Linq;
using Acr.UserDialogs;
using System.Threading.Tasks;

using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.Extensions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Messaging;

namespace WelreNix.Pages
{
    public class ParkingPage : ContentPage
    {
        private Entry _unitEntry;
        private WELNOLIOPicker _zonePicker;
        private WELNOLIOPicker _mobileProviderPicker;
        private Label _activeParkingLabel;

        /// <summary>
        /// Unit the parking applies to. It is set by the constructor and by the
        /// "OnParkingUnitSelected" message, and it may be null, which RefreshUIByUnit and
        /// CheckInputs both handle.
        /// </summary>
        private NVCAPIUnit _unit;
        /// <summary>
        /// Last server reply for _unit. It is null before the first load, during a refresh and
        /// after a failed load, so the start handler then skips its confirmation.
        /// </summary>
        private NVCAPIMobileParkingsWithZonesNearby _parkingInfo;
        /// <summary>
        /// Start or stop marker sent as the state to PutMobileParkingAsync: -1 until a button is
        /// pressed, 0 after START and 1 after STOP.
        /// </summary>
        private int _stateByLastClick = -1;

        public ParkingPage(NVCAPIUnit unit)
        {
            _unit = unit;
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            this.Visual = VisualMarker.Material;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.MobileParking;

            // Read-only display of the unit label; the unit changes only through the select button
            // and UnitsPage.
            _unitEntry = new Entry
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = AppResources.LicPlateNumber,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                IsEnabled = false,
                FontAttributes = FontAttributes.Bold
            };

            // Stays disabled until RefreshParkingInfo finds at least one nearby zone.
            _zonePicker = new WELNOLIOPicker()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontAttributes = FontAttributes.Bold,
                Title = AppResources.ParkingZone,
                Image = "combobutton",
                IsEnabled = false
            };

            var unitSelectButton = new Button
            {
                Text = AppResources.SelectUnit.ToUpper(),
                BackgroundColor = WELNOLIOColors.Orange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };

            // The unit list is captured once, when the page is built, and sorted by label.
            // Position updates that arrive later do not change the list passed to UnitsPage.
            var lastOnlinePositions = App.OnlineDataFetcher.OnlinePositions;
            var units = lastOnlinePositions.Select(p => p.Unit).OrderBy(u => u.Label).ToList();

            unitSelectButton.Clicked += async (s, e) => 
            {
                // UnitsPage does not return a value here; the chosen unit comes back through the
                // "OnParkingUnitSelected" subscription at the end of the constructor.
                var unitsPage = new UnitsPage(UnitsPage.UnitsPageMode.MobileParking, units);
                await Navigation.PushAsync(unitsPage);
            };

            // The order of MobileNetwork.HuMobileNetworks matters, because UpdateMobileNetwork
            // maps stored prefixes to the fixed indices 0, 1 and 2 of this list.
            _mobileProviderPicker = new WELNOLIOPicker()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                FontAttributes = FontAttributes.Bold,
                Title = AppResources.MobileProvider,
                Image = "combobutton",
                ItemDisplayBinding = new Binding("Name"),
                ItemsSource = MobileNetwork.HuMobileNetworks
            };

            // Persists the chosen provider's CallPrefix. A cleared selection stores "0", which
            // UpdateMobileNetwork treats as "no provider yet" and replaces by detection.
            _mobileProviderPicker.SelectedIndexChanged += (s, e) =>
            {
                if (_mobileProviderPicker.SelectedItem == null)
                {
                    Settings.NetworkCodeSettings = "0";
                    return;
                }
                var network = _mobileProviderPicker.SelectedItem as MobileNetwork;
                Settings.NetworkCodeSettings = network.CallPrefix;
            };

            _activeParkingLabel = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = " "
            };

            // Two equal-width columns holding START (column 0) and STOP (column 1).
            var buttonLayout = new Grid
            {
                Padding = new Thickness(0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            var startButton = new Button
            {
                Text = "START",
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };

            startButton.Clicked += async (s, e) =>
            {
                // The start marker is set before validation. The value is read again when the
                // parking is reported, which can happen later in the OnSMSSendingCompleted
                // handler.
                _stateByLastClick = 0;
                var ok = await CheckInputs();
                if (!ok) 
                {
                    return;
                }

                // Asks for confirmation only when the server already lists an active parking for
                // the unit. With _parkingInfo null this check is skipped.
                if (_parkingInfo != null && _parkingInfo.MobileParkings.MobileParkings.Any())
                {
                    var confirmed = await UserDialogs.Instance.ConfirmAsync(AppResources.ReallyParking,
                                                                              "NavCenter Plus",
                                                                              AppResources.Yes,
                                                                              AppResources.No);
                    if (!confirmed)
                    {
                        return;
                    }
                }

                // The start path checks SMS capability itself so the user gets an alert.
                // SendParkingSMSByCrossMessaging checks again but returns without a message.
                var messager = CrossMessaging.Current.SmsMessenger;   
                if (!messager.CanSendSms) 
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.MobileParkingStartSMSFailed);
                    return;
                }

                var activeProvider = _mobileProviderPicker.SelectedItem as MobileNetwork;
                var selectedZone = _zonePicker.SelectedItem as string;
                // Number is prefix, then 763, then zone, e.g. prefix "+3630" and zone "12" give
                // "+363076312". CheckInputs has already made sure both pickers have a selection.
                var telephoneNumber = GetParkingZoneTelephoneNumber(activeProvider.CallPrefix, selectedZone);
                // The SMS body is the unit label without hyphens, e.g. "ABC-123" becomes "ABC123".
                var message = GetUnitLabelForSMS(_unit);

                await SendParkingSMSByCrossMessaging(telephoneNumber, message);
            };

            var stopButton = new Button
            {
                Text = "STOP",
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };

            stopButton.Clicked += async (s, e) =>
            {
                // STOP sends the fixed text "STOP" without a confirmation or an up-front
                // CanSendSms alert. When SMS is unavailable, the helper simply returns.
                _stateByLastClick = 1;
                var ok = await CheckInputs();
                if (!ok)
                {
                    return;
                }

                var activeProvider = _mobileProviderPicker.SelectedItem as MobileNetwork;
                var selectedZone = _zonePicker.SelectedItem as string;
                var telephoneNumber = GetParkingZoneTelephoneNumber(activeProvider.CallPrefix, selectedZone);
                var message = "STOP";

                await SendParkingSMSByCrossMessaging(telephoneNumber, message);
            };

            buttonLayout.Children.Add(startButton, 0, 0);
            buttonLayout.Children.Add(stopButton, 1, 0);

            var stackLayout = new StackLayout()
            {
                Children =
                {
                    _unitEntry,
                    _zonePicker,
                    _mobileProviderPicker,
                    _activeParkingLabel
                }
            };

            // Row 0 holds the form, and the empty star-sized row 1 pushes the select button (row
            // 2) and the START/STOP row (row 3) to the bottom.
            var grid = new Grid()
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                Padding = new Thickness(10),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            grid.Children.Add(stackLayout, 0, 0);
            grid.Children.Add(unitSelectButton, 0, 2);
            grid.Children.Add(buttonLayout, 0, 3);

            Content = grid;

            // Only swaps _unit. The unit label, zone list and status label are refreshed by
            // RefreshUIByUnit the next time this page appears. The subscription lives until the
            // finalizer removes it.
            MessagingCenter.Subscribe<UnitsPage, NVCAPIUnit>(this, "OnParkingUnitSelected", async (sender, selectedUnit) =>
            {
                try
                {
                    if (selectedUnit != _unit)
                    {
                        _unit = selectedUnit;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string>() {
                        { "Server", Settings.ServerURLSettings },
                        { "UserName", Settings.UserNameSettings }
                        });
                }
            });
        }

        /// <summary>
        /// Sends the SMS, then records the parking on the server with the current time, the
        /// selected zone, _stateByLastClick and the unit's last online position. It then reloads
        /// the active parkings to update the label. Any exception is tracked and shown as an alert.
        /// </summary>
        async Task SendParkingSMSByCrossMessaging(string telephoneNumber, string message) 
        {
            try 
            {
                var messager = CrossMessaging.Current.SmsMessenger;

                if (!messager.CanSendSms) 
                {
                    return;
                }
                
                messager.SendSms(telephoneNumber, message);

                // FirstOrDefault yields null when the unit has no online position, and that null
                // is passed to the server call as it is.
                var unitLastOnlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(p => p.Unit.UnitId == _unit.UnitId);
                var df = new DataFetcher(Settings.UserNameSettings,
                                         Settings.PasswordSettings,
                                         APIUtils.GetServerURL(Settings.ServerURLSettings),
                                         APIUtils.GetAPIKey());

                await df.PutMobileParkingAsync(_unit.UnitId,
                                               DateTime.Now,
                                               _zonePicker.SelectedItem as string,
                                               _stateByLastClick,
                                               unitLastOnlinePosition);

                // Reloaded so the label reflects the state just reported; the label shows the last
                // entry of the returned list.
                _parkingInfo = await df.GetActiveMobileParkingsAsync(_unit.UnitId);

                var parking = _parkingInfo.MobileParkings.MobileParkings.LastOrDefault();
                _activeParkingLabel.Text = parking != null ? parking.ToString() : AppResources.NoActiveMobileParking;

                // A loading dialog is dismissed here only on Android.
                if (Device.RuntimePlatform == Device.Android) 
                {
                    UserDialogs.Instance.HideLoading();
                }
                AppResources.MobileParkingStartSMSSucceed.ToToast(ToastNotificationType.Info, null);
            }
            catch (Exception ex) 
            {
                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }            
        }

        /// <summary>
        /// Runs on every appearance, including the return from UnitsPage. It reloads unit and zone
        /// data first, then restores the provider selection, then subscribes to SMS results. It is
        /// async void, so exceptions escaping it are not observed by the caller; the helpers catch
        /// their own.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Analytics.TrackEvent("ParkingPage", new Dictionary<string, string>() {
                        { "Server", Settings.ServerURLSettings },
                        { "UserName", Settings.UserNameSettings }
                        });

            await RefreshUIByUnit();

            UpdateMobileNetwork();
            
            // Subscribed here and removed in OnDisappearing, so repeated appearances do not stack
            // handlers and results are handled only while the page is visible.
            MessagingCenter.Subscribe<App, SMSSendingResult>(this, "OnSMSSendingCompleted", async (sender, smsSendResult) => 
            {
                try 
                {
                    switch (smsSendResult) 
                    {
                        // A delivery report needs no action; the parking is recorded on the Sent
                        // result.
                        case SMSSendingResult.Delivered:
                            break;

                        // Failed and Canceled both end in the same alert, and nothing is reported
                        // to the server.
                        case SMSSendingResult.Failed:
                        case SMSSendingResult.Canceled:
                            {
                                if (Device.RuntimePlatform == Device.Android) 
                                {
                                    UserDialogs.Instance.HideLoading();
                                }
                                await UserDialogs.Instance.AlertAsync(AppResources.MobileParkingStartSMSFailed);
                            }
                            break;

                        // Repeats the server report of SendParkingSMSByCrossMessaging. It uses the
                        // zone selection, _unit and _stateByLastClick as they are when the result
                        // arrives, not when the button was pressed.
                        case SMSSendingResult.Sent:
                            {
                                var unitLastOnlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(p => p.Unit.UnitId == _unit.UnitId);
                                var df = new DataFetcher(Settings.UserNameSettings,
                                                        Settings.PasswordSettings,
                                                        APIUtils.GetServerURL(Settings.ServerURLSettings),
                                                        APIUtils.GetAPIKey());

                                await df.PutMobileParkingAsync(_unit.UnitId,
                                                            DateTime.Now,
                                                            _zonePicker.SelectedItem as string,
                                                            _stateByLastClick,
                                                            unitLastOnlinePosition);

                                _parkingInfo = await df.GetActiveMobileParkingsAsync(_unit.UnitId);

                                var parking = _parkingInfo.MobileParkings.MobileParkings.LastOrDefault();
                                _activeParkingLabel.Text = parking != null ? parking.ToString() : AppResources.NoActiveMobileParking;

                                if (Device.RuntimePlatform == Device.Android) 
                                {
                                    UserDialogs.Instance.HideLoading();
                                }
                                AppResources.MobileParkingStartSMSSucceed.ToToast(ToastNotificationType.Info, null);
                            }
                        break;

                        default:
                            // Any other enum value throws, and the catch below tracks it and shows
                            // the message as an alert.
                            throw new NotImplementedException("smsSendResult");
                    }
                }
                catch (Exception ex) 
                {
                    Crashes.TrackError(ex, new Dictionary<string, string>() {
                        { "Server", Settings.ServerURLSettings },
                        { "UserName", Settings.UserNameSettings }
                    });
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
            });
        }

        /// <summary>
        /// Removes only the SMS-result subscription; the unit-selection one must survive while
        /// UnitsPage is on top.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<App, SMSSendingResult>(this, "OnSMSSendingCompleted");
        }

        /// <summary>
        /// The finalizer removes the unit-selection subscription made in the constructor. It runs
        /// on the finalizer thread whenever the page is collected, and its exceptions are caught,
        /// because an exception escaping a finalizer ends the process.
        /// </summary>
        ~ParkingPage()
        {
            try
            {
                MessagingCenter.Unsubscribe<UnitsPage, NVCAPIUnit>(this, "OnParkingUnitSelected");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
            }
        }

        /// <summary>
        /// Shows the unit label, stores the unit id in settings (0 when no unit is selected) and
        /// reloads the zones and parking status. Failures are only tracked, since
        /// RefreshParkingInfo already alerts on its own errors.
        /// </summary>
        async Task RefreshUIByUnit() 
        {
            try 
            {
                _unitEntry.Text = _unit != null ? _unit.Label : string.Empty;

                //Keep the settings value actual!
                Settings.ParkingUnitIdSettings = _unit != null ? _unit.UnitId : 0;

                await RefreshParkingInfo();   
            }
            catch (Exception ex) 
            {
                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
            }                 
        }

        /// <summary>
        /// Clears the zone picker and _parkingInfo first, so a null unit or a failed request leaves
        /// no zone from an earlier unit selectable. It then fetches the unit's active parkings and
        /// nearby zones and fills the picker with the zones' SMS codes.
        /// </summary>
        async Task RefreshParkingInfo() 
        {
            try 
            {
                _zonePicker.ItemsSource = null;
                _zonePicker.SelectedIndex = -1;
                _zonePicker.Items.Clear();
                _zonePicker.SelectedItem = string.Empty;

                _parkingInfo = null;

                if (_unit == null) 
                {
                    // With no unit, the picker stays empty, and CheckInputs will reject START and
                    // STOP.
                    _activeParkingLabel.Text = string.Empty;
                    return;
                }

                var df = new DataFetcher(Settings.UserNameSettings,
                                         Settings.PasswordSettings,
                                         APIUtils.GetServerURL(Settings.ServerURLSettings),
                                         APIUtils.GetAPIKey());
                var parkingInfo = await df.GetActiveMobileParkingsAsync(_unit.UnitId);
                _zonePicker.ItemsSource = parkingInfo.ParkingZonesNearby.Select(z => z.SMSCode).ToList();
                // Preselects the last zone in the server's list, e.g. three zones give index 2.
                // With no zones, the index is -1 and the picker is disabled.
                _zonePicker.SelectedIndex = parkingInfo.ParkingZonesNearby.Any() ? parkingInfo.ParkingZonesNearby.Count - 1 : -1;
                _zonePicker.IsEnabled = parkingInfo.ParkingZonesNearby.Any();

                // Assigned only after a successful load, so the start confirmation never sees a
                // half-filled reply.
                _parkingInfo = parkingInfo;
                
                var parking = _parkingInfo.MobileParkings.MobileParkings.LastOrDefault();
                _activeParkingLabel.Text = parking != null ? parking.ToString() : AppResources.NoActiveMobileParking;
            }
            catch (Exception ex) 
            {
                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }      
        }

        /// <summary>
        /// Turns the stored call prefix into a picker index. When nothing is stored ("0"), it first
        /// tries to detect the current network and stores its prefix, or "0" if none is found.
        /// Setting SelectedIndex fires SelectedIndexChanged, which writes the same prefix back to
        /// settings.
        /// </summary>
        void UpdateMobileNetwork() 
        {
            try 
            {
                if (Settings.NetworkCodeSettings == "0") 
                {
                    var mobileNetworkToUse = MobileNetwork.GetCurrentHuMobileNetwork();
                    Settings.NetworkCodeSettings = mobileNetworkToUse == null ? "0" : mobileNetworkToUse.CallPrefix;
                }

                if (Settings.NetworkCodeSettings == "+3620")
                {
                    _mobileProviderPicker.SelectedIndex = 0;
                }
                else if (Settings.NetworkCodeSettings == "+3630")
                {
                    _mobileProviderPicker.SelectedIndex = 1;
                }
                else if (Settings.NetworkCodeSettings == "+3670")
                {
                    _mobileProviderPicker.SelectedIndex = 2;
                }
                else if (Settings.NetworkCodeSettings != "0")
                {
                    throw new NotImplementedException("mobile network");
                }
            }
            catch (Exception ex) 
            {
                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
            }     
        }

        /// <summary>
        /// Checks run in a fixed order: unit, then zone, then provider. Only the first failure is
        /// shown, in a single alert, before false is returned. Each picker is checked on both
        /// SelectedItem and SelectedIndex, so a picker with no selection fails either test.
        /// </summary>
        async Task<bool> CheckInputs() 
        {
            if (_unit == null) 
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoUnitSelected);
                return false;
            }
            if (_zonePicker.SelectedItem == null) 
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoParkingZone);
                return false;
            }
            if (_zonePicker.SelectedIndex == -1) 
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoParkingZone);
                return false;
            }
            if (_mobileProviderPicker.SelectedItem == null) 
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoMobileProviderSelected);
                return false;
            }
            if (_mobileProviderPicker.SelectedIndex == -1) 
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoMobileProviderSelected);
                return false;
            }
            return true;
        }

        string GetParkingZoneTelephoneNumber(string callPrefix, string zone) 
        {
            return string.Format("{0}763{1}", callPrefix, zone);
        }

        string GetUnitLabelForSMS(NVCAPIUnit unit) 
        {
            return unit.Label.Replace("-", string.Empty);
        }
    }
}
