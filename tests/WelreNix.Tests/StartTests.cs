/*
 * Tests that start the program through an AppSession, then check the text it renders as the
 * screen, the kept Settings and the Android services reached through DependencyService. Each test
 * builds its own session in a using block, so it is disposed at the end. A test writes Settings
 * before Start when it needs the logged-in path. It calls StartServer before Start or LogIn when a
 * server must answer.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Firebase.Iid;
using WelreNix.DependencyServices;
using WelreNix.Extensions;
using WelreNix.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WelreNix.Tests
{
	// The program's start from MainActivity, as the example host starts it, and the Android head's services.
	public class StartTests
	{
		[Fact]
		public void StartShowsTheLoginPageWhenNotLoggedIn()
		{
			using (var app = new AppSession())
			{
				var screen = app.Start();

				Assert.Contains("[LoginPage]", screen);
				Assert.Contains("image: navcenter_logo.png", screen);
				Assert.Contains("entry \"" + AppResources.UserName + "\"", screen);
				Assert.Contains("entry \"" + AppResources.Password + "\"", screen);
				Assert.Contains("entry \"" + AppResources.PrivateServer + "\"", screen);
				Assert.Contains("[" + AppResources.LoginText.ToUpper() + "]", screen);
				Assert.Contains("[" + AppResources.PasswordReminder.ToUpper() + "]", screen);
			}
		}

		[Fact]
		public void StartShowsTheMainPageWhenTheKeptSettingsSayLoggedIn()
		{
			using (var app = new AppSession())
			{
				// These values are set before Start because the start reads them to choose the
				// main page over the login page. The server address comes from StartServer.
				Settings.ServerURLSettings = app.StartServer();
				Settings.UserNameSettings = "dispatcher";
				Settings.PasswordSettings = "disp123";
				Settings.LoggedInSettings = true;

				var screen = app.Start();

				Assert.Contains("NavCenter Plus [MainPageByMapCat]", screen);
				Assert.True(App.OnlineDataFetcher.IsRunning);
			}
		}

		[Fact]
		public void ToToastShowsItsTextAsAnAndroidToast()
		{
			using (var app = new AppSession())
			{
				app.Start();
				// The toast call is sent through the host loop rather than made on the test
				// thread.
				app.Host.Loop.Send(_ => "Saved.".ToToast(ToastNotificationType.Success), null);

				Assert.Contains("* toast: Saved.", app.Run("show"));
				Task<bool> shown = null;
				// Notify's task is captured inside the loop call and then awaited for at most one
				// second, so the test fails instead of hanging.
				app.Host.Loop.Send(_ => shown = DependencyService.Get<IToastNotifier>().Notify(ToastNotificationType.Info, "", "Done.", TimeSpan.FromSeconds(2)), null);
				Assert.True(shown.Wait(1000) && shown.Result);
			}
		}

		[Fact]
		public void LocalizeGivesTheDeviceCultureToTranslateExtension()
		{
			using (var app = new AppSession())
			{
				app.Start();
				var culture = CultureInfo.CurrentCulture;
				// The culture is changed inside try, so the finally block restores it even when an
				// assertion fails.
				CultureInfo.CurrentCulture = new CultureInfo("hu-HU");
				try
				{
					var translate = new TranslateExtension { Text = "LoginText" };

					// Reads the private ci field by reflection to check that the extension took
					// the culture current at construction.
					Assert.Equal("hu-HU", ((CultureInfo)typeof(TranslateExtension).GetField("ci", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(translate)).Name);
					Assert.Equal(AppResources.LoginText, translate.ProvideValue(null));
					CultureInfo.CurrentCulture = new CultureInfo("sr-Latn-RS");
					// The .NET culture change is expected to reach Java's default locale, with
					// "sr-Latn-RS" showing as "sr_RS_#Latn".
					Assert.Equal("sr_RS_#Latn", Java.Util.Locale.Default.ToString());
					Assert.Equal("sr-Latn-RS", DependencyService.Get<ILocalize>().GetCurrentCultureInfo().Name);
				}
				finally
				{
					CultureInfo.CurrentCulture = culture;
				}
			}
		}

		[Fact]
		public void FirebaseTokenEndsInTheDeviceTokenSetting()
		{
			using (var app = new AppSession())
			{
				app.Start();

				// Checking for a non-empty value first keeps the equality below from passing when
				// both tokens are empty.
				Assert.NotEqual(string.Empty, Settings.DeviceTokenSettings);
				Assert.Equal(FirebaseInstanceId.Instance.Token, Settings.DeviceTokenSettings);
			}
		}

		[Fact]
		public void StartCreatesTheNotificationChannel()
		{
			using (var app = new AppSession())
			{
				Assert.Contains("* notification channel: welnolio_plus_channel (FCM Notifications)", app.Start());
			}
		}

		[Fact]
		public void BackOnTheMainPageMovesTheTaskBack()
		{
			using (var app = new AppSession())
			{
				app.StartServer();
				app.Start();
				app.LogIn("admin@example.com", "admin123");

				// The screen still shows MainPageByMapCat afterwards, so back moves the task
				// rather than leaving the page.
				var screen = app.Run("back");

				Assert.Contains("* activity: task moved to back", screen);
				Assert.Contains("[MainPageByMapCat]", screen);
			}
		}

		[Fact]
		public void CarrierGivesTheNetworkOperator()
		{
			using (var app = new AppSession())
			{
				app.Start();
				var network = DependencyService.Get<IMobileNetworkInfo>();
				// Before any operator is set, Carrier is expected to give "0".
				Assert.Equal("0", network.Carrier());

				AndroidSystem.NetworkOperator = "21601";

				Assert.Equal("21601", network.Carrier());
			}
		}

		[Fact]
		public void NoCrashViewsGetTheirRenderersAttachedWhenShown()
		{
			using (var app = new AppSession())
			{
				app.StartServer();
				app.Start();
				app.LogIn("admin@example.com", "admin123");

				Assert.Contains("NoCrashNControlRenderer for CommandButton, attached", app.Run("renderers"));
				// The label renderer is only expected after tapping Positions, which shows the
				// view that uses it.
				app.Run("tap " + AppResources.Positions);
				Assert.Contains("NoCrashLabelRenderer for NoCrashLabel, attached", app.Run("renderers"));
			}
		}
	}
}
