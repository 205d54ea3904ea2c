/*
 * Shows a searchable list of units and reacts to a tap according to the page mode. In alert mode
 * it fetches alert info for the unit and opens an alert settings page. In parking mode it
 * broadcasts the chosen unit through MessagingCenter and pops back. In the other modes it only
 * clears the selection. A toolbar button toggles a hidden search row whose text filters the shown
 * list by label without changing Units, and a message from the unit administration page rebuilds
 * Units from the online positions.
 */
using System;
using WelreNix.API;

using Xamarin.Forms;
using WelreNix.CustomViews;
using WelreNix.Style;
using System.Linq;
using System.Collections.Generic;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;

namespace WelreNix.Pages
{
	public class UnitsPage : ContentPage
	{
        /// <summary>
        /// Decides what a tap on a unit does in the ItemSelected handler; any value that handler
        /// does not list makes it throw.
        /// </summary>
        public enum UnitsPageMode
        {
            Common,
            DataAdmin,
            AlertAdmin,
            MobileParking
        }

        SearchBar _searchBar;
        NoEmptyRowsListView _unitListView;
        Grid _pageGrid;

        public readonly UnitsPageMode PageMode;

        /// <summary>
        /// Unfiltered source list: the search filter always reads from it, and only the
        /// administration-page message replaces it.
        /// </summary>
        public List<NVCAPIUnit> Units {get; private set;}
      
