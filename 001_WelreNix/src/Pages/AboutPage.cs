/*
 * Builds an information page with a scrollable logo-and-text column above a button that opens a
 * web address through ShareUtils.OpenURLVIABrowser. The toolbar item opens an action sheet
 * offering support by phone or email. The choice leads to CallSupport or EmailSupport, which may
 * ask for confirmation and then hand a tel: or mailto: URI built from Settings to the platform.
 * Each time the page appears it logs an analytics event with the configured server and user name.
 * Errors raised anywhere in the support menu are reported to crash tracking with those same two
 * values.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.Helpers;
using WelreNix.Style;
using WelreNix.Utils;
using NControl;
using Xamarin.Forms;

namespace WelreNix.Pages
{
    public class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Insets the content from the iOS safe area; the call only affects iOS.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            Visual = VisualMarker.Material;
            // The back-button title belongs to pages pushed above this one, so their back button
            // shows no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            this.Title = AppResources.About;
            this.ToolbarItems.Add(new ToolbarItem()
            {
                Icon = "ic_more_vert_white.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () =>
                {
                    await ShowSubMenu();
                })
            });

            // The star row takes all height left after the auto row, which sizes itself to the
            // button, so the button stays pinned at the bottom. The white background keeps alpha
            // 0.9 through ColorWithTrancparency.
            Grid pageGrid = new Grid
            {
                Padding = new Thickness(10),  BackgroundColor=WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),RowSpacing=0,ColumnSpacing=1, VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },  new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                }
            };

            Image logo = new Image { Source = "velriza_logo.png", HeightRequest = 150, Margin = new Thickness(40, 20, 40, 10) };
            Label lblVelriZa = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), Text = "VelriZa Plus" };           
            Label lblVersion = new Label { FontAttributes = FontAttributes.None, HorizontalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), Text = "1.0.35" };
            Label lblDevelopment = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), Text = AppResources.Development };
            Label lblDeveloper = new Label { FontAttributes = FontAttributes.None, HorizontalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), Text = "VelriZa Kft." };

            StackLayout textsStack = new StackLayout
            {
                Children = { logo,lblVelriZa, lblVersion, lblDevelopment, lblDeveloper }
            };

            // The scroll view lets the text column scroll when it is taller than the star row
            // instead of pushing the button off screen.
            ScrollView scroll = new ScrollView() { Content = textsStack };
            pageGrid.Children.Add(scroll, 0, 0);

            Button btnWeb = new Button { BackgroundColor = WELNOLIOColors.DarkOrange, Text = "WEB", FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            btnWeb.Clicked += (sender, e) =>
            {
                ShareUtils.OpenURLVIABrowser("http://www.velriza.hu");
            };
            pageGrid.Children.Add(btnWeb, 0, 1);
         
            Content = pageGrid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackEvent("AboutPage", new System.Collections.Generic.Dictionary<string, string>
            {
                { "Server", Settings.ServerURLSettings },
                { "UserName",Settings.UserNameSettings  }
            });
        }

        async System.Threading.Tasks.Task ShowSubMenu()
        {
            try
            {

                // DisplayActionSheet returns the text of the tapped option, so the result is
                // compared against the same resource strings. The cancel text, or any other
                // result, matches neither branch and nothing happens.
                string chosen_option = await DisplayActionSheet(null, AppResources.Cancel, null, new string[]
                    {  AppResources.SupportPhone,AppResources.SupportEmail });

                if (chosen_option == AppResources.SupportPhone)
                {
                    await CallSupport();
                }
                else if (chosen_option == AppResources.SupportEmail)
                {
                    await EmailSupport();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName",Settings.UserNameSettings  }
                });
            }
        }

        async System.Threading.Tasks.Task CallSupport()
        {
            // A confirmation is requested only on Android. On other platforms the tel: URI is
            // opened straight away.
            if (Device.RuntimePlatform == Device.Android)
            {
                bool agree = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.SurePhoneCall, "VelriZa Plus", AppResources.Yes, AppResources.No);
                if (!agree)
                    return;
            }

            Device.OpenUri(new Uri("tel:" + Settings.SupportPhone));
        }

        async System.Threading.Tasks.Task EmailSupport()
        {
            // Unlike the phone call, email asks for confirmation on every platform, and a refusal
            // returns without opening anything.
            bool agree = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppResources.SureWriteEmail, "VelriZa Plus", AppResources.Yes, AppResources.No);
            if (!agree)
                return;
            Device.OpenUri(new Uri("mailto:" + Settings.SupportEmail));
        }
    }
}
