/*
 * Checks the logged-in main page on two paths: the Android MainPageByMapCat with its native map,
 * and the iOS MainPage with a Forms map. Each test starts from AppSession.LoggedIn and drives the
 * page with scripted steps. It then compares the screen text with marker lines and with the four
 * info-circle counts. Find walks the element tree and NativeMap reaches the renderer's map, so the
 * checks can also look at markers and camera directly. Tests that switch Device.RuntimePlatform to
 * iOS put Android back in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Maps;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.MapCat;
using WelreNix.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace WelreNix.Tests
{
	// The main page: MainPageByMapCat with the map the Android renderer draws, and the iOS MainPage.
	// (Alerts button: AlertTests; Parking button: ParkingTests; Logout: LoginTests; row tap in the positions list: DetailsTests.)
	public class MainPageTests
	{
		/// <summary>
		/// Marker lines exactly as the screen text prints them, with the icon resource number
		/// compared as printed.
		/// </summary>
		const string Abc = "marker \"ABC-123 | Volvo FH\" at 47.633,18.075 icon resource 2131165311";
		const string Hasky = "marker \"HA-SKY | Pipistrel Velis\" at 47.369,18.565 icon resource 2131165311";
		const string Def = "marker \"DEF-456 | Ford Transit\" at 47.4936,19.0536 icon resource 2131165278";

		/// <summary>
		/// Builds the text of the four info circles, with All first and marked selected, each
		/// followed by its count on an indented line; Counts(5, 2, 2, 1) expects 5 in All, 2 in
		/// IgnitionOn, 2 in IgnitionOff and 1 in Problem.
		/// </summary>
		static string Counts(int all, int on, int off, int problems)
		{
			return "(circle All, selected)\n  " + all + "\n(circle IgnitionOn)\n  " + on + "\n(circle IgnitionOff)\n  " + off + "\n(circle Problem)\n  " + problems + "\n";
		}

		/// <summary>
		/// The refreshed line shows the stored refresh time converted to local time and printed
		/// with the current culture's default DateTime format.
		/// </summary>
		static string Refreshed()
		{
			return "  " + AppResources.Refreshed + ": " + Settings.OnlinePositionRefreshDateSettings.ToLocalTime() + "\n";
		}

		/// <summary>
		/// Depth-first search over logical children: returns the element itself when it is a T,
		/// else the first match found among its children in order, or null when there is none.
		/// </summary>
		internal static T Find<T>(Element element) where T : Element
		{
			return element as T ?? element.LogicalChildren.Select(Find<T>).FirstOrDefault(e => e != null);
		}

		/// <summary>
		/// Gets the Android renderer of the page's MapCatMapView and returns the MapboxMap of its
		/// native MapView, so tests can read markers and camera on the native side.
		/// </summary>
		static MapboxMap NativeMap(AppSession app)
		{
			var renderer = (ViewRenderer<MapCatMapView, Android.Views.View>)Platform.GetRenderer(Find<MapCatMapView>(app.Host.CurrentPage));
			return ((MapView)renderer.Control).Map;
		}

		[Fact]
		public void MainPageShowsCountsMarkersAndTheRefreshedDate()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = app.Run("show");

				Assert.Contains("map: style asset://nvcmaptiler.json, camera 23.8165,9.5268 zoom ", screen);
				Assert.Contains(Abc + "\n  " + Def + "\n", screen);
				// A unit at 0,0 still gets a marker, with its own icon.
				Assert.Contains("marker \"GHI-789 | Skoda Octavia\" at 0,0 icon resource 2131165584", screen);
				// The native map holds five markers, matching the All count below.
				Assert.Equal(5, NativeMap(app).Markers.Count);
				Assert.Contains(Counts(5, 2, 2, 1), screen);
				Assert.Contains(Refreshed(), screen);
			}
		}

		[Fact]
		public void InfoCircleFiltersTheMarkersIsKeptAndATapOnTheSelectedOneZoomsToAll()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = app.Run("tap circle IgnitionOn");

				Assert.Contains("(circle IgnitionOn, selected)", screen);
				// After filtering, the camera moves to a new centre.
				Assert.Contains("camera 47.501,18.32 zoom ", screen);
				Assert.Contains(Abc + "\n  " + Hasky + "\n", screen);
				Assert.DoesNotContain(Def, screen);
				Assert.Equal((int)InfoCircle.InfoCircleType.IgnitionOn, Settings.SelectedInfoCircleTypeSettings);

				// Tapping the already selected circle must restore the camera kept here. The
				// camera is first moved away on the host loop so that the return can be observed.
				var all = NativeMap(app).CameraPosition;
				app.Host.Loop.Send(_ => NativeMap(app).MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(40, 10))), null);
				app.Run("tap circle IgnitionOn");
				Assert.Equal(all.Target.ToString(), NativeMap(app).CameraPosition.Target.ToString());
				Assert.Equal(all.Zoom, NativeMap(app).CameraPosition.Zoom);
			}
		}

		[Fact]
		public void TimerBringsTheChangedPositionAndCountsMarkersAndDateFollow()
		{
			using (var app = AppSession.LoggedIn())
			{
				var before = Settings.OnlinePositionRefreshDateSettings;
				var abc = app.Server.Data.Units.First(u => u.Unit.Label == "ABC-123").OnlinePosition;
				abc.Lat = 47.68;
				abc.Lon = 17.65;
				abc.Ignition = 1;
				abc.Date = abc.Date.AddMinutes(10);

				// Runs one fetch off the UI thread and waits for it instead of waiting for the
				// timer. ABC-123 changed position, ignition and date, so its marker, the counts
				// (one unit moves from the second count to the third) and the refresh date all
				// change.
				Task.Run(App.OnlineDataFetcher.FetchOnlinePositionsAsync).Wait();
				var screen = app.Run("show");

				Assert.Contains("marker \"ABC-123 | Volvo FH\" at 47.68,17.65 icon resource 2131165278", screen);
				Assert.DoesNotContain(Abc, screen);
				Assert.Contains(Counts(5, 1, 3, 1), screen);
				Assert.True(Settings.OnlinePositionRefreshDateSettings > before);
				Assert.Contains(Refreshed(), screen);
			}
		}

		[Fact]
		public void BottomBarOpensAndClosesAndIsKept()
		{
			using (var app = AppSession.LoggedIn())
			{
				// The bar label shows its state before the tap: tapping the open bar closes it,
				// and the state is kept in Settings.
				Assert.Contains("(bar closed)", app.Run("tap bar open"));
				Assert.False(Settings.MainBarOpenSettings);

				Assert.Contains("(bar open)", app.Run("tap bar closed"));
				Assert.True(Settings.MainBarOpenSettings);
			}
		}

		[Fact]
		public void MapTypeOffersTheSevenStylesKeepsThePickAndSetsItOnTheMap()
		{
			using (var app = AppSession.LoggedIn())
			{
				var screen = app.Run("tap " + AppResources.MapType);
				Assert.Contains("<" + AppResources.Normal + "> <Topo> <" + AppResources.Hybrid + "> <" + AppResources.Light + "> <" + AppResources.Dark + "> <" + AppResources.Gray + "> <Voyager>", screen);

				screen = app.Run("pick " + AppResources.Hybrid);

				Assert.Contains("map: style https://api.maptiler.com/maps/hybrid/style.json?key=YOUR_MAPTILER_KEY,", screen);
				// The stored value is the picked style's index in the list of seven; Hybrid is
				// third, so it is 2.
				Assert.Equal(2, Settings.MapTypeSettings);
			}
		}

		[Fact]
		public void PositionsAndSettingsButtonsOpenTheirPages()
		{
			using (var app = AppSession.LoggedIn())
			{
				Assert.Contains("[OnlinePositionPage]", app.Run("tap " + AppResources.Positions));
				Assert.Contains("[MainPageByMapCat]", app.Run("back"));
				Assert.Contains("[SettingsPage]", app.Run("tap " + AppResources.Settings));
			}
		}

		[Fact]
		public void MarkerInfoWindowOpensTheUnitDetailsAfterFetchingItsDataPoints()
		{
			using (var app = AppSession.LoggedIn())
			{
				var log = new StringWriter();
				app.Server.Log = log;

				// Tapping a marker's info window fetches the unit's data points from the server
				// before the details page opens.
				var screen = app.Run("tap DEF-456");

				Assert.Contains("== DEF-456 " + AppResources.Position.ToLower() + " [OnlinePosDetailsPageByMapCat]", screen);
				Assert.Contains("GET allcurrentdatapoints -> 200", log.ToString());
			}
		}

		[Fact]
		public void IosMainPageShowsPinsCountsFiltersAndTheCalloutOpensTheDetails()
		{
			using (var app = AppSession.LoggedIn())
			{
				try
				{
					// Switching the platform and replacing the main page on the host loop makes
					// the app build the iOS MainPage inside the same session.
					app.Host.Loop.Send(_ => { Device.RuntimePlatform = Device.iOS; Application.Current.MainPage = new NavigationPage(new MainPage()); }, null);
					var screen = app.Run("show");

					Assert.Contains("[MainPage]", screen);
					Assert.Contains("  pin \"ABC-123 | Volvo FH\" at 47.633,18.075: ", screen);
					Assert.Equal(5, Find<WELNOLIOMap>(app.Host.CurrentPage).Pins.Count);
					Assert.Contains(Counts(5, 2, 2, 1), screen);

					screen = app.Run("tap circle IgnitionOn");
					var map = Find<WELNOLIOMap>(app.Host.CurrentPage);
					Assert.Equal(new[] { "ABC-123 | Volvo FH", "HA-SKY | Pipistrel Velis" }, map.Pins.Select(p => p.Label).ToArray());
					Assert.Equal((int)InfoCircle.InfoCircleType.IgnitionOn, Settings.SelectedInfoCircleTypeSettings);

					// Fires the callout of the pin with Id 105 on the host loop; the screen check
					// below expects the details of HA-SKY.
					app.Host.Loop.Send(_ => map.FirePinCalloutPressed(map.NavCenterPins.First(p => p.Id == "105")), null);
					Assert.Contains("== HA-SKY " + AppResources.Position.ToLower() + " [OnlinePosDetailsPage]", app.Run("show"));
				}
				finally
				{
					// Device.RuntimePlatform is shared by all later tests, so it is reset even
					// when an assertion fails.
					Device.RuntimePlatform = Device.Android;
				}
			}
		}
	}
}
