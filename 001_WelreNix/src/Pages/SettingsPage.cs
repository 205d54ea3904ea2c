/*
 * Builds the settings screen in code as a single column of section headings, toggle rows,
 * read-only value rows and orange navigation buttons inside a scroll view, with an About button
 * pinned below it. The two switches write to Settings on every toggle, so nothing else needs
 * saving. The server and user name labels read Settings once, in the constructor. Each button
 * pushes another page onto this page's navigation stack, and every appearance of the page sends an
 * analytics event with the stored server and user name.
 */
using Microsoft.AppCenter.Analytics;
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.Style;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace WelreNix.Pages
{
    /// <summary>
    /// The constructor builds the whole visual tree and leaves no fields, so every control is
    /// reachable only through the closures that capture it.
    /// </summary>
    public class SettingsPage : ContentPage
    {
        #region Constructors

        public SettingsPage()
        {
            // On iOS, keeps content out of the areas covered by the notch, status bar and home
            // indicator; other platforms ignore this call.
            On<iOS>().SetUseSafeArea(true);
            // Renders the controls with the Material visual, so switches and buttons take that
            // look instead of the platform default.
            Visual = VisualMarker.Material;
            // Sets the back button text that pages pushed from here show for returning to this
            // page; an empty string leaves only the arrow. It, and the navigation bar setting,
            // only take effect when the page is hosted in a NavigationPage.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.Settings;

            // Row 0 (star) gets whatever height remains after row 1 (auto) has sized itself to the
            // About button. The settings list therefore scrolls while About stays fixed at the
            // bottom.
            var rootGrid = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                },
            };

            // Eleven rows for the inner column, matched one-to-one by the row indices 0 to 10
            // passed to grid.Children.Add below. Inserting a control means adding a definition and
            // shifting every later index.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
            };

            var positionLabel = new Label
            {
                Text = AppResources.PositionSettings.ToUpper(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            // Grid.Children.Add takes the column first and the row second, so this is column 0,
            // row 0.
            grid.Children.Add(positionLabel, 0, 0);

            // The label column takes the remaining width, while the switch sits right-aligned in a
            // fixed 100-unit column.
            var positionGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) },
                },
            };

            var intelligentZoomLabel = new Label
            {
                Text = AppResources.IntelligentZoom,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // IsToggled is seeded from Settings before the Toggled handler is attached. Setting
            // the initial value therefore does not trigger a write back.
            var intelligentZoomSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsToggled = Settings.IntelligentZoomSettings,
            };
            // Persists on each change with no confirmation step; reading IsToggled from the
            // captured switch gives the new state.
            intelligentZoomSwitch.Toggled += (sender, e) =>
            {
                Settings.IntelligentZoomSettings = intelligentZoomSwitch.IsToggled;
            };

            positionGrid.Children.Add(intelligentZoomLabel, 0, 0);
            positionGrid.Children.Add(intelligentZoomSwitch, 1, 0);
            grid.Children.Add(positionGrid, 0, 1);

            var orderByUnitLabelGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) },
                },
            };

            var orderByUnitLabelLabel = new Label
            {
                Text = AppResources.OrderByUnitLabel,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            var orderByUnitLabelSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsToggled = Settings.OrderByUnitLabelSettings,
            };
            orderByUnitLabelSwitch.Toggled += (sender, e) =>
            {
                Settings.OrderByUnitLabelSettings = orderByUnitLabelSwitch.IsToggled;
            };

            orderByUnitLabelGrid.Children.Add(orderByUnitLabelLabel, 0, 0);
            orderByUnitLabelGrid.Children.Add(orderByUnitLabelSwitch, 1, 0);
            grid.Children.Add(orderByUnitLabelGrid, 0, 2);

            var userLabel = new Label
            {
                Text = AppResources.User.ToUpper(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            grid.Children.Add(userLabel, 0, 3);

            // The value column is 150 units wide, wider than the 100 used for switches, to leave
            // room for text such as a server address.
            var serverGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(150, GridUnitType.Absolute) },
                },
            };

            var serverLabel = new Label
            {
                Text = AppResources.Server,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // Shows the literal "Default" when the stored URL is empty or only whitespace, e.g. "
            // " trims to "". Otherwise it shows the stored value untrimmed, surrounding spaces
            // included.
            var serverURLLabel = new Label
            {
                Text = Settings.ServerURLSettings.Trim() != string.Empty ? Settings.ServerURLSettings : "Default",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
            };

            serverGrid.Children.Add(serverLabel, 0, 0);

            serverGrid.Children.Add(serverURLLabel, 1, 0);
            grid.Children.Add(serverGrid, 0, 4);

            var userGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(150, GridUnitType.Absolute) },
                },
            };

            var userNameLabel = new Label
            {
                Text = AppResources.UserName,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // Like the server label, this text is set once here and is not refreshed when the page
            // reappears.
            var userNameValueLabel = new Label
            {
                Text = Settings.UserNameSettings,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
            };

            userGrid.Children.Add(userNameLabel, 0, 0);
            userGrid.Children.Add(userNameValueLabel, 1, 0);
            grid.Children.Add(userGrid, 0, 5);

            var changePasswordButton = new Button
            {
                Text = AppResources.ChangePassword.ToUpper(),
                BackgroundColor = WELNOLIOColors.Orange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
            };
            // Handlers are async lambdas on events, so they run as fire-and-forget. Any exception
            // from PushAsync surfaces on the UI context rather than to a caller.
            changePasswordButton.Clicked += async (sender, e) =>
            {
                await Navigation.PushAsync(new ChangePasswordPage());
            };
            grid.Children.Add(changePasswordButton, 0, 6);

            var unitsLabel = new Label
            {
                Text = AppResources.Units.ToUpper(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            grid.Children.Add(unitsLabel, 0, 7);

            var alertsButton = new Button
            {
                Text = AppResources.Alerts.ToUpper(),
                BackgroundColor = WELNOLIOColors.Orange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
            };
            alertsButton.Clicked += async (sender, e) =>
            {
                // Built at click time, so the list reflects the positions held by the online
                // fetcher at that moment, not when the page was created. Units are taken from each
                // position and sorted by Label with the default string comparer, e.g. labels "B",
                // "A" become "A", "B".
                List<NVCAPIUnit> units = App.OnlineDataFetcher.OnlinePositions.Select(p => p.Unit).OrderBy(u => u.Label).ToList();
                // AlertAdmin mode opens the units list for alert administration instead of its
                // other mode.
                var unitPage = new UnitsPage(UnitsPage.UnitsPageMode.AlertAdmin, units);
                await Navigation.PushAsync(unitPage);
            };
            grid.Children.Add(alertsButton, 0, 8);

            var reportsLabel = new Label
            {
                Text = AppResources.Reports.ToUpper(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            grid.Children.Add(reportsLabel, 0, 9);

            var drivingLogButton = new Button
            {
                Text = AppResources.DrivingLog.ToUpper(),
                BackgroundColor = WELNOLIOColors.Orange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
            };
            drivingLogButton.Clicked += async (sender, e) =>
            {
                var drivingLogSettingsPage = new DrivingLogSettingsPage();
                await Navigation.PushAsync(drivingLogSettingsPage);
            };
            // The driving log button goes in row 10, the only star-sized row of the inner grid.
            grid.Children.Add(drivingLogButton, 0, 10);

            // Only the inner grid scrolls. The About button is added to the root grid directly, so
            // it stays visible.
            var scrollView = new ScrollView
            {
                Content = grid,
            };
            rootGrid.Children.Add(scrollView, 0, 0);

            var aboutButton = new Button
            {
                Text = AppResources.About.ToUpper(),
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
            };
            aboutButton.Clicked += async (sender, e) =>
            {
                await Navigation.PushAsync(new AboutPage());
            };

            // Row 1 is the root grid's auto row, which keeps About below the scroll area at its
            // natural height.
            rootGrid.Children.Add(aboutButton, 0, 1);
            Content = rootGrid;
        }

        #endregion Constructors

        /// <summary>
        /// OnAppearing runs on the first display and again whenever a page pushed from here is
        /// popped. Each return therefore logs another event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sends the raw stored server URL, which may be empty where the screen shows
            // "Default", together with the stored user name.
            Analytics.TrackEvent("SettingsPage", new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
        }
    }
}
