/*
 * Lets the user choose which driver is assigned to one unit and save that choice to the server.
 * Each time the page appears, RefreshDriverCombo loads the drivers, refreshes the unit from the
 * app's online positions and preselects its current driver. Picking a driver fills the phone and
 * e-mail labels, and Save sends the chosen driver's Id for the unit's UnitId. The toolbar button
 * opens a page for creating a driver, and returning from it runs OnAppearing again, which reloads
 * the list.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.DependencyServices;
using WelreNix.Extensions;
using WelreNix.Helpers;
using WelreNix.Style;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace WelreNix.Pages
{
	public class EditDriverPage : ContentPage
	{
		public EditDriverPage(NVCAPIUnit unit)
		{
			On<iOS>().SetUseSafeArea(true);
			Visual = VisualMarker.Material;
			NavigationPage.SetBackButtonTitle(this, string.Empty);
			NavigationPage.SetHasNavigationBar(this, true);

			// With a null unit the page keeps only the settings above and gets no title, toolbar
			// item, controls or content.
			if (unit == null)
				return;

			_unit = unit;

			Title = _unit.Label + " " + AppResources.Driver.ToLower();

			ToolbarItems.Add(new ToolbarItem
			{
				Icon = "add.png",
				Order = ToolbarItemOrder.Primary,
				Command = new Command(async () => await AddNewDriver())
			});

			_driverPhoneStack = new ParamValueStack(StackOrientation.Horizontal);
			_driverPhoneStack.ParamLabel.Text = string.Format("{0}:", AppResources.PhoneNumber);
			// Until a driver is selected, the phone label shows the unit's stored driver phone or
			// "-", and the e-mail label has no text.
			_driverPhoneStack.ValueLabel.Text = _unit.HasDriverPhone ? _unit.DriverPhone : "-";

			_driverEmailStack = new ParamValueStack(StackOrientation.Horizontal);
			_driverEmailStack.ParamLabel.Text = string.Format("{0}:", "E-mail");

			_driverComboBox = new SfComboBox { HeightRequest = 40, SuggestionMode = SuggestionMode.Contains };
			_driverComboBox.SelectionChanged += _driverComboBox_SelectionChanged;

			var stackLayout = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				Children =
				{
					_driverComboBox,
					_driverPhoneStack,
					_driverEmailStack
				}
			};

			var grid = new Grid
			{
				Padding = new Thickness(10),
				BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
				RowSpacing = 0,
				ColumnSpacing = 1,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = {
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
				}
			};

			var saveButton = new Button
			{
				Text = AppResources.Save.ToUpper(),
				FontAttributes = FontAttributes.Bold,
				BackgroundColor = WELNOLIOColors.DarkOrange,
				TextColor = Color.White
			};

			saveButton.Clicked += async (sender, e) =>
			{
				try
				{					
					// Without a selection nothing is sent, and the user sees the same alert used
					// for a failed save.
					if (_driverComboBox.SelectedItem == null)
					{
						await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful);
						return;
					}								

					UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);

					await Task.Delay(1000);

					var driver = (NVCAPIDriver)_driverComboBox.SelectedItem;

					var df = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());

					// A false result leads to an alert. A thrown exception is reported to Crashes
					// and shown with its message.
					var success = await df.PutDriverToUnitAsync(_unit.UnitId, driver.Id);

					UserDialogs.Instance.HideLoading();

					if (success)
						AppResources.Saved.ToToast(ToastNotificationType.Success);
					else
						await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful);
				}
				catch (Exception ex)
				{
					Crashes.TrackError(ex, new Dictionary<string, string> {
							{ "Server", Settings.ServerURLSettings },
							{ "UserName", Settings.UserNameSettings }
						});

					UserDialogs.Instance.HideLoading();

					await UserDialogs.Instance.AlertAsync(AppResources.SaveUnsuccesful + "\r\n" + ex.Message);
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			};

			grid.Children.Add(stackLayout, 0, 0);
			grid.Children.Add(saveButton, 0, 1);

			Content = grid;
		}

		/// <summary>
		/// Shows the selected driver's phone and e-mail, or "-" for both when the selection is
		/// cleared. A failure here is only reported, and the labels keep their old text.
		/// </summary>
		private void _driverComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
		{
			try
			{
				if (_driverComboBox.SelectedItem != null)
				{
					var driver = (NVCAPIDriver)_driverComboBox.SelectedItem;
					_driverPhoneStack.ValueLabel.Text = driver.Phone;
					_driverEmailStack.ValueLabel.Text = driver.Email;
				}
				else
				{
					_driverPhoneStack.ValueLabel.Text = "-";
					_driverEmailStack.ValueLabel.Text = "-";
				}
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex, new Dictionary<string, string> {
					{ "Server", Settings.ServerURLSettings },
					{ "UserName", Settings.UserNameSettings }
				});
			}
		}

		/// <summary>
		/// This is async void, so its exceptions are caught here. A failed driver load is reported
		/// to Crashes and the combo stays as it was.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			try
			{
				Analytics.TrackEvent("EditDriverPage", new Dictionary<string, string> {
						{ "Server", Settings.ServerURLSettings },
						{ "UserName", Settings.UserNameSettings },
						{ "Unit", _unit?.Label }
					});

				await RefreshDriverCombo();
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex, new Dictionary<string, string> {
							{ "Server", Settings.ServerURLSettings },
							{ "UserName", Settings.UserNameSettings }
						});
			}
		}

		private async Task RefreshDriverCombo()
		{
			var df = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings, APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());

			var drivers = await df.GetDriversAsync();

			// DisplayMemberPath makes the combo show and search each driver's Name property.
			_driverComboBox.DataSource = drivers;
			_driverComboBox.DisplayMemberPath = "Name";

			// Replaces the unit with the online copy that has the same UnitId, or keeps the
			// current object if none matches, so HasDriver and DriverId reflect the latest
			// positions.
			_unit = App.OnlineDataFetcher.OnlinePositions.FirstOrDefault(p => p.Unit.UnitId == _unit.UnitId)?.Unit ?? _unit;

			if (_unit.HasDriver)
			{
				// For example, if the unit's DriverId is 7 and the list holds drivers 3 and 7,
				// driver 7 is selected. If no Id matches, the selection is left unchanged.
				var driver = drivers.FirstOrDefault(d => d.Id == _unit.DriverId);
				if (driver != null)
					_driverComboBox.SelectedItem = driver;
			}
		}

		private async Task AddNewDriver()
		{
			await Navigation.PushAsync(new UnitNewDriverPage(_unit));
		}

		
		/// <summary>
		/// Starts as the unit passed in and is replaced by the online copy on every refresh.
		/// </summary>
		private NVCAPIUnit _unit;
		private SfComboBox _driverComboBox;
		private ParamValueStack _driverPhoneStack;
		private ParamValueStack _driverEmailStack;
	}
}
