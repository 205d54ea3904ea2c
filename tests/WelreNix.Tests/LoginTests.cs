using WelreNix.Helpers;
using Xunit;

namespace WelreNix.Tests
{
	public class LoginTests
	{
		[Fact]
		public void LoginWithoutUserNameSaysItIsMissing()
		{
			using (var app = new AppSession())
			{
				app.Start();
				var screen = app.Run("tap " + AppResources.LoginText.ToUpper());

				Assert.Contains(AppResources.UserNameIsMissing, screen);
				Assert.False(Settings.LoggedInSettings);
			}
		}
	}
}
