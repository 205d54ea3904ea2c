/*
 * Shows the live details of one tracked unit, found by matching its unit id in
 * `App.OnlineDataFetcher.OnlinePositions`. The constructor builds the page in three parts: a
 * framed header with address, date, driver and digit state; a two-column list of detail cells from
 * `PosDetailsCells.GetCellData`; and a horizontally scrolling bar of action buttons. Tapping a
 * cell can call or email the driver, and cells with charts fetch data points and open `ChartPage`.
 * Report actions fetch daily unit-use data for a date range and open `UnitUsePage`. While the page
 * is visible it listens for `"OnOnlinePositionsRefreshed"` and replaces the shared
 * `_onlinePosition`, which every handler checks for null before use.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NavCenterCore.Utils;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.MapUtils;
using WelreNix.Style;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelreNix.Pages
{
    public class OnlinePosDetailsPageByMapCat : ContentPage
    {
        /// <summary>
        /// Key for every lookup in the fetcher's position list; fixed for the page's lifetime,
        /// while the position object behind it is replaced on each refresh.
        /// </summary>
        private readonly int _unitId;
        /// <summary>
        /// Supplied by the caller and passed unchanged to `GetCellData` both at build time and on
        /// every refresh; only `FetchAllCurrentDataPoints` reassigns it.
        /// </summary>
        private List<NVCAPIDataPoints> _currentDataPoints;
        /// <summary>
        /// Null when the unit was not in the list at construction, or when a later refresh no
        /// longer finds it; the handlers below then return without doing anything.
        /// </summary>
        private NVCAPIOnlinePosition _onlinePosition;
        /// <summary>
        /// Stays null if the constructor returned early, and `UpdateUIByOnlineData` uses that to
        /// skip updating controls that were never built.
        /// </summary>
        private Label _addressLabel;
        private ParamValueStack _dateStack;
        private ParamValueStack _digitStack;
        private ParamValueStack _driverStack;
        private SfListView _posDetailsListView;
        /// <summary>
        /// Filled by `SetupDataTemplates`, which has to run before the list view's template
        /// selector is created so the selector receives real templates.
        /// </summary>
        private DataTemplate _simpleVerticalTemplate;
        private DataTemplate _simpleHorizontalTemplate;
        private DataTemplate _trendsTemplate;
        private DataTemplate _halfPieTemplate;

        /// <summary>
        /// If the unit is not found, the constructor returns before adding the toolbar item,
        /// setting the title or assigning `Content`, so the page shows only its navigation bar.
        /// </summary>
        public OnlinePosDetailsPageByMapCat(int unitId, List<NVCAPIDataPoints> currentDataPoints)
        {
            _unitId = unitId;
            _currentDataPoints = currentDataPoints;
            Visual = VisualMarker.Material;

            // An empty back-button title means pages pushed from here show only the back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            // Takes the first position whose unit id matches; later matches are ignored.
            _onlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(o => o.Unit.UnitId == _unitId);
            if (_onlinePosition == null)
                return;

            // The lowercased resource follows the unit label, e.g. label "Truck 7" and resource
            // "Position" give "Truck 7 position".
            Title = string.Format("{0} {1}", _onlinePosition.Unit.Label, AppResources.Position.ToLower());

            Padding = new Thickness(0);

            // The overflow button opens `ShowSubMenu`, which offers the monthly reports and unit
            // blocking.
            ToolbarItems.Add(new ToolbarItem()
            {
                Icon = "ic_more_vert_white.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () =>
                {
                    await ShowSubMenu();
                }),
            });

            // Uses the Small named size on Android and Micro on other platforms.
            _addressLabel = new Label()
            {
                FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Start
            };
            _addressLabel.Text = _onlinePosition.AddressOrObject;

            // Each `ParamValueStack` pairs a fixed caption ending in a colon with a value label,
            // and `UpdateUIByOnlineData` rewrites only the value label. The date uses
            // `DateTime.ToString()`, so it follows the current culture.
            _dateStack = new ParamValueStack(StackOrientation.Horizontal);
            _dateStack.ParamLabel.Text = string.Format("{0}:", AppResources.Date);
            _dateStack.ValueLabel.Text = _onlinePosition.Date.ToString();

            _digitStack = new ParamValueStack(StackOrientation.Horizontal);
            // This caption is a literal string rather than a resource, so it does not change with
            // the app language.
            _digitStack.ParamLabel.Text = string.Format("{0}:", "Digit");
            _digitStack.ValueLabel.Text = _onlinePosition.DigitState;

            _driverStack = new ParamValueStack(StackOrientation.Horizontal);
            _driverStack.ParamLabel.Text = string.Format("{0}:", AppResources.DriverName);
            _driverStack.ValueLabel.Text = _onlinePosition.Unit.DriverName;

            // Must come before the selector below is built, because the selector copies these
            // template fields when it is initialised.
            SetupDataTemplates();

            // Builds the initial cell list; each refresh replaces the whole `ItemsSource` with a
            // new list built the same way.
            ObservableCollection<PosDetailsCellData> data = PosDetailsCells.GetCellData(_onlinePosition, _currentDataPoints);

            int listViewHeight = Device.OnPlatform(80, 0, 80);

            // Two-column grid layout with heights fitted to content, over a white background at
            // 0.9 opacity.
            _posDetailsListView = new SfListView
            {
                Padding = new Thickness(8, 0),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                AutoFitMode = AutoFitMode.Height,
                ItemSpacing = new Thickness(2),
                LayoutManager = new GridLayout { SpanCount = 2 },
                ItemsSource = data,
                SelectionBackgroundColor = WELNOLIOColors.LightGrey,
                ItemTemplate = new PosDetailsDataTemplateSelector()
                {
                    VerticalSimpleTemplate = _simpleVerticalTemplate,
                    HorizontalSimpleTemplate = _simpleHorizontalTemplate,
                    TrendsTemplate = _trendsTemplate
                },
            };

            ScrollView buttonBar = CreateButtonBar();

            // Row 0 has zero height and stays empty. Row 1 sizes to the header frame, row 2 takes
            // all remaining space for the list, and row 3 is fixed at 90, which matches the bar's
            // 80-high row plus the scroll view's bottom margin of 10.
            Grid grid = new Grid
            {
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition{Height = new GridLength(0, GridUnitType.Absolute)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(2, GridUnitType.Star)},
                    new RowDefinition{Height = new GridLength(90, GridUnitType.Absolute) }
                }
            };

            // The header shows address, date, driver and digit state, in that order.
            Frame addressDateDriverFrame = new Frame
            {
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BorderColor = Color.Silver,
                Content = new StackLayout
                {
                    BackgroundColor = WELNOLIOColors.BackgroundGrey,
                    Children = {
                        _addressLabel,
                        _dateStack,
                        _driverStack,
                        _digitStack
                       }
                }
            };

            // Row indices match the row definitions above; nothing is placed in row 0.
            grid.Children.Add(addressDateDriverFrame, 0, 1);
            grid.Children.Add(_posDetailsListView, 0, 2);
            grid.Children.Add(buttonBar, 0, 3);

            // Handles a cell tap. Phone and email cells start a call or an email. Any cell with a
            // chart then fetches data points and opens `ChartPage`, while other cells just have
            // their selection cleared.
            _posDetailsListView.SelectionChanged += async (s, e) =>
            {
                try
                {
                    SfListView listView = (SfListView)s;
                    PosDetailsCellData selectedOnlinePosDetailsCellData = (PosDetailsCellData)listView.SelectedItem;
                    // A null selected item, such as after the selection has been cleared, ends the
                    // handler without any action.
                    if (selectedOnlinePosDetailsCellData == null)
                    {
                        listView.SelectedItem = null;
                        return;
                    }

                    if (_onlinePosition == null)
                    {
                        listView.SelectedItem = null;
                        return;
                    }

                    // Phone and email cells do not return here, so they still reach the `HasChart`
                    // check. `CallDriver` and `EmailDriver` clear the selection themselves.
                    if (selectedOnlinePosDetailsCellData.DataType == PosDetailsCellData.PosDetailsType.DriverPhone)
                    {
                        await CallDriver();
                    }
                    else if (selectedOnlinePosDetailsCellData.DataType == PosDetailsCellData.PosDetailsType.DriverEmail)
                    {
                        await EmailDriver();
                    }

                    if (!selectedOnlinePosDetailsCellData.HasChart)
                    {
                        listView.SelectedItem = null;
                        return;
                    }

                    Tuple<DateTime, DateTime> boundaries = Date.GetBoundaries(_onlinePosition.Date);
                    // The `finally` block hides this loader on every exit path. The early returns
                    // also hide it first, so their alerts are not shown behind the loader.
                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient); 
                    await Task.Delay(500);

                    // A new fetcher is built for each request from the stored credentials, server
                    // URL and API key.
                    DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());

                    // The cell's enum value is sent as the parameter type for the request.
                    int paramType = (int)selectedOnlinePosDetailsCellData.DataType;

                    // Both fuel-level variants are requested as the generic fuel type, e.g. a
                    // `FuelLevelPercentType` cell asks for `Fuel` data points.
                    if (paramType == (int)PosDetailsCellData.PosDetailsType.FuelLevelLiterType || paramType == (int)PosDetailsCellData.PosDetailsType.FuelLevelPercentType)
                        paramType = (int)PosDetailsCellData.PosDetailsType.Fuel;

                    NVCAPIDataPoints currentDataPoints = await dataFetcher.GetCurrentDataPointsAsync(_unitId, 75, paramType);
                    // A null response and an empty point list are both reported as having no chart
                    // data, and no page is pushed.
                    if (currentDataPoints == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForChart);
                        return;
                    }

                    if (!currentDataPoints.Points.Any())
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForChart);
                        return;
                    }

                    UserDialogs.Instance.HideLoading();
                    // The chart page receives the fetched points directly, with no further
                    // filtering here.
                    ChartPage cp = new ChartPage(currentDataPoints);
                    await Navigation.PushAsync(cp, true);

                    listView.SelectedItem = null;
                }
                catch (Exception ex)
                {
                    // Logs the error with the server and user name, hides the loader, and then
                    // shows the exception message to the user.
                    Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Server", Settings.ServerURLSettings },
                        { "UserName", Settings.UserNameSettings },
                    });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            };

            Content = grid;
        }

        /// <summary>
        /// Builds one 80-high row of fixed 80-wide columns inside a horizontal scroll view. The
        /// grid has eight columns, or nine for admin and power users, e.g. 720 units wide for an
        /// admin, which is usually wider than the screen.
        /// </summary>
        private ScrollView CreateButtonBar()
        {
            Grid barGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition{Height = new GridLength(80, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                }
            };

            // This is the same user-type test used when placing the edit-driver button, so the
            // extra column exists exactly when that button is added.
            if (Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.ADMIN ||
               Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.POWER_USER)
                barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });

            // Opens a unit-use report covering the last 30 days up to today.
            CommandButton activePeriodCommandButton = new CommandButton(AppResources.Last30Days, new Image { Source = "lately.png" });
            activePeriodCommandButton.Tapped += async (s, e) =>
            {
                try
                {
                    if (_onlinePosition == null)
                        return;

                    // The range starts at `Item1` of the boundaries for the day 30 days back and
                    // ends at `Item2` of today's boundaries.
                    Tuple<DateTime, DateTime> last30DaysBoundaries = Date.GetBoundaries(DateTime.Now.AddDays(-30));
                    Tuple<DateTime, DateTime> nowBoundaries = Date.GetBoundaries(DateTime.Now);
                    DateTime unitUseFromDate = last30DaysBoundaries.Item1;
                    DateTime unitUseToDate = nowBoundaries.Item2;

                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);
                    await Task.Delay(500);

                    DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                    // Requests daily usage for this unit alone.
                    List<NVCAPIUnitUseByDay> unitUbeDailyData = await dataFetcher.GetUnitUseByDayAsync(unitUseFromDate, unitUseToDate, new List<int>() { _unitId });
                    if (unitUbeDailyData == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                        return;
                    }

                    // A null list, an empty list, and a first entry with no uses all produce the
                    // same "no data" alert.
                    if (!unitUbeDailyData.Any())
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                        return;
                    }

                    // Only the first entry is inspected, because the request names a single unit.
                    if (!unitUbeDailyData[0].UnitUses.Any())
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                        return;
                    }

                    UserDialogs.Instance.HideLoading();
                    // The report page gets the unit and the full daily list.
                    UnitUsePage up = new UnitUsePage(_onlinePosition.Unit, unitUbeDailyData);
                    await Navigation.PushAsync(up, true);

                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Server", Settings.ServerURLSettings },
                        { "UserName", Settings.UserNameSettings },
                    });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            };

            // Hands the address text and coordinates to the platform's external maps app.
            CommandButton navigationCommandButton = new CommandButton(AppResources.Navigation, new Image { Source = "navigate.png" });
            navigationCommandButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                await CrossExternalMaps.Current.NavigateTo(_onlinePosition.AddressOrObject, _onlinePosition.Lat, _onlinePosition.Lon, NavigationType.Default);
            };

            CommandButton parkingCommandButton = new CommandButton(AppResources.Parking, new Image { Source = "parkingflat.png" });
            parkingCommandButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                ParkingPage ap = new ParkingPage(_onlinePosition.Unit);
                await Navigation.PushAsync(ap);
            };

            // The shared text comes from the position's `ToString()`, and the URL comes from
            // `MapURLGenerator` with the position's coordinates and 15.
            CommandButton shareButton = new CommandButton(AppResources.Share, new Image { Source = "share.png" });
            shareButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                IShare share = DependencyService.Get<IShare>();
                await CrossShare.Current.Share(new ShareMessage
                {
                    Title = "VelriZa",
                    Text = _onlinePosition.ToString(),
                    Url = MapURLGenerator.GeneratePinOSMURL(_onlinePosition.Lat, _onlinePosition.Lon, 15)
                });
            };

            // Uses the same `CallDriver` checks as tapping a phone cell in the list.
            CommandButton callDriverCommandButton = new CommandButton(AppResources.CallDriver, new Image { Source = "call.png" });
            callDriverCommandButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                await CallDriver();
            };

            // Uses the same `EmailDriver` checks as tapping an email cell in the list.
            CommandButton mailDriverCommandButton = new CommandButton(AppResources.MailDriver, new Image { Source = "mail.png" });
            mailDriverCommandButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                await EmailDriver();
            };

            // Created for every user, but added to the bar only for admin and power users.
            CommandButton editDriverCommandButton = new CommandButton(AppResources.DriverEdit, new Image { Source = "driver.png" });
            editDriverCommandButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                EditDriverPage page = new EditDriverPage(_onlinePosition.Unit);
                await Navigation.PushAsync(page);
            };

            CommandButton odometerCommandButton = new CommandButton(AppResources.Odometer, new Image { Source = "odometer.png" });
            odometerCommandButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null)
                    return;

                OdometerAdminPage op = new OdometerAdminPage(_onlinePosition.Unit);
                await Navigation.PushAsync(op);
            };

            // Fetches the unit's alert information before navigating; see
            // `NavigateToAlertSettingsPage`.
            CommandButton alertSettingsButton = new CommandButton(AppResources.Alerts, new Image { Source = "alert.png" });
            alertSettingsButton.Tapped += async (sender, e) =>
            {
                if (_onlinePosition == null)
                    return;

                await NavigateToAlertSettingsPage(_onlinePosition.Unit);
            };

            // The column index sets the order of the buttons in the bar from left to right.
            barGrid.Children.Add(activePeriodCommandButton, 0, 0);
            barGrid.Children.Add(navigationCommandButton, 1, 0);
            barGrid.Children.Add(parkingCommandButton, 2, 0);
            barGrid.Children.Add(shareButton, 3, 0);
            barGrid.Children.Add(callDriverCommandButton, 4, 0);
            barGrid.Children.Add(mailDriverCommandButton, 5, 0);
            barGrid.Children.Add(odometerCommandButton, 6, 0);
            barGrid.Children.Add(alertSettingsButton, 7, 0);
            // Column 8 exists only under this condition, because the column was added at the top
            // of this method.
            if (Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.ADMIN ||
                Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.POWER_USER)
                barGrid.Children.Add(editDriverCommandButton, 8, 0);
            

            // Horizontal scrolling lets buttons beyond the screen width be reached.
            ScrollView scrollView = new ScrollView
            {
                Margin = new Thickness(10, 0, 10, 10),
                Orientation = ScrollOrientation.Horizontal,
                Content = barGrid
            };

            return scrollView;
        }

        private void SetupDataTemplates()
        {
            _simpleVerticalTemplate = PosDetailsTemplates.CreateSimpleVerticalTemplate();
            _simpleHorizontalTemplate = PosDetailsTemplates.CreateSimpleHorizontalTemplate();
            _trendsTemplate = PosDetailsTemplates.CreateTrendsTemplate();
        }

        /// <summary>
        /// Subscribes on every appearance and unsubscribes on disappearance, so only a visible page
        /// reacts to position refreshes.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed", (s) =>
            {
                try
                {
                    // Moves the update onto the main thread, whatever thread sends the message.
                    // The `try` covers only the scheduling call, because `UpdateUIByOnlineData`
                    // runs after this call has returned.
                    Device.BeginInvokeOnMainThread(UpdateUIByOnlineData);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Server", Settings.ServerURLSettings },
                        { "UserName", Settings.UserNameSettings },
                    });
                }
            });

            // Uses a fresh local lookup instead of `_onlinePosition`. When the unit is missing, no
            // analytics event is sent.
            NVCAPIOnlinePosition onlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(o => o.Unit.UnitId == _unitId);
            if (onlinePosition == null)
                return;

            Analytics.TrackEvent("OnlinePosDetailsPage", new Dictionary<string, string> {
                { "Server", Settings.ServerURLSettings },
                { "UserName", Settings.UserNameSettings },
                { "Unit", onlinePosition.Unit.Label },
                { "Date", onlinePosition.Date.ToString() }
            });
        }

        /// <summary>
        /// Removing the subscription here keeps repeated appearances from stacking handlers.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed");
        }

        /// <summary>
        /// Re-reads the unit's position and rewrites the header values, then rebuilds the cell list
        /// from the new position and the unchanged `_currentDataPoints`. If the unit has
        /// disappeared, `_onlinePosition` becomes null and the visible controls keep their last
        /// values.
        /// </summary>
        private void UpdateUIByOnlineData()
        {
            if (App.OnlineDataFetcher.OnlinePositions == null)
                return;

            _onlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(o => o.Unit.UnitId == _unitId);
            if (_onlinePosition == null || _addressLabel == null)
                return;

            _addressLabel.Text = _onlinePosition.AddressOrObject;

            _dateStack.ValueLabel.Text = _onlinePosition.Date.ToString();

            _driverStack.ValueLabel.Text = _onlinePosition.Unit.DriverName;

            _digitStack.ValueLabel.Text = _onlinePosition.DigitState;

            _posDetailsListView.ItemsSource = PosDetailsCells.GetCellData(_onlinePosition, _currentDataPoints);
        }

        /// <summary>
        /// Replaces `_currentDataPoints` with the result for this unit with 30. On an error it logs
        /// the error and keeps the previous list.
        /// </summary>
        private async Task FetchAllCurrentDataPoints()
        {
            try
            {
                DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                _currentDataPoints = await dataFetcher.GetAllCurrentDataPointsAsync(_unitId, 30);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings },
                });
            }
        }

        private void ZoomToAll()
        {
        }
        /// <summary>
        /// Stops the online fetcher while refreshing the UI, so no refresh message arrives in
        /// between. `finally` restarts the fetcher even when an exception is swallowed.
        /// </summary>
        private void SetInitialMap()
        {
            try
            {
                App.OnlineDataFetcher.Stop();
                UpdateUIByOnlineData();
                ZoomToAll();
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                App.OnlineDataFetcher.Start();
            }
        }

        private void UpdateMap(NVCAPIOnlinePosition position)
        {
        }
        /// <summary>
        /// Shows an action sheet with this month, last month and block unit. Cancel, or any answer
        /// outside these, returns without action. The two month choices share the same
        /// fetch-and-report flow as the last-30-days button.
        /// </summary>
        private async Task ShowSubMenu()
        {
            try
            {
                string action = await DisplayActionSheet(null, AppResources.Cancel, null, new string[] { AppResources.ThisMonth, AppResources.LastMonth, AppResources.BlockUnit});
                // These `MinValue` placeholders are overwritten on every path that reaches the
                // fetch.
                DateTime unitUseFromDate = DateTime.MinValue;
                DateTime unitUseToDate = DateTime.MinValue;

                // Checked after the sheet closes, because a refresh may have cleared the position
                // while the sheet was open.
                if (_onlinePosition == null)
                    return;

                if (action == AppResources.ThisMonth)
                {
                    // `Date.GetMonthBoundaries` supplies the start and end of the current month as
                    // `Item1` and `Item2`.
                    Tuple<DateTime, DateTime> monthBoundaries = Date.GetMonthBoundaries(DateTime.Now);
                    unitUseFromDate = monthBoundaries.Item1;
                    unitUseToDate = monthBoundaries.Item2;
                }
                else if (action == AppResources.LastMonth)
                {
                    Tuple<DateTime, DateTime> previousMonthBoundaries = Date.GetPreviousMonthBoundaries(DateTime.Now);
                    unitUseFromDate = previousMonthBoundaries.Item1;
                    unitUseToDate = previousMonthBoundaries.Item2;
                }
                else if(action == AppResources.BlockUnit)
                {
                    // Blocking opens its own page with the unit id and skips the loader and the
                    // fetch.
                    BlockUnitPage bup = new BlockUnitPage(_unitId);
                    await Navigation.PushAsync(bup);
                    return;
                }
                else
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);
                await Task.Delay(500);

                DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                List<NVCAPIUnitUseByDay> unitUbeDailyData = await dataFetcher.GetUnitUseByDayAsync(unitUseFromDate, unitUseToDate, new List<int>() { _unitId });
                if (unitUbeDailyData == null)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                    return;
                }

                if (!unitUbeDailyData.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                    return;
                }


                // Only the first entry is inspected, because the request names a single unit.
                if (!unitUbeDailyData[0].UnitUses.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                    return;
                }

                UserDialogs.Instance.HideLoading();
                UnitUsePage up = new UnitUsePage(_onlinePosition.Unit, unitUbeDailyData);
                await Navigation.PushAsync(up, true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings },
                });
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Checks that a phone number exists and matches `RegExp.CheckTelephoneNumber`, asks for
        /// confirmation on Android only, and then opens a `tel:` URI. Every path clears the list
        /// selection. It reads `_onlinePosition` without a null check, so callers check it first.
        /// </summary>
        private async Task CallDriver()
        {
            if (!_onlinePosition.Unit.HasDriverPhone)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.DriverPhoneIsMissing);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            if (!RegExp.CheckTelephoneNumber(_onlinePosition.Unit.DriverPhone))
            {
                await UserDialogs.Instance.AlertAsync(AppResources.PhoneNumberNotValid);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            // On other platforms the call starts without this prompt.
            if (Device.RuntimePlatform == Device.Android && !await UserDialogs.Instance.ConfirmAsync(AppResources.SurePhoneCall,
                "VelriZa Plus", AppResources.Yes, AppResources.No))
            {
                _posDetailsListView.SelectedItem = null;
                return;
            }

            _posDetailsListView.SelectedItem = null;

            // The URI is "tel:" followed by the stored number as is.
            Device.OpenUri(new Uri("tel:" + _onlinePosition.Unit.DriverPhone));
        }

        /// <summary>
        /// Same flow as `CallDriver`, except that the confirmation prompt appears on every platform
        /// and a `mailto:` URI is opened.
        /// </summary>
        private async Task EmailDriver()
        {
            if (!_onlinePosition.Unit.HasDriverEmail)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.EmailNotDefined);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            if (!RegExp.CheckEmailAddress(_onlinePosition.Unit.DriverEmail))
            {
                await UserDialogs.Instance.AlertAsync(AppResources.EmailNotValid);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            if (!await UserDialogs.Instance.ConfirmAsync(AppResources.SureWriteEmail,
                "VelriZa Plus", AppResources.Yes, AppResources.No))
            {
                _posDetailsListView.SelectedItem = null;
                return;
            }

            _posDetailsListView.SelectedItem = null;

            Device.OpenUri(new Uri("mailto:" + _onlinePosition.Unit.DriverEmail));
        }



        /// <summary>
        /// Fetches the unit's alert information and opens `AlertSettingsPage` with the first entry.
        /// A null or empty result returns silently, with no alert, unlike the report actions.
        /// </summary>
        private async Task NavigateToAlertSettingsPage(NVCAPIUnit unit)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);
                await Task.Delay(500);

                DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                List<NVCAPIUnitAlertInfo> unitAlertInfo = await dataFetcher.GetAlertInfoAsync(unit.UnitId);

                // Hidden before the checks so the silent returns leave no loader on screen.
                UserDialogs.Instance.HideLoading();
                if (unitAlertInfo == null)
                    return;

                if (!unitAlertInfo.Any())
                    return;


                // Only the first alert-info entry is shown; any others are ignored.
                AlertSettingsPage asp = new AlertSettingsPage(unitAlertInfo.First());

                await Navigation.PushAsync(asp, true);
                return;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings },
                });
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
