// Stand-in for Mono.Android: Android.Graphics.Bitmap (no pixels).
using System.IO;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public sealed class CompressFormat
		{
			public static readonly CompressFormat Png = new CompressFormat();
		}

		/// <summary>
		/// Writes nothing, unlike Android; returns true.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			return true;
		}
	}
}
