// Stand-in for Mono.Android: Android.Content (Context, Intent, IntentFilter, BroadcastReceiver) and Android.Content.PM (activity attribute values).
using System;
using Android.App;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string TelephonyService = "phone";
		public const string LocationService = "location";

		public virtual Context ApplicationContext => AndroidSystem.Application;

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			return AndroidSystem.GetSystemService(name);
		}

		/// <summary>
		/// Always null here; Android returns the current sticky broadcast that matches the filter,
		/// if there is one.
		/// </summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			AndroidSystem.RegisterReceiver(receiver, filter);
			return null;
		}

		public virtual void UnregisterReceiver(BroadcastReceiver receiver)
		{
			AndroidSystem.UnregisterReceiver(receiver);
		}
	}

	public class Intent : Java.Lang.Object
	{
		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; }

		public Android.OS.Bundle Extras { get; internal set; }
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action)
		{
			Action = action;
		}

		internal string Action { get; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public Result ResultCode { get; set; }

		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Exported { get; set; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenSize = 1024,
	}

	public enum LaunchMode
	{
		SingleTask = 2,
	}
}
