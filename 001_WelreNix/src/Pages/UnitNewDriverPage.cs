/*
 * Builds a form for adding a driver to one unit, with name, phone and email entries above a save
 * button. Pressing save runs CheckInputs, and only when that passes does it send the values
 * through a newly built DataFetcher that uses the stored user name, password and server address.
 * Around that call the shared App.OnlineDataFetcher is stopped, asked to fetch positions again and
 * then restarted, while a loading overlay stays up. Errors are sent to Crashes and shown in an
 * alert, and OnAppearing logs a page-view event naming the unit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelreNix.Style;
using WelreNix.API;
using Acr.UserDialogs;
using NavCenterCore.Utils;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.Extensions;
using WelreNix.Helpers;

namespace WelreNix.Pages
{
    /// <summary>
    /// Unit New Driver Page
    /// </summary>
    public class UnitNewDriverPage : ContentPage
    {
        #region Private variables

        /// <summary>
        /// The unit the driver is added to. It stays null when the constructor gets null, which
        /// OnAppearing allows for through _unit?.Label.
        /// </summary>
        private NVCAPIUnit _unit;
        private Entry _driverNameEntry;
        private Entry _driverPhoneEntry;
        private Entry _driverEmailEntry;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public UnitNewDriverPage(NVCAPIUnit unit)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            Visual = VisualMarker.Material;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            // With a null unit the constructor stops here, so the page has no title and no
            // content, though the navigation bar settings above still apply.
            if (unit == null)
                return;

            _unit = unit;

            // The unit label is followed by the lower-cased resource text, so a unit labelled "Van
            // 3" and a resource "New Driver" would give "Van 3 new driver".
            Title = _unit.Label + " " + AppResources.NewDriver.ToLower();
            Padding = new Thickness(0);

            // Row 0 takes all spare height for the entry stack, and row 1 is only as tall as the
            // save button, which keeps the button at the bottom.
            Grid mainGrid = new Grid {
                Padding = new Thickness(10),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.90),
                RowSpacing = 0,
                ColumnSpacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) }
                }
            };

            _driverNameEntry = new Entry
            {
                Placeholder = AppResources.Name,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
            };

            _driverPhoneEntry = new Entry
            {
                Placeholder = AppResources.PhoneNumber,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
            };

            _driverEmailEntry = new Entry
            {
                Placeholder = "Email",
                Keyboard = Keyboard.Create(KeyboardFlags.None),
            };

            StackLayout vlStack = new StackLayout
            {
                Children =
                {
                    _driverNameEntry,
                    _driverPhoneEntry,
                    _driverEmailEntry
                }
            };

            mainGrid.Children.Add(vlStack, 0, 0);

            Button saveButton = new Button
            {
                Text = AppResources.Save.ToUpper(),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White,
            };

            saveButton.Clicked += async (sender, e) =>
            {
                try
                {
                    // Item1 says whether the form is valid and Item2 holds the first failing
                    // message. The finally block still runs after this return, so Start and
                    // HideLoading are called here too.
                    var inputs = CheckInputs();
                    if (!inputs.Item1)
                    {
                        await UserDialogs.Instance.AlertAsync(inputs.Item2);
                        return;
                    }

                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                    // The shared fetcher is halted before the one-second pause and the save, and
                    // it is restarted only after new positions have been fetched.
                    App.OnlineDataFetcher.Stop();
                    await Task.Delay(1000);

                    // A separate DataFetcher is built from the saved credentials and server
                    // setting for this one request.
                    var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());

                    // The entry texts are passed as they are, and the last two arguments are
                    // always empty strings. The bool result is checked only after the shared
                    // fetcher has restarted and the overlay is hidden.
                    var putRes = await dataFetcher.PutNewDriverToUnitAsync(_unit.UnitId, _driverNameEntry.Text, _driverPhoneEntry.Text, _driverEmailEntry.Text, "", "");

                    await App.OnlineDataFetcher.FetchOnlinePositionsAsync();
                    App.OnlineDataFetcher.Start();
                    UserDialogs.Instance.HideLoading();

                    if (!putRes)
                        await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful);
                    else
                        AppResources.Saved.ToToast(DependencyServices.ToastNotificationType.Success);
                }
                catch (Exception ex)
                {
                    // The error is logged with the server and user name as properties, and the
                    // overlay is hidden before the alert shows the exception message.
                    Crashes.TrackError(ex, new Dictionary<string, string> {
                        {"Server", Settings.ServerURLSettings },
                        {"UserName", Settings.UserNameSettings }
                    });

                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful + "\r\n" + ex.Message);
                }
                finally
                {
                    // This block runs on success, on failure and on the early validation return,
                    // so every exit path starts the shared fetcher and hides the overlay.
                    App.OnlineDataFetcher.Start();
                    UserDialogs.Instance.HideLoading();
                }
            };

            mainGrid.Children.Add(saveButton, 0, 1);
            Content = mainGrid;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Check inputs of the page.
        /// </summary>
        private Tuple<bool, string> CheckInputs()
        {
            // The checks run in order and return the first failure: name, then phone presence,
            // then phone format, then email. For example, name "Ann" with an empty phone returns
            // DriverPhoneIsMissing, and the email is never looked at.
            if (string.IsNullOrEmpty(_driverNameEntry.Text))
                return new Tuple<bool, string>(false, AppResources.DriverNameIsMissing);

            if (string.IsNullOrEmpty(_driverPhoneEntry.Text))
                return new Tuple<bool, string>(false, AppResources.DriverPhoneIsMissing);

            if (!RegExp.CheckTelephoneNumber(_driverPhoneEntry.Text))
                return new Tuple<bool, string>(false, AppResources.PhoneNumberNotValid);

            // Email is optional, and only a non-empty value is matched against the email pattern.
            if (!string.IsNullOrEmpty(_driverEmailEntry.Text))
                if (!RegExp.CheckEmailAddress(_driverEmailEntry.Text))
                    return new Tuple<bool, string>(false, AppResources.EmailNotValid);

            return new Tuple<bool, string>(true, string.Empty);
        }

        #endregion

        /// <summary>
        /// On appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Unit property uses _unit?.Label, so a page built with a null unit still logs the
            // event, with a null value.
            Analytics.TrackEvent("UnitNewDriverPage", new Dictionary<string, string> {
                { "Server", Settings.ServerURLSettings },
                { "UserName", Settings.UserNameSettings },
                { "Unit", _unit?.Label }
            });
        }
    }
}
