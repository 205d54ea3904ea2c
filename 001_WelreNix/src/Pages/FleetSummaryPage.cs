/*
 * Shows a single static welcome label as the page content, with no navigation settings, data or
 * event handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace WelreNix.Pages
{
    public class FleetSummaryPage : ContentPage
    {
        public FleetSummaryPage()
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
