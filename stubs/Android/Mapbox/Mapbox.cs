// Stand-in for Mapbox Android SDK: Com.Mapbox.Mapboxsdk.Mapbox (the SDK's instance; the access token is not checked).
using Android.Content;

namespace Com.Mapbox.Mapboxsdk
{
	public sealed class Mapbox : Java.Lang.Object
	{
		static Mapbox instance;

		public static Mapbox GetInstance(Context context, string accessToken)
		{
			return instance ?? (instance = new Mapbox());
		}
	}
}
