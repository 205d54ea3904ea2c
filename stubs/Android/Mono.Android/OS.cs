// Stand-in for Mono.Android: Android.OS (Bundle, Build.VERSION).
using System.Collections.Generic;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public ICollection<string> KeySet()
		{
			return _values.Keys;
		}

		public string GetString(string key)
		{
			return _values.TryGetValue(key, out var value) ? value : null;
		}
	}

	public enum BuildVersionCodes
	{
		O = 26,
		P = 28,
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at API 28; Android reports the device's level.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
		}
	}
}
