// Stand-in for Xamarin.GooglePlayServices.Basement: Android.Gms.Common (Play Services report available).
using Android.Content;

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public int IsGooglePlayServicesAvailable(Context context)
		{
			// Always Success, unlike Play Services, which checks the device.
			return ConnectionResult.Success;
		}

		public bool IsUserResolvableError(int errorCode)
		{
			return false;
		}

		public string GetErrorString(int errorCode)
		{
			return "error " + errorCode;
		}
	}
}
