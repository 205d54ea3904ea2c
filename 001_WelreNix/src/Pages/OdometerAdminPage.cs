/*
 * Lets a user record and browse odometer readings for one unit. OdometerAdminPage builds a form
 * with date, time and value inputs. On each appearance it fetches the unit's readings through a
 * DataFetcher built from stored settings, caches them in _odometerValues, and shows the latest
 * reading before the chosen moment. Save validates the entry, sends the value with the combined
 * date and time, then refetches and refreshes that label. The toolbar item passes the same cached
 * readings to OdometerValuesPage, which lists each reading's date and value.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.Style;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace WelreNix.Pages
{
    public class OdometerAdminPage : ContentPage
    {
        private DatePicker _datePicker;
        private TimePicker _timePicker;
        private Entry _valueEntry;
        private Label _lastOdometerValueLabel;
        /// <summary>
        /// Stays null when the constructor receives null, because the constructor then returns
        /// before assigning it.
        /// </summary>
        private NVCAPIUnit _unit;
        /// <summary>
        /// Cached readings, null until the first fetch succeeds; the label update, the save handler
        /// and the toolbar list all read this one field.
        /// </summary>
        private NVCAPIOdometerValues _odometerValues;

        public OdometerAdminPage(NVCAPIUnit unit)
        {
            // Page chrome is set before the null check, so it applies even when no unit is given.
            On<iOS>().SetUseSafeArea(true);
            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            // With a null unit the page keeps no title, toolbar item or content.
            if (unit == null)
            {
                return;
            }
            _unit = unit;
            // The title is the unit label, a space, then the lowercased resource text.
            Title = _unit.Label + " " + AppResources.Odometer.ToLower();

            Padding = new Thickness(0);

            // Opens the list from the cached values without fetching again.
            ToolbarItems.Add(new ToolbarItem
            {
                Text = AppResources.OdometerValues,
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () => await ShowOdometerList())
            });

            #region labels and buttons

            // The star row takes the form fields and the auto row holds the Save button beneath
            // them.
            var rootGrid = new Grid
            {
                RowDefinitions = {
					new RowDefinition {Height = new GridLength (1, GridUnitType.Star) },
					new RowDefinition {Height = new GridLength (1, GridUnitType.Auto) }
				},
                Padding = new Thickness(10),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowSpacing = 0,
                ColumnSpacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var dateLabel = new Label
            {
                Text = AppResources.Date,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            _datePicker = new DatePicker()
            {
                Date = DateTime.Now
            };

            var timeLable = new Label
            {
                Text = AppResources.Time,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            // Starts at the current hour, minute and second; at save time it is added to the
            // picked date.
            _timePicker = new TimePicker
            {
                Time = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second)
            };

            var odometerValueLabel = new Label
            {
                Text = AppResources.OdometerValue,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            _valueEntry = new Entry
            {
                Placeholder = AppResources.OdometerValue,
                Keyboard = Keyboard.Numeric
            };
            // Attaches the platform effect registered under this name to the value entry.
            _valueEntry.Effects.Add(Effect.Resolve("KeyboardEffects.KeyboardDoneEffect"));

            var lastValueLabel = new Label
            {
                Text = AppResources.LastValue + ":",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = WELNOLIOColors.DarkGrey,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.None
            };
            // Shows "-" until a reading before the chosen moment is found.
            _lastOdometerValueLabel = new Label
            {
                Text = "-",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = WELNOLIOColors.DarkGrey,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.None
            };

            var saveButton = new Button
            {
                Text = AppResources.Save.ToUpper(),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White
            };

            // Flow: validate, show loading, send the value, refetch readings, refresh the label,
            // clear the entry, confirm.
            saveButton.Clicked += async (sender, e) =>
            {
                try
                {
                    // Item1 tells whether the input passed and Item2 carries the message to show
                    // when it did not.
                    var check = CheckInputs();
                    if (!check.Item1)
                    {
                        await UserDialogs.Instance.AlertAsync(check.Item2);
                        return;
                    }
                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);
                    // Keeps the loading indicator up for one second before the server is
                    // contacted.
                    await Task.Delay(1000);
                    // A new fetcher is built from the stored user name, password, server URL and
                    // API key on every save.
                    var dataFetcher = new DataFetcher(
                        Settings.UserNameSettings,
                        Settings.PasswordSettings,
                        APIUtils.GetServerURL(Settings.ServerURLSettings),
                        APIUtils.GetAPIKey());
                    // The reading's timestamp is the picked date plus the picked time of day.
                    var date = _datePicker.Date.Add(_timePicker.Time);
                    // Parse cannot fail here, because CheckInputs has already parsed the same text
                    // with the same culture.
                    var putResult = await dataFetcher.PutOdometerValueAsync(_unit.UnitId, double.Parse(_valueEntry.Text), date);
                    // A false reply is shown as an unsuccessful save together with the message
                    // that the odometer must be greater.
                    if (putResult == false)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful + ".\r\n" + AppResources.OdometerMusBeGreater + ".");
                        return;
                    }
                    // Refetching makes the last-value label include the reading just saved.
                    _odometerValues = await GetOdometerValues();
                    UpdateLastOdometerValueUI();
                    _valueEntry.Text = string.Empty;
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.OdometerValueSaved);
                }
                catch (Exception ex)
                {
                    // Failures are reported to crash tracking with the server and user name before
                    // the message is shown.
                    Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"Server", Settings.ServerURLSettings },
                        {"UserName", Settings.UserNameSettings }
                    });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful + "\r\n" + ex.Message);
                }
                finally
                {
                    // Runs on every path, including the early return for invalid input where no
                    // loading was shown, so HideLoading may be called twice.
                    UserDialogs.Instance.HideLoading();
                }
            };

            #endregion labels and buttons

            var topStackLayout = new StackLayout
            {
                Children = {
					dateLabel,
					_datePicker,
					timeLable,
                    _timePicker,
					odometerValueLabel,
					_valueEntry,
                    lastValueLabel,
                    _lastOdometerValueLabel
				}
            };

            rootGrid.Children.Add(topStackLayout, 0, 0);
            rootGrid.Children.Add(saveButton, 0, 1);

            var scrollView = new ScrollView
            {
                Content = rootGrid
            };

            Content = scrollView;
        }

        /// <summary>
        /// Exceptions are caught inside this async void method. It runs again on every return to
        /// the page, such as coming back from the list, so the readings are refetched each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The null-conditional access lets the event be tracked even when no unit was
                // given.
                Analytics.TrackEvent("OdometerAdminPage", new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Server", Settings.ServerURLSettings },
                    {"UserName", Settings.UserNameSettings },
                    {"Unit", _unit?.Label }
                });
                _odometerValues = await GetOdometerValues();
                UpdateLastOdometerValueUI();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Server", Settings.ServerURLSettings },
                    {"UserName", Settings.UserNameSettings }
                });
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Only the fetch paths call this method, so changing the pickers alone does not update the
        /// label.
        /// </summary>
        private void UpdateLastOdometerValueUI()
        {
            if (_odometerValues != null)
            {
                // Adding one second makes a reading at exactly the chosen second count. For
                // example, a chosen time of 08:30:00 gives a cutoff of 08:30:01, so a reading at
                // 08:30:00 is included and one at 08:30:01 is not.
                var date = _datePicker.Date.Add(_timePicker.Time).AddSeconds(1);
                // LastOrDefault takes the last match in the order Values yields them, and gives
                // null when none is earlier than the cutoff.
                var lastValue =
                    _odometerValues.Values.Where(o => o.Date < date)
                        .LastOrDefault();
                // Rounds to one decimal with the default midpoint-to-even rule, so 12345.67 is
                // shown as "12345.7 km" followed by the reading's date in brackets.
                _lastOdometerValueLabel.Text = (lastValue == null) ? "-" : $"{Math.Round(lastValue.Value, 1)} km [{lastValue.Date.ToString()}]";
            }
            else
            {
                _lastOdometerValueLabel.Text = "-";
            }
        }

        private async Task<NVCAPIOdometerValues> GetOdometerValues()
        {
            var dataFetcher = new DataFetcher(
                    Settings.UserNameSettings,
                    Settings.PasswordSettings,
                    APIUtils.GetServerURL(Settings.ServerURLSettings),
                    APIUtils.GetAPIKey());

            // The window runs from ten years before now to one day after now.
            return await dataFetcher.GetOdometerValuesAsync(DateTime.Now.AddYears(-10), DateTime.Now.AddDays(1), _unit.UnitId);
        }

        /// <summary>
        /// Checks in order: empty text reports missing, unparsable text reports invalid, and a
        /// negative number reports invalid. For example "-5" is rejected while "0" is accepted with
        /// an empty message.
        /// </summary>
        private Tuple<bool, string> CheckInputs()
        {
            if (String.IsNullOrEmpty(_valueEntry.Text))
            {
                return new Tuple<bool, string>(false, AppResources.OdometerValueMissing);
            }
            else if (!double.TryParse(_valueEntry.Text, out var doubleValue))
            {
                return new Tuple<bool, string>(false, AppResources.OdometerValueInvalid);
            }
            else if (double.Parse(_valueEntry.Text) < 0)
            {
                return new Tuple<bool, string>(false, AppResources.OdometerValueInvalid);
            }
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// A null cache and an empty list get the same alert, and the ?? guards against a null
        /// resource string.
        /// </summary>
        private async Task ShowOdometerList()
        {
            if (_odometerValues == null)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoOdometerValues ?? "");
                return;
            }
            if (!_odometerValues.Values.Any())
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoOdometerValues ?? "");
                return;
            }
            // The page receives the same cached object, not a fresh fetch.
            await Navigation.PushAsync(new OdometerValuesPage(_odometerValues));
            return;
        }
    }

    /// <summary>
    /// Read-only list of readings that shows one row per entry in the given object's Values.
    /// </summary>
    public class OdometerValuesPage : ContentPage
    {
        private NVCAPIOdometerValues _odometerValues;
        private CustomViews.NoEmptyRowsListView _odometerListView;

        public OdometerValuesPage(NVCAPIOdometerValues odometerValues)
        {
            On<iOS>().SetUseSafeArea(true);
            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            // A null argument leaves the page with no title or content.
            if (odometerValues == null)
            {
                return;
            }
            _odometerValues = odometerValues;
            // The title uses the unit carried inside the readings object, not a separately passed
            // unit.
            Title = _odometerValues.Unit.Label + " " + AppResources.Odometer.ToLower();

            // The three arguments are for iOS, Android and Windows Phone, so rows are 100 high on
            // iOS and Windows Phone and 0 on Android, where uneven rows let each row size itself.
            var rowHeight = Device.OnPlatform<int>(100, 0, 100);
            var hasUnevenRows = Device.RuntimePlatform == Device.Android;
            // The leading and trailing columns hold no views and only act as spacing around the
            // two star columns.
            var leadingColumnWidth = (Device.RuntimePlatform == Device.Android) ? 8 : 10;

            _odometerListView = new CustomViews.NoEmptyRowsListView()
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                ItemsSource = _odometerValues.Values,
                RowHeight = rowHeight,
                SeparatorVisibility = SeparatorVisibility.Default,
                HasUnevenRows = hasUnevenRows,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cellGrid = new Grid()
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = new Thickness(0),
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        ColumnDefinitions = {
                            new ColumnDefinition {Width = leadingColumnWidth},
                            new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star) },
                            new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star) },
                            new ColumnDefinition {Width = 40},
                        },
                        RowDefinitions = {
						            new RowDefinition {Height = new GridLength (1, GridUnitType.Star) }
        					    }
                    };

                    var dateLabel = new Label()
                    {
                        Margin = new Thickness(0, 2, 0, 0),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        FontAttributes = FontAttributes.Bold
                    };
                    // Binds by property name to each item's Date and shows it with its default
                    // string form.
                    dateLabel.SetBinding(Label.TextProperty, "Date");
                    cellGrid.Children.Add(dateLabel, 1, 0);

                    var valueLabel = new Label()
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    };
                    // The value is shown unrounded and without a unit, unlike the last-value label
                    // on the admin page.
                    valueLabel.SetBinding(Label.TextProperty, "Value");
                    cellGrid.Children.Add(valueLabel, 2, 0);

                    return new ViewCell { View = cellGrid };
                })
            };
            Content = _odometerListView;
        }
    }
}
