/*
 * Returns the numeric mobile operator code (country code plus network code) reported by the
 * Android TelephonyManager, or the string "0" when the service is unavailable or the code is
 * empty, so callers never receive null.
 */
using Android.Telephony;
using WelreNix.DependencyServices;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelreNix.Droid.MobileNetworkInfo))]
namespace WelreNix.Droid
{
    public class MobileNetworkInfo : IMobileNetworkInfo
    {
		public string Carrier()
		{
            TelephonyManager manager = (TelephonyManager)CrossCurrentActivity.Current.Activity.ApplicationContext.GetSystemService(Android.Content.Context.TelephonyService);
            if (manager == null)
                return "0";

            if (!string.IsNullOrEmpty(manager.NetworkOperator))
                return manager.NetworkOperator;
            else
                return "0";
        }
        
    }
}
