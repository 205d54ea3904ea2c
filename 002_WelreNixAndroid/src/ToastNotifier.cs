/*
 * Shows only the description, as a short Android toast on the current activity, and returns a task
 * already completed with true, so awaiting callers continue at once.
 */
using Android.Widget;
using WelreNix.DependencyServices;
using Plugin.CurrentActivity;
using System;
using System.Threading.Tasks;
using static Android.Widget.Toast;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelreNix.Droid.ToastNotifier))]
namespace WelreNix.Droid
{
    public class ToastNotifier : IToastNotifier
    {
        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null)
        {
            var tcs = new TaskCompletionSource<bool>();

            MakeText(CrossCurrentActivity.Current.Activity, description, ToastLength.Short).Show();
            // The result is set before returning, so the task does not wait for the toast to
            // disappear.
            tcs.SetResult(true);

            return tcs.Task;
        }

        public void HideAll()
        {

        }
    }
}
