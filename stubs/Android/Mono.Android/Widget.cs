// Stand-in for Mono.Android: Android.Widget.Toast (shown = recorded for the host).
using Android.Content;
using Xamarin.Forms;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		readonly string _text;

		Toast(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Duration is ignored; Show only records text.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			StubHost.Record("toast: " + _text);
		}
	}
}
