// Stand-in for Mono.Android: Android.Locations (a location manager with no fix).
namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		public Location GetLastKnownLocation(string provider)
		{
			return null;
		}
	}
}
