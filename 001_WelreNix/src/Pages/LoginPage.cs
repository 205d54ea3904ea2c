/*
 * Signs a user in against a chosen server and, on success, stores the login state and moves on to
 * the main page. The login button copies the three entries into Settings, checks that user name
 * and password are filled, then authenticates, and it accepts only user types 0, 1 and 3. Every
 * failure path sets LoggedInSettings to false and UserTypeSettings to -1 and logs an analytics
 * event. A second button asks the server to send a password reminder for the entered user name.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.DependencyServices;
using WelreNix.Extensions;
using WelreNix.Helpers;
using WelreNix.Style;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace WelreNix.Pages
{
	public class LoginPage : ContentPage
	{
		public LoginPage()
		{
			On<iOS>().SetUseSafeArea(true);
			Visual = VisualMarker.Material;
			NavigationPage.SetBackButtonTitle(this, string.Empty);
			NavigationPage.SetHasNavigationBar(this, false);

			var grid = new Grid
			{
				Padding = new Thickness(10),
				BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
				RowSpacing = 0,
				ColumnSpacing = 1,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = {
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
				}
			};			

			_userEntry = new Entry { Placeholder = AppResources.UserName, Keyboard = Keyboard.Email };
			_passwordEntry = new Entry { Placeholder = AppResources.Password, Keyboard = Keyboard.Create(KeyboardFlags.None), IsPassword = true };
			// Only the server field is prefilled from the stored setting, and user name and
			// password start empty.
			_serverEntry = new Entry { Placeholder = AppResources.PrivateServer, Keyboard = Keyboard.Url, Text = Settings.ServerURLSettings };			

			var loginButton = new Button
			{
				Text = AppResources.LoginText.ToUpper(),
				FontAttributes = FontAttributes.Bold,
				BackgroundColor = WELNOLIOColors.DarkOrange,
				TextColor = Color.White
			};

			loginButton.Clicked += async (sender, e) =>
			{
				// This runs before validation, so whatever was typed is stored in Settings even
				// when the checks or the login fail.
				UpdateSettings();

				var inputResp = CheckInputs();

				if (!inputResp.Item1)
				{
					await UserDialogs.Instance.AlertAsync(inputResp.Item2);
					return;
				}

				try
				{
					UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);

					// The fetcher is built from the entry texts, which are the values just written
					// to Settings.
					var df = new DataFetcher(_userEntry.Text, _passwordEntry.Text, APIUtils.GetServerURL(_serverEntry.Text), APIUtils.GetAPIKey());
					var user = await df.AuthenticateUserAsync();

					// A null user means the server did not accept the credentials.
					if (user == null)
					{
						UserDialogs.Instance.HideLoading();
						Settings.LoggedInSettings = false;
						Settings.UserTypeSettings = -1;
						Analytics.TrackEvent("Login failed, incorrect pwd", new System.Collections.Generic.Dictionary<string, string> {
							{ "Server", _serverEntry.Text },
							{ "UserName", _userEntry.Text }
						});
						await UserDialogs.Instance.AlertAsync(AppResources.LoginFailed);
						return;
					}
					else
					{
						//Account allowed to use this app						
						if (user.UserType != 0 && user.UserType != 1 && user.UserType != 3)
						{
							// This branch is reached for any user type other than 0, 1 or 3, for
							// example 2. The login is refused with the same alert as wrong
							// credentials.
							UserDialogs.Instance.HideLoading();
							Settings.LoggedInSettings = false;
							Settings.UserTypeSettings = -1;
							Analytics.TrackEvent("Login failed, incorrect user type", new System.Collections.Generic.Dictionary<string, string> {
							{ "Server", _serverEntry.Text },
							{ "UserName", _userEntry.Text },
							{ "UserType", user.UserType.ToString() }
						});
							await UserDialogs.Instance.AlertAsync(AppResources.LoginFailed);
							return;
						}
					}

					Analytics.TrackEvent("Login succeeded", new System.Collections.Generic.Dictionary<string, string> {
							{ "Server", _serverEntry.Text },
							{ "UserName", _userEntry.Text }
						});
					Settings.LoggedInSettings = true;
					Settings.UserTypeSettings = user.UserType;

					// The device token is sent for push notifications only when a non-empty token
					// is stored.
					if (Settings.DeviceTokenSettings != string.Empty)
					{
						await df.PutPushNotificationDeviceAsync(Settings.DeviceTokenSettings);
					}

					// Online positions are loaded before navigating, so the next pages, including
					// the driver editor that looks units up in them, have data.
					await App.OnlineDataFetcher.FetchOnlinePositionsAsync();

					await Task.Delay(1000);

					// Notifies MessagingCenter subscribers of "OnLoggedIn", with this page as the
					// sender.
					MessagingCenter.Send(this, "OnLoggedIn");

					// Android gets MainPageByMapCat and other platforms get MainPage, and the
					// loading mask is hidden before the push.
					if (Device.RuntimePlatform == Device.Android)
					{
						UserDialogs.Instance.HideLoading();
						await Navigation.PushAsync(new MainPageByMapCat(), true);
					}
					else
					{
						UserDialogs.Instance.HideLoading();
						await Navigation.PushAsync(new MainPage(), true);
					}

					// The login page is removed after the push, so Back on the main page does not
					// return here.
					Navigation.RemovePage(this);
				}
				catch (InvalidOperationException ex)
				{
					// An InvalidOperationException is shown as an invalid server address. The
					// specific catch blocks must stay above the general Exception one.
					UserDialogs.Instance.HideLoading();
					Settings.LoggedInSettings = false;
					Settings.UserTypeSettings = -1;
					Analytics.TrackEvent("Login failed by invalid operation", new System.Collections.Generic.Dictionary<string, string> {
							{ "Server", _serverEntry.Text },
							{ "UserName", _userEntry.Text },
							{ "Message", ex.Message },
							{ "InnerException message", ex.InnerException!=null ? ex.InnerException.Message : "No innerexception" }
						});
					await UserDialogs.Instance.AlertAsync(AppResources.InvalidServerUrl);
					return;
				}
				catch (HttpRequestException ex)
				{
					// An HttpRequestException shows the generic login-failed alert, not its own
					// message.
					UserDialogs.Instance.HideLoading();
					Settings.LoggedInSettings = false;
					Settings.UserTypeSettings = -1;
					Analytics.TrackEvent("Login failed by httprequestexception", new System.Collections.Generic.Dictionary<string, string> {
							{ "Server", _serverEntry.Text },
							{ "UserName", _userEntry.Text },
							{ "Message", ex.Message },
							{ "InnerException message", ex.InnerException!=null ? ex.InnerException.Message : "No innerexception" }
						});
					await UserDialogs.Instance.AlertAsync(AppResources.LoginFailed);
					return;
				}
				catch (Exception ex)
				{
					UserDialogs.Instance.HideLoading();
					Settings.LoggedInSettings = false;
					Settings.UserTypeSettings = -1;
					Analytics.TrackEvent("Login failed by exception", new System.Collections.Generic.Dictionary<string, string> {
							{ "Server", _serverEntry.Text },
							{ "UserName", _userEntry.Text },
							{ "Message", ex.Message },
							{ "InnerException message", ex.InnerException!=null ? ex.InnerException.Message : "No innerexception" }
						});
					// Any other exception shows its raw message to the user.
					await UserDialogs.Instance.AlertAsync(ex.Message);
					return;
				}
				finally
				{
					// This runs on every path, including the early returns above, so the mask
					// never stays visible.
					UserDialogs.Instance.HideLoading();
				}
			};

			var resetPasswordButton = new Button
			{
				Text = AppResources.PasswordReminder.ToUpper(),
				FontAttributes = FontAttributes.None,
				BackgroundColor = Color.Transparent,
				TextColor = WELNOLIOColors.DarkGrey,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
				HorizontalOptions = LayoutOptions.End,
				Visual = VisualMarker.Default
			};

			resetPasswordButton.Clicked += async (sender, e) =>
			{
				// A reminder is requested only when the user name is a valid e-mail address.
				// Otherwise the user is told so and nothing is sent.
				try
				{
					//Email address?
					if (!NavCenterCore.Utils.RegExp.CheckEmailAddress(_userEntry.Text))
					{
						await UserDialogs.Instance.AlertAsync(AppResources.PwdReminderUserNameInvalidMustBeEmail);
						return;
					}

					// Uses the entry texts directly, because Settings are written only by the
					// login button.
					var df = new DataFetcher(_userEntry.Text, _passwordEntry.Text, APIUtils.GetServerURL(_serverEntry.Text), APIUtils.GetAPIKey());
					var success = await df.PasswordReminder(_userEntry.Text);

					if (success)
						AppResources.PwdReminderSent.ToToast(ToastNotificationType.Success);
					else
						AppResources.PwdReminderSendFailed.ToToast(ToastNotificationType.Error);
				}
				catch (Exception ex)
				{
					// The error report uses the stored Settings, which can differ from the entries
					// if they were edited after the last login attempt.
					Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {
						{ "Server", Settings.ServerURLSettings },
						{ "UserName", Settings.UserNameSettings }
					});

					await UserDialogs.Instance.AlertAsync(AppResources.PwdReminderSendFailed);
				}
			};

			var image = new Image
			{
				Source = "navcenter_logo.png",
				HeightRequest = 100,
				Margin = new Thickness(40, 20, 40, 10)
			};

			var stackLayout = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				Children =
				{
					image,
					_userEntry,
					_passwordEntry,
					_serverEntry,
					loginButton,
					resetPasswordButton
				}
			};

			grid.Children.Add(stackLayout, 0, 0);			

			var scrollView = new ScrollView
			{
				Content = grid
			};			

			Content = scrollView;
		}

		/// <summary>
		/// Returns (true, empty) when both user name and password have text. Otherwise it returns
		/// false with the message for the first missing field, and the server field is never
		/// checked.
		/// </summary>
		private Tuple<bool, string> CheckInputs()
		{
			if (string.IsNullOrEmpty(_userEntry.Text) )
				return new Tuple<bool, string>(false, AppResources.UserNameIsMissing);
			else if (string.IsNullOrEmpty(_passwordEntry.Text) )
				return new Tuple<bool, string>(false, AppResources.PasswordIsMissing);

			return new Tuple<bool, string>(true, string.Empty);
		}

		private void UpdateSettings()
		{
			Settings.UserNameSettings = _userEntry.Text;
			Settings.PasswordSettings = _passwordEntry.Text;
			Settings.ServerURLSettings = _serverEntry.Text;		
		}


		private Entry _userEntry;
		private Entry _passwordEntry;
		private Entry _serverEntry;
	}
}
