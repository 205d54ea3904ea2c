// Stand-in for Mono.Android: Android.Util.Log (to the debug output, as logcat is to the phone).
namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			System.Diagnostics.Debug.WriteLine("D/" + tag + ": " + msg);
			return 0;
		}

		public static int Debug(string tag, string format, params object[] args)
		{
			return Debug(tag, string.Format(format, args));
		}
	}
}
