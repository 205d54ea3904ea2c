/*
 * Shows units' current online positions as a searchable, sortable list, with a summary bar of info
 * circles above it, a hidden search bar at the top and a status bar with the last refresh time at
 * the bottom. Every rebuild of the list follows the same path: positions from
 * App.OnlineDataFetcher are narrowed by the circle chosen in the top bar, optionally filtered by
 * the search text, then ordered by unit label or by newest date according to
 * Settings.OrderByUnitLabelSettings. While the page is visible it listens for refresh messages
 * from the data fetcher and rebuilds the list and counters on the main thread; it stops listening
 * when it disappears. Tapping a row hands the chosen unit back to the previous page and pops this
 * one. The arrow button in a row fetches that unit's data points and pushes a detail page.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Acr.UserDialogs;
using FontAwesome;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.Style;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace WelreNix.Pages
{
    /// <summary>
    /// Page built entirely in code. All views are created in the constructor and kept in fields so
    /// later handlers and refreshes can swap the list source and read the search text.
    /// </summary>
    public class OnlinePositionPage : ContentPage
    {
        /// <summary>
        /// Three-row layout root. Row 0 holds the search bar, and its height is the only state
        /// Search uses to decide whether to show or hide the bar.
        /// </summary>
        private Grid _pageGrid;
        /// <summary>
        /// Summary bar whose selected info circle decides which positions are listed. Its counters
        /// are always refreshed with the full position set.
        /// </summary>
        private PosSummaryBar _topBar;
        /// <summary>
        /// ItemsSource is replaced wholesale with a new List on each filter, sort or refresh, never
        /// edited in place.
        /// </summary>
        private NoEmptyRowsListView _posListView;
        /// <summary>
        /// Its Text is read both by the TextChanged handler and by UpdateUIByOnlineData, so a
        /// background refresh keeps the user's current filter.
        /// </summary>
        private SearchBar _searchBar;
        /// <summary>
        /// Shows the last refresh time written by UpdateStatusBar.
        /// </summary>
        private SimpleBottomBar _statusBar;


        //Default contructor
        public OnlinePositionPage()
        {
            // Keeps content out of the notch and home-indicator areas on iOS; this setting has no
            // effect on other platforms.
            On<iOS>().SetUseSafeArea(true);
            // Opts the page's controls into Material rendering.
            Visual = VisualMarker.Material;

            // An empty back button title means pages pushed from here show no text beside their
            // back arrow.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // The navigation bar must be visible for the title and the toolbar search button to
            // appear.
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.ActualPositions;
            Padding = new Thickness(0, 0, 0, 0);

            // Search button
            ToolbarItems.Add(new ToolbarItem { Icon = "search.png", Order = ToolbarItemOrder.Primary, Command = new Command(() => { Search(); }) });

            // Top bar
            _topBar = new PosSummaryBar(false);
            // Runs only when the user picks a circle, and rebuilds the list from that circle's
            // positions using the current sort setting. It uses the circle and sort alone and does
            // not read the search bar text.
            _topBar.SelectedInfoCircleChangedByUser += async (s, e) => {
                try
                {
                    // Label order is ascending, so "A1" comes before "B2". The other branch lists
                    // the newest Date first, so 10:05 comes before 10:00.
                    if (Settings.OrderByUnitLabelSettings)
                    {
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderBy(p => p.Unit.Label).ToList(); //To make sorting on refresh
                    }
                    else
                    {
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderByDescending(p => p.Date).ToList(); //To make sorting on refresh
                    }
                }
                catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
            };

            // Position list
            var _posList = Settings.OrderByUnitLabelSettings ? _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderBy(p => p.Unit.Label).ToList() : _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderByDescending(p => p.Date).ToList();
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order.
            // That gives a fixed row height of 115 on iOS and 0 on Android, where rows are instead
            // sized by their content because HasUnevenRows is true only there.
            var _height = Device.OnPlatform(115, 0, 120);

            // The template factory below builds each row, and every bound path is resolved against
            // the NVCAPIOnlinePosition shown in that row.
            _posListView = new NoEmptyRowsListView
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                ItemsSource = _posList,
                RowHeight = _height,
                HasUnevenRows = Device.RuntimePlatform == Device.Android,
                ItemTemplate = new DataTemplate(() =>
                    {
                        // Four stacked rows: unit label, date heading, the 3×2 parameter grid and
                        // the address. The two star rows share the leftover height and the two
                        // auto rows fit their content.
                        var _mainGrid = new Grid
                        {
                            Padding = new Thickness(5, 2, 0, 2),
                            RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                }
                        };

                        // Bold and limited to one line, so a long unit or driver name cannot push
                        // the rows below it down.
                        var _unitLabel = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                            FontAttributes = FontAttributes.Bold, 
                                                            TextColor = WELNOLIOColors.DarkGrey, 
                                                            MaxLines = 1 };
                        // The path goes through the nested Unit object, so the label shows that
                        // object's combined label-and-driver text.
                        _unitLabel.SetBinding(Label.TextProperty, "Unit.InfoLabelWithDriverName");
                        _mainGrid.Children.Add(_unitLabel, 0, 0);

                        var _dateLabel = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                            TextColor = WELNOLIOColors.DarkGrey };
                        // DateHeading is also one of the searched fields, so the text shown here
                        // is text a user can type to find this row.
                        _dateLabel.SetBinding(Label.TextProperty, "DateHeading");
                        _mainGrid.Children.Add(_dateLabel, 0, 1);

                        // Holds six param/value pairs in three auto-width columns and two rows.
                        // Pairs fill left to right, then top to bottom: pair 1 at (0,0), 2 at
                        // (1,0), 3 at (2,0), 4 at (0,1), 5 at (1,1), 6 at (2,1), because
                        // Children.Add takes the column before the row.
                        var _gridLine1 = new Grid
                        {
                            Padding = new Thickness(0, 0, 5, 0),
                            ColumnSpacing = 10,
                            RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                },
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                }
                        };

                        // Parameter labels use the Font Awesome solid family, so the bound
                        // OnlineCellParam text is drawn as an icon glyph. The value label beside
                        // it uses the normal font.
                        var _param1Label = new NoCrashLabel { VerticalTextAlignment = TextAlignment.Center,
                                                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                              TextColor = WELNOLIOColors.DarkGrey, 
                                                              FontFamily = FontAwesomeFontFamilies.Solid };
                        // Each OnlineCellParamN is paired with the OnlineCellValueN of the same
                        // number, bound into the neighbouring label.
                        _param1Label.SetBinding(Label.TextProperty, "OnlineCellParam1");
                        var _value1Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        _value1Label.SetBinding(Label.TextProperty, "OnlineCellValue1");
                        // Each icon and its value share a horizontal stack, so they stay together
                        // inside one grid cell.
                        _gridLine1.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal,
                                                                  Children = { _param1Label, _value1Label }
                                                                } , 0, 0);

                        var _param2Label = new NoCrashLabel { VerticalTextAlignment = TextAlignment.Center,
                                                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                              TextColor = WELNOLIOColors.DarkGrey,
                                                              FontFamily = FontAwesomeFontFamilies.Solid };
                        _param2Label.SetBinding(Label.TextProperty, "OnlineCellParam2");
                        var _value2Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        _value2Label.SetBinding(Label.TextProperty, "OnlineCellValue2");
                        _gridLine1.Children.Add(new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { _param2Label, _value2Label }
                        }, 1, 0);

                        var _param3Label = new NoCrashLabel { VerticalTextAlignment = TextAlignment.Center,
                                                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                              TextColor = WELNOLIOColors.DarkGrey,
                                                              FontFamily = FontAwesomeFontFamilies.Solid };
                        _param3Label.SetBinding(Label.TextProperty, "OnlineCellParam3");
                        var _value3Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        _value3Label.SetBinding(Label.TextProperty, "OnlineCellValue3");
                        _gridLine1.Children.Add(new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { _param3Label, _value3Label }
                        }, 2, 0);


                        var _param4Label = new NoCrashLabel { VerticalTextAlignment = TextAlignment.Center,
                                                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                              TextColor = WELNOLIOColors.DarkGrey, 
                                                              FontFamily = FontAwesomeFontFamilies.Solid };
                        _param4Label.SetBinding(Label.TextProperty, "OnlineCellParam4");
                        var _value4Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        _value4Label.SetBinding(Label.TextProperty, "OnlineCellValue4");
                        _gridLine1.Children.Add(new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { _param4Label, _value4Label }
                        }, 0, 1);

                        var _param5Label = new NoCrashLabel { VerticalTextAlignment = TextAlignment.Center,
                                                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                              TextColor = WELNOLIOColors.DarkGrey, 
                                                              FontFamily = FontAwesomeFontFamilies.Solid };
                        _param5Label.SetBinding(Label.TextProperty, "OnlineCellParam5");
                        var _value5Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        _value5Label.SetBinding(Label.TextProperty, "OnlineCellValue5");
                        _gridLine1.Children.Add(new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { _param5Label, _value5Label }
                        }, 1, 1);

                        var _param6Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), 
                                                              TextColor = WELNOLIOColors.DarkGrey,
                                                              FontFamily = FontAwesomeFontFamilies.Solid };
                        _param6Label.SetBinding(Label.TextProperty, "OnlineCellParam6");
                        var _value6Label = new NoCrashLabel { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        _value6Label.SetBinding(Label.TextProperty, "OnlineCellValue6");
                        _gridLine1.Children.Add(new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { _param6Label, _value6Label }
                        }, 2, 1);

                        // The parameter grid goes in row 2 of the cell grid, between the date and
                        // the address.
                        _mainGrid.Children.Add(_gridLine1, 0, 2);

                        // Limited to one line so a long address keeps the row compact.
                        var _addressLabel = new NoCrashLabel { MaxLines = 1, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = WELNOLIOColors.DarkGrey };
                        // AddressOrObject is also one of the searched fields.
                        _addressLabel.SetBinding(Label.TextProperty, "AddressOrObject");
                        _mainGrid.Children.Add(_addressLabel, 0, 3);

                        //Nav button
                        var navButton = new UnitButton
                        {
                            Margin = new Thickness(0, 5, 0, 5),
                            FontFamily = FontAwesomeFontFamilies.Solid,
                            Text = "\uF054",
                            CornerRadius = 1,
                            TextColor = WELNOLIOColors.DarkGrey,
                            BackgroundColor = WELNOLIOColors.LightGrey,
                            VerticalOptions = LayoutOptions.Fill,
                            HorizontalOptions = LayoutOptions.Fill
                        };
                        // The id is bound onto the button itself. At click time the handler reads
                        // it from the sender, so it follows whichever item the cell currently
                        // shows.
                        navButton.SetBinding(UnitButton.UnitIdProperty, "Unit.UnitId");

                        // A handler is attached once for each cell the template creates.
                        navButton.Clicked += async (object sender, EventArgs e) =>
                        {
                            // The cast holds because this handler is only attached to UnitButton
                            // instances.
                            var _unitButton = (UnitButton)sender;
                            var _unitId = _unitButton.UnitId;

                            // A zero id returns before the loading mask is shown, so nothing needs
                            // hiding.
                            if (_unitId == 0)
                                return;

                            try
                            {
                                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear); //Block the UI while fetching the data

                                // Each tap creates a separate DataFetcher from the stored
                                // credentials, the resolved server URL and the API key, apart from
                                // App.OnlineDataFetcher, which feeds the list.
                                var _dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                                // The fetch is awaited before navigating, so the detail page
                                // receives data points that are already loaded.
                                var _unitDataPoints = await _dataFetcher.GetAllCurrentDataPointsAsync(_unitId, 30);

                                // Android gets the OnlinePosDetailsPageByMapCat variant; every
                                // other platform takes the else branch.
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    var _onlinePosDetailsPageByMapCat = new OnlinePosDetailsPageByMapCat(_unitId, _unitDataPoints);

                                    // Pushed with animation onto the same navigation stack that
                                    // holds this page.
                                    await Navigation.PushAsync(_onlinePosDetailsPageByMapCat, true);
                                }
                                else
                                {
                                    // Platforms: iOS
                                    var _onlinePosDetailsPage = new OnlinePosDetailsPage(_unitId, _unitDataPoints);

                                    //Show page
                                    await Navigation.PushAsync(_onlinePosDetailsPage, true);
                                }
                            }
                            catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
                            finally
                            {
                                // Placed in finally, so the mask is removed after success and also
                                // after a failed fetch or navigation that was logged to Crashes.
                                UserDialogs.Instance.HideLoading(); //Unlock UI
                            }
                        };

                        //Ignition status
                        int _ignitionWidth = 6;
                        // Outer cell layout: a 6-unit ignition strip, the content grid taking the
                        // remaining width, and a 40-unit column for the arrow button.
                        var _mGrid = new Grid
                        {
                            BackgroundColor = Color.Transparent,
                            Padding = new Thickness(0, 0, 0, 0),
                            RowSpacing = 0,
                            ColumnSpacing = 0,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = new GridLength(_ignitionWidth, GridUnitType.Absolute)  },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)  },
                                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute)  },
                                },
                            RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)  },
                                }
                        };

                        // The 2-unit left margin leaves a 4-unit coloured strip inside the 6-unit
                        // column. Its colour comes from the bound IgnitionColor.
                        var _ignitionBox = new BoxView { Margin = new Thickness(2, 0, 0, 0) };
                        _ignitionBox.SetBinding(BoxView.BackgroundColorProperty, "IgnitionColor");
                        _mGrid.Children.Add(_ignitionBox, 0, 0);
                        _mGrid.Children.Add(_mainGrid, 1, 0);
                        _mGrid.Children.Add(navButton, 2, 0);

                        // The outer grid becomes the cell's view. The factory runs again for every
                        // cell the list creates, so each cell gets its own labels and button
                        // handler.
                        return new ViewCell { View = _mGrid };
                    })
            };

            // Selecting a row returns to the previous page instead of opening details, which are
            // reached through the arrow button. Android stores the unit id in Settings, other
            // platforms send "OnOnlinePositionSelectedByList" with the position, and then the page
            // pops.
            _posListView.ItemSelected += async (object s, SelectedItemChangedEventArgs e) =>
            {
                try
                {
                    // SelectedItem is null when the selection is cleared, so the handler leaves
                    // before unsubscribing or navigating.
                    var _object = ((ListView)s).SelectedItem;

                    //Check object is ok
                    if (_object == null)
                        return;

                    //Unsubscribe - Prevent hit since this page is still alive
                    MessagingCenter.Unsubscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed");

                    // Items come from the lists built in this file, which hold only
                    // NVCAPIOnlinePosition values.
                    var _position = (NVCAPIOnlinePosition)_object;

                    // Check position is OK
                    if (_position == null)
                        return;

                    //Platforms: Android
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Save value since no message is sent
                        Settings.SelectedOnlineUnitSettings = _position.Unit.UnitId;
                    }
                    else
                    {
                        // Platforms: iOS
                        // Send message to map for item selection
                        MessagingCenter.Send(this, "OnOnlinePositionSelectedByList", _position);
                    }

                    //Go back to map page
                    await Navigation.PopAsync(true);
                }
                catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
            };

            // Bottom bar
            _statusBar = new SimpleBottomBar();
            // A fixed 25-unit height on iOS only; other platforms keep the bar's own size.
            if (Device.RuntimePlatform == Device.iOS)
                _statusBar.HeightRequest = 25;



            // Grid for the StackLayout
            var _stackGrid = new StackLayout
            {
                Padding = 0,
                Children = { _posListView, _statusBar }
            };

            // Page Grid
            _pageGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                RowDefinitions =
                {
                    // Search Bar
                    new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                }
            };

            // Search bar
            _searchBar = new SearchBar()
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.95),
                Placeholder = AppResources.UnitToFind,
                CancelButtonColor = WELNOLIOColors.DarkOrange
            };

            // Fires on every keystroke, and also when Search clears the text while hiding the bar,
            // which restores the unfiltered list.
            _searchBar.TextChanged += (sender, e) =>
            {
                // Nothing is rebuilt until the list has a source.
                if (_posListView.ItemsSource == null)
                    return;

                // Null or empty text means no filter, so the list returns to the selected circle's
                // positions in the current sort order.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    if (Settings.OrderByUnitLabelSettings)
                    {
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderBy(p => p.Unit.Label).ToList(); //To make sorting on refresh
                    }
                    else
                    {
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderByDescending(p => p.Date).ToList(); //To make sorting on refresh
                    }
                    return;
                }
                else
                {
                    if (Settings.OrderByUnitLabelSettings)
                    {
                        // Case-insensitive substring match, done by lowering both sides. A
                        // position stays if any of eleven fields contains the text: unit label,
                        // driver name, address, unit type, speed, date heading, altitude,
                        // odometer, RPM, external power or fuel level. For example, "ab" keeps a
                        // unit labelled "Truck AB1" through its label alone. The match runs on
                        // positions already narrowed by the selected circle.
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).Where(p => p.Unit.Label.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.DriverName.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AddressOrObject.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.Type.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.SpeedText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.DateHeading.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AltitudeText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.OdometerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.RPMText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.ExternalPowerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.FuelLevelText.ToLower().Contains(_searchBar.Text.ToLower()))
                                                                                          .OrderBy(p => p.Unit.Label).ToList(); //To make sorting on refresh;
                    }
                    else
                    {
                        // The same eleven-field match as the label-sorted branch, but results are
                        // listed with the newest Date first.
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).Where(p => p.Unit.Label.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.DriverName.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AddressOrObject.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.Type.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.SpeedText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.DateHeading.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AltitudeText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.OdometerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.RPMText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.ExternalPowerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.FuelLevelText.ToLower().Contains(_searchBar.Text.ToLower()))
                                                                                          .OrderByDescending(p => p.Date).ToList(); //To make sorting on refresh
                    }
                }
                                                                  
            };


            // Row 0 starts at zero height, so the search bar exists but stays hidden until Search
            // expands the row.
            _pageGrid.Children.Add(_searchBar, 0, 0);
            // The top bar gets the fixed 60-unit row, and the stack of list and status bar fills
            // the star row below it.
            _pageGrid.Children.Add(_topBar, 0, 1);
            _pageGrid.Children.Add(_stackGrid, 0, 2);

            //Show the grid
            Content = _pageGrid;

            //Status messages
            UpdateStatusBar();

            //Init the circle info
            var _allPositions = App.OnlineDataFetcher != null
                ? Settings.OrderByUnitLabelSettings ? App.OnlineDataFetcher.OnlinePositions.OrderBy(p => p.Unit.Label).ToList() : App.OnlineDataFetcher.OnlinePositions.OrderByDescending(p => p.Date).ToList()
                : new List<NVCAPIOnlinePosition>();

            // The counters get every position, not the subset for the selected circle. When
            // App.OnlineDataFetcher is null they get an empty list.
            _topBar.UpdatenfoLabels(_allPositions);
        }

        /// <summary>
        /// Paired with OnDisappearing, so both subscriptions exist only while the page is on
        /// screen.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Subscribe for automatic gui updates
            MessagingCenter.Subscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed", sender =>
            {
                try
                {
                    // The message may arrive off the UI thread, so the rebuild is posted to the
                    // main thread. This try only guards the posting; UpdateUIByOnlineData catches
                    // its own errors.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateUIByOnlineData();
                    });
                }
                catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
            });

            // Rotation finished
            MessagingCenter.Subscribe<App>(this, "DeviceRotated", (sender) =>
            {
                // Only iOS redraws the circles after a rotation; on other platforms this handler
                // does nothing.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Invalidate makes each circle redraw at its new size.
                    foreach (var _circle in _topBar.InfoCircles) { _circle.Invalidate(); }
                }
            });

            //Send Analytics info
            Analytics.TrackEvent("OnlinePositionPage", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
        }

        /// <summary>
        /// Removes both subscriptions, so a hidden page no longer rebuilds on refreshes or reacts
        /// to rotations.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                //Unsubscribe for automatic gui updates
                MessagingCenter.Unsubscribe<App>(this, "DeviceRotated");
                MessagingCenter.Unsubscribe<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed");
            }
            catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
        }

        /// <summary>
        /// Reached from the refresh message. It rebuilds the list with the same circle, search and
        /// sort rules as the handlers above, then refreshes the status text and the counters.
        /// </summary>
        private void UpdateUIByOnlineData()
        {
            // The early return for missing positions still runs the finally block, so the top bar
            // is re-enabled on every path. The bar is disabled during the rebuild so the circle
            // selection cannot change mid-update.
            try
            {
                //Check if there is data to display
                if (App.OnlineDataFetcher.OnlinePositions == null)
                    return;

                //Set top bar enable property
                _topBar.IsEnabled = false;

                //Online position list
                if (string.IsNullOrEmpty(_searchBar.Text))
                {
                    // The test here is negated compared with the handlers above: the first branch
                    // is date order and the else branch is label order.
                    if (!Settings.OrderByUnitLabelSettings)
                    {
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderByDescending(p => p.Date).ToList(); //To make sorting on refresh
                    }
                    else
                    {
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).OrderBy(p => p.Unit.Label).ToList(); //To make sorting on refresh
                    }
                }
                else
                {
                    if (!Settings.OrderByUnitLabelSettings)
                    {
                        // The same eleven-field match as in TextChanged, so a refresh keeps
                        // whatever the user has typed.
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).Where(p => p.Unit.Label.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.DriverName.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AddressOrObject.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.Type.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.SpeedText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.DateHeading.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AltitudeText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.OdometerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.RPMText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.ExternalPowerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.FuelLevelText.ToLower().Contains(_searchBar.Text.ToLower()))
                                                                                          .OrderByDescending(p => p.Date).ToList(); //To make sorting on refresh;
                    }
                    else
                    {
                        // Label order with the filter applied, so the result matches what typing
                        // the same text would produce.
                        _posListView.ItemsSource = _topBar.OnlinePositionsBySelectedInfoCircle(App.OnlineDataFetcher.OnlinePositions).Where(p => p.Unit.Label.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.DriverName.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AddressOrObject.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.Unit.Type.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.SpeedText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.DateHeading.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.AltitudeText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.OdometerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.RPMText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.ExternalPowerText.ToLower().Contains(_searchBar.Text.ToLower())
                                                                                                                                          || p.FuelLevelText.ToLower().Contains(_searchBar.Text.ToLower()))
                                                                                          .OrderBy(p => p.Unit.Label).ToList(); //To make sorting on refresh;
                    }    
                }
                
                //Update label info circles
                UpdateStatusBar();
                // The counters get the full, unfiltered position set, as in the constructor.
                _topBar.UpdatenfoLabels(App.OnlineDataFetcher.OnlinePositions);
            }
            catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
            finally
            {
                // Re-enabled in finally, so a failed rebuild still leaves the top bar usable.
                _topBar.IsEnabled = true;
            }
        }

        /// <summary>
        /// Also called from the constructor before any refresh message, so it has to handle a date
        /// that was never stored.
        /// </summary>
        private void UpdateStatusBar()
        {
            try
            {
                //Get latest refresh time
                var _refreshed = Settings.OnlinePositionRefreshDateSettings;
                // DateTime.MinValue means no refresh time is stored and is shown as a dash.
                // Otherwise the stored time is converted with ToLocalTime before display.
                _statusBar.ValueLabel.Text = _refreshed == DateTime.MinValue ? $" {AppResources.Refreshed}: -" : $" {AppResources.Refreshed}: {_refreshed.ToLocalTime()}";
            }
            catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
        } 

        /// <summary>
        /// Toggle bound to the toolbar search button. The height of row 0 is the only record of
        /// whether the bar is showing.
        /// </summary>
        private void Search()
        {
            try
            {
                // Any unit type other than Auto, including the initial absolute zero, counts as
                // hidden.
                if (_pageGrid.RowDefinitions[0].Height.GridUnitType != GridUnitType.Auto)
                {
                    // Show search bar
                    _pageGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    // Focus comes after expanding the row, so the keyboard opens on a bar that is
                    // already visible.
                    _searchBar.Focus();
                }
                else
                {
                    // Hide search bar
                    _searchBar.Text = string.Empty;
                    // The text is cleared before the row collapses. That raises TextChanged with
                    // an empty value and restores the unfiltered list, so no hidden filter stays
                    // active.
                    _pageGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Absolute);
                    // Dismisses the keyboard once the bar is hidden.
                    _searchBar.Unfocus();
                }
            }
            catch (Exception ex) { Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } }); }
        }
    }
}
