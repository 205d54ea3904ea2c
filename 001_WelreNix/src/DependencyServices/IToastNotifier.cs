/*
 * Declares toasts: Notify shows one of three types for a duration and yields a bool, and HideAll
 * removes shown toasts.
 */
using System;
using System.Threading.Tasks;

namespace WelreNix.DependencyServices
{
    public enum ToastNotificationType
    {
        Info,
        Success,
        Error
    }

    public interface IToastNotifier
    {
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null);

        void HideAll();
    }
}
