// Stand-in for the Android system under Mono.Android (the host's side): starts an activity, presses the back key,
// keeps the system services, the registered broadcast receivers, the network operator and how an SMS send ends.
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Telephony;

namespace Android.App
{
	public static class AndroidSystem
	{
		static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

		public static string NetworkOperator { get; set; } = "";

		public static Result SmsResult { get; set; } = Result.Ok;

		public static Activity CurrentActivity { get; private set; }

		internal static Context Application { get; } = new Context();

		public static T Launch<T>(Bundle extras = null) where T : Activity, new()
		{
			var activity = new T();
			activity.Intent = new Intent { Extras = extras };
			activity.Title = typeof(T).GetCustomAttribute<ActivityAttribute>()?.Label;
			CurrentActivity = activity;
			// Only OnCreate runs here; Android follows it with OnStart and OnResume before the
			// activity is shown.
			activity.PerformCreate(null);
			return activity;
		}

		public static void Back()
		{
			CurrentActivity?.OnBackPressed();
		}

		internal static Java.Lang.Object GetSystemService(string name)
		{
			lock (services)
			{
				if (!services.TryGetValue(name, out var service))
				{
					switch (name)
					{
						case Context.NotificationService: service = new NotificationManager(); break;
						case Context.TelephonyService: service = new TelephonyManager(); break;
						case Context.LocationService: service = new LocationManager(); break;
						default: return null;
					}
					services[name] = service;
				}
				return service;
			}
		}

		internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
		}

		internal static void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
				receivers.RemoveAll(r => r.Key == receiver);
		}

		internal static void SendBroadcast(Context context, Intent intent, Result code)
		{
			List<KeyValuePair<BroadcastReceiver, IntentFilter>> matching;
			lock (receivers)
				matching = receivers.FindAll(r => r.Value.Action == intent.Action);
			foreach (var receiver in matching)
			{
				receiver.Key.ResultCode = code;
				receiver.Key.OnReceive(context, intent);
			}
		}
	}
}
