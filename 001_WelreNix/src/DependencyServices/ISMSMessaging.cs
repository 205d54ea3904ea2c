/*
 * Declares SMS sending: CanSendSMS reports capability, SendSMS returns a bool, and
 * SMSSendingResult names possible outcomes.
 */
namespace WelreNix.DependencyServices
{
    public enum SMSSendingResult
    {
        Unknown,
        Success,
        Sent,
        Delivered,
        Canceled,
        Failed,
        GenericFailure
    }

    public interface ISMSMessaging
    {
        bool CanSendSMS { get; }

        bool SendSMS(string telephoneNumber, string message);
    }
}
