// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current.Activity, the activity the system started last.
using Android.App;

namespace Plugin.CurrentActivity
{
	public static class CrossCurrentActivity
	{
		public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
	}

	public class CurrentActivityImplementation
	{
		public Activity Activity => AndroidSystem.CurrentActivity;
	}
}
