/*
 * Checks the reports reached from the positions list: unit use per day for the last 30 days, one
 * day's driving log, the archive track opened from a log entry on both map paths, and the settings
 * that choose which log entries appear. UnitUse and DrivingLog navigate there by scripted taps.
 * Expected texts are built with the same Date helpers the pages use, so they match in any culture.
 * Some tests copy yesterday's track points onto other days to give the calendar data to find. One
 * test calls NVCAPIDayStops.DrivingLogEntriesForUI directly, without the app.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NavCenterCore.Utils;
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.MapCat;
using WelreNix.Pages;
using WelreNix.Server;
using Xamarin.Forms;
using Xunit;

namespace WelreNix.Tests
{
	// Reports: unit use by day (UnitUsePage), driving log (StopsByDayPage), archive track (ArchiveTrackPageByMapCat,
	// iOS ArchiveTrackPage), driving-log settings (DrivingLogSettingsPage).
	public class ReportTests
	{
		static readonly DateTime Yesterday = DateTime.Today.AddDays(-1);

		/// <summary>
		/// Server record of unit 101, shown as ABC-123.
		/// </summary>
		static ServerUnit Abc(AppSession app)
		{
			return app.Server.Data.Units.First(u => u.Unit.UnitId == 101);
		}

		/// <summary>
		/// Opens the positions page, taps the {f054} button on the ABC-123 row and picks the last
		/// 30 days, returning the UnitUsePage screen.
		/// </summary>
		static string UnitUse(AppSession app)
		{
			return app.Run("tap " + AppResources.Positions, "tap {f054} @ ABC-123", "tap " + AppResources.Last30Days);
		}

		/// <summary>
		/// Continues from the unit use page by tapping yesterday's row, which opens that day's
		/// driving log.
		/// </summary>
		static string DrivingLog(AppSession app)
		{
			UnitUse(app);
			return app.Run("tap " + Date.GetLongDateWithDayString(Yesterday));
		}

		/// <summary>
		/// Formats a time on a given day the way the archive track info window prints it:
		/// Time(Yesterday, "07:45") is yesterday at 07:45 in the short form without the year.
		/// </summary>
		static string Time(DateTime day, string hhmm)
		{
			return Date.GetShortDateTimeWithoutYear(day.Add(TimeSpan.Parse(hhmm)));
		}

		[Fact]
		public void Last30DaysShowsOneRowADayNewestFirstAndTheTotals()
		{
			using (var app = AppSession.LoggedIn())
			{
				// Carriage returns are removed so the multi-line Contains checks work with either
				// newline style.
				var screen = UnitUse(app).Replace("\r", "");

				Assert.Contains("== ABC-123 " + AppResources.UnitUse.ToLower() + " [UnitUsePage]", screen);
				Assert.Contains(Date.GetShortDateWithDayString(Yesterday) + " - " + Date.GetShortDateWithDayString(DateTime.Today), screen);
				// Today's row must come before yesterday's, which shows the rows run newest first.
				Assert.True(screen.IndexOf(Date.GetLongDateWithDayString(DateTime.Today)) < screen.IndexOf(Date.GetLongDateWithDayString(Yesterday)));
				Assert.Contains(Date.GetLongDateWithDayString(Yesterday) + "\n  " + AppResources.DistanceKm + ":\n  338.5 km\n  " + AppResources.Odometer + ":\n  412138.5 km\n  " + AppResources.WorkingHours + ":\n  4:00:00", screen);
				// The total adds all days: yesterday alone gives 338.5 km and 4:00:00, so the
				// other days give the remaining 142.4 km and 1:40:00.
				Assert.Contains(AppResources.Total + ": 480.9 km / 5:40:00", screen);
			}
		}

		[Fact]
		public void CalendarFetchesThirtyDaysOrTheWholeMonthWhenTheFirstIsPicked()
		{
			using (var app = AppSession.LoggedIn())
			{
				var unit = Abc(app);
				// Copies yesterday's track points onto two fixed days at the same times of day,
				// one at the end of a month and one early in the next, so each copied day repeats
				// yesterday's distance and hours.
				foreach (var day in new[] { new DateTime(2025, 1, 31), new DateTime(2025, 2, 2) })
					unit.Track.AddRange(unit.Track.Where(p => p.Date.Date == Yesterday).ToList().Select(p => new NVCAPITrackPosition { Date = day + p.Date.TimeOfDay, Lat = p.Lat, Lon = p.Lon, Ignition = p.Ignition }));
				UnitUse(app);

				// A pick that is not the first of a month fetches 30 days from that day, reaching
				// both copied days: 2 × 338.5 = 677 km and 2 × 4:00 = 8:00.
				var thirtyDays = app.Run("tap calendar.png", "pick 2025-01-05");
				Assert.Contains("2025-01-31 Fri - 2025-02-02 Sun", thirtyDays);
				Assert.Contains(AppResources.Total + ": 677 km / 8:00:00", thirtyDays);

				// Picking the first of a month fetches only that month, so only the copied day
				// inside it is listed.
				var month = app.Run("tap calendar.png", "pick 2025-01-01");
				Assert.Contains("2025-01-31 Fri - 2025-01-31 Fri", month);
				Assert.DoesNotContain(Date.GetLongDateWithDayString(new DateTime(2025, 2, 2)), month);

				// A month without data raises an alert and leaves the previous report on screen.
				var empty = app.Run("tap calendar.png", "pick 2025-03-01");
				Assert.Contains("dialog alert:  | " + AppResources.NoDataForCreateReport, empty);
				Assert.Contains("2025-01-31 Fri - 2025-01-31 Fri", empty);
			}
		}

		[Fact]
		public void DayTapOpensThatDaysDrivingLogWithTheDefaultEntries()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = DrivingLog(app).Replace("\r", "");

				Assert.Contains("== ABC-123 " + AppResources.DrivingLog.ToLower() + " [StopsByDayPage]", screen);
				Assert.Contains(Date.GetShortDateWithDayString(Yesterday), screen);
				// By default the log shows the first entry, the parkings and the last entry, each
				// with its own colour, compared as printed.
				Assert.Contains("colour: #FF0D6F1A\n  05:45:00 | " + AppResources.DailyFirst + "\n  " + AppResources.DistanceKm + ":\n  0 km\n  " + AppResources.Odometer + ":\n  411800 km\n  Depot", screen);
				Assert.Contains("colour: #FF0C6ED1\n  07:45:00 - 10:30:00 [2:45:00] | " + AppResources.Parking + "\n  " + AppResources.DistanceKm + ":\n  169.2 km", screen);
				Assert.Contains("colour: #FFFF0000\n  12:30:00 | " + AppResources.DailyLast, screen);
				// Ignition changes and driver events are switched off by default, so their texts
				// are absent.
				Assert.DoesNotContain(AppResources.IgnitionOff, screen);
				Assert.DoesNotContain(AppResources.DriverLogIn, screen);
			}
		}

		[Fact]
		public void DrivingLogShowsTheEntryTypesTheSettingsSwitchOn()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Run("tap " + AppResources.Settings, "tap " + AppResources.DrivingLog.ToUpper());
				// Each toggle flips a switch away from its default: parkings go off and the other
				// four go on, as the checks below expect.
				foreach (var text in new[] { AppResources.Parkings, AppResources.IgnitionChange, AppResources.DigitChanges, AppResources.BorderCrossings, AppResources.DriverEvents })
					app.Run("toggle " + text);
				app.Run("back", "back");

				var screen = DrivingLog(app).Replace("\r", "");

				Assert.DoesNotContain("| " + AppResources.Parking, screen);
				Assert.Contains("colour: #FFFF9C00\n  05:50:00 | " + AppResources.DriverLogIn + " Kovács Péter [C]", screen);
				Assert.Contains("07:44:00 | Magyarország -> Ausztria", screen);
				Assert.Contains("07:45:00 | " + AppResources.IgnitionOff, screen);
				Assert.Contains("07:45:00 | Door open", screen);
				Assert.Contains("10:30:00 | " + AppResources.IgnitionOn, screen);
				Assert.DoesNotContain("12:25:00", screen);
			}
		}

		[Fact]
		public void DrivingLogEntriesForUIKeepsFirstAndLastAndAddsEachSwitchedOnTypeInTimeOrder()
		{
			var day = new DateTime(2025, 1, 31);
			// Builds a zero-length parking at the given time of day, used for the first and last
			// entries.
			Func<string, NVCAPIParking> at = hhmm => new NVCAPIParking(day.Add(TimeSpan.Parse(hhmm)), day.Add(TimeSpan.Parse(hhmm)), 47, 19, 0, 0, "a", null);
			var stops = new NVCAPIDayStops(day, at("05:00"), at("18:00"), new List<NVCAPIParking> { new NVCAPIParking(day.AddHours(8), day.AddHours(9), 47, 19, 0, 0, "p", null) })
			{
				IgnitionChanges = new List<NVCAPIIgnitionChange> { new NVCAPIIgnitionChange { FromDate = day.AddHours(7), ToDate = day.AddHours(7), ToValue = 1 } },
				DigitChanges = new List<NVCAPIDigitChange> { new NVCAPIDigitChange { FromDate = day.AddHours(10), ToDate = day.AddHours(10), ToText = "Door open" } },
				BorderCrossings = new List<NVCAPIBorderCrossing> { new NVCAPIBorderCrossing { FromDate = day.AddHours(11), ToDate = day.AddHours(11), FromGeoInfo = 27, ToGeoInfo = 67 } },
				DriverActivities = new List<NVCAPIDriverActivity>
				{
					new NVCAPIDriverActivity { FromDate = day.AddHours(6), ToDate = day.AddHours(6), ActivityType = 1 },
					new NVCAPIDriverActivity { FromDate = day.AddHours(12), ToDate = day.AddHours(12), ActivityType = 0 },
				},
			};
			// Returns the ParkingType of each entry, in order, for the switches: parkings,
			// ignition, digit changes, border crossings and driver events.
			Func<bool, bool, bool, bool, bool, string> types = (p, i, d, b, a) => string.Join(",", stops.DrivingLogEntriesForUI(p, i, d, b, a).Select(e => e.ParkingType));

			// In every case here the first (0) and last (2) entries are kept, and each switch adds
			// its own type: parkings 1, ignition 3, digit 4, border 5, driver 6.
			Assert.Equal("0,2", types(false, false, false, false, false));
			Assert.Equal("0,1,2", types(true, false, false, false, false));
			Assert.Equal("0,3,2", types(false, true, false, false, false));
			Assert.Equal("0,4,2", types(false, false, true, false, false));
			Assert.Equal("0,5,2", types(false, false, false, true, false));
			Assert.Equal("0,6,2", types(false, false, false, false, true));
			// With all switches on, entries follow time: driver at 6:00, ignition at 7:00, parking
			// at 8:00, digit at 10:00, border at 11:00. The 12:00 driver activity with
			// ActivityType 0 adds no entry.
			Assert.Equal("0,6,3,1,4,5,2", types(true, true, true, true, true));
			// A null parking list is accepted and yields only the first and last entries, in that
			// order.
			var withoutParkings = new NVCAPIDayStops(day, at("05:00"), at("18:00"), null).DrivingLogEntriesForUI(true, false, false, false, false);
			Assert.Equal(new[] { day.AddHours(5), day.AddHours(18) }, withoutParkings.Select(e => e.FromDate));
		}

		[Fact]
		public void DrivingLogCalendarFetchesAnotherDayOrSaysThereIsNoData()
		{
			using (var app = AppSession.LoggedIn())
			{
				DrivingLog(app);

				// Picking today shows today's log; a later pick of a day without data raises an
				// alert and leaves today's entries on screen.
				var today = app.Run("tap calendar.png", "pick " + DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
				Assert.Contains(Date.GetShortDateWithDayString(DateTime.Today), today);
				Assert.Contains("07:20:00 - 08:30:00 [1:10:00] | " + AppResources.Parking, today);
				Assert.Contains("08:50:00 | " + AppResources.DailyLast, today);

				var empty = app.Run("tap calendar.png", "pick " + DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
				Assert.Contains("dialog alert:  | " + AppResources.NoDataForCreateReport, empty);
				Assert.Contains("07:20:00 - 08:30:00", empty);
			}
		}

		[Fact]
		public void EntryTapOpensTheArchiveTrackAtThatEntryAndTheSliderMovesTheMarker()
		{
			using (var app = AppSession.LoggedIn())
			{
				DrivingLog(app);
				var track = Abc(app).Track.Where(p => p.Date.Date == Yesterday).ToList();
				var screen = app.Run("tap " + AppResources.Parking);

				Assert.Contains("== ABC-123 " + AppResources.ArchiveTrack.ToLower() + " [ArchiveTrackPageByMapCat]", screen);
				// The polyline holds all of yesterday's points and begins and ends at the same
				// place.
				Assert.Contains("polyline of " + track.Count + " points from 47.4813,19.147 to 47.4813,19.147", screen);
				// The camera centre is the middle of the track's bounding box: the mean of the
				// minimum and maximum latitude and of the minimum and maximum longitude, printed
				// with up to four decimals.
				Assert.Contains(string.Format(CultureInfo.InvariantCulture, "camera {0:0.####},{1:0.####}", (track.Min(p => p.Lat) + track.Max(p => p.Lat)) / 2, (track.Min(p => p.Lon) + track.Max(p => p.Lon)) / 2), screen);
				Assert.Contains("marker \"ABC-123\" at 47.942,17.065 icon resource 2131165278 [info window: " + Time(Yesterday, "07:45") + " | 0 km/h | 169.2 km]", screen);
				// The slider starts at 9 for the tapped entry; sliding to 2 moves the marker, its
				// icon and its info window to another track point.
				Assert.Contains("slider: 9", screen);

				var moved = app.Run("slide 2");
				Assert.Contains("marker \"ABC-123\" at 47.488,18.636 icon resource 2131165311 [info window: " + Time(Yesterday, "06:12") + " | 83 km/h | 38.9 km]", moved);

				// Assigning a new NVCAPITrack with the same data must leave exactly one polyline,
				// so the old line is replaced rather than kept.
				app.Host.Loop.Send(_ => { var map = MainPageTests.Find<MapCatMapView>(app.Host.CurrentPage); map.Track = new NVCAPITrack(map.Track.Unit, map.Track.TrackPositions); }, null);
				Assert.Single(app.Run("show").Split('\n'), l => l.Contains("polyline of"));
				// Leaving and opening the page again must still open ArchiveTrackPageByMapCat.
				app.Run("back", "tap " + AppResources.Parking, "back");
				Assert.Contains("[ArchiveTrackPageByMapCat]", app.Run("tap " + AppResources.Parking));
			}
		}

		[Fact]
		public void DrivingLogOrArchiveTrackWithoutDataOpensWithoutError()
		{
			using (var app = AppSession.LoggedIn())
			{
				var unit = Abc(app).Unit;
				// A StopsByDayPage with null data, and below an iOS ArchiveTrackPage with an empty
				// track, must open without a crash line on screen.
				app.Host.Loop.Send(_ => Application.Current.MainPage.Navigation.PushAsync(new StopsByDayPage(null)), null);
				Assert.DoesNotContain("crash:", app.Run("show"));

				Device.RuntimePlatform = Device.iOS;
				try
				{
					app.Host.Loop.Send(_ => Application.Current.MainPage.Navigation.PushAsync(new ArchiveTrackPage(new NVCAPITrack(unit, new List<NVCAPITrackPosition>()), false, Yesterday)), null);
					var screen = app.Run("show");

					Assert.Contains("[ArchiveTrackPage]", screen);
					Assert.DoesNotContain("crash:", screen);
				}
				finally
				{
					Device.RuntimePlatform = Device.Android;
				}
			}
		}

		[Fact]
		public void OniOSEntryTapOpensArchiveTrackPageWithThePinThatTheSliderMoves()
		{
			using (var app = AppSession.LoggedIn())
			{
				DrivingLog(app);
				Device.RuntimePlatform = Device.iOS;
				try
				{
					var screen = app.Run("tap " + AppResources.Parking);

					Assert.Contains("== ABC-123 " + AppResources.ArchiveTrack.ToLower() + " [ArchiveTrackPage]", screen);
					// On iOS the map shows a region given by a centre and a radius instead of a
					// camera.
					Assert.Contains("region 47.4813,19.147 radius 241.4 km", screen);
					Assert.Contains("pin \"ABC-123 | Volvo FH\" at 47.942,17.065: " + Time(Yesterday, "07:45") + " | 0 km/h | 169.2 km", screen);
					Assert.Contains("pin \"ABC-123 | Volvo FH\" at 47.488,18.636: " + Time(Yesterday, "06:12") + " | 83 km/h | 38.9 km", app.Run("slide 2"));
				}
				finally
				{
					Device.RuntimePlatform = Device.Android;
				}
			}
		}

		[Fact]
		public void DrivingLogSettingsKeepTheSwitchesAndResetPutsBackTheDefaults()
		{
			using (var app = AppSession.LoggedIn())
			{
				app.Run("tap " + AppResources.Settings, "tap " + AppResources.DrivingLog.ToUpper());
				app.Run("toggle " + AppResources.Parkings, "toggle " + AppResources.BorderCrossings, "back");
				Assert.False(Settings.DrivingLogParkingsSettings);
				Assert.True(Settings.DrivingLogBorderCrossingSettings);

				var reopened = app.Run("tap " + AppResources.DrivingLog.ToUpper()).Replace("\r", "");
				// Reopening the page shows the switches as they were stored.
				Assert.Contains(AppResources.Parkings + "\nswitch: off\n  " + AppResources.IgnitionChange + "\nswitch: off", reopened);
				Assert.Contains(AppResources.BorderCrossings + "\nswitch: on", reopened);

				// Reset restores each switch to its Default constant: parkings on, border
				// crossings off.
				var reset = app.Run("tap " + AppResources.Reset.ToUpper()).Replace("\r", "");
				Assert.Contains(AppResources.Parkings + "\nswitch: on", reset);
				Assert.Contains(AppResources.BorderCrossings + "\nswitch: off", reset);
				Assert.Equal(Settings.DrivingLogParkingsDefault, Settings.DrivingLogParkingsSettings);
				Assert.Equal(Settings.DrivingLogBorderCrossingDefault, Settings.DrivingLogBorderCrossingSettings);
				Assert.Equal(Settings.DrivingLogIgnitionDefault, Settings.DrivingLogIgnitionSettings);
			}
		}
	}
}
