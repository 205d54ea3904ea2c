using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.DependencyServices;
using WelreNix.Extensions;
using WelreNix.Helpers;
using WelreNix.MapUtils;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace WelreNix.Pages
      {
      /// <summary>
      /// Shows a full-screen map with a position summary bar over its top edge and a command bar
      /// over its bottom edge. Map pins are rebuilt from App.OnlineDataFetcher.OnlinePositions,
      /// filtered by the info circle selected in the top bar, each time an
      /// "OnOnlinePositionsRefreshed" message arrives.
      /// </summary>
      public class MainPage : ContentPage
            {
            /// <summary>
            /// Its selected info circle decides which positions UpdateMap turns into pins, and it
            /// also shows labels built from the online positions.
            /// </summary>
            PosSummaryBar _topBar;
            MainPageBottomBar _bottomBar;
            /// <summary>
            /// Holds the NavCenterPins list that UpdateMap replaces on each rebuild, and the
            /// PinsRefreshing flag that the event handlers poll before they rebuild or zoom.
            /// </summary>
            WELNOLIOMap _map;
            /// <summary>
            /// Added to the layout underneath the map and opened only through Focus from the map
            /// type button. Its SelectedIndex is cast straight to MapType, so its item order must
            /// match the MapType enum values.
            /// </summary>
            Picker _mapTypePicker;


            /// <summary>
            /// Set in the constructor to 86 on iOS and 60 on other platforms. It is used both for
            /// the top bar's layout height and for the offset that hides the bar when the
            /// constructor starts with the bars closed.
            /// </summary>
            private int TOPBARHEIGHT;
            /// <summary>
            /// The bottom bar is anchored at layout.Height - 135. When closed, it is moved down by
            /// 135 - SWITCHBUTTONHEIGHT, so only the strip holding its switch button stays on
            /// screen.
            /// </summary>
            private const int BOTTOMBARHEIGHT = 135;


            /// <summary>
            /// Infocircle datasources are set when onlinedata are refreshed, but when the mapview is appearing the first
            /// time the onlinedata have not yet been refreshed (mapview is initialized before onlinedata are refreshed). 
            /// This is used as a hack to zoom to all pins once the initial refresh has taken place.
            /// </summary>
            bool _initialZoomToAllHack;

            /// <summary>
            /// Builds the page in order: top bar, map, bottom bar, list-selection messaging,
            /// callout handling, then layout. The map must exist before the bottom bar section,
            /// because the map type picker is created from _map.MapType.
            /// </summary>
            public MainPage ()
                  {
                  // The iOS value is the larger one, and the switch below hides the navigation bar
                  // on iOS while showing it on Android.
                  TOPBARHEIGHT = Device.RuntimePlatform == Device.iOS ? 86 : 60;
                  NavigationPage.SetBackButtonTitle (this, string.Empty);

                  // Only iOS and Android are handled, and any other platform throws here, so the
                  // page cannot be constructed there.
                  switch (Device.RuntimePlatform)
                        {
                        case Device.iOS:
                              NavigationPage.SetHasBackButton (this, false);
                              NavigationPage.SetHasNavigationBar (this, false);
                              break;
                        case Device.Android:
                              Title = "NavCenter Plus";
                              NavigationPage.SetHasBackButton (this, false);
                              NavigationPage.SetHasNavigationBar (this, true);
                              break;
                        default:
                              throw new NotSupportedException ();
                        }



                  #region topbar
                  _topBar = new PosSummaryBar (Device.RuntimePlatform == Device.iOS);
                  // After the user picks another info circle, the handler polls every 100 ms until
                  // the map reports no pin refresh in progress. Then it rebuilds the pins for the
                  // new filter and zooms to fit them. Failures are only reported to crash tracking
                  // with the server and user name.
                  _topBar.SelectedInfoCircleChangedByUser += async (s, e) =>
                  {
                  try
                  {
                  while (_map.PinsRefreshing)
                  await Task.Delay (100);


                  UpdateMap ();
                  ZoomToAll ();
                  }
                  catch (Exception ex)
                  {
                  Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                  }
                  };
                  // Tapping the already selected circle only re-zooms to the current pins and does
                  // not rebuild them.
                  _topBar.SelectedInfoCircleTapped += async (s, e) =>
                        {
                        try
                              {
                              while (_map.PinsRefreshing)
                                    await Task.Delay (100);



                              ZoomToAll ();
                              }
                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              }
                        };
                  #endregion

                  #region map
                  // Initial region centred on latitude 47, longitude 19 with a 150-mile radius.
                  // UpdateMap replaces it with a zoom to all pins after its first run with data.
                  _map = new WELNOLIOMap (region: MapSpan.FromCenterAndRadius (new Position (latitude: 47, longitude: 19), Distance.FromMiles (150)));
                  // The stored integer setting is cast directly to MapType.
                  _map.MapType = (MapType)Settings.MapTypeSettings;

                  // On iOS, the first UI update is queued at once and the refresh subscription is
                  // made immediately. On Android, both wait until the map raises OnMapReady, so no
                  // pins are built before then.
                  switch (Device.RuntimePlatform)
                        {
                        case Device.iOS:
                              Device.BeginInvokeOnMainThread (UpdateUIByOnlineData);
                              // Every refresh message queues UpdateUIByOnlineData on the main
                              // thread rather than running it inside the sender's callback.
                              MessagingCenter.Subscribe<OnlineDataFetcher> (this, "OnOnlinePositionsRefreshed", sender =>
                            {
                            try
                            {
                            Device.BeginInvokeOnMainThread (UpdateUIByOnlineData);
                            }
                            catch (Exception ex)
                            {
                            Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                            }
                            });

                              break;
                        case Device.Android:
                              _map.OnMapReady += (mapsender, e) =>
                            {
                            Device.BeginInvokeOnMainThread (UpdateUIByOnlineData);
                            MessagingCenter.Subscribe<OnlineDataFetcher> (this, "OnOnlinePositionsRefreshed", sender =>
                            {
                            try
                            {
                            Device.BeginInvokeOnMainThread (UpdateUIByOnlineData);
                            }
                            catch (Exception ex)
                            {
                            Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                            }
                            });
                            };

                              break;
                        default:
                              throw new NotImplementedException (Device.RuntimePlatform);

                        }
                  #endregion

                  #region bottombar
                  // The open state comes from the same setting that decides, at the end of the
                  // constructor, whether both bars start moved off screen.
                  _bottomBar = new MainPageBottomBar ();
                  _bottomBar.IsOpened = Settings.MainBarOpenSettings;

                  #region button callbacks
                  // The top button of the bottom bar toggles both bars open or closed.
                  _bottomBar.TopButton.Clicked += async (sender, e) =>
                  {
                  await SwitchChromeVisibility ();
                  };
                  #endregion

                  #region buttongrid content
                  // A position chosen on the pushed list page comes back through the
                  // "OnOnlinePositionSelectedByList" message handled further down.
                  var positionsButton = new CommandButton (AppResources.Positions, new Image { Source = "positions.png" });
                  positionsButton.Tapped += async (sender, e) =>
                        {
                        await Navigation.PushAsync (new OnlinePositionPage (), true);
                        };
                  var alertsButton = new CommandButton (AppResources.Alerts, new Image { Source = "alert.png" });
                  // Shows a loading mask and waits 500 ms, then fetches smart alerts with a fresh
                  // DataFetcher built from the stored credentials. The AlertsPage opens only when
                  // at least one alert comes back. On error, the message is shown as a toast, and
                  // the finally block hides the mask on every path.
                  alertsButton.Tapped += async (sender, e) =>
                        {
                        try
                              {
                              UserDialogs.Instance.ShowLoading (AppResources.PleaseWait, MaskType.Gradient);
                              await Task.Delay (500);

                              var dataFetcher = new DataFetcher (Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL (Settings.ServerURLSettings), APIUtils.GetAPIKey ());
                              List<NVCAPISmartAlertLog> alerts = await dataFetcher.GetCurrentSmartAlertsAsync (20);

                              UserDialogs.Instance.HideLoading ();

                              // A null result and an empty list are treated the same way: a dialog
                              // appears and no page is pushed.
                              if (alerts == null)
                                    {
                                    await UserDialogs.Instance.AlertAsync (AppResources.NoCurrentSmartAlerts);
                                    return;
                                    }
                              if (!alerts.Any ())
                                    {
                                    await UserDialogs.Instance.AlertAsync (AppResources.NoCurrentSmartAlerts);
                                    return;
                                    }

                              await Navigation.PushAsync (new AlertsPage (alerts), true);

                              }
                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              ex.Message.ToToast (ToastNotificationType.Error);
                              }
                        finally
                              {
                              UserDialogs.Instance.HideLoading ();
                              }
                        };
                  var logoutButton = new CommandButton (AppResources.Logout, new Image { Source = "logout.png" });
                  // Logging out first tries to deregister the stored push device token when there
                  // is one. A failure there is reported and shown as a toast, but it does not stop
                  // the logout. The rest of the sequence always runs.
                  logoutButton.Tapped += async (sender, e) =>
                        {
                        Analytics.TrackEvent ("LogOut", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });

                        try
                              {
                              var dataFetcher = new DataFetcher (Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL (Settings.ServerURLSettings), APIUtils.GetAPIKey ());
                              if (Settings.DeviceTokenSettings != string.Empty)
                                    await dataFetcher.DeletePushNotificationDeviceAsync (Settings.DeviceTokenSettings);
                              }

                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              ex.Message.ToToast (ToastNotificationType.Error);
                              }

                        // Sent whether or not deregistration succeeded, and before any of the
                        // stored settings below are reset.
                        MessagingCenter.Send (this, "OnLoggedOut");

                        Settings.UserNameSettings = "";
                        Settings.PasswordSettings = "";
                        // DateTime.MinValue is the value UpdateRefreshedLabel reads as "never
                        // refreshed" and shows as a dash.
                        Settings.OnlinePositionRefreshDateSettings = DateTime.MinValue;
                        Settings.LoggedInSettings = false;
                        // Stored user state is reset: no user type (-1), no remembered parking
                        // unit (0), network code "0" and the All info circle.
                        Settings.UserTypeSettings = -1;
                        Settings.ParkingUnitIdSettings = 0;
                        Settings.NetworkCodeSettings = "0";
                        Settings.SelectedInfoCircleTypeSettings = (int)InfoCircle.InfoCircleType.All;

                        // The login page is pushed before this page is removed, so MainPage no
                        // longer sits in the navigation stack and cannot be returned to with back.
                        await Navigation.PushAsync (new LoginPage ());
                        Navigation.RemovePage (this);
                        };
                  var settingsButton = new CommandButton (AppResources.Settings, new Image { Source = "settings.png" });
                  settingsButton.Tapped += async (sender, e) =>
                        {
                        await Navigation.PushAsync (new SettingsPage ());
                        };
                  var parkingButton = new CommandButton (AppResources.Parking, new Image { Source = "parkingflat.png" });
                  // Picks the unit to open the parking page with from the current online
                  // positions. A single unit is used directly. Otherwise, the remembered
                  // ParkingUnitId is looked up when it is non-zero. In every other case, null is
                  // passed. For example, three units with a stored id of 0 give null. If building
                  // the list throws, ParkingPage still opens with null.
                  parkingButton.Tapped += async (sender, e) =>
                        {
                        try
                              {
                              List<NVCAPIUnit> userUnits = App.OnlineDataFetcher.OnlinePositions.Select (p => p.Unit).ToList ();

                              NVCAPIUnit selectedUnit = null;
                              if (userUnits.Count == 1)
                                    selectedUnit = userUnits.FirstOrDefault ();
                              else if (Settings.ParkingUnitIdSettings != 0)
                                    selectedUnit = userUnits.FirstOrDefault (u => u.UnitId == Settings.ParkingUnitIdSettings);

                              await Navigation.PushAsync (new ParkingPage (selectedUnit));
                              }
                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              await Navigation.PushAsync (new ParkingPage (null));
                              }
                        };
                  CommandButton maptypeButton = new CommandButton (AppResources.MapType, new Image { Source = "maptype.png" });

                  // The picker starts at the index of the current map type, so the two stay in
                  // step.
                  _mapTypePicker = Pickers.IOSMapTypePicker ((int)_map.MapType);
                  maptypeButton.Tapped += async (sender, e) =>
                        {
                        // Focusing the hidden picker opens its selection UI without the picker
                        // being visible in the layout.
                        _mapTypePicker.Focus ();
                        };
                  // Applies the chosen index to the map and persists it, so the next MainPage
                  // starts with the same map type.
                  _mapTypePicker.SelectedIndexChanged += (sender, e) =>
                        {
                        _map.MapType = (MapType)_mapTypePicker.SelectedIndex;
                        Settings.MapTypeSettings = _mapTypePicker.SelectedIndex;
                        };
                  #endregion
                  // Six fixed 80-unit columns give a 480-unit-wide row of command buttons.
                  // Wrapping them in a horizontal ScrollView lets narrower screens scroll across
                  // the row instead of clipping it.
                  var grid = new Grid
                        {
                        RowDefinitions = { new RowDefinition { Height = new GridLength (80, GridUnitType.Absolute) } },
                        ColumnDefinitions =
                              {
                                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                              }
                        };
                  grid.Children.Add (positionsButton, 0, 0);
                  grid.Children.Add (settingsButton, 1, 0);
                  grid.Children.Add (alertsButton, 2, 0);
                  grid.Children.Add (parkingButton, 3, 0);
                  grid.Children.Add (maptypeButton, 4, 0);
                  grid.Children.Add (logoutButton, 5, 0);
                  var scroll = new ScrollView { Padding = 0, Orientation = ScrollOrientation.Horizontal, Content = grid };

                  // Placed in row 1 of the bottom bar's own grid.
                  _bottomBar.MainGrid.Children.Add (scroll, 0, 1);
                  #endregion

                  #region messaging
                  // Moves the map to a position chosen on the list page. With intelligent zoom on,
                  // the radius depends on whether the position is in a city. With it off, the
                  // current radius is kept, or the map zooms to all pins when there is no visible
                  // region yet. The matching pin is then made active.
                  MessagingCenter.Subscribe<OnlinePositionPage, NVCAPIOnlinePosition> (this, "OnOnlinePositionSelectedByList", (sender, pos) =>
                     {
                     if (pos == null)
                           return;


                     if (Settings.IntelligentZoomSettings)
                           {
                           // Distance takes metres, so this gives a 250 m view inside a city and a
                           // 5 km view outside one.
                           int radius = pos.WELNOLIOGeoInfo.IsInCity ? 250 : 5000;
                           _map.MoveToRegion (MapSpan.FromCenterAndRadius (new Position (pos.Lat, pos.Lon), new Distance (radius)));
                           }
                     else
                           {
                           if (_map.VisibleRegion != null)
                                 _map.MoveToRegion (MapSpan.FromCenterAndRadius (new Position (pos.Lat, pos.Lon), _map.VisibleRegion.Radius));
                           else
                                 ZoomToAll ();
                           }


                     // Pin Ids are UnitId.ToString(), as set in UpdateMap. A position filtered out
                     // by the current info circle has no pin, so nothing is activated for it.
                     var pin = _map.NavCenterPins.FirstOrDefault (n => n.Id == pos.Unit.UnitId.ToString ());
                     if (pin == null)
                           return;

                     _map.ActiveNavCenterPin = pin;
                     });
                  #endregion

                  // Pressing a pin callout loads current data points for that pin's unit and opens
                  // its details page. The loading mask is removed in finally, and errors are only
                  // reported to crash tracking.
                  _map.OnPinCalloutPressed += async (sender, e) =>
                  {
                  PinCalloutPressedEventArgs args = (PinCalloutPressedEventArgs)e;

                  try
                        {
                        UserDialogs.Instance.ShowLoading (AppResources.PleaseWait, MaskType.Gradient);


                        var dataFetcher = new DataFetcher (Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL (Settings.ServerURLSettings), APIUtils.GetAPIKey ());
                        var dpoints = await dataFetcher.GetAllCurrentDataPointsAsync (args.PressedPin.Position.Unit.UnitId, 30);


                        OnlinePosDetailsPage onlinePosDetailsPage = new OnlinePosDetailsPage (args.PressedPin.Position.Unit.UnitId, dpoints);
                        await Navigation.PushAsync (onlinePosDetailsPage, true);
                        }
                  catch (Exception ex)
                        {
                        Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
                  finally
                        {
                        UserDialogs.Instance.HideLoading ();
                        }
                  };

                  // RelativeLayout draws later children on top. The picker is therefore hidden
                  // under the full-size map, and the two bars sit over the map at its top and
                  // bottom edges.
                  var layout = new RelativeLayout ();
                  layout.Children.Add (_mapTypePicker, () => layout.Bounds);
                  layout.Children.Add (_map, () => layout.Bounds);
                  layout.Children.Add (_topBar,
                        () => new Rectangle (0, 0, layout.Width, TOPBARHEIGHT));
                  layout.Children.Add (_bottomBar,
                      () => new Rectangle (0, layout.Height - BOTTOMBARHEIGHT, layout.Width, BOTTOMBARHEIGHT));


                  // When the bars were closed last time, they are moved off screen with a
                  // zero-length animation. The top bar goes up by TOPBARHEIGHT, and the bottom bar
                  // goes down until only its switch button shows.
                  if (!Settings.MainBarOpenSettings)
                        {
                        _topBar.TranslateTo (0, 0 - TOPBARHEIGHT, 0, Easing.CubicIn);
                        _bottomBar.TranslateTo (0, BOTTOMBARHEIGHT - MainPageBottomBar.SWITCHBUTTONHEIGHT, 0, Easing.CubicIn);
                        }


                  Content = layout;
                  }

            /// <summary>
            /// Picks up an info circle type changed elsewhere, for example on another pushed page,
            /// and stored in settings. The top bar is switched to it, the handler waits for any pin
            /// refresh to finish, and then the map is rebuilt and zoomed.
            /// </summary>
            protected override async void OnAppearing ()
                  {
                  base.OnAppearing ();

                  // Runs only when a circle is selected and its type differs from the stored type.
                  // When no circle is selected, nothing is synced.
                  if (_topBar.SelectedInfoCircle != null && (int)_topBar.SelectedInfoCircle.InfoType != Settings.SelectedInfoCircleTypeSettings)
                        {
                        try
                              {
                              // The stored integer is parsed through its string form. For example,
                              // 0 becomes "0", which parses to the enum member whose value is 0.
                              InfoCircle.InfoCircleType newInfoType = (InfoCircle.InfoCircleType)Enum.Parse (typeof (InfoCircle.InfoCircleType), Settings.SelectedInfoCircleTypeSettings.ToString ());
                              _topBar.SelectInfoCircleByType (newInfoType);

                              while (_map.PinsRefreshing)
                                    await Task.Delay (100);


                              UpdateMap ();
                              ZoomToAll ();
                              }
                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              }
                        }

                  // Paired with the unsubscribe in OnDisappearing. On a rotation message, only iOS
                  // redraws the info circles.
                  MessagingCenter.Subscribe<App> (this, "DeviceRotated", sender =>
                    {
                    if (Device.RuntimePlatform != Device.iOS)
                          return;

                    foreach (var infoCircle in _topBar.InfoCircles)
                          infoCircle.Invalidate ();
                    });


                  Analytics.TrackEvent ("MainPage", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                  }


            protected override void OnDisappearing ()
                  {
                  base.OnDisappearing ();

                  MessagingCenter.Unsubscribe<App> (this, "DeviceRotated");
                  }


            /// <summary>
            /// Chooses the direction from the persisted flag. Show and Hide set the flag before
            /// animating, so after the await the flag holds the new state, which is then copied to
            /// the bottom bar before it redraws.
            /// </summary>
            async Task SwitchChromeVisibility ()
                  {
                  if (!Settings.MainBarOpenSettings)
                        await ShowChromeAsync ();
                  else
                        await HideChromeAsync ();

                  _bottomBar.IsOpened = Settings.MainBarOpenSettings;
                  _bottomBar.Invalidate ();
                  }

            /// <summary>
            /// Uses the bars' rendered heights rather than the constants used in the constructor,
            /// and animates both bars together over 550 ms.
            /// </summary>
            async Task HideChromeAsync ()
                  {
                  Settings.MainBarOpenSettings = false;

                  await Task.WhenAll (
                      _topBar.TranslateTo (0, 0 - _topBar.Height, 550, Easing.CubicIn),
                      _bottomBar.TranslateTo (0, _bottomBar.Height - MainPageBottomBar.SWITCHBUTTONHEIGHT, 550, Easing.CubicIn)
                        );
                  }


            /// <summary>
            /// A translation of zero returns both bars to the positions set by the layout
            /// constraints.
            /// </summary>
            async Task ShowChromeAsync ()
                  {
                  Settings.MainBarOpenSettings = true;

                  await Task.WhenAll (
                      _topBar.TranslateTo (0, 0, 550, Easing.CubicOut),
                      _bottomBar.TranslateTo (0, 0, 550, Easing.CubicOut)
                        );
                  }

            void ZoomToAll ()
                  {
                  _map.ZoomToAllNavCenterPins ();
                  }

            /// <summary>
            /// Runs on the main thread after each refresh message. It rebuilds the pins, updates
            /// the top bar from the full unfiltered position list, and rewrites the refreshed
            /// label.
            /// </summary>
            void UpdateUIByOnlineData ()
                  {
                  UpdateMap ();
                  _topBar.UpdatenfoLabels (App.OnlineDataFetcher.OnlinePositions);
                  UpdateRefreshedLabel ();
                  }

            /// <summary>
            /// Shows "Refreshed: -" when the stored date is DateTime.MinValue, which is the logout
            /// value. Otherwise it shows the stored date converted with ToLocalTime.
            /// </summary>
            void UpdateRefreshedLabel ()
                  {
                  try
                        {
                        DateTime refreshDate = Settings.OnlinePositionRefreshDateSettings;
                        _bottomBar.RefreshedDateLabel.Text = refreshDate == DateTime.MinValue ?
                              string.Format ("{0}: -", AppResources.Refreshed) :
                              string.Format ("{0}: {1}", AppResources.Refreshed, refreshDate.ToLocalTime ());
                        }
                  catch (Exception ex)
                        {
                        Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
                  }

            /// <summary>
            /// Does nothing until online positions exist. The rebuild is bracketed by
            /// FirePinRefreshBegin and FirePinRefreshCompleted, and the handlers above wait on
            /// PinsRefreshing before calling this method. A new NavCenterPins list replaces the old
            /// one on every run.
            /// </summary>
            void UpdateMap ()
                  {
                  try
                        {
                        if (App.OnlineDataFetcher.OnlinePositions == null)
                              return;

                        _map.FirePinRefreshBegin ();

                        // On platforms other than Android, the map's Pins collection is cleared
                        // here and refilled in the loop. On Android, only NavCenterPins is filled.
                        if (Device.RuntimePlatform != Device.Android)
                              _map.Pins.Clear ();

                        var navCenterPins = new List<NavCenterOnlinePin> ();
                        _map.NavCenterPins = navCenterPins;


                        // Only positions that pass the top bar's selected info circle become pins.
                        foreach (var position in _topBar.OnlinePositionsBySelectedInfoCircle (App.OnlineDataFetcher.OnlinePositions))
                              {
                              // The pin subtitle has the form "date | speed km/h | heading", for
                              // example "date | 42 km/h | N". The Id matches the unit's id, which
                              // the list-selection handler uses to find the pin.
                              var newPin = new NavCenterOnlinePin ()
                              {
                                    Pin = new Pin ()
                                    {
                                          Position = new Position (position.Lat, position.Lon),
                                          Label = position.Unit.InfoLabel,
                                          Address = string.Format ("{0} | {1} km/h | {2}",
                                                NavCenterCore.Utils.Date.GetShortDateTimeWithoutYear (position.Date),
                                                position.Speed, position.ShortHeadingString)
                                    },
                                    Id = position.Unit.UnitId.ToString (),
                                    Position = position
                              };
                              _map.NavCenterPins.Add (newPin);

                              if (Device.RuntimePlatform != Device.Android)
                                    _map.Pins.Add (newPin.Pin);
                              }

                        _map.FirePinRefreshCompleted ();


                        // The first rebuild that reaches this point zooms to all pins. The flag
                        // then stays true, so later refreshes keep the user's view.
                        if (!_initialZoomToAllHack)
                              {
                              ZoomToAll ();
                              _initialZoomToAllHack = true;
                              }


                        // After a refresh, the map recentres on the active pin's position only
                        // when that position is still in the filtered set and lies outside the
                        // visible region. The current span in degrees is kept, so the zoom level
                        // does not change.
                        if (_map.ActiveNavCenterPin != null)
                              {
                              // someone may have moved de map and the previously selected pin fallen off the screen, 
                              // so we move map to pin
                              var activePin = _topBar.OnlinePositionsBySelectedInfoCircle (App.OnlineDataFetcher.OnlinePositions).FirstOrDefault (p => p.Unit.UnitId.ToString () == _map.ActiveNavCenterPin.Id);
                              if (activePin != null && !MapUtils.MapUtils.MapSpanContatainsPoint (_map.VisibleRegion, activePin.Lat, activePin.Lon))
                                    {
                                    MapSpan mapSpan = new MapSpan (new Position (activePin.Lat, activePin.Lon), _map.VisibleRegion.LatitudeDegrees, _map.VisibleRegion.LongitudeDegrees);
                                    _map.MoveToRegion (mapSpan);
                                    }
                              }

                        }
                  catch (Exception ex)
                        {
                        Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
                  }

            /// <summary>
            /// On Android, the back button asks the platform service to close the app before the
            /// base handling runs.
            /// </summary>
            protected override bool OnBackButtonPressed ()
                  {
                  if (Device.RuntimePlatform == Device.Android)
                        DependencyService.Get<IAndroidMethods> (DependencyFetchTarget.GlobalInstance).CloseApp ();

                  return base.OnBackButtonPressed ();
                  }
            }
}
