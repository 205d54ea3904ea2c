/*
 * Covers the mobile parking page: how it is reached and which unit it preselects, the zone and
 * provider pickers, and starting or stopping a parking by SMS. Open sets a network operator code
 * through an environment variable around Start, then logs in. Sent SMS messages and toasts appear
 * in the screen text. The MobileParkings list of unit 102 on the server shows what was recorded:
 * these checks treat State 0 as an active parking and 1 as an ended one.
 */
using System;
using System.Linq;
using WelreNix.API;
using WelreNix.DependencyServices;
using WelreNix.Helpers;
using WelreNix.Server;
using Xamarin.Forms;
using Xunit;

namespace WelreNix.Tests
{
	// Mobile parking (ParkingPage): reached from the main and details pages, unit choice, zones, provider, START/STOP by SMS.
	public class ParkingTests
	{
		const int DefId = 102;
		const string Parking = "tap Parking";
		const string Start = "tap START";
		const string Stop = "tap STOP";

		// Logged in on the main page, the phone on the given network (MCC+MNC).
		static AppSession Open(string networkOperator)
		{
			var app = new AppSession();
			app.StartServer();
			// The variable is set only around Start and cleared in finally, so it does not carry
			// into later tests in the same process.
			Environment.SetEnvironmentVariable("WELRENIX_NETWORK_OPERATOR", networkOperator);
			try
			{
				app.Start();
			}
			finally
			{
				Environment.SetEnvironmentVariable("WELRENIX_NETWORK_OPERATOR", null);
			}
			app.LogIn("admin@example.com", "admin123");
			return app;
		}

		/// <summary>
		/// Server record of unit 102, which the screens show as DEF-456.
		/// </summary>
		static ServerUnit Def(AppSession app)
		{
			return app.Server.Data.Units.First(u => u.Unit.UnitId == DefId);
		}

		/// <summary>
		/// Opens parking, chooses DEF-456 from the unit list and picks the given zone, leaving the
		/// page ready for START or STOP.
		/// </summary>
		static string ParkingOfDef(AppSession app, string zone)
		{
			return app.Run(Parking, "tap " + AppResources.SelectUnit.ToUpper(), "tap DEF-456", "pick " + zone);
		}

		[Fact]
		public void MainPageParkingButtonPreselectsTheKeptUnit()
		{
			using (var app = Open("21630"))
			{
				// With no kept unit and several units on the server, the plate field starts empty.
				Assert.Contains("entry \"" + AppResources.LicPlateNumber + "\": \n", app.Run(Parking));
				app.Run("back");
				Settings.ParkingUnitIdSettings = DefId;

				var screen = app.Run(Parking);

				Assert.Contains("[ParkingPage]", screen);
				Assert.Contains("entry \"" + AppResources.LicPlateNumber + "\": DEF-456", screen);
			}
		}

		[Fact]
		public void MainPageParkingButtonPreselectsTheOnlyUnit()
		{
			using (var app = new AppSession())
			{
				app.StartServer();
				// Removing every unit except 102 before Start leaves a single unit, so the page
				// fills it in without a kept id.
				app.Server.Data.Units.RemoveAll(u => u.Unit.UnitId != DefId);
				app.Start();
				app.LogIn("admin@example.com", "admin123");

				Assert.Contains("\": DEF-456", app.Run(Parking));
			}
		}

		[Fact]
		public void DetailsPageParkingButtonOpensTheParkingOfItsUnit()
		{
			using (var app = Open("21630"))
			{
				app.Run("tap DEF-456");

				var screen = app.Run(Parking);

				Assert.Contains("[ParkingPage]", screen);
				Assert.Contains("\": DEF-456", screen);
			}
		}

		[Fact]
		public void SelectUnitSendsTheTappedUnitBackAndKeepsItsId()
		{
			using (var app = Open("21630"))
			{
				var units = app.Run(Parking, "tap " + AppResources.SelectUnit.ToUpper());
				Assert.Contains("[UnitsPage]", units);
				Assert.Contains("Mode=MobileParking", units);

				var screen = app.Run("tap DEF-456");

				Assert.Contains("[ParkingPage]", screen);
				Assert.Contains("\": DEF-456", screen);
				Assert.Equal(DefId, Settings.ParkingUnitIdSettings);
			}
		}

		[Fact]
		public void AppearingShowsTheZonesNearbyAndTheActiveParking()
		{
			using (var app = Open("21630"))
			{
				Settings.ParkingUnitIdSettings = DefId;
				Assert.Contains(AppResources.NoActiveMobileParking, app.Run(Parking));
				app.Run("back");
				// Adds an active parking in zone 1052 with no end; reopening the page shows it and
				// sets the zone picker to that zone.
				Def(app).MobileParkings.Add(new NVCAPIMobileParking(new NVCAPIParkingZone(true, "1052"), 0, new DateTime(2024, 5, 15, 8, 0, 0), DateTime.MaxValue, 47.49, 19.05, "Budapest"));

				var screen = app.Run(Parking);

				Assert.Contains("picker \"" + AppResources.ParkingZone + "\": 1052 {1051, 1052}", screen);
				Assert.Contains(AppResources.CurrentMobileParking + ":  " + new DateTime(2024, 5, 15, 8, 0, 0) + " 1052", screen);
			}
		}

