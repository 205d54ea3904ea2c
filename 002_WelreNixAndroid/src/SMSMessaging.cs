/*
 * Sends text messages through Android's SmsManager and reports each send outcome back to the
 * shared App. The constructor registers SMSSentReceiver and SMSDeliveredReceiver on the
 * application context for the SMS_SENT and SMS_DELIVERED actions. SendSMS attaches pending
 * broadcasts with those same actions, so the system's sent callback reaches SMSSentReceiver. That
 * receiver maps the result code and posts OnSMSSendingCompleted through MessagingCenter.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using WelreNix.DependencyServices;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelreNix.Droid.SMSMessaging))]
namespace WelreNix.Droid
{
    public class SMSMessaging : ISMSMessaging
    {
        private BroadcastReceiver _smsSentBroadcastReceiver = null;
        private BroadcastReceiver _smsDeliveredBroadcastReceiver = null;
        public SMSMessaging()
        {
            this._smsSentBroadcastReceiver = new SMSSentReceiver();
            this._smsDeliveredBroadcastReceiver = new SMSDeliveredReceiver();
            // These action strings must match the Intents built in SendSMS, or the receivers never
            // hear the result.
            CrossCurrentActivity.Current.Activity.ApplicationContext.RegisterReceiver(this._smsSentBroadcastReceiver, new IntentFilter("SMS_SENT"));
            CrossCurrentActivity.Current.Activity.ApplicationContext.RegisterReceiver(this._smsDeliveredBroadcastReceiver, new IntentFilter("SMS_DELIVERED"));
        }

        ~SMSMessaging()
        {
            // Make sure that we don't receive broadcast messages anymore!
            CrossCurrentActivity.Current.Activity.ApplicationContext.UnregisterReceiver(this._smsSentBroadcastReceiver);
            CrossCurrentActivity.Current.Activity.ApplicationContext.UnregisterReceiver(this._smsDeliveredBroadcastReceiver);
        }

        public bool CanSendSMS
        {
            get
            {
                return true;
            }
        }

        public bool SendSMS(string telephoneNumber, string message)
        {
            // Both pending intents use request code 0 but differ by action, so Android keeps them
            // as two separate broadcasts.
            PendingIntent sentPI = PendingIntent.GetBroadcast(CrossCurrentActivity.Current.Activity.ApplicationContext, 0, new Intent("SMS_SENT"), 0);
            PendingIntent deliveredPI = PendingIntent.GetBroadcast(CrossCurrentActivity.Current.Activity.ApplicationContext, 0, new Intent("SMS_DELIVERED"), 0);
            SmsManager.Default.SendTextMessage(telephoneNumber, null, message, sentPI, deliveredPI);

            // True means only that the message was handed to SmsManager; the real outcome arrives
            // later through SMSSentReceiver.
            return true;
        }
    }

    [BroadcastReceiver(Exported = true)]
    public class SMSSentReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            SMSSendingResult result;

            // ResultCode holds the value the system set for the sent broadcast: Ok maps to
            // Success, the four listed SMS errors all map to GenericFailure, and any other code
            // becomes Unknown.
            switch ((int)this.ResultCode)
            {
                case (int)Result.Ok:
                    result = SMSSendingResult.Success;
                    break;
                case (int)SmsResultError.GenericFailure:
                    result = SMSSendingResult.GenericFailure;
                    break;
                case (int)SmsResultError.NoService:
                    result = SMSSendingResult.GenericFailure;
                    break;
                case (int)SmsResultError.NullPdu:
                    result = SMSSendingResult.GenericFailure;
                    break;
                case (int)SmsResultError.RadioOff:
                    result = SMSSendingResult.GenericFailure;
                    break;
                default:
                    result = SMSSendingResult.Unknown;
                    break;
            }

            // Subscribers listen on App with this message name to learn the result of each send.
            MessagingCenter.Send<App, SMSSendingResult>((App)Xamarin.Forms.Application.Current, "OnSMSSendingCompleted", result);
        }
    }

    [BroadcastReceiver(Exported = true)]
    public class SMSDeliveredReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
