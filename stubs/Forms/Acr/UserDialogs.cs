// Stand-in for Acr.UserDialogs: UserDialogs.Instance alerts and confirms (shown and answered by the host), loading indicator (recorded).
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
	public enum MaskType { Black, Clear, Gradient }

	public static class UserDialogs
	{
		public static UserDialogsImpl Instance { get; } = new UserDialogsImpl();

		public static void Init(object activity) { }
	}

	public class UserDialogsImpl
	{
		bool _loading;

		public async Task AlertAsync(string message, string title = null, string okText = null)
		{
			await StubHost.ShowDialog("alert", title, message, okText ?? "Ok");
		}

		public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
		{
			okText = okText ?? "Ok";
			return await StubHost.ShowDialog("confirm", title, message, okText, cancelText ?? "Cancel") == okText;
		}

		/// <summary>
		/// maskType is ignored and only a record is kept; Acr shows an on-screen loading dialog.
		/// </summary>
		public void ShowLoading(string title = null, MaskType? maskType = null)
		{
			_loading = true;
			StubHost.Record("loading: " + title);
		}

		public void HideLoading()
		{
			if (!_loading)
				return;
			_loading = false;
			StubHost.Record("loading: off");
		}
	}
}
