// Stand-in for Mono.Android: Android.App (Activity and its attribute, Result, PendingIntent, notification channels).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public bool ClearTaskOnLaunch { get; set; }
	}

	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; }

		public string Title { get; set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		internal void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		/// <summary>
		/// Finish only records the call here; on Android it closes the activity, which is then
		/// destroyed.
		/// </summary>
		public void Finish()
		{
			StubHost.Record("activity: finished");
		}

		/// <summary>
		/// nonRoot is ignored and true always comes back; Android returns false when nonRoot is
		/// false and this activity is not the root of its task.
		/// </summary>
		public bool MoveTaskToBack(bool nonRoot)
		{
			StubHost.Record("activity: task moved to back");
			return true;
		}
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		readonly Context _context;
		readonly Intent _intent;

		PendingIntent(Context context, Intent intent)
		{
			_context = context;
			_intent = intent;
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, int flags)
		{
			return new PendingIntent(context, intent);
		}

		internal void Send(Result code)
		{
			AndroidSystem.SendBroadcast(_context, _intent, code);
		}
	}

	public enum NotificationImportance
	{
		Default = 3,
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
			Importance = importance;
		}

		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; }
		public string Description { get; set; }
	}

	public class NotificationManager : Java.Lang.Object
	{
		public IList<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

		public void CreateNotificationChannel(NotificationChannel channel)
		{
			NotificationChannels.Add(channel);
			StubHost.Record("notification channel: " + channel.Id + " (" + channel.Name + ")");
		}
	}
}
