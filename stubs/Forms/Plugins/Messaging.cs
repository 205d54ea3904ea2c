// Stand-in for Plugin.Messaging: CrossMessaging.Current.SmsMessenger (the SMS it would send is recorded).
using Xamarin.Forms;

namespace Plugin.Messaging
{
	public interface ISmsTask
	{
		bool CanSendSms { get; }
		void SendSms(string recipient = null, string message = null);
	}

	public interface IMessaging
	{
		ISmsTask SmsMessenger { get; }
	}

	public static class CrossMessaging
	{
		public static IMessaging Current { get; } = new MessagingImplementation();
	}

	public class MessagingImplementation : IMessaging, ISmsTask
	{
		public ISmsTask SmsMessenger => this;

		/// <summary>
		/// Always true here, while the real plugin checks whether the device can send SMS.
		/// </summary>
		public bool CanSendSms => true;

		public void SendSms(string recipient = null, string message = null)
		{
			StubHost.Record($"sms: to {recipient}: {message}");
		}
	}
}
