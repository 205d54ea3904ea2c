// Stand-in for Xamarin.Forms: ImageSource, FileImageSource (file names, implicit from string).
namespace Xamarin.Forms
{
	public abstract class ImageSource : Element
	{
		/// <summary>
		/// Every string becomes a file source here. Xamarin.Forms turns absolute URIs into a
		/// UriImageSource.
		/// </summary>
		public static implicit operator ImageSource(string source) => source == null ? null : new FileImageSource { File = source };
	}

	public sealed class FileImageSource : ImageSource
	{
		public string File { get; set; }

		public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };

		public static implicit operator string(FileImageSource file) => file?.File;

		public override string ToString() => File;
	}
}
