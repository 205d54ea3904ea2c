/*
 * Tests for unit administration that drive a logged-in app session with scripted commands and
 * check the screen text that each Run returns. Most tests open unit ABC-123 (id 101) from the
 * Positions list, act on a page, and then read app.Server.Data to see what the app stored on the
 * local server. Some tests change that data between steps so that the server refuses the next
 * call. One test points the static Settings.ServerURLSettings at a throwaway listener and sets it
 * back in a finally block. In every retry loop, "yes" dismisses the previous dialog before the
 * next input.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WelreNix.Helpers;
using WelreNix.Server;
using Xunit;

namespace WelreNix.Tests
{
	// Unit administration and settings: odometer, blocking, driver, password, settings and about pages.
	public class AdminTests
	{
		const string Open = "tap {f054} @ ABC-123";
		const int AbcId = 101;

		/// <summary>
		/// Looks the unit up in the server's live data on each call, so it reflects what the app
		/// last wrote; once the unit has been removed from Units, First throws.
		/// </summary>
		static ServerUnit Abc(AppSession app)
		{
			return app.Server.Data.Units.First(u => u.Unit.UnitId == AbcId);
		}

		/// <summary>
		/// Opens ABC-123's details from Positions and runs the given commands after that, all in
		/// one Run call, returning what that call gives.
		/// </summary>
		static string Details(AppSession app, params string[] then)
		{
			return app.Run(new[] { "tap Positions", Open }.Concat(then).ToArray());
		}

		/// <summary>
		/// The form in which these tests look for a dialog message in the screen text; for example,
		/// Dialog("Saved") is "| Saved &lt;".
		/// </summary>
		static string Dialog(string message)
		{
			return "| " + message + " <";
		}

		[Fact]
		public void OdometerSaveChecksTheInputAndTheServerWantsAGreaterValue()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = Details(app, "tap " + AppResources.Odometer);
				Assert.Contains("[OdometerAdminPage]", screen);
				Assert.Contains("411800 km", screen);

				var save = "tap " + AppResources.Save.ToUpper();
				// Saving with an empty field gives the missing-value dialog, and "abc" and "-5"
				// each give the invalid-value dialog.
				Assert.Contains(Dialog(AppResources.OdometerValueMissing), app.Run(save));
				foreach (var bad in new[] { "abc", "-5" })
					Assert.Contains(Dialog(AppResources.OdometerValueInvalid), app.Run("yes", "type " + AppResources.OdometerValue + " " + bad, save));

				// The server already holds 410000 and 411800. 411000 is below 411800, so the
				// server refuses it and the count stays 2.
				screen = app.Run("yes", "type " + AppResources.OdometerValue + " 411000", save);
				Assert.Contains(AppResources.OdometerMusBeGreater, screen);
				Assert.Equal(2, Abc(app).OdometerValues.Count);

				// 412500 is above 411800, so it is saved, shown as the new reading, and appended
				// as the last value on the server.
				screen = app.Run("yes", "type " + AppResources.OdometerValue + " 412500", save);
				Assert.Contains(Dialog(AppResources.OdometerValueSaved), screen);
				Assert.Contains("412500 km [", screen);
				Assert.Equal(412500, Abc(app).OdometerValues.Last().Value);
			}
		}

		[Fact]
		public void OdometerToolbarItemListsTheValuesOrSaysThereAreNone()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = Details(app, "tap " + AppResources.Odometer, "tap " + AppResources.OdometerValues);
				Assert.Contains("[OdometerValuesPage]", screen);
				Assert.Contains("410000", screen);
				Assert.Contains("411800", screen);

				// The server's list is emptied before the values page is reopened. The two backs
				// leave the values page and the admin page. With no values, the app stays on the
				// admin page and shows the no-values dialog.
				Abc(app).OdometerValues.Clear();
				screen = app.Run("back", "back", "tap " + AppResources.Odometer, "tap " + AppResources.OdometerValues);
				Assert.Contains("[OdometerAdminPage]", screen);
				Assert.Contains(Dialog(AppResources.NoOdometerValues), screen);
			}
		}

		[Fact]
		public void BlockAndUnblockPutTheStateOnTheServer()
		{
			using (var app = AppSession.LoggedIn())
			{
				// Block is reached through the details toolbar menu. A success leaves BlockState 1
				// on the server, and Unblock, after the dialog is dismissed, sets it back to 0.
				var screen = Details(app, "tap ic_more_vert_white.png", "pick " + AppResources.BlockUnit, "tap " + AppResources.Block);
				Assert.Contains("[BlockUnitPage]", screen);
				Assert.Contains(Dialog(AppResources.CompletedSuccessfully), screen);
				Assert.Equal(1, Abc(app).BlockState);

				Assert.Contains(Dialog(AppResources.CompletedSuccessfully), app.Run("yes", "tap " + AppResources.Unblock));
				Assert.Equal(0, Abc(app).BlockState);
			}
		}

		[Fact]
		public void BlockFailuresOfTheServerGiveTheirMessages()
		{
			using (var app = AppSession.LoggedIn())
			{
				var block = "tap " + AppResources.Block;
				Details(app, "tap ic_more_vert_white.png", "pick " + AppResources.BlockUnit);
				// Each failure is set up on the server between taps. First the unit loses its
				// blocking function, then it is removed from the server entirely, which gives the
				// not-found message.
				Abc(app).Blockable = false;
				Assert.Contains(Dialog(AppResources.FailedByUnitNoBlockingFunctionality), app.Run(block));
				app.Server.Data.Units.Remove(Abc(app));
				Assert.Contains(Dialog(AppResources.UnitNotFound), app.Run("yes", block));
			}
			// A second session as dispatcher: this user sees no driver edit button, is refused
			// blocking, and the server's BlockState stays 0.
			using (var app = AppSession.LoggedIn("dispatcher", "disp123"))
			{
				var screen = Details(app);
				Assert.DoesNotContain(AppResources.DriverEdit, screen);
				screen = app.Run("tap ic_more_vert_white.png", "pick " + AppResources.BlockUnit, "tap " + AppResources.Block);
				Assert.Contains(Dialog(AppResources.FailedByNoRightToBlockUnit), screen);
				Assert.Equal(0, Abc(app).BlockState);
			}
		}

		[Fact]
		public void BlockAnswersTheServerReplacementNeverGivesHaveTheirMessages()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "tap ic_more_vert_white.png", "pick " + AppResources.BlockUnit);
				// Each pair is a raw block answer and the message expected for it. The local
				// server never returns -1, -2 or 7, so Answering's listener serves each one.
				foreach (var answer in new[] { Tuple.Create(-1, AppResources.FailedBySMSSending), Tuple.Create(-2, AppResources.FailedBySMSFeatureIsMissing), Tuple.Create(7, AppResources.FailedByUnspecifiedError) })
				{
					var listener = Answering(answer.Item1);
					try
					{
						Assert.Contains(Dialog(answer.Item2), app.Run("tap " + AppResources.Block));
					}
					finally
					{
						// Settings.ServerURLSettings is static and shared, so the app points back
						// at the real server even when the assertion fails; the following "yes"
						// then dismisses the dialog.
						Settings.ServerURLSettings = app.Server.BaseAddress;
						listener.Close();
					}
					app.Run("yes");
				}
			}
		}

		// A loopback listener answering every call with the given number; the app's server setting points at it.
		static HttpListener Answering(int answer)
		{
			// Port 0 lets the OS pick a free loopback port; the probe is stopped so that
			// HttpListener can then bind that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/velriza3/";
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			// The XML that DataContractSerializer writes for a bare int, returned whatever
			// endpoint or query the app sent.
			var body = Encoding.UTF8.GetBytes($"<int xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">{answer}</int>");
			Task.Run(async () =>
			{
				// Closing the listener makes GetContextAsync throw, which ends the loop; the empty
				// catch ends the task without an error.
				try
				{
					while (true)
					{
						var context = await listener.GetContextAsync();
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				}
				catch (Exception)
				{
				}
			});
			// The trailing slash is trimmed so the setting has the same form as
			// app.Server.BaseAddress, which ends in "/velriza3".
			Settings.ServerURLSettings = url.TrimEnd('/');
			return listener;
		}

		[Fact]
		public void EditDriverAssignsTheChosenDriverOnTheServer()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = Details(app, "tap " + AppResources.DriverEdit);
				// The combo text shows the current driver followed by all drivers in braces;
				// picking another driver shows that driver's contact details.
				Assert.Contains("combo: Kovács Péter {Kovács Péter, Nagy Anna, Szabó László, Tóth Eszter}", screen);
				Assert.Contains("+36201234567", screen);

				screen = app.Run("pick Tóth Eszter");
				Assert.Contains("eszter.toth@example.com", screen);
				Assert.Contains("* toast: " + AppResources.Saved, app.Run("tap " + AppResources.Save.ToUpper()));
				// Saving writes the chosen driver's id to the unit on the server; the test expects
				// 4 for Tóth Eszter.
				Assert.Equal(4, Abc(app).Unit.DriverId);
			}
		}

		[Fact]
		public void EditDriverOfAUnitWithoutDriverNameShowsNoError()
		{
			// The before callback clears the unit's driver name on the server, and the edit page
			// must then open with no "crash:" line in the screen text.
			using (var app = AppSession.LoggedIn(before: a => Abc(a).Unit.DriverName = null))
			{
				Assert.DoesNotContain("crash:", Details(app, "tap " + AppResources.DriverEdit));
			}
		}

		[Fact]
		public void EditDriverWithoutSelectionSendsNothing()
		{
			// With DriverId 0, no driver is selected, shown as an empty combo text before the
			// brace; saving reports failure and the server keeps 0.
			using (var app = AppSession.LoggedIn(before: a => Abc(a).Unit.DriverId = 0))
			{
				var screen = Details(app, "tap " + AppResources.DriverEdit);
				Assert.Contains("combo:  {", screen);
				Assert.Contains(Dialog(AppResources.SaveUnsuccesful), app.Run("tap " + AppResources.Save.ToUpper()));
				Assert.Equal(0, Abc(app).Unit.DriverId);
			}
		}

		[Fact]
		public void NewDriverIsCheckedThenCreatedForTheUnit()
		{
			using (var app = AppSession.LoggedIn())
			{
				var save = "tap " + AppResources.Save.ToUpper();
				// The add button opens the new-driver form. Each save reports one problem, in
				// turn: missing name, missing phone, invalid phone, then invalid email.
				var screen = Details(app, "tap " + AppResources.DriverEdit, "tap add.png", save);
				Assert.Contains("[UnitNewDriverPage]", screen);
				Assert.Contains(Dialog(AppResources.DriverNameIsMissing), screen);
				Assert.Contains(Dialog(AppResources.DriverPhoneIsMissing), app.Run("yes", "type " + AppResources.Name + " Kiss Béla", save));
				Assert.Contains(Dialog(AppResources.PhoneNumberNotValid), app.Run("yes", "type " + AppResources.PhoneNumber + " abc", save));
				Assert.Contains(Dialog(AppResources.EmailNotValid), app.Run("yes", "type " + AppResources.PhoneNumber + " +36209876543", "type Email nope", save));

				// A valid email completes the form: the server gains exactly one driver with that
				// name, the unit gets that driver's Id, and back shows the driver selected in the
				// combo.
				screen = app.Run("yes", "type Email bela.kiss@example.com", save);
				Assert.Contains("* toast: " + AppResources.Saved, screen);
				var driver = app.Server.Data.Drivers.Single(d => d.Name == "Kiss Béla");
				Assert.Equal("bela.kiss@example.com", driver.Email);
				Assert.Equal(driver.Id, Abc(app).Unit.DriverId);
				Assert.Contains("combo: Kiss Béla {", app.Run("back"));
			}
		}

		[Fact]
		public void ChangePasswordChecksEveryInput()
		{
			using (var app = AppSession.LoggedIn())
			{
				var save = "tap " + AppResources.SaveNewPassword.ToUpper();
				app.Run("tap " + AppResources.Settings, "tap " + AppResources.ChangePassword.ToUpper());
				// Each case gives the current password, the new password, the repeated new
				// password and the expected dialog. For example, the fourth case enters a matching
				// seven-character pair, so only the wrong current password can fail.
				var cases = new[]
				{
					Tuple.Create("", "", "", AppResources.CurrentPasswordIsMissing),
					Tuple.Create("x", "", "", AppResources.NewPasswordIsMissing),
					Tuple.Create("x", "y", "", AppResources.NewPasswordAgainIsMissing),
					Tuple.Create("wrong", "secret1", "secret1", AppResources.CurrentPasswordNotSamePassword),
					Tuple.Create("admin123", "short", "short", AppResources.PasswordLengthNotEnough),
					Tuple.Create("admin123", "secret1", "secret2", AppResources.NewPasswordNotSameNewPasswordAgain),
					Tuple.Create("admin123", "admin123", "admin123", AppResources.NewPwdSameAsCurrent),
				};
				foreach (var c in cases)
				{
					var screen = app.Run("type " + AppResources.CurrentPassword + " " + c.Item1, "type " + AppResources.NewPassword + " " + c.Item2,
						"type " + AppResources.NewPasswordAgain + " " + c.Item3, save);
					Assert.Contains(Dialog(c.Item4), screen);
					app.Run("yes");
				}
				// No case got through to the server: the first user's password is still admin123.
				Assert.Equal("admin123", app.Server.Data.Users[0].Password);
			}
		}

		[Fact]
		public void ChangedPasswordIsKeptByServerAndSettings()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = app.Run("tap " + AppResources.Settings, "tap " + AppResources.ChangePassword.ToUpper(),
					"type " + AppResources.CurrentPassword + " admin123", "type " + AppResources.NewPassword + " secret99",
					"type " + AppResources.NewPasswordAgain + " secret99", "tap " + AppResources.SaveNewPassword.ToUpper());
				Assert.Contains(Dialog(AppResources.PasswordChanged), screen);
				// The new password is kept in Settings and on the server. The later logins show
				// this: the old password no longer reaches the main page, and the new one does.
				Assert.Equal("secret99", Settings.PasswordSettings);

				app.Run("yes", "back", "back", "tap " + AppResources.Logout);
				Assert.DoesNotContain("[MainPageByMapCat]", app.LogIn("admin@example.com", "admin123"));
				// Dismisses the failed login's dialog before logging in again.
				app.Run("yes");
				Assert.Contains("[MainPageByMapCat]", app.LogIn("admin@example.com", "secret99"));
			}
		}

		[Fact]
		public void SettingsKeepTheSwitchesShowTheUserAndOpenTheirPages()
		{
			using (var app = AppSession.LoggedIn())
			{
				// The zoom switch's starting value is read first, so the assertion holds either
				// way; OrderByUnitLabel is expected to start off, because one toggle turns it on.
				var zoom = Settings.IntelligentZoomSettings;
				var screen = app.Run("tap " + AppResources.Settings, "toggle " + AppResources.IntelligentZoom, "toggle " + AppResources.OrderByUnitLabel);
				Assert.Contains(app.Server.BaseAddress, screen);
				Assert.Contains("admin@example.com", screen);
				Assert.Equal(!zoom, Settings.IntelligentZoomSettings);
				Assert.True(Settings.OrderByUnitLabelSettings);
				// Reopening Settings shows the switch still on. Each button then opens its own
				// page, and back returns to Settings before the next one.
				Assert.Contains("  " + AppResources.OrderByUnitLabel + "\nswitch: on", app.Run("back", "tap " + AppResources.Settings));

				Assert.Contains("[ChangePasswordPage]", app.Run("tap " + AppResources.ChangePassword.ToUpper()));
				Assert.Contains("[UnitsPage]", app.Run("back", "tap " + AppResources.Alerts.ToUpper()));
				Assert.Contains("[DrivingLogSettingsPage]", app.Run("back", "tap " + AppResources.DrivingLog.ToUpper()));
				Assert.Contains("[AboutPage]", app.Run("back", "tap " + AppResources.About.ToUpper()));
			}
		}

		[Fact]
		public void AboutOpensTheSiteAndCallsOrMailsSupportAfterConfirmation()
		{
			using (var app = AppSession.LoggedIn())
			{
				var menu = "tap ic_more_vert_white.png";
				var screen = app.Run("tap " + AppResources.Settings, "tap " + AppResources.About.ToUpper(), "tap WEB");
				Assert.Contains("* browser: http://www.velriza.hu", screen);

				// Phone and email both ask for confirmation first: "yes" opens the tel: or mailto:
				// link with the configured support value, and "no" opens nothing.
				Assert.Contains(Dialog(AppResources.SurePhoneCall), app.Run(menu, "pick " + AppResources.SupportPhone));
				Assert.Contains("* open: tel:" + Settings.SupportPhone, app.Run("yes"));
				Assert.DoesNotContain("* open:", app.Run(menu, "pick " + AppResources.SupportEmail, "no"));
				Assert.Contains("* open: mailto:" + Settings.SupportEmail, app.Run(menu, "pick " + AppResources.SupportEmail, "yes"));
			}
		}
	}
}
