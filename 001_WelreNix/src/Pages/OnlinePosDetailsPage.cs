/*
 * Shows the latest online position of one unit: a collapsible map, a text panel with address,
 * date, driver and digit state, a two-column list of detail cells, and a horizontally scrolling
 * bar of action buttons. The constructor finds the unit's position in the shared
 * App.OnlineDataFetcher.OnlinePositions and builds the layout. OnAppearing fills the text and map
 * through UpdateUIByOnlineData. It also subscribes to "OnOnlinePositionsRefreshed", which
 * refetches data points and redraws the page until OnDisappearing unsubscribes. List selections,
 * buttons and the toolbar menu each build a DataFetcher from the stored settings, load more data
 * behind a loading overlay and push a chart, unit-use, parking, driver, odometer, alert or block
 * page. The fields _onlinePosition and _currentDataPoints are shared by all of these paths, and
 * each refresh replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.Style;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Messaging;
using Plugin.Settings.Abstractions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Command = Xamarin.Forms.Command;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;

namespace WelreNix.Pages
{
	/// <summary>
	/// Detail page for a single unit, identified by the unit id passed to the constructor. It reads
	/// the position from the app-wide fetcher instead of taking it as an argument, so it can pick
	/// up later refreshes.
	/// </summary>
	public class OnlinePosDetailsPage : ContentPage
	{

		/// <summary>
		/// Set once in the constructor. Every lookup in OnlinePositions and every server request on
		/// this page uses this unit id.
		/// </summary>
		readonly int _unitId;
		/// <summary>
		/// Starts as the caller's list and is replaced by FetchAllCurrentDataPoints on each
		/// refresh. If that fetch throws, the assignment never happens and the previous list stays.
		/// PosDetailsCells.GetCellData combines it with the position to build the list items.
		/// </summary>
		List<NVCAPIDataPoints> _currentDataPoints ;
		/// <summary>
		/// Null when the unit is not present in OnlinePositions. Every button handler and the
		/// selection handler check it before use, and UpdateUIByOnlineData reassigns it, possibly
		/// to null, on each refresh.
		/// </summary>
		NVCAPIOnlinePosition _onlinePosition;
		/// <summary>
		/// Stays null when the constructor returns early, and OnAppearing uses that null as its
		/// signal to do nothing.
		/// </summary>
		WELNOLIOMap _map;
		/// <summary>
		/// The label and the three stacks below start with empty text; UpdateUIByOnlineData fills
		/// them.
		/// </summary>
		Label _addressLabel;
		ParamValueStack _dateStack;
		ParamValueStack _digitStack;
		ParamValueStack _driverStack;
		SfListView _posDetailsListView;
		/// <summary>
		/// The three templates are created by SetupDataTemplates and handed to
		/// PosDetailsDataTemplateSelector, which picks one per cell.
		/// </summary>
		DataTemplate _simpleVerticalTemplate;
		DataTemplate _simpleHorizontalTemplate;
        DataTemplate _trendsTemplate;

		/// <summary>
		/// Builds the whole layout in one pass. The template and list view must exist before the
		/// selection handler is attached, and the layout is assigned to Content last.
		/// </summary>
		public OnlinePosDetailsPage (int unitId, List<NVCAPIDataPoints> currentDataPoints)
		{
            _unitId = unitId;
            _currentDataPoints = currentDataPoints;

            // On iOS, keeps the content inside the safe area, clear of the notch and home
            // indicator.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Visual = VisualMarker.Material;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            // Looks the unit up by id; if several positions share the id, FirstOrDefault takes the
            // first.
            _onlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(o => o.Unit.UnitId == _unitId);
            // Without a position the constructor stops here, leaving no title, toolbar, map or
            // content. Because _map stays null, OnAppearing also returns at once.
            if (_onlinePosition == null) return;
            // The unit label, a space, and the lowercased Position resource: a label "X" with a
            // resource "Position" gives "X position".
            Title = string.Format("{0} {1}", _onlinePosition.Unit.Label, AppResources.Position.ToLower());
            Padding = new Thickness(0.0d);

            // The only toolbar item opens the ThisMonth/LastMonth/BlockUnit action sheet in
            // ShowSubMenu.
            ToolbarItems.Add(new ToolbarItem
            {
                Icon ="ic_more_vert_white.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async ()=> await ShowSubMenu())
            });

            // Centres the map on the unit with a 100 km radius. The stored MapTypeSettings integer
            // is cast straight to MapType, so it must hold a valid MapType value.
            _map = new WELNOLIOMap(MapSpan.FromCenterAndRadius(new Position(_onlinePosition.Lat, _onlinePosition.Lon), Distance.FromKilometers(100.0d)))
            {
                MapType = (MapType)Settings.MapTypeSettings,
                HeightRequest = 175
            };

            // Android gets the Small named size and other platforms the Micro size.
            _addressLabel = new Label
            {
                FontSize = Device.RuntimePlatform == Device.Android
                    ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.None,
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Start
            };

            _addressLabel.Text = string.Empty;

            _dateStack = new ParamValueStack(StackOrientation.Horizontal);
            _dateStack.ParamLabel.Text = string.Format("{0}:", AppResources.Date);
            _dateStack.ValueLabel.Text = string.Empty;

            _digitStack = new ParamValueStack(StackOrientation.Horizontal);
            // Unlike the other captions, this one is the fixed text "Digit" rather than a
            // localized resource.
            _digitStack.ParamLabel.Text = string.Format("{0}:", @"Digit");
            _digitStack.ValueLabel.Text = string.Empty;

            _driverStack = new ParamValueStack(StackOrientation.Horizontal);
            _driverStack.ParamLabel.Text = string.Format("{0}:", AppResources.DriverName);
            _driverStack.ValueLabel.Text = string.Empty;

            // Must run before the list view is created, because the template selector's
            // initializer reads the three template fields; called later, the selector would
            // receive nulls.
            SetupDataTemplates();
            // Two cells per row, each cell's height fitted to its content, with items built from
            // the constructor's position and data points until the first refresh replaces them.
            _posDetailsListView = new SfListView
            {
                Padding = new Thickness(8.0, 0),
                BackgroundColor = Color.White.ColorWithTrancparency(0.9),
                AutoFitMode = AutoFitMode.Height,
                ItemSpacing = new Thickness(2.0),
                LayoutManager = new GridLayout() { SpanCount = 2 },
                ItemsSource = PosDetailsCells.GetCellData(_onlinePosition, _currentDataPoints),
                SelectionBackgroundColor = WELNOLIOColors.LightGrey,
                ItemTemplate = new PosDetailsDataTemplateSelector()
                {
                    VerticalSimpleTemplate = _simpleVerticalTemplate,
                    HorizontalSimpleTemplate = _simpleHorizontalTemplate,
                    TrendsTemplate = _trendsTemplate
                }
            };

            // The bar is built once here. Its driver button column depends on the user type stored
            // at this moment.
            ScrollView buttonScroll = CreateButtonBar();

            // Row 0 sizes to the address frame, row 1 gives the detail list the remaining space,
            // and row 2 is fixed at 90: the 80-high button row plus the scroll view's bottom
            // margin of 10.
            Grid panelLayout = new Grid
            {
                Padding = new Thickness(0.0d),
                RowDefinitions =
                {
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(2, GridUnitType.Star)},
                    new RowDefinition{Height = new GridLength(90, GridUnitType.Absolute)}
                }
            };

            StackLayout textStack = new StackLayout();
            textStack.Children.Add(_addressLabel);
            textStack.Children.Add(_dateStack);
            textStack.Children.Add(_driverStack);
            textStack.Children.Add(_digitStack);

            Frame locationDetailsFrame = new Frame
            {
                Padding = new Thickness(5.0d),
                Margin = new Thickness(10.0, 5.0) ,
                Content = textStack,
                BorderColor = Color.Silver
            };

            // The expander opens in the state last saved in DetailsMapExpandedSettings, and the
            // two handlers below write every toggle back, so the choice carries over to the next
            // page.
            SfExpander mapExpander = new SfExpander
            {
                Margin = new Thickness(10.0, 0),
                Header = new Label
                {
                    Text = AppResources.Map
                },
                IsExpanded = Settings.DetailsMapExpandedSettings,
                Content = _map
            };

            mapExpander.Collapsed += (s, e) =>
            {
                Settings.DetailsMapExpandedSettings = false;
            };

            mapExpander.Expanded += (s, e) =>
            {
                Settings.DetailsMapExpandedSettings = true;
            };

            panelLayout.Children.Add(locationDetailsFrame, 0, 0);
            panelLayout.Children.Add(_posDetailsListView, 0, 1);
            panelLayout.Children.Add(buttonScroll, 0, 2);

            // The map expander sits above the grid, so expanding it pushes the panel down.
            StackLayout contentLayout = new StackLayout
            {
                Children =
                {
                	mapExpander,
                    panelLayout
                }
            };

            // For a phone or email cell it starts a call or email first. Then, for any cell with a
            // chart, it loads data points for that cell's type and opens a ChartPage. Cells
            // without a chart just clear the selection.
            _posDetailsListView.SelectionChanged += async (s, e) =>
            {
                try
                {
                    SfListView listView = (SfListView)s;
                    PosDetailsCellData selectedOnlinePosDetailsCellData = (PosDetailsCellData)listView.SelectedItem;
                    // A null item, such as after the selection was reset, only clears the
                    // selection and leaves.
                    if (selectedOnlinePosDetailsCellData == null) { listView.SelectedItem = null; return; }

                    if (_onlinePosition == null) { listView.SelectedItem = null; return; };

                    // Phone and email handling does not return, so such a cell still goes through
                    // the HasChart check below.
                    if (selectedOnlinePosDetailsCellData.DataType == PosDetailsCellData.PosDetailsType.DriverPhone)
                    {
                        await CallDriver();
                    }
                    else if (selectedOnlinePosDetailsCellData.DataType == PosDetailsCellData.PosDetailsType.DriverEmail)
                    {
                        await EmailDriver();
                    }

                    if (!selectedOnlinePosDetailsCellData.HasChart) { listView.SelectedItem = null; return; };

                    Tuple<DateTime, DateTime> chartDates = NavCenterCore.Utils.Date.GetBoundaries(_onlinePosition.Date);
                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                    // Keeps the loading overlay up for 500 ms before the request starts.
                    await Task.Delay(500);

                    // A new DataFetcher is built from the stored user name, password, server URL
                    // and API key for each request, so it uses the current settings.
                    DataFetcher myDataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                    // The cell's enum value is sent as the element code. Both fuel-level variants,
                    // liters and percent, are requested as the single Fuel element.
                    int elementCode = (int) selectedOnlinePosDetailsCellData.DataType;
                    if (elementCode == (int)PosDetailsCellData.PosDetailsType.FuelLevelLiterType || elementCode == (int)PosDetailsCellData.PosDetailsType.FuelLevelPercentType)
                    {
                        elementCode = (int)PosDetailsCellData.PosDetailsType.Fuel;
                    }
                    // Asks for this unit's data points with 75 as the second argument and the
                    // element code as the third.
                    NVCAPIDataPoints dataPoint = await myDataFetcher.GetCurrentDataPointsAsync(_unitId, 75, elementCode);

                    // A null result and a result with no points lead to the same NoDataForChart
                    // alert; no chart page is opened.
                    if (dataPoint == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForChart);
                        return;
                    }

                    if (!dataPoint.Points.Any())
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForChart);
                        return;
                    }

                    // The overlay is hidden before navigation, so ChartPage appears without the
                    // mask over it.
                    UserDialogs.Instance.HideLoading();
                    ChartPage cp = new ChartPage(dataPoint);
                    await Navigation.PushAsync(cp, true);
                    listView.SelectedItem = null;
                }
                catch (Exception ex)
                {
                    // Any failure is reported to App Center Crashes with the server URL and user
                    // name attached, and the exception message is shown to the user.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                finally
                {
                    // Runs on every exit, including the early returns, so the overlay cannot stay
                    // on screen.
                    UserDialogs.Instance.HideLoading();
                }
            };

            // Assigned only once the handlers are attached, so the page never shows a list without
            // its selection behaviour.
            Content = contentLayout;
        }

        /// <summary>
        /// Lays out 80×80 command buttons in one grid row inside a horizontal ScrollView. With
        /// eight columns the row is 640 wide, or 720 with the driver column, and it scrolls on
        /// narrower screens.
        /// </summary>
        private ScrollView CreateButtonBar()
        {
            Grid buttonGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(80, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)},
                     new ColumnDefinition {Width = new GridLength(80, GridUnitType.Absolute)}
                }
            };

            // The ninth column exists only for ADMIN and POWER_USER. The check further down that
            // places the driver button in column 8 must stay in line with this one.
            if (Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.ADMIN || Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.POWER_USER)
            {
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
            }

            // Shows unit use for the last 30 days, with the same empty-result checks and
            // UnitUsePage as the toolbar menu's month options.
            CommandButton last30DaysButton = new CommandButton(AppResources.Last30Days, new Image{Source = "lately.png"});
            last30DaysButton.Tapped += async (s, e) =>
            {
                try
                {
                    if (_onlinePosition == null) return;
                    // The range runs from the lower bound GetBoundaries gives for the date 30 days
                    // ago to the upper bound it gives for now.
                    Tuple<DateTime, DateTime> fromBoundaries = NavCenterCore.Utils.Date.GetBoundaries(DateTime.Now.AddDays(-30));
                    Tuple<DateTime, DateTime> toBoundaries = NavCenterCore.Utils.Date.GetBoundaries(DateTime.Now);
                    DateTime unitUseFromDate = fromBoundaries.Item1;
                    DateTime unitUseToDate = toBoundaries.Item2;
                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                    await Task.Delay(500);

                    DataFetcher myDataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                    // Only this unit's id is requested, so at most the first entry of the result
                    // is inspected below.
                    List<NVCAPIUnitUseByDay> unitUses = await myDataFetcher.GetUnitUseByDayAsync(unitUseFromDate, unitUseToDate, new List<int> { _unitId });

                    // No data is reported the same way in three cases: a null list, an empty list,
                    // or a first entry with no UnitUses. Only a non-empty first entry reaches
                    // UnitUsePage.
                    if (unitUses == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                        return;
                    }

                    if (!unitUses.Any())
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                        return;
                    }

                    if (!unitUses[0].UnitUses.Any())
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                        return;
                    }

                    UserDialogs.Instance.HideLoading();
                    await Navigation.PushAsync(new UnitUsePage(_onlinePosition.Unit, unitUses), true);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            };

            // Hands the position to the external maps plugin, using the address text as the
            // destination name and the coordinates as the target.
            CommandButton navigateButton = new CommandButton(AppResources.Navigation, new Image{ Source = "navigate.png" });
            navigateButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                await CrossExternalMaps.Current.NavigateTo(_onlinePosition.AddressOrObject, _onlinePosition.Lat, _onlinePosition.Lon);
            };

            CommandButton parkingButton = new CommandButton(AppResources.Parking, new Image{Source = "parkingflat.png"});
            parkingButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                await Navigation.PushAsync(new ParkingPage(_onlinePosition.Unit));
            };

            // Shares the position's ToString text with an OSM pin URL for the same coordinates.
            // The URL is built by MapUtils.MapURLGenerator with 15 as its third argument.
            CommandButton shareButton = new CommandButton(AppResources.Share, new Image{Source = "share.png"});
            shareButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                Plugin.Share.Abstractions.IShare share = DependencyService.Get<Plugin.Share.Abstractions.IShare>();
                await Plugin.Share.CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Title = "NavCenter",
                    Text = this._onlinePosition.ToString(),
                    Url = MapUtils.MapURLGenerator.GeneratePinOSMURL(
                        _onlinePosition.Lat,
                        _onlinePosition.Lon,
                        15)
                });
            };

            // The call and email buttons reuse the same methods as the phone and email list cells,
            // including their validation and confirmation steps.
            CommandButton callButton = new CommandButton(AppResources.CallDriver, new Image{Source = "call.png"});
            callButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                await CallDriver();
            };

            CommandButton emailButton = new CommandButton(AppResources.MailDriver, new Image{Source = "mail.png"});
            emailButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                await EmailDriver();
            };
                    
            // Created for every user but added to the grid only for ADMIN and POWER_USER further
            // down.
            CommandButton driverButton = new CommandButton(AppResources.Driver, new Image{Source = "driver.png"});
            driverButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                await Navigation.PushAsync(new EditDriverPage(_onlinePosition.Unit));
            };

            CommandButton odometerButton = new CommandButton(AppResources.Odometer, new Image{ Source = "odometer.png" });
            odometerButton.Tapped += async (s, e) =>
            {
                if (_onlinePosition == null) return;
                await Navigation.PushAsync(new OdometerAdminPage(_onlinePosition.Unit));
            };

            // The alert settings page is reached through a server request for this unit's alert
            // info; see NavigateToAlertSettingsPage.
            CommandButton alertsButton = new CommandButton(AppResources.Alerts, new Image{Source = "alert.png"});
            alertsButton.Tapped += async (object sender, EventArgs e) =>
            {
                if (_onlinePosition == null) return;
                    await NavigateToAlertSettingsPage(_onlinePosition.Unit);
            };

            // Column order is the on-screen order, left to right, with the row index always 0.
            buttonGrid.Children.Add(last30DaysButton, 0, 0);
            buttonGrid.Children.Add(navigateButton, 1, 0);
            buttonGrid.Children.Add(parkingButton, 2, 0);
            buttonGrid.Children.Add(shareButton, 3, 0);
            buttonGrid.Children.Add(callButton, 4, 0);
            buttonGrid.Children.Add(emailButton, 5, 0);
            buttonGrid.Children.Add(odometerButton, 6, 0);
            buttonGrid.Children.Add(alertsButton, 7, 0);

            // Fills the extra ninth column added above, under the same user-type test.
            if (Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.ADMIN || Settings.UserTypeSettings == (int)NVCAPIConstants.UserType.POWER_USER)
            {
                buttonGrid.Children.Add(driverButton, 8, 0);
            }

            // The 10 bottom margin, together with the 80 button row, matches the 90-high row this
            // scroll view takes in the page grid.
            ScrollView buttonScroll = new ScrollView
            {
                Margin = new Thickness(10.0, 0.0, 10.0,10.0),
                Orientation = ScrollOrientation.Horizontal,
                Content = buttonGrid
            };
            return buttonScroll;
        }

		/// <summary>
		/// Builds the three cell templates the list's template selector chooses between.
		/// </summary>
		private void SetupDataTemplates()
		{
			_simpleVerticalTemplate = PosDetailsTemplates.CreateSimpleVerticalTemplate();
			_simpleHorizontalTemplate = PosDetailsTemplates.CreateSimpleHorizontalTemplate();
            _trendsTemplate = PosDetailsTemplates.CreateTrendsTemplate();
		}

		/// <summary>
		/// Does nothing if the constructor stopped early. On iOS it refreshes the UI at once and
		/// subscribes to position refreshes. On Android both steps wait for the map's OnMapReady
		/// event. Any other platform throws NotImplementedException with the platform name.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (_map == null) return;

			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					// Each refresh message first reloads all current data points and then redraws
					// on the main thread, since UI updates must run there. Errors are only
					// reported to Crashes and are not shown.
					MessagingCenter.Subscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed", async sender =>
					{
						try
						{
                            await FetchAllCurrentDataPoints();
                            Device.BeginInvokeOnMainThread(UpdateUIByOnlineData);
						}
						catch (Exception ex)
						{
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                        }
					});

                    UpdateUIByOnlineData();
					break;
				case Device.Android:
					// On Android the first UpdateUIByOnlineData call and the refresh subscription
					// happen only after the map reports it is ready.
					_map.OnMapReady += async (object mapsender, EventArgs e) =>
					{
					    UpdateUIByOnlineData();

						MessagingCenter.Subscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed", async sender =>
						{
							try
							{
                                await FetchAllCurrentDataPoints();
                                Device.BeginInvokeOnMainThread(UpdateUIByOnlineData);
							}
							catch (Exception ex)
							{
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                            }
						});
					};
					break;
				default:
					throw new NotImplementedException(Device.RuntimePlatform);
			}

            // Logs a page view to App Center Analytics with the server, user name, unit label and
            // position date. It is skipped when the unit is no longer among the online positions.
            NVCAPIOnlinePosition onlinePos = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(o => o.Unit.UnitId == _unitId);

            if (onlinePos == null) return;

            Dictionary<string, string> viewParams = new Dictionary<string, string>
            {
                { "Server", Settings.ServerURLSettings },
                { "UserName", Settings.UserNameSettings },
                { "Unit", onlinePos.Unit.Label },
                { "Date", onlinePos.Date.ToString() }
            };
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("OnlinePosDetailsPage", viewParams);
        }

        /// <summary>
        /// Removes the refresh subscription, so the page stops refetching while hidden; OnAppearing
        /// subscribes again the next time it shows.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed");
        }

	    /// <summary>
	    /// Re-reads the unit's position from the shared fetcher, so the field tracks the latest
	    /// refresh. Then it rewrites the map pin, the text fields and the list items. If the unit
	    /// has vanished, _onlinePosition becomes null and the rest of the UI keeps its old values.
	    /// </summary>
	    private void UpdateUIByOnlineData()
	    {
	        if (App.OnlineDataFetcher.OnlinePositions == null) return;

	        _onlinePosition = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(o => o.Unit.UnitId == _unitId);
	        if (_onlinePosition == null) return;

	        UpdateMap(_onlinePosition);
	        _addressLabel.Text = _onlinePosition.AddressOrObject;
	        _dateStack.ValueLabel.Text = _onlinePosition.Date.ToString();
	        _driverStack.ValueLabel.Text = _onlinePosition.Unit.DriverName;
            _digitStack.ValueLabel.Text = _onlinePosition.DigitState;
	        // Replacing ItemsSource rebuilds every cell from the new position and whatever
	        // _currentDataPoints holds at this moment.
	        _posDetailsListView.ItemsSource = PosDetailsCells.GetCellData(_onlinePosition, _currentDataPoints);
	    }

	    /// <summary>
	    /// Replaces _currentDataPoints with a fresh download for this unit, passing 30 as the
	    /// second argument. Failures are reported to Crashes and otherwise swallowed, so callers
	    /// still go on to redraw with the old list.
	    /// </summary>
	    private async Task FetchAllCurrentDataPoints()
	    {
	        try
	        {
	            DataFetcher myDataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
	            _currentDataPoints = await myDataFetcher.GetAllCurrentDataPointsAsync(_unitId, 30);
	        }
	        catch (Exception ex)
	        {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
            }
        }

		/// <summary>
		/// Replaces the map's pins with a single pin for the given position, between
		/// FirePinRefreshBegin and FirePinRefreshCompleted. On Android only NavCenterPins is set;
		/// other platforms also clear and refill the map's Pins collection.
		/// </summary>
		private void UpdateMap(NVCAPIOnlinePosition position)
		{
			try
			{
				_map.FirePinRefreshBegin();
				if (Device.RuntimePlatform != Device.Android) _map.Pins.Clear();
				List<NavCenterOnlinePin> pins = new List<NavCenterOnlinePin>();
				// A new list is assigned on every call, so NavCenterPins never holds pins from an
				// earlier refresh.
				_map.NavCenterPins = pins;
				// The pin's address line joins the short date, the speed and the heading with " |
				// ": a Speed of 54 gives "<date> | 54 km/h | <heading>". Id holds the unit id as a
				// string.
				NavCenterOnlinePin navCenterOnlinePin = new NavCenterOnlinePin
				{
					Pin = new Pin
					{
						Position = new Position(position.Lat, position.Lon),
						Label = position.Unit.InfoLabel,
						Address = string.Format("{0} | {1} km/h | {2}",
							NavCenterCore.Utils.Date.GetShortDateTimeWithoutYear(position.Date), position.Speed,
							position.ShortHeadingString)
					},
					Id = position.Unit.UnitId.ToString(),
					Position = position
				};
				_map.NavCenterPins.Add(navCenterOnlinePin);
                if (Device.RuntimePlatform != Device.Android) _map.Pins.Add(navCenterOnlinePin.Pin);

				_map.FirePinRefreshCompleted();
			}
			catch (Exception ex)
			{
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
            }
		}

	    /// <summary>
	    /// Lets the user pick ThisMonth, LastMonth or BlockUnit. BlockUnit opens BlockUnitPage
	    /// directly, and the month choices fetch unit use for that month's boundaries. Cancel, or
	    /// any other result, returns without doing anything.
	    /// </summary>
	    private async Task ShowSubMenu()
	    {
            try
            {
                string action = await DisplayActionSheet(null, AppResources.Cancel, null,
                    AppResources.ThisMonth,
                    AppResources.LastMonth,
                    AppResources.BlockUnit);

                DateTime unitUseFromDate = DateTime.MinValue;
                DateTime unitUseToDate = DateTime.MinValue;

                // Checked after the sheet closes, so a position that disappeared during a refresh
                // while the sheet was open stops the action here.
                if (_onlinePosition == null) return;

                if (action == AppResources.ThisMonth)
                {
                    Tuple<DateTime, DateTime> boundaries = NavCenterCore.Utils.Date.GetMonthBoundaries(DateTime.Now);
                    unitUseFromDate = boundaries.Item1;
                    unitUseToDate = boundaries.Item2;
                }
                else if (action == AppResources.LastMonth)
                {
                    Tuple<DateTime, DateTime> boundaries =
                        NavCenterCore.Utils.Date.GetPreviousMonthBoundaries(DateTime.Now);

                    unitUseFromDate = boundaries.Item1;
                    unitUseToDate = boundaries.Item2;
                }
                else if (action == AppResources.BlockUnit)
                {
                    BlockUnitPage blockUnitPage = new BlockUnitPage(_unitId);
                    await Navigation.PushAsync(blockUnitPage);
                    return;
                }
                else return;

                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                await Task.Delay(500);
                DataFetcher myDataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                List<NVCAPIUnitUseByDay> unitUses = await myDataFetcher.GetUnitUseByDayAsync(unitUseFromDate, unitUseToDate, new List<int> { _unitId });

                // The same three no-data checks as the 30-day button: a null list, an empty list,
                // or a first entry without UnitUses.
                if (unitUses == null)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                    return;
                }

                if (!unitUses.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                    return;
                }

                if (!unitUses[0].UnitUses.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                    return;
                }
                UserDialogs.Instance.HideLoading();
                await Navigation.PushAsync(new UnitUsePage(_onlinePosition.Unit, unitUses), true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Checks that the unit has a driver phone and that CheckTelephoneNumber accepts it, and on
        /// Android also asks for confirmation. It then opens a tel: URI, so a phone "+123" becomes
        /// "tel:+123". The list selection is cleared on every return path.
        /// </summary>
        private async Task CallDriver()
        {
            if (!_onlinePosition.Unit.HasDriverPhone)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.DriverPhoneIsMissing);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            if (!NavCenterCore.Utils.RegExp.CheckTelephoneNumber(_onlinePosition.Unit.DriverPhone))
            {
                await UserDialogs.Instance.AlertAsync(AppResources.PhoneNumberNotValid);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            // Only Android asks before dialing; other platforms open the tel: URI straight away.
            if (Device.RuntimePlatform == Device.Android)
            {
                bool toCallOrNotToCall =
                    await UserDialogs.Instance.ConfirmAsync(AppResources.SurePhoneCall, "NavCenter Plus",
                        AppResources.Yes, AppResources.No);
                if (!toCallOrNotToCall)
                {
                    _posDetailsListView.SelectedItem = null;
                    return;
                }
            }

            _posDetailsListView.SelectedItem = null;

            Device.OpenUri(new Uri($"tel:{_onlinePosition.Unit.DriverPhone}"));
        }

        /// <summary>
        /// Mirrors CallDriver for e-mail, but asks for confirmation on every platform before
        /// opening a mailto: URI with the driver's address. Each return path clears the list
        /// selection.
        /// </summary>
        private async Task EmailDriver()
        {
            if (!_onlinePosition.Unit.HasDriverEmail)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.EmailNotDefined);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            if (!NavCenterCore.Utils.RegExp.CheckEmailAddress(_onlinePosition.Unit.DriverEmail))
            {
                await UserDialogs.Instance.AlertAsync(AppResources.EmailNotValid);
                _posDetailsListView.SelectedItem = null;
                return;
            }

            bool toMailOrNotToMail =
                await UserDialogs.Instance.ConfirmAsync(AppResources.SureWriteEmail, "NavCenter Plus",
                    AppResources.Yes, AppResources.No);

            if (!toMailOrNotToMail)
            {
                _posDetailsListView.SelectedItem = null;
                return;
            }

            _posDetailsListView.SelectedItem = null;

            Device.OpenUri(new Uri($"mailto:{_onlinePosition.Unit.DriverEmail}"));
        }

        /// <summary>
        /// Loads the unit's alert info and opens AlertSettingsPage for the first entry. A null or
        /// empty result closes the overlay and returns without a message.
        /// </summary>
        private async Task NavigateToAlertSettingsPage(NVCAPIUnit unit)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                await Task.Delay(500);

                DataFetcher myDataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                List<NVCAPIUnitAlertInfo> alertInfos = await myDataFetcher.GetAlertInfoAsync(unit.UnitId);

                UserDialogs.Instance.HideLoading();

                // The overlay was already hidden above, so these silent returns leave the user
                // back on this page with nothing shown.
                if (alertInfos == null) return;
                if (!alertInfos.Any()) return;
                AlertSettingsPage asp = new AlertSettingsPage(alertInfos.First());
                await Navigation.PushAsync(asp, true);
            }
            catch (Exception ex)
            {
                // Errors are reported to Crashes with the server and user name and shown as an
                // alert, and the finally block hides the overlay again.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
	}
}
