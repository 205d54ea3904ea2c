/*
 * Builds a settings screen of on/off switches for one tracked unit's alerts and sends each change
 * to the server. The constructor fills a single table section in a fixed order: six fixed alert
 * switches, one switch per alertable digital input, switches that depend on vehicle and device
 * type, then the speeding switch and its speed-limit entry row. Each switch starts from the
 * matching AlertState in the NVCAPIUnitAlertInfo it was given. Each switch handler shows a loading
 * mask and waits one second. It then builds a DataFetcher from the stored credentials and server
 * settings and sends 1 or 0 for that alert. Failures are reported to crash tracking and shown in
 * an alert. The speeding switch and the limit entry share one save routine, which reads both
 * controls, so each depends on the other field being set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.Helpers;
using Xamarin.Forms;

namespace WelreNix.Pages
{
    /// <summary>
    /// Each cell builder wraps its work in try/catch and returns an empty control if reading the
    /// alert info throws, so one missing alert section never stops the page from being built.
    /// </summary>
    public class AlertSettingsPage : ContentPage
    {
        /// <summary>
        /// Holds the unit and the alert states read at construction. Every handler reads
        /// Unit.UnitId from here when it runs, not when it was built.
        /// </summary>
        public readonly NVCAPIUnitAlertInfo UnitAlertInfo;
        /// <summary>
        /// Read by the limit entry's save button, so pressing save keeps the switch's current
        /// on/off state instead of changing it.
        /// </summary>
        SwitchCell _speedingCell;
        /// <summary>
        /// Read by SaveSpeedingAlertState for the limit value, so the speeding switch sends
        /// whatever number the row holds at the moment of the toggle.
        /// </summary>
        SaveableCell _speedingEntryCell;

        /// <summary>
        /// The order of cells added here is the order shown. The speeding pair must be built after
        /// everything else, and the switch must be built before the entry row.
        /// </summary>
        public AlertSettingsPage(NVCAPIUnitAlertInfo unitAlertInfo)
        {
            // With null input the constructor stops here, so the page has no title and no content,
            // and UnitAlertInfo stays null.
            if (unitAlertInfo is null)
            {
                return;
            }

            UnitAlertInfo = unitAlertInfo;

            // Example: a unit labelled "Van 3" with an Alerts text of "Alerts" gives the title
            // "Van 3 alerts".
            Title = $"{UnitAlertInfo.Unit.Label} {AppResources.Alerts.ToLower()}";
            Padding = new Thickness(0);

            // Settings intent gives the grouped settings look. The single section at Root[0] is
            // the one all later cells are appended to.
            TableView alertsTable = new TableView
            {
                Intent = TableIntent.Settings,
                Root = new TableRoot
                {
                    new TableSection
                    {
                        // These six switches are shown for every unit, and they come before any
                        // digit or vehicle-specific switch.
                        IgnitionOnCell(),
                        IgnitionOffCell(),
                        PowerSupplyLowCell(),
                        BorderCrossingCell(),
                        AutoGeofenceCell(),
                        PanicCell()
                    }
                }
            };

            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            // One switch per digit that passes the filter in GetAlertableDigits, appended after
            // the fixed switches.
            var alertableDigits = GetAlertableDigits();
            foreach (var digit in alertableDigits)
            {
                var digitCell = DigitCell(digit);
                alertsTable.Root[0].Add(digitCell);
            }

            // Mobile parking, jamming, towing, crash and idling switches appear only when
            // GetAdditionalCustomCells finds a matching vehicle or device type.
            var additionalCustomCells = GetAdditionalCustomCells();
            foreach (var cell in additionalCustomCells)
            {
                alertsTable.Root[0].Add(cell);
            }

            // Assigned before the entry row exists. Its handler only runs on a later toggle, by
            // which time _speedingEntryCell has been set below.
            _speedingCell = SpeedingCell();
            alertsTable.Root[0].Add(_speedingCell);

            // Built last, so its save button, which reads _speedingCell, always finds the switch
            // already assigned.
            _speedingEntryCell = SpeedingEntryCell();
            alertsTable.Root[0].Add(_speedingEntryCell);

            Content = alertsTable;

            // Keeps the table inside the iOS safe area so rows are not drawn under the notch or
            // home indicator.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }

        /// <summary>
        /// Logs an analytics event every time the page becomes visible, not just once per
        /// construction, tagged with the server and user name from Settings.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Analytics.TrackEvent(
                "AlertSettingsPage",
                new Dictionary<string, string>
                {
                    {"Server", Settings.ServerURLSettings},
                    {"UserName", Settings.UserNameSettings},
                }
            );
        }

        /// <summary>
        /// Returns the digital inputs that get their own alert switch. Any exception yields an
        /// empty list, so the page then shows no digit switches.
        /// </summary>
        List<NVCAPIDigit> GetAlertableDigits()
        {
            try
            {
                List<NVCAPIDigit> alertableDigits = new List<NVCAPIDigit>();
                // A unit with no digit list gets no digit switches, rather than an exception.
                if (UnitAlertInfo.Unit.Digits is null)
                {
                    return alertableDigits;
                }

                // The ignition digit is left out because the two ignition switches already cover
                // it. Inputs typed None or ParkBrake get no alert switch either.
                alertableDigits = UnitAlertInfo.Unit.Digits
                    .Where(d => !d.IsIgnition)
                    .Where(d => d.DigitType != DigitType.None && d.DigitType != DigitType.ParkBrake)
                    .ToList();

                return alertableDigits;
            }
            catch (Exception)
            {
                // An exception here only costs the digit rows; the rest of the page is still
                // built.
                return new List<NVCAPIDigit>();
            }
        }

        /// <summary>
        /// Picks the labels for the two ignition switches: Item1 for the "on" switch and Item2 for
        /// the "off" switch.
        /// </summary>
        private Tuple<string, string> GetIgnitionStrings()
        {
            Tuple<string, string> ignitionStrings = new Tuple<string, string>(AppResources.IgnitionOn, AppResources.IgnitionOff);

            try
            {
                // The first digit flagged as ignition decides the labels. If Digits is null,
                // FirstOrDefault throws and the catch returns the default labels.
                NVCAPIDigit ignition = UnitAlertInfo.Unit.Digits.FirstOrDefault(d => d.IsIgnition);
                if (ignition is null)
                {
                    return ignitionStrings;
                }

                // For a GoaCode ignition input the pair becomes Movement and Stand instead of
                // ignition on and off.
                if (ignition.DigitType == DigitType.GoaCode)
                {
                    return new Tuple<string, string>(AppResources.Movement, AppResources.Stand);
                }

                return ignitionStrings;
            }
            catch (Exception)
            {
                return ignitionStrings;
            }
        }

        /// <summary>
        /// The switch starts on for any AlertState other than Off, and its label comes from
        /// GetIgnitionStrings.
        /// </summary>
        SwitchCell IgnitionOnCell()
        {
            try
            {
                var labels = GetIgnitionStrings();
                SwitchCell ignitionOnCell = new SwitchCell
                {
                    Text = labels.Item1,
                    On = UnitAlertInfo.IgnitionAlertInfo.AlertState != AlertState.Off
                };

                // Runs after the switch has already flipped, so ignitionOnCell.On is the new value
                // sent to the server. A failed request does not flip the switch back.
                ignitionOnCell.OnChanged += async (s, e) =>
                {
                    try
                    {
                        // The black mask blocks the page while the request is pending, so the user
                        // cannot toggle again mid-request.
                        UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                        // The mask stays up for one second before the request starts, so every
                        // toggle takes at least that long.
                        await Task.Delay(1000);
                        // A new fetcher is built on each toggle, so changes to stored credentials
                        // or server settings take effect without reopening the page.
                        DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                        // The alert state is sent as an integer: 1 when the switch is now on, 0
                        // when off.
                        await dataFetcher.PutIgnitionOnAlertStateAsync(UnitAlertInfo.Unit.UnitId, ignitionOnCell.On ? 1 : 0);
                    }
                    catch (Exception ex)
                    {
                        // The server and user name are attached to the tracked error so failures
                        // can be grouped by account and backend.
                        Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                        // The mask is hidden before the alert is awaited so the message is not
                        // covered. The finally block then hides it a second time.
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(ex.Message);
                    }
                    finally
                    {
                        // On success this is the only place the mask is hidden.
                        UserDialogs.Instance.HideLoading();
                    }
                };

                return ignitionOnCell;
            }
            catch (Exception)
            {
                // A plain switch with no text and no handler, so toggling it sends nothing.
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Same pattern as the "on" switch, but it uses Item2 of the ignition labels and the
        /// ignition-off endpoint.
        /// </summary>
        SwitchCell IgnitionOffCell()
        {
            try
            {
                var labels = GetIgnitionStrings();
                SwitchCell ignitionOffCell = new SwitchCell
                {
                    Text = labels.Item2,
                    On = UnitAlertInfo.IgnitionOffAlertInfo.AlertState != AlertState.Off
                };

                ignitionOffCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutIgnitionOffAlertStateAsync(UnitAlertInfo.Unit.UnitId, ignitionOffCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                             {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                             }
                         );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return ignitionOffCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the auto geofence alert. It is built only from AutoGeofenceAlertInfo and sent
        /// to its own endpoint.
        /// </summary>
        SwitchCell AutoGeofenceCell()
        {
            try
            {
                SwitchCell autoGeofenceCell = new SwitchCell
                {
                    Text = AppResources.AutoGeofence,
                    On = UnitAlertInfo.AutoGeofenceAlertInfo.AlertState != AlertState.Off
                };

                autoGeofenceCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutAutoGeofenceAlertStateAsync(UnitAlertInfo.Unit.UnitId, autoGeofenceCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return autoGeofenceCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the border crossing alert, following the same load, delay, send and report
        /// pattern.
        /// </summary>
        SwitchCell BorderCrossingCell()
        {
            try
            {
                SwitchCell borderCrossingCell = new SwitchCell
                {
                    Text = AppResources.BorderCrossing,
                    On = UnitAlertInfo.BorderCrossingAlertInfo.AlertState != AlertState.Off
                };

                borderCrossingCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutBorderCrossingAlertStateAsync(UnitAlertInfo.Unit.UnitId, borderCrossingCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return borderCrossingCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the power supply low alert. Its label uses the AccuLow resource.
        /// </summary>
        SwitchCell PowerSupplyLowCell()
        {
            try
            {
                SwitchCell powerSupplyLowCell = new SwitchCell
                {
                    Text = AppResources.AccuLow,
                    On = UnitAlertInfo.PowerSupplyLowAlertInfo.AlertState != AlertState.Off
                };

                powerSupplyLowCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutPowerSupplyLowAlertStateAsync(UnitAlertInfo.Unit.UnitId, powerSupplyLowCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return powerSupplyLowCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Added only through GetAdditionalCustomCells, for the listed vehicle types.
        /// </summary>
        SwitchCell MobileParkingCell()
        {
            try
            {
                SwitchCell mobileParkingCell = new SwitchCell
                {
                    Text = AppResources.MobileParking,
                    On = UnitAlertInfo.MobileParkingAlertInfo.AlertState != AlertState.Off
                };

                mobileParkingCell.OnChanged += async (s, e) =>
                     {
                         try
                         {
                             UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                             await Task.Delay(1000);
                             DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                             await dataFetcher.PutMobileParkingAlertStateAsync(UnitAlertInfo.Unit.UnitId, mobileParkingCell.On ? 1 : 0);
                         }
                         catch (Exception ex)
                         {
                             Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                            );

                             UserDialogs.Instance.HideLoading();
                             await UserDialogs.Instance.AlertAsync(ex.Message);
                         }
                         finally
                         {
                             UserDialogs.Instance.HideLoading();
                         }
                     };

                return mobileParkingCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Added only for CAN-family devices whose vehicle type is not Ajoneuvoyhdistelmaerikois.
        /// The same holds for towing, crash and idling.
        /// </summary>
        SwitchCell JammingCell()
        {
            try
            {
                SwitchCell jammingCell = new SwitchCell
                {
                    Text = AppResources.Jamming,
                    On = UnitAlertInfo.JammingAlertInfo.AlertState != AlertState.Off
                };

                jammingCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutJammingAlertStateAsync(UnitAlertInfo.Unit.UnitId, jammingCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return jammingCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the towing alert; included and excluded together with the jamming switch.
        /// </summary>
        SwitchCell TowingCell()
        {
            try
            {
                SwitchCell towingCell = new SwitchCell
                {
                    Text = AppResources.Towing,
                    On = UnitAlertInfo.TowingAlertInfo.AlertState != AlertState.Off
                };

                towingCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutTowingAlertStateAsync(UnitAlertInfo.Unit.UnitId, towingCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return towingCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the crash alert; included and excluded together with the jamming switch.
        /// </summary>
        SwitchCell CrashCell()
        {
            try
            {
                SwitchCell crashCell = new SwitchCell
                {
                    Text = AppResources.Crash,
                    On = UnitAlertInfo.CrashAlertInfo.AlertState != AlertState.Off
                };

                crashCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutCrashAlertStateAsync(UnitAlertInfo.Unit.UnitId, crashCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return crashCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the excessive idling alert; the last of the four CAN-only switches.
        /// </summary>
        SwitchCell ExcessiveIdlingCell()
        {
            try
            {
                SwitchCell excessiveIdlingCell = new SwitchCell
                {
                    Text = AppResources.ExcessiveIdling,
                    On = UnitAlertInfo.ExcessiveIdlingAlertInfo.AlertState != AlertState.Off
                };

                excessiveIdlingCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutExcessiveIdlingAlertStateAsync(UnitAlertInfo.Unit.UnitId, excessiveIdlingCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return excessiveIdlingCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Switch for the panic alert; the last of the six switches every unit gets.
        /// </summary>
        SwitchCell PanicCell()
        {
            try
            {
                SwitchCell panicCell = new SwitchCell
                {
                    Text = AppResources.Panic,
                    On = UnitAlertInfo.PanicAlertInfo.AlertState != AlertState.Off
                };

                panicCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         await dataFetcher.PutPanicAlertStateAsync(UnitAlertInfo.Unit.UnitId, panicCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );

                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return panicCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Builds the switch for one digital input. Its label is the input's DigitTypeString, and
        /// changes are sent together with the input's Digit number.
        /// </summary>
        SwitchCell DigitCell(NVCAPIDigit digit)
        {
            try
            {
                // The state is matched by Digit number. Example: input 2 with no entry for 2 in
                // DigitAlertInfos starts off. If DigitAlertInfos is null, this throws and a blank
                // switch is returned.
                NVCAPIDigitAlertInfo digitAlertInfo = UnitAlertInfo.DigitAlertInfos.FirstOrDefault(d => d.Digit == digit.Digit);
                SwitchCell digitCell = new SwitchCell
                {
                    Text = digit.DigitTypeString,
                    On = digitAlertInfo != null ? digitAlertInfo.AlertState != AlertState.Off : false
                };

                digitCell.OnChanged += async (s, e) =>
                 {
                     try
                     {
                         UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                         await Task.Delay(1000);
                         DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                         // The digit number tells the server which input's alert to change, since
                         // all digit switches share one endpoint.
                         await dataFetcher.PutDigitAlertStateAsync(UnitAlertInfo.Unit.UnitId, digit.Digit, digitCell.On ? 1 : 0);
                     }
                     catch (Exception ex)
                     {
                         Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                        );
                         UserDialogs.Instance.HideLoading();
                         await UserDialogs.Instance.AlertAsync(ex.Message);
                     }
                     finally
                     {
                         UserDialogs.Instance.HideLoading();
                     }
                 };

                return digitCell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Unlike the other switches, toggling this one also sends the current speed limit from the
        /// entry row.
        /// </summary>
        SwitchCell SpeedingCell()
        {
            try
            {
                SwitchCell cell = new SwitchCell
                {
                    Text = AppResources.Speed,
                    On = UnitAlertInfo.SpeedingAlertInfo.AlertState != AlertState.Off
                };

                // The switch state is passed in, while SaveSpeedingAlertState reads the limit from
                // the entry row itself.
                cell.OnChanged += async (s, e) =>
                  {
                      await SaveSpeedingAlertState(cell.On);
                  };

                return cell;
            }
            catch (Exception)
            {
                return new SwitchCell();
            }
        }

        /// <summary>
        /// Shared by the switch and the entry row's save button. It first normalises the limit
        /// text, then sends the limit and the on/off state in a single request.
        /// </summary>
        private async Task SaveSpeedingAlertState(bool state)
        {
            try
            {
                // If the text cannot be parsed, speed is 0, so the check below also fires. Both
                // checks write the same "30", and that value is then sent.
                if (!int.TryParse(_speedingEntryCell.Entry.Text, out int speed))
                {
                    _speedingEntryCell.Entry.Text = "30";
                }

                // Example: "-5" parses to -5 and becomes "30", while "80" is kept and sent as 80.
                if (speed <= 0)
                {
                    _speedingEntryCell.Entry.Text = "30";
                }

                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Black);
                await Task.Delay(1000);
                DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                // The limit is read back from the entry text rather than from speed, so a value
                // replaced by "30" above is the one sent.
                await dataFetcher.PutSpeedingAlertStateAsync(UnitAlertInfo.Unit.UnitId, Convert.ToInt32(_speedingEntryCell.Entry.Text), state ? 1 : 0);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                            {
                                {"Server", Settings.ServerURLSettings},
                                {"UserName", Settings.UserNameSettings},
                            }
                );

                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The row is labelled "Limit" and pre-filled with the current SpeedLimit, and "km/h" is
        /// used as the placeholder. A missing SpeedingAlertInfo gives an empty SaveableCell.
        /// </summary>
        SaveableCell SpeedingEntryCell()
        {
            try
            {
                return SaveableEntryCell(
                    "Limit",
                    UnitAlertInfo.SpeedingAlertInfo.SpeedLimit.ToString(),
                    "km/h");
            }
            catch (Exception)
            {
                return new SaveableCell();
            }
        }

        /// <summary>
        /// Chooses the extra switches from the unit's vehicle type and device type. Any exception
        /// leaves the page without extras rather than failing.
        /// </summary>
        private List<SwitchCell> GetAdditionalCustomCells()
        {
            try
            {
                List<SwitchCell> customCells = new List<SwitchCell>();
                // Any of these six vehicle types adds the mobile parking switch.
                if (UnitAlertInfo.Unit.VehicleType == VehicleType.Muu
                    || UnitAlertInfo.Unit.VehicleType == VehicleType.Rekkamaaraliikennetraktori
                    || UnitAlertInfo.Unit.VehicleType == VehicleType.Erikoisajoneuvo
                    || UnitAlertInfo.Unit.VehicleType == VehicleType.Moottorityokone
                    || UnitAlertInfo.Unit.VehicleType == VehicleType.Mopo
                    || UnitAlertInfo.Unit.VehicleType == VehicleType.Ajoneuvoyhdistelmaerikois)
                {
                    customCells.Add(MobileParkingCell());
                }

                // The jamming, towing, crash and idling switches require a CAN, CAN_ISO2 or
                // CAN_ISO3 device type.
                if (UnitAlertInfo.Unit.DeciceType == DecitionType.CAN || UnitAlertInfo.Unit.DeciceType == DecitionType.CAN_ISO2 || UnitAlertInfo.Unit.DeciceType == DecitionType.CAN_ISO3)
                {
                    // Ajoneuvoyhdistelmaerikois is excluded here even on CAN devices. It is also
                    // one of the types that receives mobile parking above.
                    if (UnitAlertInfo.Unit.VehicleType != VehicleType.Ajoneuvoyhdistelmaerikois)
                    {
                        customCells.Add(JammingCell());
                        customCells.Add(TowingCell());
                        customCells.Add(CrashCell());
                        customCells.Add(ExcessiveIdlingCell());
                    }
                }

                return customCells;
            }
            catch (Exception)
            {
                return new List<SwitchCell>();
            }
        }

        /// <summary>
        /// Wraps SaveableCell.Build and wires its button to the speeding save, so this builder is
        /// tied to the speeding alert whatever label it is given.
        /// </summary>
        SaveableCell SaveableEntryCell(string labelText, string entryText, string entryPlaceHolder)
        {
            try
            {
                SaveableCell saveableCell = SaveableCell.Build(labelText, entryText, entryPlaceHolder);

                // Pressing save resends the limit with the switch's current state, so the limit
                // can change without toggling the alert.
                saveableCell.Button.Pressed += async (s, e) =>
                    {
                        await SaveSpeedingAlertState(_speedingCell.On);
                    };

                return saveableCell;
            }
            catch (Exception)
            {
                return new SaveableCell();
            }
        }
    }
}
