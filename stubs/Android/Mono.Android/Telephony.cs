// Stand-in for Mono.Android: Android.Telephony (TelephonyManager.NetworkOperator, SmsResultError codes, SmsManager: a sent SMS is recorded and its sent/delivered intents broadcast).
using Android.App;
using Xamarin.Forms;

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		public string NetworkOperator => AndroidSystem.NetworkOperator;
	}

	public enum SmsResultError
	{
		GenericFailure = 1,
		RadioOff = 2,
		NullPdu = 3,
		NoService = 4,
	}

	public sealed class SmsManager : Java.Lang.Object
	{
		public static SmsManager Default { get; } = new SmsManager();

		public void SendTextMessage(string destinationAddress, string scAddress, string text, PendingIntent sentIntent, PendingIntent deliveryIntent)
		{
			StubHost.Record("sms: " + destinationAddress + ": " + text);
			sentIntent?.Send(AndroidSystem.SmsResult);
			// Delivery is reported at once; Android waits for the network.
			if (AndroidSystem.SmsResult == Result.Ok)
				deliveryIntent?.Send(Result.Ok);
		}
	}
}
