/*
 * Drives the alert screens end to end through an AppSession. Each test starts the local server
 * replacement and the app, logs in, and sends text commands such as tap, type, toggle, pull and
 * back. It then asserts on the screen text that Run returns for the last command. Tests also edit
 * app.Server.Data to seed server state, or read it back to check what the app sent. Two tests
 * switch Device.RuntimePlatform to iOS and restore Android in a finally block, because that
 * setting is static and would otherwise carry into later tests.
 */
using System;
using System.Linq;
using WelreNix.API;
using WelreNix.Server;
using Xamarin.Forms;
using Xunit;

namespace WelreNix.Tests
{
	// Alerts: current alerts (AlertsPage), the alert on the map (AlertMapPageByMapCat, iOS AlertMapPage), alert settings (AlertSettingsPage).
	public class AlertTests
	{
		/// <summary>
		/// The tests treat these as the unit ids of ABC-123 and DEF-456. The alert added with AbcId
		/// carries an ABC-123 message, and toggles on ABC-123's page are read back through AbcId.
		/// </summary>
		const int AbcId = 101;
		const int DefId = 102;

		/// <summary>
		/// First throws when no unit has the id, so a wrong id fails the test at the lookup rather
		/// than later on a null.
		/// </summary>
		static ServerUnit Unit(AppSession app, int id)
		{
			return app.Server.Data.Units.First(u => u.Unit.UnitId == id);
		}

		static string Alerts(AppSession app)
		{
			return app.Run("tap " + AppResources.Alerts);
		}

		// Settings > ALERTS > the unit's row (UnitsPage in AlertAdmin mode).
		static string SettingsOf(AppSession app, string label)
		{
			// The settings row is matched by the upper-cased Alerts text. The returned screen is
			// the chosen unit's alert settings page.
			return app.Run("tap " + AppResources.Settings, "tap " + AppResources.Alerts.ToUpper(), "tap " + label);
		}

		static string Switch(string text, bool on)
		{
			// Builds the rendered form of a switch cell, so one assertion checks the label and its
			// state together. For example, Switch("Speed", true) gives "switch Speed: on".
			return "switch " + text + ": " + (on ? "on" : "off");
		}

		[Fact]
		public void AlertsButtonListsTheCurrentAlertsNewestFirst()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = Alerts(app);

