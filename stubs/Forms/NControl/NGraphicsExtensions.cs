// Stand-in for NControl.Controls: the ToNColor extension (Xamarin.Forms Color to NGraphics colour).
using NGraphics;

namespace NControl.Controls
{
	public static class NGraphicsExtensions
	{
		public static NColor ToNColor(this Xamarin.Forms.Color color)
		{
			return new NColor(color.R, color.G, color.B, color.A);
		}
	}
}
