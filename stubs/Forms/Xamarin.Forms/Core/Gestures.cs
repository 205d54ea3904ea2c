// Stand-in for Xamarin.Forms: GestureRecognizer, TapGestureRecognizer (the host taps a view with SendTapped).
using System;

namespace Xamarin.Forms
{
	public class GestureRecognizer : Element
	{
	}

	public sealed class TapGestureRecognizer : GestureRecognizer
	{
		public event EventHandler Tapped;

		public void SendTapped(View sender)
		{
			Tapped?.Invoke(sender, EventArgs.Empty);
		}
	}
}
