// Stand-in for Xamarin.Android.Support.Fragment: Android.Support.V4.App.Fragment (the base of the fragment holding the map view).
namespace Android.Support.V4.App
{
	/// <summary>
	/// Empty here; the support library Fragment has lifecycle and view members.
	/// </summary>
	public class Fragment : Java.Lang.Object
	{
	}
}
