/*
 * Shows one unit's driving log for a single day as a list, and lets the user open the track of a
 * tapped entry or switch to another day. The constructor builds the list from the first DayStops
 * entry of the given NVCAPIStopsByDay, filtered through the stored driving-log settings. Tapping a
 * row fetches that day's track once, caches it in _track and pushes a platform-specific archive
 * track page. Picking a date in the hidden picker fetches that day's stops for the same unit,
 * replaces _stopsByDay, clears _track and swaps the list's items and header in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.Style;
using NavCenterCore.Utils;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using FontAwesome;

using Acr.UserDialogs;

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;


namespace WelreNix.Pages
{
    public class StopsByDayPage : ContentPage
    {
        /// <summary>
        /// Holds the day on screen. DateSelected replaces it, and its Unit supplies the id for
        /// every fetch and the label for the title and analytics.
        /// </summary>
        NVCAPIStopsByDay _stopsByDay;
        /// <summary>
        /// Caches the track for the day shown. It is null until the first row tap and is reset to
        /// null when a new day is loaded, so later taps fetch again.
        /// </summary>
        NVCAPITrack _track;
        /// <summary>
        /// Readonly and assigned only when the constructor runs to its end; the early returns leave
        /// this field and _datePicker null.
        /// </summary>
        readonly NoEmptyRowsListView _stopsByDayListView;
        readonly WELNOLIODatePicker _datePicker;

        public StopsByDayPage(NVCAPIStopsByDay stopsByDay)
        {
            // iOS-specific setting that keeps content inside the safe area, away from the notch
            // and the home indicator.
            SetUseSafeArea (this, true);

            _stopsByDay = stopsByDay;

            // Each early return leaves the page with no title, toolbar item or content. A null
            // input, a missing first day or a day with no entries therefore gives a blank page.
            if (_stopsByDay == null)
                return;

            //Create list of parkings
            var dayStops = _stopsByDay.DayStops.FirstOrDefault();
            if (dayStops == null)
                return;

            // The same five DrivingLog settings are passed again in DateSelected, so both paths
            // filter entries the same way.
            var drivingLogEntries =  dayStops.DrivingLogEntriesForUI(Settings.DrivingLogParkingsSettings, Settings.DrivingLogIgnitionSettings, Settings.DrivingLogDigitSettings, Settings.DrivingLogBorderCrossingSettings, Settings.DrivingLogDriverEventSettings);
            if (!drivingLogEntries.Any())
                return;
            
            // The header date comes from the first entry's FromDate, not from the requested day.
            var title = drivingLogEntries.FirstOrDefault();

            var titleString = $"{Date.GetShortDateWithDayString(title.FromDate)}";

            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = $"{_stopsByDay.Unit.Label} {AppResources.DrivingLog.ToLower()}";

            Padding = new Thickness(0);

            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "calendar.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() => { ShowDatePicker();})
            });

            // Device.OnPlatform takes the iOS, Android and Windows values in that order. Rows are
            // 60 high on iOS and Windows and 0 on Android, where HasUnevenRows lets each row size
            // to its content instead.
            int rowHeight = Device.OnPlatform<int>(60, 0, 60);
            bool hasUnevenRows = Device.RuntimePlatform == Device.Android;
            // Used as both the header's left padding and the width of the color strip column, so
            // the header text starts where the strip column ends.
            int firstColumnWidth = 6;

            _stopsByDayListView = new NoEmptyRowsListView
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                ItemsSource = drivingLogEntries,
                RowHeight = rowHeight,
                HasUnevenRows = hasUnevenRows,
                SeparatorVisibility = SeparatorVisibility.Default,
                Header = new StackLayout
                {
                    Padding = new Thickness(firstColumnWidth,0,0,0),
                    BackgroundColor = WELNOLIOColors.LightGrey,
                    Children =
                    {
                        new Label
                        {
                            Text = titleString,
                            FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            FontAttributes = FontAttributes.Bold
                        }
                    }
                },

                //Parking cell
                ItemTemplate = new DataTemplate(() =>
                {
                    // Runs once per cell. The bindings below resolve by property name against each
                    // entry, which the selection handler reads as NVCAPIDrivingLogEntryForUI, so
                    // renaming those properties breaks them without a compile error.
                    var cellGrid = new Grid();
                    cellGrid.Padding = new Thickness(0, 0, 0, 0);

                    //One row, three columns
                    cellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(firstColumnWidth) });
                    cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

                    //First column -> vertical color line
                    var colorBoxView = new BoxView { Margin = new Thickness(2, 0, 0, 0) };
                    // The left margin of 2 inside the column of width 6 leaves a strip 4 wide,
                    // colored per entry.
                    colorBoxView.SetBinding(BoxView.BackgroundColorProperty, "StatusColor");
                    cellGrid.Children.Add(colorBoxView, 0, 0);


                    //Second column -> title, distance and address, nested grid --------

                    var secondColumnGrid = new Grid
                    {
                        Padding = new Thickness(0, 0, 0, 0)
                    };
                    //Three rows - title, distance, address
                    secondColumnGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    secondColumnGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    secondColumnGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    var firstLabel = new Label
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    firstLabel.SetBinding(Label.TextProperty, "DateWithType");
                    secondColumnGrid.Children.Add(firstLabel, 0, 0);

                    //Second row -> Distance

                    var distanceGrid = new Grid
                    {
                        Padding = new Thickness(0, 0, 0, 0)
                    };
                    // The four columns are caption, value, caption, value. Caption widths are 90
                    // and 70 on Android and 80 and 50 elsewhere, and the two star columns split
                    // the remaining width equally between the values.
                    distanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = Device.RuntimePlatform == Device.Android ? new GridLength(90) : new GridLength(80) });
                    distanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    distanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = Device.RuntimePlatform == Device.Android ? new GridLength(70) : new GridLength(50) });
                    distanceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    var distanceLabel = new Label
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = WELNOLIOColors.DarkGrey
                    };
                    // Both captions are fixed resource text; only the two value labels are bound.
                    distanceLabel.Text = $"{AppResources.DistanceKm}:";
                    distanceGrid.Children.Add(distanceLabel, 0, 0);

                    var distanceValueLabel = new Label
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = WELNOLIOColors.DarkGrey
                    };
                    distanceValueLabel.SetBinding(Label.TextProperty, "DistanceKmString");
                    distanceGrid.Children.Add(distanceValueLabel, 1, 0);


                    var odometerLabel = new Label
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = WELNOLIOColors.DarkGrey
                    };
                    odometerLabel.Text = $"{AppResources.Odometer}:";
                    distanceGrid.Children.Add(odometerLabel, 2, 0);

                    var odometerValueLabel = new Label
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = WELNOLIOColors.DarkGrey
                    };
                    odometerValueLabel.SetBinding(Label.TextProperty, "OdometerString");
                    distanceGrid.Children.Add(odometerValueLabel, 3, 0);

                    secondColumnGrid.Children.Add(distanceGrid, 0, 1);

                    var secondLabel = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey
                    };
                    secondLabel.SetBinding(Label.TextProperty, "AddressOrObject");
                    secondColumnGrid.Children.Add(secondLabel, 0, 2);

                    cellGrid.Children.Add(secondColumnGrid, 1, 0);

                    //Third column -> Arrow

                    var thirdLabel = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = WELNOLIOColors.DarkGrey,
                        FontFamily = FontAwesomeFontFamilies.Solid,
                        Text = "\uF054"
                    };
                    // The third column is 10 wide and holds a single glyph drawn with the
                    // FontAwesome solid family.
                    cellGrid.Children.Add(thirdLabel, 2, 0);

                    return new ViewCell
                    {
                        View = cellGrid
                    };
                })
            };

            //SELECTED ITEM
            _stopsByDayListView.ItemSelected += async (sender, e) => {

                // This is an async void handler, so every failure must be caught here. Exceptions
                // go to Crashes with the server and user name, and their message is shown as an
                // alert.
                try
                {
                    //get selected driving log
                    var listView = (ListView)sender;
                    var selectedParking = (NVCAPIDrivingLogEntryForUI)listView.SelectedItem;
                    // Null also arrives when the finally block clears the selection, which raises
                    // ItemSelected a second time; returning here ends that second pass.
                    if (selectedParking == null)
                        return;
                        
                    //firstStopsByDay current track
                    if (_track != null && _track.TrackPositions.Any())
                    {
                        // A cached track that has positions is reused without a fetch and opened
                        // with animated map updates off.
                        await NavigateToTrackPage(selectedParking.FromDate, false);
                        return;
                    }
                        
                    //create new track
                    var dateBoundaries = Date.GetBoundaries(selectedParking.FromDate);

                    // Item1 and Item2 of the day's boundaries become the start and end of the
                    // track request. The loading mask is shown before the 500 ms delay and the
                    // fetch.
                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                    await Task.Delay(500);

                    var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                    // The fetch uses the stored credentials, server URL, API key and the current
                    // unit id. The result is stored in _track before it is checked.
                    _track = await dataFetcher.GetTrackAsync(dateBoundaries.Item1, dateBoundaries.Item2, _stopsByDay.Unit.UnitId);

                    if (_track == null)
                    {

                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForTrack, null, null);
                        return;
                    }
                    
                    // An empty but non-null track stays in _track. The cache check above also
                    // requires positions, so the next tap fetches again.
                    if (!(_track.TrackPositions.Any()))
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataForTrack, null, null);
                        return;
                    }

                    UserDialogs.Instance.HideLoading();

                    // A freshly fetched track opens with animated map updates on.
                    await NavigateToTrackPage(selectedParking.FromDate, true);

                    //deselect selected item in list
                    
                    listView.SelectedItem = null;
                    
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string> {
                        {"Server", Settings.ServerURLSettings },
                        {"UserName", Settings.UserNameSettings }
                    });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                finally
                {
                    // Clearing the selection lets the same row be chosen again, because
                    // ItemSelected fires only when the selection changes. HideLoading here covers
                    // every exit path, including the early returns.
                    UserDialogs.Instance.HideLoading();
                    ((ListView)sender).SelectedItem = null;
                }
            };

            //UI -------------------------

            //date picker
            _datePicker = new WELNOLIODatePicker
            {
                Format = "D",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Visual = VisualMarker.Default
            };
            // Android pickers start one day ahead because DateSelected fires only when Date
            // changes, so choosing today still raises it. iOS uses the picker's OKPressed event
            // instead, and other platforms attach no handler.
            if (Device.RuntimePlatform == Device.Android) {
                _datePicker.Date = DateTime.Now.AddDays(1);
                _datePicker.DateSelected += async (sender, e) => {
                await DateSelected();
            };
            }
            if (Device.RuntimePlatform == Device.iOS) {
                _datePicker.OKPressed += async (sender, e) => {
                await DateSelected();
            };
            }

            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The second row is 0 high, so the hidden picker stays in the page without taking
            // space. ShowDatePicker focuses it to open its dialog.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });

            grid.Children.Add(_stopsByDayListView, 0, 0);
            grid.Children.Add(_datePicker, 0, 1);

            Content = grid;
        }

        async Task NavigateToTrackPage (DateTime trackPointDate, bool animatedMapUpdates)
        {
            // Android opens ArchiveTrackPageByMapCat and ignores animatedMapUpdates; other
            // platforms pass that flag to ArchiveTrackPage. Both pages receive the cached _track
            // and the tapped entry's date.
            if (Device.RuntimePlatform == Device.Android)
            {
                var archiveTrackByMapCatPage = new ArchiveTrackPageByMapCat(_track, trackPointDate);
                await Navigation.PushAsync(archiveTrackByMapCatPage, true);
            }
            else
            {
                var archiveTrackPage = new ArchiveTrackPage(_track, animatedMapUpdates, trackPointDate);
                await Navigation.PushAsync(archiveTrackPage, true);
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Because of the null-conditional on _stopsByDay, the unit value is null rather than
            // an exception when the page was built without data.
            Analytics.TrackEvent("StopsByDayPage", new Dictionary<string, string> {
                    {"Server", Settings.ServerURLSettings },
                    {"UserName", Settings.UserNameSettings },
                    {"Unit", _stopsByDay?.Unit.Label }
            });
        }

        void ShowDatePicker() {
            // The picker is hidden, so the calendar toolbar item opens date selection by focusing
            // it.
            _datePicker.Focus();
        }

        /// <summary>
        /// Loads the day chosen in the picker for the unit already shown and rebuilds the list in
        /// place, keeping the list view and its cell template.
        /// </summary>
        async Task DateSelected () {

            try {
                var dateBoundaries = Date.GetBoundaries(_datePicker.Date);
                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                // The 1000 ms delay runs with the loading mask already shown, before the request
                // is made.
                await Task.Delay(1000);

                var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                // The request names only the current unit id, so the page never changes unit. A
                // null list, an empty list or a first item without DayStops each leads to the
                // NoDataForCreateReport alert.
                var stops = await dataFetcher.GetStopsByDayAsync (dateBoundaries.Item1, dateBoundaries.Item2, new List<int> { _stopsByDay.Unit.UnitId});
                if (stops == null) {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport, null, null);
                    return;
                }

                if (!stops.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport, null, null);
                    return;
                }

                 var firstStopsByDay = stops [0];
                if (!firstStopsByDay.DayStops.Any()) {
                UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport, null, null);
                    return;
                }
                
                UserDialogs.Instance.HideLoading();

                // This is the same item as stops[0]. Clearing _track makes the next row tap fetch
                // the new day's track instead of reopening the old one.
                _stopsByDay = stops.FirstOrDefault();
                _track = null;
                //Create list of parkings
           var dayStops = _stopsByDay.DayStops.FirstOrDefault();
            // These returns show no alert: the old items and header stay on screen while
            // _stopsByDay already holds the new day.
            if (dayStops == null)
                return;

            var drivingLogEntries =  dayStops.DrivingLogEntriesForUI(Settings.DrivingLogParkingsSettings, Settings.DrivingLogIgnitionSettings, Settings.DrivingLogDigitSettings, Settings.DrivingLogBorderCrossingSettings, Settings.DrivingLogDriverEventSettings);
            if (!drivingLogEntries.Any())
                return;
            
            var title = drivingLogEntries.FirstOrDefault();

            var titleString = $"{Date.GetShortDateWithDayString(title.FromDate)}";

            // The header padding here is 5 on Android and 7 elsewhere, while the constructor used
            // 6 for both the header and the strip.
            int firstColumnWidth = Device.RuntimePlatform == Device.Android ? 5 : 7;

                // Replacing ItemsSource reuses the constructor's template. The header is rebuilt
                // because its label text was set once, not bound.
                _stopsByDayListView.ItemsSource = drivingLogEntries;

                _stopsByDayListView.Header = new StackLayout
                {
                    Padding = new Thickness(firstColumnWidth,0,0,0),
                    BackgroundColor = WELNOLIOColors.LightGrey,
                    Children =
                    {
                        new Label
                        {
                            Text = titleString,
                            FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            FontAttributes = FontAttributes.Bold
                        }
                    }
                };
            }
            catch (Exception ex) {
                // Failures are reported and shown as in the row handler, and the finally block
                // hides the loading mask after every path, including the returns with alerts.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                        {"Server", Settings.ServerURLSettings },
                        {"UserName", Settings.UserNameSettings }
                    });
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
