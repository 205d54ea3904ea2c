/*
 * Shows a page holding only a stack layout with one fixed welcome label; the page takes no
 * arguments and keeps no state.
 */
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace WelreNix.Pages
{
    public class UnitAdministrationPage : ContentPage
    {
        public UnitAdministrationPage()
        {
            Content = new StackLayout
            {
                Children = {
                    new Label { Text = "Welcome to Xamarin.Forms!" }
                }
            };
        }
    }
}
