/*
 * Shows the string as a two-second toast with a fixed title through the IToastNotifier from
 * DependencyService, returning without awaiting the toast's task.
 */
using System;
using WelreNix.DependencyServices;
using Xamarin.Forms;

namespace WelreNix.Extensions
{
    public static class StringExtensions
    {
        public static void ToToast(this string message, ToastNotificationType type, object context = null)
        {
            DependencyService.Get<IToastNotifier>().Notify(type, "NavCenter Plus", message, TimeSpan.FromSeconds(2), context);
        }
    }
}
