// The host's side of the stand-ins (stands in for the phone's screen and system): what the
// platform would show or open (dialogs to answer, toasts, links, shares, SMS, analytics) is kept
// here for the host (example/, tests) to print and answer.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public class HostDialog
	{
		public string Kind;
		public string Title;
		public string Message;
		public string[] Buttons;
		internal TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
	}

	public static class StubHost
	{
		public static readonly List<HostDialog> Dialogs = new List<HostDialog>();
		public static readonly List<string> Records = new List<string>();
		public static SynchronizationContext MainThread;

		public static Task<string> ShowDialog(string kind, string title, string message, params string[] buttons)
		{
			var dialog = new HostDialog { Kind = kind, Title = title, Message = message, Buttons = buttons };
			lock (Dialogs)
				Dialogs.Add(dialog);
			return dialog.Answer.Task;
		}

		public static void Answer(string button)
		{
			HostDialog dialog;
			lock (Dialogs)
			{
				if (Dialogs.Count == 0)
					return;
				dialog = Dialogs[Dialogs.Count - 1];
				Dialogs.Remove(dialog);
			}
			dialog.Answer.TrySetResult(button);
		}

		public static void Record(string what)
		{
			lock (Records)
				Records.Add(what);
		}
	}
}
