/*
 * Builds the main screen in code. A map of live unit positions sits in a RelativeLayout, a top
 * summary bar of info circles filters which positions the map shows, and a sliding bottom bar
 * holds a scrolling row of command buttons. Once the map raises MapCatMapReady, the page
 * subscribes to "OnOnlinePositionsRefreshed" and redraws on the main thread each time
 * App.OnlineDataFetcher posts new positions. Bar visibility, map type, the selected filter and a
 * unit chosen elsewhere are kept in Settings, and OnAppearing reapplies those that another page
 * may have changed. Logout clears saved credentials and state before putting the login page in
 * place.
 */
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
using WelreNix.MapCat;
using Xamarin.Forms;

namespace WelreNix.Pages
      {
      public class MainPageByMapCat : ContentPage
            {
            PosSummaryBar _topBar;
            MainPageBottomBar _bottomBar;
            MapCatMapView _mapCatMap;
            Picker _mapTypePicker;


            /// <summary>
            /// The layout gives the top bar the first TOPBARHEIGHT and the bottom bar the last
            /// BOTTOMBARHEIGHT units of the page, and the constructor's initial hide offsets use
            /// the same two values.
            /// </summary>
            private const int TOPBARHEIGHT = 60;
            private const int BOTTOMBARHEIGHT = 135;


            /// <summary>
            /// Infocircle datasources are set when onlinedata are refreshed, but when the mapview is appearing the first
            /// time the onlinedata have not yet been refreshed (mapview is initialized before onlinedata are refreshed). 
            /// This is used as a hack to zoom to all markers once the initial refresh has taken place.
            /// </summary>
            bool _initialZoomToAllHack;

            /// <summary>
            /// Everything is created and wired once here; online data reaches the map only through
            /// the MapCatMapReady handler set below.
            /// </summary>
            public MainPageByMapCat ()
                  {
                  Title = "NavCenter Plus";
                  NavigationPage.SetBackButtonTitle (this, string.Empty);
                  NavigationPage.SetHasBackButton (this, false);
                  NavigationPage.SetHasNavigationBar (this, true);



                  #region topbar
                  _topBar = new PosSummaryBar (false);
                  _topBar.SelectedInfoCircleChangedByUser += async (s, e) =>
                        {
                        try
                              {
                              // Polls every 100 ms until the map finishes its current marker
                              // refresh, so the filtered list is not swapped in while markers are
                              // being rebuilt.
                              while (_mapCatMap.OnlineMarkersRefreshing)
                                    await Task.Delay (100);


                              // UpdateMap re-filters positions for the newly selected circle, then
                              // ZoomToAll fits the camera to the filtered markers.
                              UpdateMap ();
                              ZoomToAll ();
                              }
                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              }
                        };
                  // Unlike the change handler above, this one only re-fits the camera and does not
                  // re-filter positions.
                  _topBar.SelectedInfoCircleTapped += async (s, e) =>
                        {
                        try
                              {
                              while (_mapCatMap.OnlineMarkersRefreshing)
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
                  _mapCatMap = new MapCatMapView
                        {
                        IntelligentZoom = Settings.IntelligentZoomSettings,
                        MapType = Settings.MapTypeSettings
                        };

                  _mapCatMap.MapCatMapReady += (mapsender, e) =>
                        {
                        // Draws at once with whatever data App.OnlineDataFetcher already holds,
                        // because refresh messages sent before this subscription existed never
                        // reached this page.
                        Device.BeginInvokeOnMainThread (UpdateUIByOnlineData);
                        // Unsubscribing first keeps a single subscription if MapCatMapReady fires
                        // more than once, so one refresh does not redraw twice.
                        MessagingCenter.Unsubscribe<OnlineDataFetcher> (this, "OnOnlinePositionsRefreshed");
                        MessagingCenter.Subscribe<OnlineDataFetcher> (this, "OnOnlinePositionsRefreshed", sender =>
                              {
                              try
                                    {
                                    // The redraw is queued to the main thread, since views are
                                    // changed from it.
                                    Device.BeginInvokeOnMainThread (UpdateUIByOnlineData);
                                    }
                              catch (Exception ex)
                                    {
                                    Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                                    }
                              });
                        };
                  #endregion

                  #region bottombar
                  _bottomBar = new MainPageBottomBar ();
                  // The open state is restored from Settings; the matching off-screen offsets are
                  // applied at the end of the constructor.
                  _bottomBar.IsOpened = Settings.MainBarOpenSettings;

                  #region button callbacks
                  _bottomBar.TopButton.Clicked += async (sender, e) =>
                        {
                        await SwitchChromeVisibility ();
                        };
                  #endregion

                  #region buttongrid content
                  var positionsButton = new CommandButton (AppResources.Positions, new Image { Source = "positions.png" });
                  positionsButton.Tapped += async (sender, e) =>
                        {
                        await Navigation.PushAsync (new OnlinePositionPage (), true);
                        };
                  var alertsButton = new CommandButton (AppResources.Alerts, new Image { Source = "alert.png" });
                  alertsButton.Tapped += async (sender, e) =>
                        {
                        try
                              {
                              // The overlay is shown before a fixed 500 ms delay and the request;
                              // the finally block hides it on every path, including the early
                              // returns below.
                              UserDialogs.Instance.ShowLoading (AppResources.PleaseWait, MaskType.Gradient);
                              await Task.Delay (500);

                              // A new DataFetcher is built on each tap from the stored credentials
                              // and server address; nothing is kept between taps.
                              var dataFetcher = new DataFetcher (Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL (Settings.ServerURLSettings), APIUtils.GetAPIKey ());
                              List<NVCAPISmartAlertLog> alerts = await dataFetcher.GetCurrentSmartAlertsAsync (20);

                              UserDialogs.Instance.HideLoading ();

                              // A null result and an empty list both end in the same "no current
                              // alerts" dialog; only a non-empty list opens AlertsPage.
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
                  logoutButton.Tapped += async (sender, e) =>
                        {
                        // Logged before the settings are cleared, so the event still carries the
                        // user name.
                        Analytics.TrackEvent ("LogOut", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });

                        try
                              {
                              var dataFetcher = new DataFetcher (Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL (Settings.ServerURLSettings), APIUtils.GetAPIKey ());
                              // The push registration is deleted only when a device token is
                              // stored; a failure is reported and shown as a toast but does not
                              // stop the logout.
                              if (Settings.DeviceTokenSettings != string.Empty)
                                    await dataFetcher.DeletePushNotificationDeviceAsync (Settings.DeviceTokenSettings);
                              }

                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              ex.Message.ToToast (ToastNotificationType.Error);
                              }

                        // Unsubscribing stops later position refreshes from redrawing this page;
                        // "OnLoggedOut" is then sent with this page as sender.
                        MessagingCenter.Unsubscribe<OnlineDataFetcher> (this, "OnOnlinePositionsRefreshed");
                        MessagingCenter.Send (this, "OnLoggedOut");

                        // Resets each per-user value to the default its getter returns when unset;
                        // server URL, device token, map type, bar state, zoom and driving-log
                        // options are left as they are.
                        Settings.UserNameSettings = "";
                        Settings.PasswordSettings = "";
                        Settings.OnlinePositionRefreshDateSettings = DateTime.MinValue;
                        Settings.LoggedInSettings = false;
                        Settings.UserTypeSettings = -1;
                        Settings.ParkingUnitIdSettings = 0;
                        Settings.NetworkCodeSettings = "0";
                        Settings.SelectedInfoCircleTypeSettings = (int)InfoCircle.InfoCircleType.All;
                        Settings.SelectedOnlineUnitSettings = 0;

                        // Pushing before removing keeps the navigation stack from ever being empty
                        // and leaves the login page on top with this page gone.
                        await Navigation.PushAsync (new LoginPage ());
                        Navigation.RemovePage (this);
                        };
                  var settingsButton = new CommandButton (AppResources.Settings, new Image { Source = "settings.png" });
                  settingsButton.Tapped += async (sender, e) =>
                        {
                        await Navigation.PushAsync (new SettingsPage ());
                        };
                  var parkingButton = new CommandButton (AppResources.Parking, new Image { Source = "parkingflat.png" });
                  parkingButton.Tapped += async (sender, e) =>
                        {
                        try
                              {
                              // With exactly one unit it is preselected; otherwise the saved
                              // ParkingUnitIdSettings is looked up; e.g. three units and a saved
                              // id of 0 give ParkingPage a null unit.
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
                              // Any failure, such as OnlinePositions still being null when Select
                              // runs, still opens ParkingPage, just without a preselected unit.
                              await Navigation.PushAsync (new ParkingPage (null));
                              }
                        };
                  CommandButton maptypeButton = new CommandButton (AppResources.MapType, new Image { Source = "maptype.png" });

                  // The picker starts at the current map type and is added to the layout beneath
                  // the map, so it is never seen; the map-type button only focuses it to open its
                  // selection list.
                  _mapTypePicker = Pickers.AndroidMapTypePicker (_mapCatMap.MapType);
                  maptypeButton.Tapped += (sender, e) =>
                        {
                        _mapTypePicker.Focus ();
                        };
                  _mapTypePicker.SelectedIndexChanged += (sender, e) =>
                        {
                        // SelectedIndex is used directly as the map type number and saved, so the
                        // picker's item order must match the map's type values.
                        _mapCatMap.MapType = _mapTypePicker.SelectedIndex;
                        Settings.MapTypeSettings = _mapTypePicker.SelectedIndex;
                        };
                  #endregion
                  // One 80-unit row with six 80-unit columns, 480 units in all, wrapped in a
                  // horizontal ScrollView so that narrower screens scroll the buttons.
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

                  _bottomBar.MainGrid.Children.Add (scroll, 0, 1);
                  #endregion

                  // Opens details for the tapped unit: its current data points are fetched, with
                  // 30 passed as is, and OnlinePosDetailsPageByMapCat is pushed; a null position
                  // does nothing, and errors are only reported.
                  _mapCatMap.OnlinePosInfoWindowClicked += async (sender, position) =>
                        {
                        if (position == null)
                              return;

                        try
                              {
                              UserDialogs.Instance.ShowLoading (AppResources.PleaseWait, MaskType.Gradient);


                              var dataFetcher = new DataFetcher (Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL (Settings.ServerURLSettings), APIUtils.GetAPIKey ());
                              var dpoints = await dataFetcher.GetAllCurrentDataPointsAsync (position.Unit.UnitId, 30);


                              OnlinePosDetailsPageByMapCat onlinePosDetailsPage = new OnlinePosDetailsPageByMapCat (position.Unit.UnitId, dpoints);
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

                  var layout = new RelativeLayout ();
                  // Later children are drawn on top: the picker, then the map over it, then both
                  // bars; the picker and map fill the layout, and the bars are pinned to the top
                  // and bottom edges.
                  layout.Children.Add (_mapTypePicker, () => layout.Bounds);
                  layout.Children.Add (_mapCatMap, () => layout.Bounds);
                  layout.Children.Add (_topBar,
                        () => new Rectangle (0, 0, layout.Width, TOPBARHEIGHT));
                  layout.Children.Add (_bottomBar,
                      () => new Rectangle (0, layout.Height - BOTTOMBARHEIGHT, layout.Width, BOTTOMBARHEIGHT));


                  // When the saved state is closed, the bars start off-screen through a 0 ms
                  // animation: the top bar moves up by its height, the bottom bar down by 135
                  // minus SWITCHBUTTONHEIGHT.
                  if (!Settings.MainBarOpenSettings)
                        {
                        _topBar.TranslateTo (0, 0 - TOPBARHEIGHT, 0, Easing.CubicIn);
                        _bottomBar.TranslateTo (0, BOTTOMBARHEIGHT - MainPageBottomBar.SWITCHBUTTONHEIGHT, 0, Easing.CubicIn);
                        }


                  Content = layout;
                  }

            /// <summary>
            /// Runs on every return to this page. It reapplies the intelligent zoom setting and the
            /// saved info circle filter, then zooms to a unit picked on OnlinePositionPage.
            /// </summary>
            protected override async void OnAppearing ()
                  {
                  base.OnAppearing ();

                  _mapCatMap.IntelligentZoom = Settings.IntelligentZoomSettings;

                  // Skipped when no circle is selected or the selected type already equals the
                  // saved value, so a plain return to the page does not refit the camera.
                  if (_topBar.SelectedInfoCircle != null && (int)_topBar.SelectedInfoCircle.InfoType != Settings.SelectedInfoCircleTypeSettings)
                        {
                        try
                              {
                              // The saved int is parsed from its decimal string; Enum.Parse
                              // accepts a number with no named member too, so any saved int yields
                              // a value.
                              InfoCircle.InfoCircleType newInfoType = (InfoCircle.InfoCircleType)Enum.Parse (typeof (InfoCircle.InfoCircleType), Settings.SelectedInfoCircleTypeSettings.ToString ());
                              _topBar.SelectInfoCircleByType (newInfoType);

                              while (_mapCatMap.OnlineMarkersRefreshing)
                                    await Task.Delay (100);


                              UpdateMap ();
                              ZoomToAll ();
                              }
                        catch (Exception ex)
                              {
                              Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                              }
                        }

                  SelectOnlineUnitBySettings ();


                  Analytics.TrackEvent ("MainPage", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                  }


            /// <summary>
            /// The saved flag, not the bars' on-screen position, picks the direction: closed shows,
            /// open hides; both flip the flag before animating, then the bottom bar is given the
            /// new state and invalidated.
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

            async Task HideChromeAsync ()
                  {
                  Settings.MainBarOpenSettings = false;

                  // Both bars animate together over 550 ms: the top bar moves up by its own
                  // height, and the bottom bar moves down by its height minus the switch button,
                  // so that button stays on screen.
                  await Task.WhenAll (
                      _topBar.TranslateTo (0, 0 - _topBar.Height, 550, Easing.CubicIn),
                      _bottomBar.TranslateTo (0, _bottomBar.Height - MainPageBottomBar.SWITCHBUTTONHEIGHT, 550, Easing.CubicIn)
                        );
                  }


            async Task ShowChromeAsync ()
                  {
                  Settings.MainBarOpenSettings = true;

                  // Translating back to 0,0 returns both bars to the bounds the RelativeLayout
                  // gave them.
                  await Task.WhenAll (
                      _topBar.TranslateTo (0, 0, 550, Easing.CubicOut),
                      _bottomBar.TranslateTo (0, 0, 550, Easing.CubicOut)
                        );
                  }

            void ZoomToAll ()
                  {
                  _mapCatMap.ZoomToAllOnlineMarkers ();
                  }

            /// <summary>
            /// Selects the unit which was chosen on OnlinePositionPage (stored in settings, since no message is sent on Android)
            /// </summary>
            void SelectOnlineUnitBySettings ()
                  {
                  try
                        {
                        int unitId = Settings.SelectedOnlineUnitSettings;
                        if (unitId <= 0)
                              return;

                        // The saved id is cleared before the lookup, so it is acted on at most
                        // once, even when the map has no positions yet or the unit is missing.
                        Settings.SelectedOnlineUnitSettings = 0;

                        if (_mapCatMap.OnlinePositions == null)
                              return;

                        var pos = _mapCatMap.OnlinePositions.FirstOrDefault (p => p.Unit.UnitId == unitId);
                        if (pos == null)
                              return;

                        _mapCatMap.ZoomSelectToOnlineMarker (pos, true);
                        }
                  catch (Exception ex)
                        {
                        Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
                  }

            /// <summary>
            /// Called on every refresh message: filters positions into the map, hands the
            /// unfiltered list to the top bar's UpdatenfoLabels, then updates the refreshed label.
            /// </summary>
            void UpdateUIByOnlineData ()
                  {
                  UpdateMap ();
                  _topBar.UpdatenfoLabels (App.OnlineDataFetcher.OnlinePositions);
                  UpdateRefreshedLabel ();
                  }

            void UpdateRefreshedLabel ()
                  {
                  try
                        {
                        DateTime refreshDate = Settings.OnlinePositionRefreshDateSettings;
                        // MinValue means no refresh was stored and shows the localized word
                        // followed by ": -"; otherwise the stored time is shown after ToLocalTime.
                        _bottomBar.RefreshedDateLabel.Text = refreshDate == DateTime.MinValue ?
                              string.Format ("{0}: -", AppResources.Refreshed) :
                              string.Format ("{0}: {1}", AppResources.Refreshed, refreshDate.ToLocalTime ());
                        }
                  catch (Exception ex)
                        {
                        Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
                  }

            void UpdateMap ()
                  {
                  try
                        {
                        if (App.OnlineDataFetcher.OnlinePositions == null)
                              return;

                        // The top bar narrows the full list to the positions for its selected
                        // circle; a new list is assigned on each call.
                        _mapCatMap.OnlinePositions = _topBar.OnlinePositionsBySelectedInfoCircle (App.OnlineDataFetcher.OnlinePositions).ToList ();


                        // Later refreshes do not move the camera from here.
                        if (!_initialZoomToAllHack)
                              {
                              ZoomToAll ();
                              _initialZoomToAllHack = true;
                              }

                        }
                  catch (Exception ex)
                        {
                        Crashes.TrackError (ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
                  }

            /// <summary>
            /// Back on this page closes the app through the Android dependency service instead of
            /// popping; returning true marks the press as handled.
            /// </summary>
            protected override bool OnBackButtonPressed ()
                  {
                  DependencyService.Get<IAndroidMethods> ().CloseApp ();

                  return true;
                  }
            }
}
