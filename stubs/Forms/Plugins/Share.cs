// Stand-in for Plugin.Share: CrossShare.Current shares a message or opens a link in the browser (both recorded for the host).
using System.Threading.Tasks;
using Plugin.Share.Abstractions;
using Xamarin.Forms;

namespace Plugin.Share.Abstractions
{
	public class ShareMessage
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public string Url { get; set; }
	}

	public class ShareColor
	{
		public int R { get; set; }
		public int G { get; set; }
		public int B { get; set; }
	}

	public class BrowserOptions
	{
		public bool ChromeShowTitle { get; set; }
		public ShareColor ChromeToolbarColor { get; set; }
	}

	public interface IShare
	{
		Task<bool> Share(ShareMessage message);
		Task<bool> OpenBrowser(string url, BrowserOptions options = null);
	}
}

namespace Plugin.Share
{
	public static class CrossShare
	{
		public static IShare Current { get; } = new ShareImplementation();
	}

	public class ShareImplementation : IShare
	{
		public Task<bool> Share(ShareMessage message)
		{
			StubHost.Record($"share: {message.Title} | {message.Text} | {message.Url}");
			return Task.FromResult(true);
		}

		/// <summary>
		/// options is ignored and no browser opens, while the real plugin opens url in a browser
		/// styled by options.
		/// </summary>
		public Task<bool> OpenBrowser(string url, BrowserOptions options = null)
		{
			StubHost.Record("browser: " + url);
			return Task.FromResult(true);
		}
	}
}
