/*
 * Covers the positions list, the unit details pages and the chart page, driven through an
 * AppSession as in the alert tests. Details opens a unit's details through the positions list.
 * Unit edits the server copy of a unit, and TimerTick makes the app fetch again so those edits
 * reach the screen. Order turns a rendered list into label positions for checking sort order. Some
 * tests push pages straight onto the app's navigation through the host loop to reach states the UI
 * cannot easily produce. Two iOS tests switch Device.RuntimePlatform and restore Android in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.Pages;
using WelreNix.Server;
using Xamarin.Forms;
using Xunit;

namespace WelreNix.Tests
{
	// Positions list (OnlinePositionPage), unit details (OnlinePosDetailsPageByMapCat, iOS OnlinePosDetailsPage) and ChartPage.
	public class DetailsTests
	{
		const string Positions = "tap Positions";
		const string Search = "tap search.png";
		const string Menu = "tap ic_more_vert_white.png";
		/// <summary>
		/// The labels are in ordinal alphabetical order, so Order's result is ascending exactly
		/// when the screen lists the rows alphabetically.
		/// </summary>
		static readonly string[] Labels = { "ABC-123", "Balaton-7", "DEF-456", "GHI-789", "HA-SKY" };

		static string Details(AppSession app, string label)
		{
			// "@ label" limits the tap to the arrow glyph inside that unit's row.
			return app.Run(Positions, "tap {f054} @ " + label);
		}

		static ServerUnit Unit(AppSession app, string label)
		{
			return app.Server.Data.Units.First(u => u.Unit.Label == label);
		}

		// The online-data timer starts again (and ticks at once) when the app comes back to the front.
		static string TimerTick(AppSession app)
		{
			// Sleep followed by resume restarts the online-data timer, which ticks at once. The
			// 1500 ms wait gives the fetch time to finish and redraw.
			app.Host.Loop.Send(_ => { Application.Current.SendSleep(); Application.Current.SendResume(); }, null);
			return app.Run("wait 1500");
		}

		static int[] Order(string screen)
		{
			// A label that is not on screen gives -1. Ordinal comparison keeps the match
			// independent of culture.
			return Labels.Select(l => screen.IndexOf("  " + l + " [", StringComparison.Ordinal)).ToArray();
		}

		[Fact]
		public void PositionsListShowsOneRowPerUnitNewestFirst()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = app.Run(Positions);

				Assert.Contains("== " + AppResources.ActualPositions + " [OnlinePositionPage]", screen);
				// Each row ends with a "--" line, so the count of those lines is the row count:
				// five units, five rows.
				Assert.Equal(5, screen.Split('\n').Count(l => l == "--"));
				Assert.Contains("  ABC-123 [Kovács Péter] | Volvo FH\n", screen);
				Assert.Contains("Heading: E\n  {f3fd}\n  84 km/h\n  {f01e}\n  1450 rpm\n  {f018}\n  412281 km\n", screen);
				Assert.Contains("  M1, Nagyigmánd\n[{f054}]", screen);
				var order = Order(screen);
				// The indices follow Labels, where 0 is ABC-123, 4 is HA-SKY, 2 is DEF-456, 1 is
				// Balaton-7 and 3 is GHI-789. The newest-first order is therefore ABC-123, HA-SKY,
				// DEF-456, Balaton-7, GHI-789.
				Assert.True(order[0] < order[4] && order[4] < order[2] && order[2] < order[1] && order[1] < order[3]);
			}
		}

		[Fact]
		public void PositionsAreOrderedByLabelWhenTheSettingIsOn()
		{
			using (var app = AppSession.LoggedIn())
			{
				// Going back and opening Positions again makes the list load with the new setting.
				app.Run("tap " + AppResources.Settings, "toggle " + AppResources.OrderByUnitLabel, "back");

				var order = Order(app.Run(Positions));

				Assert.True(Settings.OrderByUnitLabelSettings);
				Assert.Equal(order.OrderBy(i => i), order);
			}
		}

		[Fact]
		public void InfoCircleFiltersTheRows()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Run(Positions);

				// Selecting the ignition-off circle keeps only the rows whose ignition is off.
				var screen = app.Run("tap circle IgnitionOff");

				Assert.Contains("(circle IgnitionOff, selected)", screen);
				Assert.Contains("  DEF-456 [", screen);
				Assert.Contains("  Balaton-7 [", screen);
				Assert.DoesNotContain("  ABC-123 [", screen);
				Assert.DoesNotContain("  HA-SKY [", screen);
			}
		}

		[Fact]
		public void SearchItemShowsTheBarWhoseTextFiltersTheRows()
		{
			using (var app = AppSession.LoggedIn())
			{
				var search = "search \"" + AppResources.UnitToFind + "\":";
				Assert.DoesNotContain(search, app.Run(Positions));
				Assert.Contains(search, app.Run(Search));

				// The filter is case-insensitive: lower-case "nagy" matches two rows, including
				// DEF-456.
				var screen = app.Run("type " + AppResources.UnitToFind + " nagy");

				Assert.Contains("  DEF-456 [Nagy Anna]", screen);
				Assert.Contains("  ABC-123 [", screen);
				Assert.Equal(2, screen.Split('\n').Count(l => l == "--"));
				// Tapping search again hides the bar and drops the filter, so all five rows
				// return.
				screen = app.Run(Search);
				Assert.DoesNotContain(search, screen);
				Assert.Equal(5, screen.Split('\n').Count(l => l == "--"));
			}
		}

		[Fact]
		public void HeadingJustWestOfNorthShowsNorth()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = app.Run(Positions);
				var row = screen.Substring(screen.IndexOf("  Balaton-7 [", StringComparison.Ordinal));

				Assert.StartsWith(AppResources.Heading + ": " + AppResources.ShortNorth + "\n", row.Substring(row.IndexOf(AppResources.Heading + ": ", StringComparison.Ordinal)));
				// 357 degrees lies three degrees west of north and must still map to North. The
				// list row shows the short form of the same direction.
				Assert.Equal(AppResources.North, new NVCAPIOnlinePosition { Heading = 357 }.HeadingString);
			}
		}

		[Fact]
		public void TimerRefreshesTheList()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Run(Positions);
				// Only the server value changes here. The new speed can appear only after the
				// timer fetches again.
				Unit(app, "DEF-456").OnlinePosition.Speed = 57;

				var screen = TimerTick(app);

				Assert.Contains("[OnlinePositionPage]", screen);
				Assert.Contains("DEF-456 [Nagy Anna] | Ford Transit\n", screen);
				Assert.Contains("  57 km/h\n", screen);
			}
		}

		[Fact]
		public void RowTapGoesBackToTheMapWithTheUnitSelected()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Run(Positions);

				// The tap goes to the row's text, not its arrow, so it returns to the map with
				// that unit's marker and info window open.
				var screen = app.Run("tap Nagy Anna");

				Assert.Contains("[MainPageByMapCat]", screen);
				Assert.Contains("marker \"DEF-456 | Ford Transit\" at 47.4936,19.0536 icon resource 2131165278 [info window:", screen);
				Assert.Equal(0, Settings.SelectedOnlineUnitSettings);
			}
		}

		[Fact]
		public void ArrowOpensTheUnitDetailsWithItsCells()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = Details(app, "DEF-456");

				Assert.Contains("== DEF-456 " + AppResources.Position.ToLower() + " [OnlinePosDetailsPageByMapCat]", screen);
				Assert.Contains("  Customer Centrum\n  " + AppResources.Date + ":\n", screen);
				Assert.Contains("  " + AppResources.DriverName + ":\n  Nagy Anna\n  Digit:\n  00\n", screen);
				// DEF-456 has speed history but no RPM cell. The sparkline line reports the point
				// count, the value range and the last value.
				Assert.Contains("  " + AppResources.Speed + ":\n  0 km/h\n  sparkline: 16 points, 0..28, last 0\n", screen);
				Assert.Contains("  " + AppResources.Odometer + ":\n  85237.3 km\n--", screen);
				Assert.Contains("  " + AppResources.FuelLevel + ":\n  48 l\n  sparkline: 16 points, 56..62, last 56\n", screen);
				Assert.DoesNotContain("RPM:", screen);
			}
		}

		[Fact]
		public void CellsFollowTheVehicleType()
		{
			using (var app = AppSession.LoggedIn())
			{
				// Two "back" commands are needed because Details went through the positions list.
				var boat = Details(app, "Balaton-7");
				app.Run("back", "back");
				var plane = Details(app, "HA-SKY");

				Assert.DoesNotContain(AppResources.Altitude + ":", boat);
				Assert.Contains(AppResources.WaterDepth + ":\n  3.2 m\n  sparkline:", boat);
				Assert.Contains(AppResources.WindSpeed + ":\n  6.5 m/s\n  sparkline:", boat);
				Assert.Contains(AppResources.BatteryVoltage + ":\n  3.9 V\n  sparkline:", plane);
				Assert.DoesNotContain(AppResources.ExternalPower + ":", plane);
				Assert.Contains(AppResources.AccuLevel + ":\n  74 %", plane);
			}
		}

		[Fact]
		public void CellDataTakesRpmFromDataPointsAndChoosesTemplates()
		{
			// VehicleType 1 and the data series types 0, 43 and 44 set up the cells checked below.
			var position = new NVCAPIOnlinePosition { Unit = new NVCAPIUnit { Label = "X", VehicleType = 1 } };
			// Only the type 0 series has a point. The test expects it to become the RPM trend with
			// value 900.
			var points = new List<NVCAPIDataPoints> { new NVCAPIDataPoints(0) { Points = new List<NVCAPIDataPoint> { new NVCAPIDataPoint(DateTime.Now, 900) } },
				new NVCAPIDataPoints(43), new NVCAPIDataPoints(44) };
			// The templates are placeholders, so Same can check which one the selector returns.
			var selector = new PosDetailsDataTemplateSelector { HorizontalSimpleTemplate = new DataTemplate(() => null), TrendsTemplate = new DataTemplate(() => null) };
			position.IOList.Add(new NVCAPIIO(NVCAPIIO.OdoMeterType, true, 10));

			var cells = PosDetailsCells.GetCellData(position, points);

			// The odometer IO entry adds the odometer cell after the vehicle-type cells. The RPM
			// cell comes last.
			Assert.Equal(new[] { PosDetailsCellData.PosDetailsType.Speed, PosDetailsCellData.PosDetailsType.ExternalPower, PosDetailsCellData.PosDetailsType.Altitude,
				PosDetailsCellData.PosDetailsType.OdoMeterType, PosDetailsCellData.PosDetailsType.RPMType }, cells.Select(c => c.DataType));
			Assert.Equal(900, ((TrendsPosDetailsCellData)cells[4]).TrendLinePoints.Points[0].Value);
			// The odometer cell uses the simple horizontal template, while speed uses the trends
			// template.
			Assert.Same(selector.HorizontalSimpleTemplate, selector.SelectTemplate(cells[3], null));
			Assert.Same(selector.TrendsTemplate, selector.SelectTemplate(cells[0], null));
			// With a null or empty series list no RPM cell is made, leaving four cells.
			Assert.Equal(4, PosDetailsCells.GetCellData(position, null).Count);
			Assert.Equal(4, PosDetailsCells.GetCellData(position, new List<NVCAPIDataPoints>()).Count);
		}

		[Fact]
		public void TimerRefreshesTheDetails()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "DEF-456");
				// The driver name changes only on the server. The details page shows it only if
				// the timer refresh reloads the unit.
				Unit(app, "DEF-456").Unit.DriverName = "Kiss Éva";

				var screen = TimerTick(app);

				Assert.Contains("[OnlinePosDetailsPageByMapCat]", screen);
				Assert.Contains("  " + AppResources.DriverName + ":\n  Kiss Éva\n", screen);
			}
		}

		[Fact]
		public void DetailsOfAUnitWithoutAPositionYetShowNoErrorWhenItArrives()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Host.Loop.Send(_ =>
				{
					// DEF-456's position is removed from the fetcher's list before the page opens,
					// so the page starts without a position and receives one on the next tick.
					App.OnlineDataFetcher.OnlinePositions.RemoveAll(p => p.Unit.Label == "DEF-456");
					Application.Current.MainPage.Navigation.PushAsync(new OnlinePosDetailsPageByMapCat(Unit(app, "DEF-456").Unit.UnitId, null));
				}, null);

				var screen = TimerTick(app);

				Assert.Contains("[OnlinePosDetailsPageByMapCat]", screen);
				Assert.DoesNotContain("crash:", screen);
			}
		}

		[Fact]
		public void NavigationAndShareHandOnThePosition()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "ABC-123");

				Assert.Contains("* external map: M1, Nagyigmánd (47.633, 18.075)", app.Run("tap " + AppResources.Navigation));
				var share = app.Run("tap " + AppResources.Share);
				// The share text carries the unit label with the position word, then the address,
				// speed and map link.
				Assert.Contains("* share: VelriZa | ABC-123 " + AppResources.Position.ToLower() + ": ", share);
				Assert.Contains("M1, Nagyigmánd 84 km/h 100 | https://www.openstreetmap.org/?mlat=47.633&mlon=18.075#map=15/47.633/18.075", share);
			}
		}

		[Fact]
		public void CallDriverConfirmsThenDials()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "ABC-123");

				Assert.Contains("dialog confirm: VelriZa Plus | " + AppResources.SurePhoneCall, app.Run("tap " + AppResources.CallDriver));
				Assert.DoesNotContain("open: tel:", app.Run("no"));
				app.Run("tap " + AppResources.CallDriver);
				Assert.Contains("* open: tel:+36201234567", app.Run("yes"));
			}
		}

		[Fact]
		public void CallDriverWithoutValidNumberSaysSo()
		{
			using (var app = AppSession.LoggedIn())
			{
				Unit(app, "DEF-456").Unit.DriverPhone = "call me";
				// The tick lets the app load the changed phone before the details page opens.
				TimerTick(app);

				Details(app, "Balaton-7");
				// Balaton-7's driver is expected to have no phone number.
				Assert.Contains("dialog alert:  | " + AppResources.DriverPhoneIsMissing, app.Run("tap " + AppResources.CallDriver));
				app.Run("yes", "back", "back");
				Details(app, "DEF-456");
				Assert.Contains("dialog alert:  | " + AppResources.PhoneNumberNotValid, app.Run("tap " + AppResources.CallDriver));
			}
		}

		[Fact]
		public void MailDriverConfirmsOrSaysTheAddressIsMissing()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "ABC-123");
				app.Run("tap " + AppResources.MailDriver);
				Assert.Contains("* open: mailto:peter.kovacs@example.com", app.Run("yes"));
				app.Run("back", "back");

				Details(app, "GHI-789");
				Assert.Contains("dialog alert:  | " + AppResources.EmailNotDefined, app.Run("tap " + AppResources.MailDriver));
			}
		}

		[Fact]
		public void UnitUsePeriodsOpenTheUnitUsePageOrSayNoData()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "ABC-123");
				Assert.Contains("== ABC-123 " + AppResources.UnitUse.ToLower() + " [UnitUsePage]", app.Run("tap " + AppResources.Last30Days));
				app.Run("back", Menu);
				Assert.Contains("[UnitUsePage]", app.Run("pick " + AppResources.ThisMonth));
				// Three "back" commands step back from the unit-use page, the details page and the
				// positions list.
				app.Run("back", "back", "back");

				Details(app, "GHI-789");
				// GHI-789 has no usable data, so the app stays on the details page and shows an
				// alert.
				var screen = app.Run("tap " + AppResources.Last30Days);
				Assert.Contains("[OnlinePosDetailsPageByMapCat]", screen);
				Assert.Contains("dialog alert:  | " + AppResources.NoDataForCreateReport, screen);
			}
		}

		[Fact]
		public void ButtonsOpenTheUnitsPages()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "DEF-456");
				app.Run(Menu, "pick " + AppResources.BlockUnit);
				var page = app.Host.CurrentPage;
				// The page keeps its unit id only in the private _unitId field, so it is read by
				// reflection. GetField returns null if that field is renamed, and this line then
				// throws.
				Assert.Equal(102, page.GetType().GetField("_unitId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page));
				app.Run("back");
				Assert.Contains("entry \"" + AppResources.LicPlateNumber + "\": DEF-456", app.Run("tap " + AppResources.Parking));
				app.Run("back");
				Assert.Contains("== DEF-456 " + AppResources.Odometer.ToLower() + " [OdometerAdminPage]", app.Run("tap " + AppResources.Odometer));
				app.Run("back");
				Assert.Contains("== DEF-456 " + AppResources.Alerts.ToLower() + " [AlertSettingsPage]", app.Run("tap " + AppResources.Alerts));
				app.Run("back");
				Assert.Contains("[EditDriverPage]", app.Run("tap " + AppResources.DriverEdit));
			}
		}

		[Fact]
		public void DriverButtonOnlyForAdminAndPowerUsers()
		{
			// The dispatcher login sees the Alerts button but not the driver edit button.
			using (var app = AppSession.LoggedIn("dispatcher", "disp123"))
			{
				var screen = Details(app, "DEF-456");

				Assert.Contains("  " + AppResources.Alerts + "\n", screen);
				Assert.DoesNotContain(AppResources.DriverEdit, screen);
			}
		}

		[Fact]
		public void ChartCellOpensTheChartAndTheCalendarChoosesADay()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "ABC-123");
				var screen = app.Run("tap RPM:");
				Assert.Contains("== ABC-123 " + AppResources.Chart.ToLower() + " [ChartPage]", screen);
				// Today's RPM chart has 29 points, and its y axis starts at 0.
				Assert.Contains("chart \"" + AppResources.RPMChart + " [" + AppResources.Nowdays.ToLower() + "]\": X DateTimeAxis HH:mm:ss, Y \"rpm\" min 0\n  LineSeries Date/Value: 29 points", screen);

				var day = DateTime.Today.AddDays(-1);
				Assert.Contains("dialog date:", app.Run("tap calendar.png"));
				screen = app.Run("pick " + day.ToString("yyyy-MM-dd"));

				// The expected count is recomputed from the server's type 0 points dated
				// yesterday, so the check does not depend on fixed data.
				var points = Unit(app, "ABC-123").DataPoints.First(d => d.Type == 0).Points.Count(p => p.Date.Date == day);
				// The title uses the current culture's short date, so it matches only when the app
				// formats the date the same way.
				Assert.Contains("chart \"" + AppResources.RPMChart + " [" + day.ToString("d") + "]\"", screen);
				Assert.Contains("  LineSeries Date/Value: " + points + " points", screen);
				// A day with no points shows the no-data alert instead of a chart.
				Assert.Contains("dialog alert:  | " + AppResources.NoDataForChart, app.Run("tap calendar.png", "pick 2000-01-01"));
			}
		}

		[Fact]
		public void ChartCellWithoutDataSaysNoData()
		{
			using (var app = AppSession.LoggedIn())
			{
				Details(app, "GHI-789");

				var screen = app.Run("tap " + AppResources.Speed + ":");

				Assert.Contains("[OnlinePosDetailsPageByMapCat]", screen);
				Assert.Contains("dialog alert:  | " + AppResources.NoDataForChart, screen);
			}
		}

		[Fact]
		public void IosDetailsPageShowsThePositionAndDialsWithoutConfirm()
		{
			using (var app = AppSession.LoggedIn())
			{
				try
				{
					// The platform is switched before Details, so both the list tap and the
					// details page take the iOS path.
					Device.RuntimePlatform = Device.iOS;

					var screen = Details(app, "ABC-123");

					Assert.Contains("== ABC-123 " + AppResources.Position.ToLower() + " [OnlinePosDetailsPage]", screen);
					Assert.Contains("  M1, Nagyigmánd\n  " + AppResources.Date + ":\n", screen);
					Assert.Contains("  " + AppResources.DriverName + ":\n  Kovács Péter\n", screen);
					Assert.Contains("  RPM:\n  1450 rpm\n  sparkline: 29 points", screen);
					Assert.Contains("  " + AppResources.Driver + "\n", screen);
					Assert.Contains("* open: tel:+36201234567", app.Run("tap " + AppResources.CallDriver));
					Assert.Contains("[ChartPage]", app.Run("tap RPM:"));

					app.Run("back");
					// ABC-123 is removed from the server and the timer refreshes. Tapping Alerts
					// must then work without a crash even though the unit is gone.
					app.Server.Data.Units.Remove(Unit(app, "ABC-123"));
					TimerTick(app);
					Assert.DoesNotContain("crash:", app.Run("tap " + AppResources.Alerts));
				}
				finally
				{
					Device.RuntimePlatform = Device.Android;
				}
			}
		}

		[Fact]
		public void IosDetailsPageForAUnitWithoutAPositionOpensOnAndroidWithoutError()
		{
			using (var app = AppSession.LoggedIn())
			{
				// Unit id 999 has no position. The iOS page is pushed while the platform is still
				// Android.
				app.Host.Loop.Send(_ => Application.Current.MainPage.Navigation.PushAsync(new OnlinePosDetailsPage(999, null)), null);

				// "show" returns the current screen without acting on it.
				var screen = app.Run("show");

				Assert.Contains("[OnlinePosDetailsPage]", screen);
				Assert.DoesNotContain("crash:", screen);
			}
		}
	}
}
