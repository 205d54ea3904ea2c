/*
 * Lets the signed-in user change their password. Three masked entries collect the current
 * password, the new password and its repetition. The save button checks them with CheckInputs,
 * then sends the trimmed new password through DataFetcher.PutChangePasswordAsync.
 * Settings.PasswordSettings is replaced only after the server reports success, so the credentials
 * used by later DataFetcher instances follow the server. Validation and server failures appear as
 * alerts, and analytics events record page views, failures and successes.
 */
using System;
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.Style;
using Acr.UserDialogs;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace WelreNix.Pages
{
    public class ChangePasswordPage : ContentPage
    {
        #region Private memmbers

        /// <summary>
        /// Kept as fields because CheckInputs and the save handler read their text after the
        /// constructor has finished.
        /// </summary>
        private Entry _currentPasswordEntry;
        private Entry _newPasswordEntry;
        private Entry _newPasswordAgainEntry;
        #endregion

        #region Constructor

        public ChangePasswordPage()
        {
            On<iOS>().SetUseSafeArea(true);

            this.Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = AppResources.ChangePassword;

            Padding = new Thickness(0);

            // The star row holds the entries and the auto row keeps the save button at the bottom;
            // the grid is later wrapped in a vertical ScrollView so it can scroll when taller than
            // the screen.
            var content = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowSpacing = 0,
                ColumnSpacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) }
                }
            };

            var container = new StackLayout
            {
                Children =
                {
                    (_currentPasswordEntry = new Entry
                        {
                            Placeholder = AppResources.CurrentPassword,
                            Keyboard = Keyboard.Create(KeyboardFlags.None),
                            IsPassword = true
                        }),
                    (_newPasswordEntry = new Entry
                        {
                            Placeholder = AppResources.NewPassword,
                            Keyboard = Keyboard.Create(KeyboardFlags.None),
                            IsPassword = true
                        }),
                    (_newPasswordAgainEntry = new Entry
                        {
                            Placeholder = AppResources.NewPasswordAgain,
                            Keyboard = Keyboard.Create(KeyboardFlags.None),
                            IsPassword = true
                        })
                }
            };

            content.Children.Add(container, 0, 0);

            var saveButton = new Button
            {
                Text = AppResources.SaveNewPassword.ToUpper(),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White
            };

            saveButton.Clicked += async (sender, e) =>
            {
                // Item1 is the verdict and Item2 the message; on failure the message is alerted
                // and no request is sent.
                var inputsValid = CheckInputs();

                if (!inputsValid.Item1)
                {
                    await UserDialogs.Instance.AlertAsync(inputsValid.Item2);
                    return;
                }

                try
                {
                    UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Clear);
                    await Task.Delay(1000);

                    // The fetcher is built with the still-stored current password, which
                    // authenticates the change request; the new password is sent trimmed.
                    var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings,  
                                                      APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
                    var result = await dataFetcher.PutChangePasswordAsync(_newPasswordEntry.Text.Trim());

                    // A false result leaves the stored password unchanged and shows the generic
                    // failure alert.
                    if (!result)
                    {
                        UserDialogs.Instance.HideLoading();
                        Analytics.TrackEvent("Change pwd failed", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings }  });
                        await UserDialogs.Instance.AlertAsync(AppResources.ChangePwdFailed);
                        return;
                    }

                    // Stored trimmed, exactly as sent, so the trimmed current-password comparison
                    // in CheckInputs matches the next time the user changes it.
                    Settings.PasswordSettings = _newPasswordEntry.Text.Trim();
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.PasswordChanged);
                    Analytics.TrackEvent("Password changed", new Dictionary<string, string> { { "UserName", Settings.UserNameSettings } });
                }
                catch (Exception ex)
                {
                    // Exceptions are logged as an analytics event carrying the message rather than
                    // sent to Crashes, and the user sees the same alert as for a false result.
                    Analytics.TrackEvent("Change pwd failed", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings }, { "Message", ex.Message }  });
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.ChangePwdFailed);
                }
                finally
                {
                    // Dismisses the overlay on every path, including the early return after a
                    // false result.
                    UserDialogs.Instance.HideLoading();
                }
            };
            content.Children.Add(saveButton, 0, 1);

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = content
            };

            base.Content = scrollView;
        }

        #endregion

        #region Overrides    
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackEvent("ChangePasswordPage", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Runs the checks in order and returns the first failure, so only one message is shown.
        /// Example: stored "secret1", current " secret1 ", new "abc12", repeated "abc12": all three
        /// entries are filled, the trimmed current matches, and the length check then fails with
        /// PasswordLengthNotEnough.
        /// </summary>
        private Tuple<bool, string> CheckInputs()
        {
            // The missing checks look at the untrimmed text, so whitespace-only input gets past
            // them and is caught by the trim-based checks below.
            if (string.IsNullOrEmpty(_currentPasswordEntry.Text))
            {
                return new Tuple<bool, string>(false, AppResources.CurrentPasswordIsMissing);
            }

            if (string.IsNullOrEmpty(_newPasswordEntry.Text))
            {
                return new Tuple<bool, string>(false, AppResources.NewPasswordIsMissing);
            }

            if (string.IsNullOrEmpty(_newPasswordAgainEntry.Text))
            {
                return new Tuple<bool, string>(false, AppResources.NewPasswordAgainIsMissing);
            }

            if (_currentPasswordEntry.Text.Trim() != Settings.PasswordSettings)
            {
                return new Tuple<bool, string>(false, AppResources.CurrentPasswordNotSamePassword);
            }

            // Length counts after trimming: "  abc12  " counts 5 and is rejected.
            if (_newPasswordEntry.Text.Trim().Length < 6)
            {
                return new Tuple<bool, string>(false, AppResources.PasswordLengthNotEnough);
            }

            if (_newPasswordEntry.Text.Trim() != _newPasswordAgainEntry.Text.Trim())
            {
                return new Tuple<bool, string>(false, AppResources.NewPasswordNotSameNewPasswordAgain);
            }

            // Rejects a new password equal to the stored one, which would otherwise send a request
            // that changes nothing.
            if (_newPasswordEntry.Text.Trim() == Settings.PasswordSettings)
            {
                return new Tuple<bool, string>(false, AppResources.NewPwdSameAsCurrent);
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        #endregion
    }
}
