/*
 * A page of five on/off switches, each bound both ways to one driving-log setting in Settings,
 * plus a reset button at the bottom. Each switch is created with its stored value, and its Toggled
 * handler writes the new value straight back, so no save step exists. Reset writes the defaults
 * into Settings first and then moves the switches to match. The switches sit in a scrolling list
 * above the reset button.
 */
using System;

using WelreNix.Helpers;
using WelreNix.Style;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace WelreNix.Pages
{
    public class DrivingLogSettingsPage : ContentPage
    {
        /// <summary>
        /// The switches are kept as fields so the reset handler can move them after the defaults
        /// are written.
        /// </summary>
        Switch _parkingsSwitch;
        Switch _ignitionSwitch;
        Switch _digitSwitch;
        Switch _borderCrossingSwitch;
        Switch _driverEventsSwitch;

        public DrivingLogSettingsPage()
        {
            On<iOS>().SetUseSafeArea(true);
            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.DrivingLogSettings;

            var content = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
				}
            };

            // Switches fill rows 1 to 5 and row 0 stays empty; the final star row takes any
            // leftover height so the entries stay packed at the top.
            var innerContent = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
				}
            };

            // The same pattern repeats for each switch: start from the stored value, put it in a
            // labelled row, and persist every toggle at once.
            _parkingsSwitch = CreateEntrySwitch(Settings.DrivingLogParkingsSettings);
            var parkingsGrid = CreateEntryGrid(AppResources.Parkings, _parkingsSwitch);
            _parkingsSwitch.Toggled += (sender, e) =>
            {
                Settings.DrivingLogParkingsSettings = _parkingsSwitch.IsToggled;
            };
            innerContent.Children.Add(parkingsGrid, 0, 1);

			_ignitionSwitch = CreateEntrySwitch(Settings.DrivingLogIgnitionSettings);
			var ignitionGrid = CreateEntryGrid(AppResources.IgnitionChange, _ignitionSwitch);
			_ignitionSwitch.Toggled += (sender, e) =>
			{
				Settings.DrivingLogIgnitionSettings = _ignitionSwitch.IsToggled;
			};
			innerContent.Children.Add(ignitionGrid, 0, 2);

            _digitSwitch = CreateEntrySwitch(Settings.DrivingLogDigitSettings);
			var digitGrid = CreateEntryGrid(AppResources.DigitChanges, _digitSwitch);
			_digitSwitch.Toggled += (sender, e) =>
			{
				Settings.DrivingLogDigitSettings = _digitSwitch.IsToggled;
			};
			innerContent.Children.Add(digitGrid, 0, 3);

            _borderCrossingSwitch = CreateEntrySwitch(Settings.DrivingLogBorderCrossingSettings);
			var bcGrid = CreateEntryGrid(AppResources.BorderCrossings, _borderCrossingSwitch);
			_borderCrossingSwitch.Toggled += (sender, e) =>
			{
				Settings.DrivingLogBorderCrossingSettings = _borderCrossingSwitch.IsToggled;
			};
			innerContent.Children.Add(bcGrid, 0, 4);

            _driverEventsSwitch = CreateEntrySwitch(Settings.DrivingLogDriverEventSettings);
			var deGrid = CreateEntryGrid(AppResources.DriverEvents, _driverEventsSwitch);
			_driverEventsSwitch.Toggled += (sender, e) =>
			{
                Settings.DrivingLogDriverEventSettings = _driverEventsSwitch.IsToggled;
			};
			innerContent.Children.Add(deGrid, 0, 5);

			var scrollView = new ScrollView { Content = innerContent };

            content.Children.Add(scrollView, 0, 0);

            // The button occupies the Auto-height bottom row of the outer grid, so it stays
            // visible while the list above scrolls.
            var resetButton = new Button
            {
                Text = AppResources.Reset.ToUpper(),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = WELNOLIOColors.DarkOrange,
                TextColor = Color.White,
            };
            resetButton.Clicked += (sender, e) =>
            {
				// Settings are reset before the switches, so the values read back below are
				// already the defaults.
				Settings.DrivingLogParkingsSettings = Settings.DrivingLogParkingsDefault;
                Settings.DrivingLogBorderCrossingSettings = Settings.DrivingLogBorderCrossingDefault;
                Settings.DrivingLogDriverEventSettings = Settings.DrivingLogDriverEventsDefault;
                Settings.DrivingLogIgnitionSettings = Settings.DrivingLogIgnitionDefault;
                Settings.DrivingLogDigitSettings = Settings.DrivingLogDigitChangeDefault;

                // Setting IsToggled raises Toggled only when the value changes, and that handler
                // then writes back the same default just stored.
                _parkingsSwitch.IsToggled = Settings.DrivingLogParkingsSettings;
                _ignitionSwitch.IsToggled = Settings.DrivingLogIgnitionSettings;
                _digitSwitch.IsToggled = Settings.DrivingLogDigitSettings;
                _borderCrossingSwitch.IsToggled = Settings.DrivingLogBorderCrossingSettings;
                _driverEventsSwitch.IsToggled = Settings.DrivingLogDriverEventSettings;
            };

            content.Children.Add(resetButton, 0, 1);

            Content = content;
        }

		/// <summary>
		/// Aligned to the end and centred vertically so it sits at the right of its row beside the
		/// label.
		/// </summary>
		static Switch CreateEntrySwitch(bool isToggled)
		{
			return new Switch
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
                IsToggled = isToggled
			};
		}

		static Label CreateEntryLabel(string text)
		{
			return new Label
			{
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
		}

        /// <summary>
        /// The label takes all width left over, and the switch gets a fixed 100-unit column, so
        /// switches line up in every row.
        /// </summary>
        static Grid CreateEntryGrid(string labelText, Switch entrySwitch)
        {
            var entryGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) },
                }
            };

            var label = CreateEntryLabel(labelText);
            entryGrid.Children.Add(label, 0, 0);

            entryGrid.Children.Add(entrySwitch, 1, 0);

            return entryGrid;
        }
	}       
}
