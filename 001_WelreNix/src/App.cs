/*
 * Builds the app's root: it creates the shared OnlineDataFetcher, stores any device token sent as
 * a "DeviceTokenRecieved" message in Settings, and chooses the first page from the login setting
 * and the platform, wrapped in a NavigationPage so pages can be pushed. Lifecycle callbacks are
 * rebroadcast as "OnStart", "OnSleep" and "OnResume" messages.
 */
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.Pages;
using Xamarin.Forms;

namespace WelreNix
{
    public class App : Application
    {
        public static OnlineDataFetcher OnlineDataFetcher { get; private set; }

        public App()
        {
            OnlineDataFetcher = new OnlineDataFetcher(30);

            // Receives only messages sent with an App sender and a string argument.
            MessagingCenter.Subscribe<App, string>(this, "DeviceTokenRecieved", (sender, token) =>
            {
                Settings.DeviceTokenSettings = token;
            });

            Page startPage;
            if (!Settings.LoggedInSettings)
            {
                startPage = new LoginPage();
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                startPage = new MainPageByMapCat();
            }
            else
            {
                startPage = new MainPage();
            }

            MainPage = new NavigationPage(startPage);
        }

        protected override void OnStart()
        {
            MessagingCenter.Send<App>(this, "OnStart");
        }

        protected override void OnSleep()
        {
            MessagingCenter.Send<App>(this, "OnSleep");
        }

        protected override void OnResume()
        {
            MessagingCenter.Send<App>(this, "OnResume");
        }
    }
}
