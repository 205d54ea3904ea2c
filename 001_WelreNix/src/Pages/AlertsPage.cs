/*
 * Shows a list of smart-alert log entries, each with a date line and a message, and lets the user
 * filter them, refresh them and open them on a map. The constructor builds the page as a two-row
 * grid: the top row holds a search bar kept at zero height, and the bottom row holds the list. The
 * toolbar search button calls Search, which opens or collapses that row, and text typed into the
 * bar narrows the list by message. Pull-to-refresh runs RefreshAlerts, which fetches a new list
 * and replaces SmartAlertLogs, the unfiltered source the search filter reads from.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.DependencyServices;
using WelreNix.Extensions;
using WelreNix.Style;
using Settings = WelreNix.Helpers.Settings;


namespace WelreNix.Pages
{
    public class AlertsPage : ContentPage
    {
        SearchBar _searchBar;
        NoEmptyRowsListView _alertsListView;
        Grid _pageGrid;

        /// <summary>
        /// Unfiltered list that both the search filter and an empty query read from; only a
        /// successful, non-empty refresh replaces it.
        /// </summary>
        public List<NVCAPISmartAlertLog> SmartAlertLogs { get; private set; }

        public AlertsPage(List<NVCAPISmartAlertLog> smartAlertLogs)
        {
            SmartAlertLogs = smartAlertLogs;
            UseSafeArea = true;
            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = AppResources.Alerts;

            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "search.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() =>
                {
                    Search();
                })
            });

            Padding = new Thickness(0);

            _pageGrid = new Grid
            {
                Padding = new Thickness(0),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowSpacing = 0,
                ColumnSpacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Row 0 holds the search bar and starts at zero absolute height, so the bar stays
            // hidden until Search switches the row to Auto; row 1 gives all remaining height to
            // the list.
            _pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
            _pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // rows are fixed at 80 on iOS and left at 0 on Android, where uneven rows are turned
            // on instead.
            var rowHeight = Device.OnPlatform<int>(80, 0, 80);
            var hasUnevenRows = Device.RuntimePlatform == Device.Android;
            var leadingColumnWidth = Device.RuntimePlatform == Device.Android ? 8 : 10;
            _alertsListView = new NoEmptyRowsListView
            {
                BackgroundColor = Color.Transparent,
                RowHeight = rowHeight,
                HasUnevenRows = hasUnevenRows,
                ItemsSource = SmartAlertLogs,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Each cell has three columns: a leading gap of 8 on Android or 10 elsewhere,
                    // the text in the star column, and a trailing gap of 10.
                    var grid = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = new Thickness(0),
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                    };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(leadingColumnWidth, GridUnitType.Absolute) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });

                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    var dayLabel = new Label
                    {
                        Margin = new Thickness(0, 2, 0, 0),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                    };
                    // Binds by property name on each NVCAPISmartAlertLog item; the day-and-date
                    // line sits above the message.
                    dayLabel.SetBinding(Label.TextProperty, "DateWithDayString");

                    var messageLabel = new Label
                    {
                        Margin = new Thickness(0),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey,
                    };
                    messageLabel.SetBinding(Label.TextProperty, "Message");

                    var stackLayout = new StackLayout 
                    {
                        Margin = new Thickness(0),
                        Padding = new Thickness(0, 2, 0, 2),
                    };
                    stackLayout.Children.Add(dayLabel);
                    stackLayout.Children.Add(messageLabel);

                    grid.Children.Add(stackLayout, 1, 0);

                    return new ViewCell { View = grid };
                })
            };
            _alertsListView.RefreshCommand = new Command(async () => await RefreshAlerts(true));
            _alertsListView.ItemSelected += async (s, e) => 
            {
                // Clearing SelectedItem below raises ItemSelected again with no item, and this
                // return ends that second call; clearing it is what lets the same alert be tapped
                // again later.
                if (_alertsListView.SelectedItem == null)
                {
                    return;
                }
                var selectedAlert = (NVCAPISmartAlertLog)_alertsListView.SelectedItem;

                _alertsListView.SelectedItem = null;

                // Matches the alert to a currently tracked unit by id; if no online position
                // carries that unit, the tap does nothing.
                var selectedUnit = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(p => p.Unit.UnitId == selectedAlert.Unit_id);
                if (selectedUnit == null)
                {
                    return;
                }

                // Android opens the MapCat-based map page and other platforms open AlertMapPage,
                // both given the unit and the alert.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var alertMapPageByMapCat = new AlertMapPageByMapCat(selectedUnit.Unit, selectedAlert);
                    await Navigation.PushAsync(alertMapPageByMapCat, true);
                }
                else
                {                    
                    var alertMapPage = new AlertMapPage(selectedUnit.Unit, selectedAlert);
                    await Navigation.PushAsync(alertMapPage, true);
                }    
            };

            _searchBar = new SearchBar 
            {  
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.95), 
                Placeholder = AppResources.AlertToFind,
                CancelButtonColor = WELNOLIOColors.DarkOrange,
            };
            _searchBar.TextChanged += (sender, e) => 
            {
                // An empty query restores the full list, which is also what happens when Search
                // closes the bar and empties its text.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    _alertsListView.ItemsSource = SmartAlertLogs;
                }
                else
                {
                    // Case-insensitive substring match on Message only: typing "SPEED" keeps an
                    // alert whose message is "Overspeed detected".
                    _alertsListView.ItemsSource = SmartAlertLogs.Where(x => x.Message.ToLower().Contains(e.NewTextValue.ToLower()));
                }
            };

            _pageGrid.Children.Add(_searchBar, 0, 0);
            _pageGrid.Children.Add(_alertsListView, 0, 1);

            Content = _pageGrid;
        }

        /// <summary>
        /// Shows the refresh spinner and pauses one second. It then builds a new DataFetcher from
        /// the saved user name, password, server URL and API key, and asks it for the current
        /// alerts, passing 20.
        /// </summary>
        async Task RefreshAlerts(bool refreshByUser)
        {
            try 
            {
                _alertsListView.IsRefreshing = true;

                await Task.Delay(1000);

                var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                var smartAlertsLogs = await dataFetcher.GetCurrentSmartAlertsAsync(20);

                // A null result and an empty list both end here with the same info toast, and the
                // early return leaves the current list on screen.
                if (smartAlertsLogs == null)
                {
                    _alertsListView.IsRefreshing = false;
                    AppResources.NoCurrentSmartAlerts.ToToast(ToastNotificationType.Info);
                    return;
                }

                if (!smartAlertsLogs.Any())
                {
                    _alertsListView.IsRefreshing = false;
                    AppResources.NoCurrentSmartAlerts.ToToast(ToastNotificationType.Info);
                    return;
                }

                SmartAlertLogs = smartAlertsLogs;
                _alertsListView.ItemsSource = SmartAlertLogs;
            }
            catch (Exception e)
            {
                // A failure while fetching or while reading settings is reported with the server
                // and user name, and its message is shown as a toast; the finally block stops the
                // spinner on every path.
                Crashes.TrackError(e, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}});
                e.Message.ToToast(ToastNotificationType.Info);
            } 
            finally
            {
                _alertsListView.IsRefreshing = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, including a return from an alert map, so it counts visits
            // rather than page creations.
            Analytics.TrackEvent(nameof(AlertsPage), new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}});
        }

        /// <summary>
        /// If the search row is not Auto-sized, expands it and focuses the bar. Otherwise it clears
        /// the text, which makes TextChanged restore the full list, then collapses the row to zero
        /// height and removes focus. Errors are only reported.
        /// </summary>
        void Search()
        {
            try
            {
                if (_pageGrid.RowDefinitions[0].Height.GridUnitType != GridUnitType.Auto)
                {
                    _pageGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    _searchBar.Focus();
                }
                else
                {
                    _searchBar.Text = string.Empty;
                    _pageGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Absolute);
                    _searchBar.Unfocus();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}});
            }
        }
    }
}