				Assert.Contains("[AlertsPage]", screen);
				// The server's alerts are sorted newest first, which is the order the rows are
				// expected to appear on screen.
				var alerts = app.Server.Data.SmartAlerts.OrderByDescending(a => a.Date_Time).ToList();
				// Each row is a date line and a message line, both indented two spaces. Carriage
				// returns are stripped so the "\n" match also works with CRLF output. IndexOf
				// gives -1 for a row that is absent.
				var rows = alerts.Select(a => screen.Replace("\r", "").IndexOf("  " + a.DateWithDayString + "\n  " + a.Message + "\n")).ToList();
				Assert.Equal(5, rows.Count);
				Assert.DoesNotContain(-1, rows);
				// Ascending positions mean the screen order equals the newest-first order. For
				// example, positions [80, 120] pass, while [120, 80] fail because the second alert
				// would appear first.
				Assert.Equal(rows.OrderBy(i => i), rows);
			}
		}

		[Fact]
		public void AlertsButtonWithoutAlertsSaysThereAreNone()
		{
			using (var app = AppSession.LoggedIn())
			{
				// With an empty server list, the tap stays on the main map page and shows the
				// no-alerts text instead of opening AlertsPage.
				app.Server.Data.SmartAlerts.Clear();

				var screen = Alerts(app);

				Assert.Contains("[MainPageByMapCat]", screen);
				Assert.Contains(AppResources.NoCurrentSmartAlerts, screen);
			}
		}

		[Fact]
		public void SearchFiltersAlertsByMessage()
		{
			using (var app = AppSession.LoggedIn())
			{
				// The search bar stays hidden until search.png is tapped.
				Assert.DoesNotContain("search \"", Alerts(app));
				var screen = app.Run("tap search.png", "type " + AppResources.AlertToFind + " def");

				Assert.Contains("DEF-456: alarm", screen);
				Assert.DoesNotContain("ABC-123", screen);
				// Typing an empty filter brings every row back.
				Assert.Contains("ABC-123: ignition on", app.Run("type " + AppResources.AlertToFind + " "));
			}
		}

		[Fact]
		public void PullToRefreshAsksTheServerAgainAndSaysWhenThereAreNone()
		{
			using (var app = AppSession.LoggedIn())
			{
				Alerts(app);
				// The alert is added after the page has loaded, so it can only appear if pull
				// fetches from the server again.
				app.Server.Data.SmartAlerts.Add(new NVCAPISmartAlertLog { SmartAlertlog_id = 9, Unit_id = AbcId, Date_Time = DateTime.Now, Message = "ABC-123: towing", Lat = 47.5, Lon = 19.0 });

				Assert.Contains("ABC-123: towing", app.Run("pull"));

				// The second pull gets no alerts. The page then shows a toast and keeps the rows
				// it already had, as the assertion on the towing row shows.
				app.Server.Data.SmartAlerts.Clear();
				var screen = app.Run("pull");

				Assert.Contains("* toast: " + AppResources.NoCurrentSmartAlerts, screen);
				Assert.Contains("ABC-123: towing", screen);
			}
		}

		[Fact]
		public void RowTapOpensTheAlertOnTheMapWithItsMarker()
		{
			using (var app = AppSession.LoggedIn())
			{
				Alerts(app);
				var screen = app.Run("tap DEF-456: alarm");

				Assert.Contains("== DEF-456 " + AppResources.Alert.ToLower() + " [AlertMapPageByMapCat]", screen);
				// The coordinates line joins latitude and longitude with "; ".
				Assert.Contains("  DEF-456: alarm\n  " + AppResources.Coordinates + ":\n  47.507; 19.025", screen.Replace("\r", ""));
				Assert.Contains("camera 47.507,19.025 zoom 14", screen);
				// The marker has an empty title. The icon resource number is compared as it
				// stands.
				Assert.Contains("marker \"\" at 47.507,19.025 icon resource 2131165509", screen);
			}
		}

		[Fact]
		public void AlertMapButtonsNavigateShareAndCallOrMailAfterConfirmation()
		{
			using (var app = AppSession.LoggedIn())
			{
				Alerts(app);
				app.Run("tap DEF-456: alarm");

				Assert.Contains("* external map: DEF-456: alarm (47.507, 19.025)", app.Run("tap " + AppResources.Navigation));
				Assert.Contains("* share: NavCenter | DEF-456: alarm | https://www.openstreetmap.org/?mlat=47.507&mlon=19.025", app.Run("tap " + AppResources.Share));
				// Calling and mailing both ask for confirmation first. Answering "no" opens
				// nothing, so the call is tapped again before "yes".
				Assert.Contains(AppResources.SurePhoneCall, app.Run("tap " + AppResources.CallDriver));
				Assert.DoesNotContain("tel:", app.Run("no"));
				app.Run("tap " + AppResources.CallDriver);
				Assert.Contains("* open: tel:+36301234567", app.Run("yes"));
				Assert.Contains(AppResources.SureWriteEmail, app.Run("tap " + AppResources.MailDriver));
				Assert.Contains("* open: mailto:anna.nagy@example.com", app.Run("yes"));
			}
		}

		[Fact]
		public void CallAndMailCheckTheDriversPhoneAndAddress()
		{
			// The session is built by hand so the driver's phone and email can be changed between
			// StartServer and Start, before the app loads the units.
			using (var app = new AppSession())
			{
				app.StartServer();
				Unit(app, DefId).Unit.DriverPhone = "12ab";
				Unit(app, DefId).Unit.DriverEmail = "anna";
				app.Start();
				app.LogIn("admin@example.com", "admin123");
				Alerts(app);
				app.Run("tap DEF-456: alarm");

				Assert.Contains(AppResources.PhoneNumberNotValid, app.Run("tap " + AppResources.CallDriver));
				// "yes" dismisses the validation alert so the next tap reaches the page.
				app.Run("yes");
				Assert.Contains(AppResources.EmailNotValid, app.Run("tap " + AppResources.MailDriver));
				// The HA-SKY alert's unit is expected to have neither a driver phone nor an email.
				app.Run("yes", "back", "tap HA-SKY: accu");
				Assert.Contains(AppResources.DriverPhoneIsMissing, app.Run("tap " + AppResources.CallDriver));
				app.Run("yes");
				var screen = app.Run("tap " + AppResources.MailDriver);

				Assert.Contains(AppResources.EmailNotDefined, screen);
				Assert.DoesNotContain("* open:", screen);
			}
		}

		[Fact]
		public void OniOSRowTapOpensAlertMapPageWithThePinAndCallsWithoutConfirmation()
		{
			using (var app = AppSession.LoggedIn())
			{
				Alerts(app);
				// The platform is switched after AlertsPage is open, so only the row tap takes the
				// iOS path.
				Device.RuntimePlatform = Device.iOS;
				try
				{
					var screen = app.Run("tap ABC-123: ignition on");

					Assert.Contains("== ABC-123 " + AppResources.Alert.ToLower() + " [AlertMapPage]", screen);
					// The iOS page positions the map with a region, where Android uses a camera
					// with a zoom.
					Assert.Contains("region 47.4813,19.147", screen);
					var alert = app.Server.Data.SmartAlerts.First(a => a.Message == "ABC-123: ignition on");
					Assert.Contains("pin \"ABC-123 " + AppResources.Alert.ToLower() + "\" at 47.4813,19.147: " + alert.DateWithDayString, screen);
					// On iOS the call opens at once, with no confirmation dialog.
					Assert.Contains("* open: tel:+36201234567", app.Run("tap " + AppResources.CallDriver));
				}
				finally
				{
					Device.RuntimePlatform = Device.Android;
				}
			}
		}

		[Fact]
		public void SettingsAlertsListsUnitsAndShowsTheServersAlertStates()
		{
			using (var app = AppSession.LoggedIn())
			{
				var units = app.Run("tap " + AppResources.Settings, "tap " + AppResources.Alerts.ToUpper(), "tap search.png", "type " + AppResources.UnitToFind + " abc");
				Assert.Contains("[UnitsPage]", units);
				Assert.DoesNotContain("DEF-456", units);

				var screen = app.Run("tap ABC-123");

				Assert.Contains("== ABC-123 " + AppResources.Alerts.ToLower() + " [AlertSettingsPage]", screen);
				// These are the states the copied server data holds for ABC-123, including a speed
				// limit of 90 km/h.
				foreach (var cell in new[] { Switch(AppResources.IgnitionOn, true), Switch(AppResources.IgnitionOff, false), Switch(AppResources.BorderCrossing, true),
					Switch(AppResources.DoorOpen, true), Switch(AppResources.Crash, true), Switch(AppResources.Speed, true), "entry \"km/h\": 90" })
					Assert.Contains(cell, screen);
			}
		}

		[Fact]
		public void CellsFollowTheVehicleAndDeviceType()
		{
			using (var app = AppSession.LoggedIn())
			{
				// ABC-123's page has the Jamming and MobileParking cells. DEF-456's page has Alarm
				// but lacks Jamming and ExcessiveIdling, so the cell set depends on the unit.
				var can = SettingsOf(app, "ABC-123");
				app.Run("back");
				var plain = app.Run("tap DEF-456");

				Assert.Contains(AppResources.Jamming, can);
				Assert.Contains(AppResources.MobileParking, can);
				Assert.Contains(Switch(AppResources.MobileParking, false), plain);
				Assert.Contains(Switch(AppResources.Alarm, false), plain);
				Assert.DoesNotContain(AppResources.Jamming, plain);
				Assert.DoesNotContain(AppResources.ExcessiveIdling, plain);
			}
		}

		[Fact]
		public void DetailsPageAlertsButtonOpensTheUnitsAlertSettings()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Run("tap DEF-456");
				var screen = app.Run("tap " + AppResources.Alerts);

				Assert.Contains("== DEF-456 " + AppResources.Alerts.ToLower() + " [AlertSettingsPage]", screen);
				Assert.Contains(Switch(AppResources.BorderCrossing, true), screen);
			}
		}

		[Fact]
		public void EachToggleIsKeptByTheServerAndShownWhenReopened()
		{
			using (var app = AppSession.LoggedIn())
			{
				SettingsOf(app, "ABC-123");
				// No Save is tapped. Each toggle is checked on the server right afterwards, so
				// every toggle must be sent as soon as it is made.
				app.Run("toggle " + AppResources.IgnitionOff, "toggle " + AppResources.DoorOpen, "toggle " + AppResources.Jamming, "toggle " + AppResources.Panic);
				var info = Unit(app, AbcId).AlertInfo;
				// Ignition off started as off, so one toggle stores 1.
				Assert.Equal(1, info.IgnitionOffAlertInfo.AlertState);
				// The door-open state is read from the digit entry with Digit 2. It started on, so
				// the toggle stores 0.
				Assert.Equal(0, info.DigitAlertInfos.First(d => d.Digit == 2).AlertState);

				// Reopening the page reads the states back from the server.
				var screen = app.Run("back", "tap ABC-123");

				Assert.Contains(Switch(AppResources.IgnitionOff, true), screen);
				Assert.Contains(Switch(AppResources.DoorOpen, false), screen);
				Assert.Contains(Switch(AppResources.Jamming, true), screen);
				Assert.Contains(Switch(AppResources.Panic, true), screen);
			}
		}

		[Fact]
		public void SpeedLimitNotANumberOrNotPositiveIsSavedAs30()
		{
			using (var app = AppSession.LoggedIn())
			{
				SettingsOf(app, "ABC-123");
				// Later checks read this same object after each step.
				var speeding = Unit(app, AbcId).AlertInfo.SpeedingAlertInfo;

				// A value that is not a number is saved as 30 and shown as 30.
				Assert.Contains("entry \"km/h\": 30", app.Run("type km/h fast", "tap " + AppResources.Save));
				Assert.Equal(30, speeding.SpeedLimit);
				Assert.Equal(1, speeding.AlertState);

				// Toggling Speed also saves the limit. The limit -5 is not positive, so 30 is
				// stored, and the state goes to 0.
				app.Run("type km/h -5", "toggle " + AppResources.Speed);
				Assert.Equal(30, speeding.SpeedLimit);
				Assert.Equal(0, speeding.AlertState);

				// 110 is saved as typed, and the Speed switch keeps the off state set by the
				// earlier toggle.
				app.Run("type km/h 110", "tap " + AppResources.Save);
				var screen = app.Run("back", "tap ABC-123");

				Assert.Contains("entry \"km/h\": 110", screen);
				Assert.Contains(Switch(AppResources.Speed, false), screen);
			}
		}

		[Fact]
		public void GoaCodeIgnitionShowsMovementAndStand()
		{
			using (var app = AppSession.LoggedIn())
			{
				// Balaton-7's page shows Movement and Stand in place of the ignition cells.
				var screen = SettingsOf(app, "Balaton-7");

				Assert.Contains(Switch(AppResources.Movement, false), screen);
				Assert.Contains(Switch(AppResources.Stand, false), screen);
				Assert.DoesNotContain(AppResources.IgnitionOn, screen);

				app.Run("toggle " + AppResources.Movement);
				// Toggling Movement writes to IgnitionAlertInfo.
				Assert.Equal(1, app.Server.Data.Units.First(u => u.Unit.Label == "Balaton-7").AlertInfo.IgnitionAlertInfo.AlertState);
			}
		}

		[Fact]
		public void ToggleWithoutTheServerShowsTheError()
		{
			using (var app = AppSession.LoggedIn())
			{
				SettingsOf(app, "ABC-123");
				// Disposing the server while the page is open makes the next toggle's request
				// fail. The page must show an error dialog and turn the loading indicator off.
				app.Server.Dispose();

				var screen = app.Run("toggle " + AppResources.Panic);

				Assert.Contains("dialog alert:", screen);
				Assert.Contains("* loading: off", screen);
			}
		}
	}
}