		[Fact]
		public void ProviderIsDetectedFromTheNetworkOperatorAndAHandPickIsKept()
		{
			using (var app = Open("21670"))
			{
				// The operator code selects a provider automatically. A hand pick replaces it,
				// survives reopening the page, and stores that provider's network code (+3620
				// here).
				Assert.Contains("picker \"" + AppResources.MobileProvider + "\": Vodafone {Telenor, Telekom, Vodafone}", app.Run(Parking));
				app.Run("pick Telenor", "back");

				Assert.Contains("\": Telenor {", app.Run(Parking));
				Assert.Equal("+3620", Settings.NetworkCodeSettings);
			}
		}

		[Fact]
		public void UnknownNetworkOperatorLeavesTheProviderForTheUser()
		{
			using (var app = Open("23001"))
			{
				ParkingOfDef(app, "1051");

				var screen = app.Run(Stop);

				// An operator code the page does not know leaves the provider picker empty, so
				// STOP reports that no provider is selected and the stored code is "0".
				Assert.Contains("\":  {Telenor, Telekom, Vodafone}", screen);
				Assert.Contains(AppResources.NoMobileProviderSelected, screen);
				Assert.Equal("0", Settings.NetworkCodeSettings);
			}
		}

		[Fact]
		public void StartWithoutUnitOrZoneSaysWhatIsMissing()
		{
			using (var app = Open("21630"))
			{
				Assert.Contains(AppResources.NoUnitSelected, app.Run(Parking, Start));
				// yes closes the no-unit alert before the next steps.
				app.Run("yes");

				var screen = app.Run("tap " + AppResources.SelectUnit.ToUpper(), "tap ABC-123", Start);

				// ABC-123 has no zones nearby, so the zone list is empty and START reports it; no
				// active parking is added for unit 102.
				Assert.Contains("\":  {}", screen);
				Assert.Contains(AppResources.NoParkingZone, screen);
				Assert.DoesNotContain(Def(app).MobileParkings, m => m.State == 0);
			}
		}

		[Fact]
		public void StartSendsThePlateToTheZoneNumberAndPutsTheParking()
		{
			using (var app = Open("21630"))
			{
				ParkingOfDef(app, "1051");

				var screen = app.Run(Start);

				// The SMS goes to a number ending in the zone code, with the plate without its
				// dash as text: zone 1051 and DEF-456 give +36307631051 and DEF456.
				Assert.Contains("* sms: to +36307631051: DEF456", screen);
				Assert.Contains("* toast: " + AppResources.MobileParkingStartSMSSucceed, screen);
				var parking = Def(app).MobileParkings.Single(m => m.State == 0);
				Assert.Equal("1051", parking.ParkingZone.SMSCode);
				// The recorded parking takes its position from the unit's current online position.
				Assert.Equal(Def(app).OnlinePosition.Lat, parking.Lat);
				Assert.Contains(parking.ToString(), screen);
				// Sends a Delivered result the way the platform would after sending; the page must
				// not then show the start-failed text.
				app.Host.Loop.Send(_ => MessagingCenter.Send((App)Application.Current, "OnSMSSendingCompleted", SMSSendingResult.Delivered), null);
				Assert.DoesNotContain(AppResources.MobileParkingStartSMSFailed, app.Run("show"));
			}
		}

		[Fact]
		public void StartAsksFirstWhenAParkingIsActive()
		{
			using (var app = Open("21630"))
			{
				ParkingOfDef(app, "1051");
				app.Run(Start);

				// A second START while a parking is active asks for confirmation first. no sends
				// nothing and records nothing; yes sends again and adds a second active parking.
				var screen = app.Run(Start);
				Assert.Contains("dialog confirm: NavCenter Plus | " + AppResources.ReallyParking, screen);
				Assert.DoesNotContain("sms:", app.Run("no"));
				Assert.Single(Def(app).MobileParkings, m => m.State == 0);

				Assert.Contains("sms: to +36307631051: DEF456", app.Run(Start, "yes"));
				Assert.Equal(2, Def(app).MobileParkings.Count(m => m.State == 0));
			}
		}

		[Fact]
		public void StopSendsStopAndEndsTheParking()
		{
			using (var app = Open("21630"))
			{
				ParkingOfDef(app, "1052");
				app.Run(Start);

				var screen = app.Run(Stop);

				// STOP sends the text STOP to the zone number, and every parking of the unit ends
				// with State 1.
				Assert.Contains("* sms: to +36307631052: STOP", screen);
				Assert.Contains(AppResources.NoActiveMobileParking, screen);
				Assert.All(Def(app).MobileParkings, m => Assert.Equal(1, m.State));
			}
		}
	}
}
