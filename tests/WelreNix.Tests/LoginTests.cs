/*
 * Drives the login screen end to end through AppSession and checks three things: the rendered
 * screen text, what Settings keeps, and what the local server records. Each test opens its own
 * AppSession in a using block. Tests that need the server call StartServer before Start. LogIn and
 * Run send scripted user steps and return the screen as text. Besides a good login, the tests
 * cover refused logins, the password reminder, logout, and reopening the app after sleep.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WelreNix.Helpers;
using WelreNix.Pages;
using WelreNix.Server;
using Xamarin.Forms;
using Xunit;

namespace WelreNix.Tests
{
	public class LoginTests
	{
		const string Admin = "admin@example.com";

		/// <summary>
		/// Finds the server-side record of a user by user name; First throws when no user matches,
		/// which fails the calling test.
		/// </summary>
		static ServerUser User(AppSession app, string name)
		{
			return app.Server.Data.Users.First(u => u.User.UserName == name);
		}

		[Fact]
		public void LoginWithoutUserNameSaysItIsMissing()
		{
			using (var app = new AppSession())
			{
				app.Start();
				// No server is started here, so the message can only come from the page's own
				// check on the empty user name field.
				var screen = app.Run("tap " + AppResources.LoginText.ToUpper());

				Assert.Contains(AppResources.UserNameIsMissing, screen);
				Assert.False(Settings.LoggedInSettings);
			}
		}

		[Fact]
		public void LoginWithAGoodUserOpensTheMainPage()
		{
			using (var app = new AppSession())
			{
				var url = app.StartServer();
				app.Start();
				bool loggedIn = false;
				// Records whether LoginPage sent OnLoggedIn; the handler is removed in finally so
				// a failed assertion does not leave it registered on the shared MessagingCenter.
				MessagingCenter.Subscribe<LoginPage>(this, "OnLoggedIn", _ => loggedIn = true);
				try
				{
					var screen = app.LogIn(Admin, "admin123");

					Assert.Contains("NavCenter Plus [MainPageByMapCat]", screen);
					// The unit count is printed on its own indented line, so it must equal the
					// number of units the server holds.
					Assert.Contains("\n  " + app.Server.Data.Units.Count + "\n", screen);
					Assert.True(loggedIn);
				}
				finally
				{
					MessagingCenter.Unsubscribe<LoginPage>(this, "OnLoggedIn");
				}
				Assert.True(Settings.LoggedInSettings);
				// A good login stores user type 0, while a refused one leaves -1 (see
				// AssertRefused).
				Assert.Equal(0, Settings.UserTypeSettings);
				Assert.Equal(new[] { Admin, "admin123", url }, new[] { Settings.UserNameSettings, Settings.PasswordSettings, Settings.ServerURLSettings });
				// The device token saved on the phone must now be listed for this user on the
				// server.
				Assert.Contains(Settings.DeviceTokenSettings, User(app, Admin).DeviceTokens);
				Assert.Equal(app.Server.Data.Units.Count, App.OnlineDataFetcher.OnlinePositions.Count);
				Assert.True(App.OnlineDataFetcher.IsRunning);
				// After login the navigation stack holds only the main page, so back cannot return
				// to LoginPage.
				Assert.IsType<MainPageByMapCat>(Application.Current.MainPage.Navigation.NavigationStack.Single());
			}
		}

		[Fact]
		public void WrongPasswordRefusedUserTypeAndUnreachableServerAlertAndStayLoggedOut()
		{
			using (var app = new AppSession())
			{
				app.StartServer();
				app.Start();
				// Port 0 lets the OS choose a free port; stopping the listener at once leaves an
				// address that refuses connections, used as the unreachable server.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				var closed = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/velriza3";
				probe.Stop();

				AssertRefused(app, app.LogIn(Admin, "wrong"));
				AssertRefused(app, app.LogIn("driver", "driver123"));
				// The fields are filled step by step so that the private server field can point at
				// the closed port.
				AssertRefused(app, app.Run("type " + AppResources.UserName + " " + Admin, "type " + AppResources.Password + " admin123", "type " + AppResources.PrivateServer + " " + closed,
					"tap " + AppResources.LoginText.ToUpper()));
			}
		}

		/// <summary>
		/// Checks one refused attempt: an alert with an empty title, still on LoginPage, logged out
		/// with user type -1. It then answers yes to close the alert so the next attempt starts
		/// from the plain page.
		/// </summary>
		static void AssertRefused(AppSession app, string screen)
		{
			Assert.Contains("dialog alert:  | " + AppResources.LoginFailed, screen);
			Assert.Contains("[LoginPage]", screen);
			Assert.False(Settings.LoggedInSettings);
			Assert.Equal(-1, Settings.UserTypeSettings);
			app.Run("yes");
		}

		[Fact]
		public void PasswordReminderAsksTheServerForAnEmailUserAndAlertsOtherwise()
		{
			using (var app = new AppSession())
			{
				var url = app.StartServer();
				var log = new StringWriter();
				// The log is wrapped with TextWriter.Synchronized because the server may write to
				// it from its own threads while the test reads it.
				app.Server.Log = TextWriter.Synchronized(log);
				app.Start();

				// A user name that is not an email address is rejected on the phone; the log check
				// below shows that no pwdreminder request reached the server.
				var screen = app.Run("type " + AppResources.UserName + " driver", "tap " + AppResources.PasswordReminder.ToUpper());
				Assert.Contains("dialog alert:  | " + AppResources.PwdReminderUserNameInvalidMustBeEmail, screen);
				Assert.DoesNotContain("pwdreminder", log.ToString());

				// yes closes the earlier alert; the server URL is typed so that the reminder goes
				// to the test server.
				screen = app.Run("yes", "type " + AppResources.UserName + " " + Admin, "type " + AppResources.PrivateServer + " " + url,
					"tap " + AppResources.PasswordReminder.ToUpper());
				Assert.Contains("* toast: " + AppResources.PwdReminderSent, screen);
				Assert.Contains("GET pwdreminder -> 200", log.ToString());
				Assert.Contains("password reminder sent to " + Admin, log.ToString());
			}
		}

		[Fact]
		public void LogOutDeletesThePushTokenStopsTheTimerAndClearsTheLogin()
		{
			using (var app = new AppSession())
			{
				app.StartServer();
				app.Start();
				app.LogIn(Admin, "admin123");
				var token = Settings.DeviceTokenSettings;

				var screen = app.Run("tap " + AppResources.Logout);

				Assert.Contains("[LoginPage]", screen);
				Assert.IsType<LoginPage>(Application.Current.MainPage.Navigation.NavigationStack.Single());
				// The token captured before logout must be gone from this user's list on the
				// server.
				Assert.DoesNotContain(token, User(app, Admin).DeviceTokens);
				Assert.False(App.OnlineDataFetcher.IsRunning);
				// Logout empties the cached online positions and the stored credentials.
				Assert.Equal(new[] { "", "", "" }, new[] { Settings.OnlinePositionsSettings, Settings.UserNameSettings, Settings.PasswordSettings });
				Assert.False(Settings.LoggedInSettings);
			}
		}

		[Fact]
		public void RestartAfterLoggingInOpensTheMainPage()
		{
			using (var app = new AppSession())
			{
				app.StartServer();
				app.Start();
				app.LogIn(Admin, "admin123");
				// SendSleep runs on the host loop so that the lifecycle event arrives on the UI
				// thread; the second Start then reopens the app from the stored settings.
				app.Host.Loop.Send(_ => Application.Current.SendSleep(), null);

				var screen = app.Start();

				Assert.Contains("NavCenter Plus [MainPageByMapCat]", screen);
				Assert.Contains("marker \"ABC-123", screen);
				Assert.True(App.OnlineDataFetcher.IsRunning);
			}
		}
	}
}