        public UnitsPage(UnitsPageMode pageMode, List<NVCAPIUnit> units)
        {
            PageMode = pageMode;
            Units = units;

            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            Visual = VisualMarker.Material;
            
            // An empty back title means pages pushed from here show a back button without this
            // page's title text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = AppResources.Units;

            ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "search.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(() => {
                        Search();
                    })
                });

            // Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so
            // Android gets a height of 0. It relies on HasUnevenRows on the next line to size rows
            // from their content instead.
            var rowHeight = Device.OnPlatform(100, 0, 100);
            var hasUnevenRows = Device.RuntimePlatform == Device.Android;
            var leadingColumnWidth = Device.RuntimePlatform == Device.Android ? 8 : 10;

            _unitListView = new NoEmptyRowsListView
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowHeight = rowHeight,
                HasUnevenRows = hasUnevenRows,
                ItemsSource = Units,
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Outer row layout: a small leading gap, the content grid in the star column,
                    // and a 10-unit column on the right for the indicator glyph.
                    var mainGrid = new Grid {
                        BackgroundColor = Color.Transparent,
                        Padding = 0,            
                        RowSpacing = 0,
                        ColumnSpacing = 0,            
                        ColumnDefinitions =
                        {                               
                            new ColumnDefinition { Width = new GridLength(leadingColumnWidth, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) },
                        },
                        RowDefinitions = 
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                        }
                    };

                    // Inner grid with a fixed 125-unit caption column and a value column, split
                    // into four equal rows for label, name, phone and e-mail.
                    var grid = new Grid {
                        BackgroundColor = Color.Transparent,
                        Padding = 0,            
                        RowSpacing = 0,
                        ColumnSpacing = 0,            
                        ColumnDefinitions =
                        {                               
                            new ColumnDefinition { Width = new GridLength(125, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        },
                        RowDefinitions = 
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                        }
                    };     

                    var labelLabel = new Label 
                    { 
                        Margin = new Thickness(0, 2, 0, 0),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        FontAttributes = FontAttributes.Bold,
                    };
                    // Binding paths are plain strings resolved against the NVCAPIUnit in the row,
                    // so a misspelled path shows empty text rather than failing.
                    labelLabel.SetBinding(Label.TextProperty, "Label");
                    grid.Children.Add(labelLabel, 0, 0);

                    var nameTitle = new Label {                     
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = string.Format("{0}:", AppResources.Name),
                    };
                    grid.Children.Add(nameTitle, 0, 1);

                    var nameValue = new Label 
                    { 
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey
                    };
                    nameValue.SetBinding(Label.TextProperty, "DriverName");
                    grid.Children.Add(nameValue, 1, 1);

                    var phoneNumberTitle = new Label {                    
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = string.Format("{0}:", AppResources.PhoneNumber)
                    };                
                    grid.Children.Add(phoneNumberTitle, 0, 2);

                    var phoneNumberValue = new Label
                    { 
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey,
                    };
                    phoneNumberValue.SetBinding(Label.TextProperty, "DriverPhone");
                    grid.Children.Add(phoneNumberValue, 1, 2);

                    var emailTitle = new Label {                    
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        Text = string.Format("{0}:", "E-mail")
                    };                
                    grid.Children.Add(emailTitle, 0, 3);

                    var emailValue = new Label
                    { 
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey,
                    };
                    emailValue.SetBinding(Label.TextProperty, "DriverEmail");
                    grid.Children.Add(emailValue, 1, 3);

                // Shows a glyph from the solid icon font as a per-row indicator in the rightmost
                // column of the outer grid.
                var stateImageLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,                
                    TextColor = WELNOLIOColors.DarkGrey,
                    FontFamily = FontAwesome.FontAwesomeFontFamilies.Solid,
                    Text = "\uf054",
                };

                mainGrid.Children.Add(stateImageLabel, 2, 0);

                // The content grid goes in the star column, so it takes whatever width the two
                // fixed columns leave.
                mainGrid.Children.Add(grid, 1, 0);

                return new ViewCell
                {
                    View = mainGrid
                };
                })
            };

            // Setting SelectedItem back to null raises ItemSelected again with no item, so the
            // null check below stops that second pass. Clearing the selection also lets the same
            // row be tapped again.
            _unitListView.ItemSelected += async (sender, e) => {

                if (_unitListView.SelectedItem == null)
                    return;

                var unit = (NVCAPIUnit) _unitListView.SelectedItem;

                switch(PageMode)
                {
                case UnitsPageMode.AlertAdmin:
                    // Selection is cleared only after the awaited navigation finishes, so the row
                    // stays highlighted while alert info loads.
                    await NavigateToAlertSettingsPage(unit);
                    _unitListView.SelectedItem = null;
                    break;
                
                case UnitsPageMode.MobileParking:
                    // The unit is sent before PopAsync, so subscribers receive it while this page
                    // is still on the navigation stack.
                    MessagingCenter.Send<UnitsPage, NVCAPIUnit>(this, "OnParkingUnitSelected", unit);
                    await Navigation.PopAsync();
                    _unitListView.SelectedItem = null;
                    break;

                case UnitsPageMode.Common:
                case UnitsPageMode.DataAdmin:
                    _unitListView.SelectedItem = null;
                    break;

                default:
                    // Guards against enum values added later without a matching case here.
                    throw new NotImplementedException("PageMode");
                }

            };
            
            _searchBar = new SearchBar
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.95),
                Placeholder = AppResources.UnitToFind,
                CancelButtonColor = WELNOLIOColors.DarkOrange,
            };

            // Empty text restores the full list. Other text keeps units whose Label contains it,
            // ignoring case, so typing "ab" keeps a unit labelled "Truck AB1". The Where query is
            // lazy and is evaluated when the list view enumerates it.
            _searchBar.TextChanged += (object sender, TextChangedEventArgs e) =>  {
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    _unitListView.ItemsSource = Units;
                }
                else
                {
                    _unitListView.ItemsSource = Units.Where(x => x.Label.ToLower().Contains(e.NewTextValue.ToLower()));
                } 
            };

            // Row 0 starts at zero height, which hides the search bar until Search gives the row
            // an Auto height.
            _pageGrid = new Grid {
                BackgroundColor = Color.Transparent,
                Padding = 0,            
                RowSpacing = 0,
                ColumnSpacing = 0,            
                RowDefinitions = 
                {
                    new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                }
            };
            _pageGrid.Children.Add(_searchBar, 0, 0);
            _pageGrid.Children.Add(_unitListView, 0, 1);

            Content = _pageGrid;

            // A null source filter means a message from any UnitAdministrationPage is handled. The
            // rebuilt list is sorted by LabelToShow and replaces ItemsSource directly, which drops
            // any active filter even if the search bar still holds text.
            MessagingCenter.Subscribe<UnitAdministrationPage> (this, "OnUnitAdministrationPageDisappearing", (sender) => {                
                Units = App.OnlineDataFetcher.OnlinePositions.Select(p => p.Unit).OrderBy(u => u.LabelToShow).ToList();
                _unitListView.ItemsSource = Units;
            }, null);
        }

        /// <summary>
        /// Toggles the search row by checking row 0's unit type. Any type other than Auto counts as
        /// hidden, so the row is shown and the bar focused. Otherwise the text is cleared first,
        /// which fires TextChanged and restores the full list, and then the row is collapsed and
        /// the bar unfocused.
        /// </summary>
        void Search()
        {
            try {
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
            } catch(Exception ex) {
            	// Failures are reported to App Center with the server and user name instead of
            	// being rethrown.
            	Crashes.TrackError(ex, new Dictionary<string, string>{{"Server", Helpers.Settings.ServerURLSettings}, {"UserName", Helpers.Settings.UserNameSettings}});
            }
        }

        /// <summary>
        /// Builds a fresh DataFetcher from the stored credentials, server URL and API key, then
        /// asks for alert info for the unit's id. A null or empty result returns without
        /// navigating, and only the first entry is opened.
        /// </summary>
        async Task NavigateToAlertSettingsPage(NVCAPIUnit unit) 
        {
            try {
                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                // Waits half a second with the loading overlay visible before the request starts.
                await Task.Delay(500);

                var dataFetcher = new DataFetcher(Helpers.Settings.UserNameSettings, Helpers.Settings.PasswordSettings, APIUtils.GetServerURL(Helpers.Settings.ServerURLSettings), APIUtils.GetAPIKey());
                var alertInfo = await dataFetcher.GetAlertInfoAsync(unit.UnitId);
                
                // The overlay is hidden here for the normal path. The finally block hides it
                // again, so an exception or an early return still leaves no overlay on screen.
                UserDialogs.Instance.HideLoading();

                if (alertInfo == null)
                    return;
                
                if (!alertInfo.Any())
                    return;

                var page = new AlertSettingsPage(alertInfo.First());
                await Navigation.PushAsync(page);
            }
            catch(Exception ex) 
            {
            	// Errors from the request or from navigation end here, so the caller's selection
            	// reset still runs afterwards.
            	Crashes.TrackError(ex, new Dictionary<string, string>{{"Server", Helpers.Settings.ServerURLSettings}, {"UserName", Helpers.Settings.UserNameSettings}});
            } 
            finally {
                UserDialogs.Instance.HideLoading();
            }
        }     

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance, including returning from a pushed page, records one event tagged
            // with the server, user name and current mode.
            Analytics.TrackEvent("UnitsPage", new Dictionary<string, string>{{"Server", Helpers.Settings.ServerURLSettings}, {"UserName", Helpers.Settings.UserNameSettings}, {"Mode", PageMode.ToString()}});
        }
	}
}
