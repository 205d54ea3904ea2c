/*
 * Shows one unit's usage as a list of days. Each row gives the date, distance, odometer and
 * working hours, with a header naming the date range and a bottom bar holding totals. The
 * constructor builds everything from the first entry of the supplied list. Selecting a row fetches
 * that day's stops from the server and pushes a stops page for them. A hidden date picker, opened
 * from the calendar toolbar item, fetches up to about a month of usage and replaces the list,
 * header and totals. UpdateStatusBar reads the shared _unitUses field, so it must run only after
 * that field holds a list whose first entry has uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.Style;
using NavCenterCore.Utils;
using Xamarin.Forms;
using Acr.UserDialogs;

using Page = Xamarin.Forms.Page;

namespace WelreNix.Pages
{
  public class UnitUsePage : ContentPage
  {
    /// <summary>
    /// Set once in the constructor. Its UnitId scopes every server request on this page, and its
    /// Label appears in the title and in analytics.
    /// </summary>
    private readonly NVCAPIUnit _unit;
    /// <summary>
    /// Replaced only by DateSelected after its checks pass, and read by UpdateStatusBar. Only the
    /// first entry is ever displayed or totalled.
    /// </summary>
    private List<NVCAPIUnitUseByDay> _unitUses;
    private NoEmptyRowsListView _unitUseListView;
    private WELNOLIODatePicker _datePicker;
    private SimpleBottomBar _statusBar;

    public UnitUsePage(NVCAPIUnit unit, List<NVCAPIUnitUseByDay> unitUses)
    {
      _unit = unit;
      // Any of these early returns leaves the page without content, toolbar item or title. Callers
      // get a blank page when the unit is null, the list is null or empty, or its first day has no
      // uses.
      if (_unit == null)
        return;

      _unitUses = unitUses;
      if (_unitUses == null)
        return;

      var fDay = _unitUses.FirstOrDefault();
      if (fDay == null)
        return;

      if (!fDay.UnitUses.Any())
        return;

      var unituses = fDay.UnitUses;

      // The header range is read from the first and last uses before the Reverse call below, so it
      // follows the order the list arrived in.
      var dc = string.Format("{0} - {1}",
	      fDay.UnitUses.FirstOrDefault().StortDateDayString,
	      fDay.UnitUses.LastOrDefault().StortDateDayString);
      unituses.Reverse();

      Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
      Visual = VisualMarker.Material;
      NavigationPage.SetBackButtonTitle(this, string.Empty);
      NavigationPage.SetHasNavigationBar(this, true);
      // The title joins the unit label with the lowercased localized unit-use text.
      Title = string.Format("{0} {1}", _unit.Label, AppResources.UnitUse.ToLower());
      Padding = new Thickness(0);

      ToolbarItems.Add(new ToolbarItem
      {
	      Icon = "calendar.png",
	      Order = ToolbarItemOrder.Primary,
	      Command = new Command(ShowDatePicker)
      });

      // OnPlatform takes iOS, Android and Windows Phone values in that order. iOS gets fixed
      // 90-unit rows, while Android gets 0 and relies on uneven rows to size each cell.
      var rowHeight = Device.OnPlatform<int>(90, 0, 90);
      var hasUnevenRows = Device.RuntimePlatform == Device.Android;
      // This width is reused as the header's left padding and as the cell grid's first spacer
      // column, so the header text lines up with the row text.
      var firstColumnWidth = Device.RuntimePlatform == Device.Android ? 5 : 10;

      #region _unitUseListView
      _unitUseListView = new NoEmptyRowsListView
      {
	      BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
          RowHeight = rowHeight,
	      HasUnevenRows = hasUnevenRows,
	      ItemsSource = unituses,
	      SeparatorVisibility = SeparatorVisibility.Default,
	      Header = new StackLayout
	      {
		      Padding = new Thickness(firstColumnWidth, 0, 0, 0),
		      BackgroundColor = WELNOLIOColors.LightGrey,
		      Children =
		      {
			      new Label
			      {
				      Text = dc,
				      FontSize = Device.RuntimePlatform == Device.Android
					      ? Device.GetNamedSize(NamedSize.Medium, typeof(Label))
					      : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				      FontAttributes = FontAttributes.Bold
			      }
		      }
	      },
	      ItemTemplate = new DataTemplate(() =>
	      {
		      // Each cell is a four-row grid. Row 0 holds the bound date, and rows 1 to 3 pair a
		      // bold caption in column 1 with its bound value in column 2. Column 3, the fixed
		      // 10-unit column, holds the row's icon glyph.
		      var grid = new Grid
		      {
			      Padding = Device.RuntimePlatform == Device.Android
				      ? new Thickness(0)
				      : new Thickness(0, 5, 0, 5),
			      RowDefinitions =
			      {
				      new RowDefinition
				      {
					      Height = new GridLength(1, GridUnitType.Star)
				      },
				      new RowDefinition
				      {
					      Height = new GridLength(1, GridUnitType.Star)
				      },
				      new RowDefinition
				      {
					      Height = new GridLength(1, GridUnitType.Star)
				      },
				      new RowDefinition
				      {
					      Height = new GridLength(1, GridUnitType.Star)
				      }
			      },
			      ColumnDefinitions =
			      {
				      new ColumnDefinition
				      {
					      Width = new GridLength(firstColumnWidth, GridUnitType.Absolute)
				      },
				      new ColumnDefinition
				      {
					      Width = Device.RuntimePlatform == Device.Android
						      ? new GridLength(120, GridUnitType.Absolute)
						      : new GridLength(110, GridUnitType.Absolute)
				      },
				      new ColumnDefinition
				      {
					      Width = new GridLength(1, GridUnitType.Star)
				      },
				      new ColumnDefinition
				      {
					      Width = new GridLength(10, GridUnitType.Absolute)
				      }
			      }
		      };

		      #region Date
		      var lDate = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      FontAttributes = FontAttributes.Bold,
			      VerticalTextAlignment = TextAlignment.Center
		      };
		      // Binding paths are plain strings, so renaming these properties on the item type
		      // blanks the labels at runtime instead of failing to compile.
		      lDate.SetBinding(Label.TextProperty, "DayDateString");
		      grid.Children.Add(lDate, 1, 0);
		      #endregion Date

		      #region DistanceKm
		      var lDistanceKm = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      FontAttributes = FontAttributes.Bold,
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey,
			      Text = $"{AppResources.DistanceKm}:"
		      };
		      grid.Children.Add(lDistanceKm, 1, 1);

		      var dist = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey
		      };
		      dist.SetBinding(Label.TextProperty, "DistanceKmString");
		      grid.Children.Add(dist, 2, 1);
		      #endregion DistanceKm

		      #region Odometer
		      var lOdometer = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      FontAttributes = FontAttributes.Bold,
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey,
			      Text = $"{AppResources.Odometer}:"
		      };
		      grid.Children.Add(lOdometer, 1, 2);

		      var odometer = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey
		      };
		      odometer.SetBinding(Label.TextProperty, "OdometerString");
		      grid.Children.Add(odometer, 2, 2);
		      #endregion Odometer

		      #region WorkingTime
		      var lWorkingTime = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      FontAttributes = FontAttributes.Bold,
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey,
			      Text = $"{AppResources.WorkingHours}:"
		      };
		      grid.Children.Add(lWorkingTime, 1, 3);

		      var workingTime = new Label
		      {
			      Margin = new Thickness(0),
			      FontSize = Device.RuntimePlatform == Device.Android
				      ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
				      : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey
		      };
		      workingTime.SetBinding(Label.TextProperty, "WorkingHoursString");
		      grid.Children.Add(workingTime, 2, 3);
		      #endregion WorkingTime

		      #region $detail
		      var lDetail = new Label
		      {
			      FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			      HorizontalTextAlignment = TextAlignment.Start,
			      VerticalTextAlignment = TextAlignment.Center,
			      TextColor = WELNOLIOColors.DarkGrey,
			      FontFamily = FontAwesome.FontAwesomeFontFamilies.Solid,
			      Text = "\uf054"
		      };

		      // Placed in row 1 only, so the icon sits beside the distance line rather than
		      // spanning the whole cell.
		      grid.Children.Add(lDetail, 3, 1);
		      #endregion

		      return new ViewCell
		      {
			      View = grid
		      };
		  })
      };

      // Setting SelectedItem back to null raises ItemSelected again with a null item. The null
      // check below turns that second call into an early return.
      _unitUseListView.ItemSelected += async (sender, e) =>
      {
          try
          {
              var listView = (ListView) sender;
              // Selected rows are cast to NVCAPIDailyUnitUse, so items in the bound list must be
              // of that type or the cast throws into the catch below.
              var d = (NVCAPIDailyUnitUse) listView.SelectedItem;
              if (d == null)
                  return;

              // The two boundary values for the selected day become the range of the stops
              // request, limited to this page's unit.
              var dateBoundaries = Date.GetBoundaries(d.Day);

              UserDialogs.Instance.ShowLoading(AppResources.PleaseWait);
              // A fixed half-second wait follows the spinner before the request is made.
              await Task.Delay(500);

              var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings,
                  APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
              var allStopsByDay = await dataFetcher.GetStopsByDayAsync(dateBoundaries.Item1,
                  dateBoundaries.Item2,
                  new List<int> { unit.UnitId });
              // A null result, an empty list and a first day without stops each hide the spinner
              // and show the same no-data alert.
              if (allStopsByDay == null)
              {
                  UserDialogs.Instance.HideLoading();
                  await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                  return;
              }

              if (!allStopsByDay.Any())
              {
                  UserDialogs.Instance.HideLoading();
                  await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                  return;
              }

              if (!allStopsByDay[0].DayStops.Any())
              {
                  UserDialogs.Instance.HideLoading();
                  await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                  return;
              }

              UserDialogs.Instance.HideLoading();
              // Only the first day of the result is handed to the stops page.
              var stopsByDayPage = new StopsByDayPage(allStopsByDay.FirstOrDefault());
              await Navigation.PushAsync(stopsByDayPage, true);
              listView.SelectedItem = null;
          }
          catch (Exception err)
          {
              // Failures here are only reported to App Center with server and user name. The user
              // sees no message, unlike in DateSelected.
              Crashes.TrackError(err, new Dictionary<string, string>
              {
                  {"Server", Settings.ServerURLSettings},
                  {"UserName", Settings.UserNameSettings}
              });
          }
          finally
          {
              // Runs on every path, so the spinner is hidden and the row deselected even after an
              // early return or an exception.
              UserDialogs.Instance.HideLoading();
              ((ListView) sender).SelectedItem = null;
          }
      };
      #endregion

      #region _datePicker & date selected events

      // The picker is never shown inline. It is hidden, sits in a zero-height grid row, and is
      // opened only through Focus from the calendar toolbar item.
      _datePicker = new WELNOLIODatePicker
      {
          Format = "D",
          VerticalOptions = LayoutOptions.CenterAndExpand,
          IsVisible = false,
          Visual = VisualMarker.Default
      };
      if (Device.RuntimePlatform == Device.Android)
      {
          // Xamarin raises DateSelected only when the value changes. Starting at tomorrow means a
          // pick of any other date fires it, while picking tomorrow itself raises no event.
          _datePicker.Date = DateTime.Now.AddDays(1);
          _datePicker.DateSelected += async (sender, e) =>
          {
              await DateSelected();
          };
      }

      if (Device.RuntimePlatform == Device.iOS)
      {
          // On iOS the fetch waits for the custom picker's OKPressed event instead of
          // DateSelected.
          _datePicker.OKPressed += async (sender, e) =>
          {
              await DateSelected();
          };
      }

      #endregion _datePicker & date selected events

      _statusBar = new SimpleBottomBar();

      if (Device.RuntimePlatform == Device.iOS)
      {
          // Only iOS gets an explicit bar height of 25; Android keeps the bar's own sizing.
          _statusBar.HeightRequest = 25;
      }
     
      var datePickerGrid = new Grid {VerticalOptions = LayoutOptions.FillAndExpand};
      datePickerGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});
      // The zero-height second row keeps the picker in the visual tree without taking space,
      // leaving the whole first row to the list.
      datePickerGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(0, GridUnitType.Absolute)});

      datePickerGrid.Children.Add(_unitUseListView, 0, 0);
      datePickerGrid.Children.Add(_datePicker, 0, 1);

      var mainLayout = new StackLayout
      {
	      VerticalOptions = LayoutOptions.FillAndExpand,
	      Margin = new Thickness(0),
	      Padding = new Thickness(0),
	      Children = { datePickerGrid, _statusBar }
      };

      Content = mainLayout;

      // The early returns above guarantee that the first day has at least one use before totals
      // are computed.
      UpdateStatusBar();
    }

    protected override void OnAppearing()
    {
	    base.OnAppearing();
	    // Sent on every appearance, including when returning from the stops page, tagged with
	    // server, user name and unit label.
	    Analytics.TrackEvent("UnitUsePage", new Dictionary<string, string>
	    {
		    {"Server", Settings.ServerURLSettings},
		    {"UserName", Settings.UserNameSettings},
		    {"Unit", _unit.Label}
	    });
    }

    private void ShowDatePicker()
    {
	    _datePicker.Focus();
    }

    private async Task DateSelected()
    {
        try
        {
            UserDialogs.Instance.ShowLoading(AppResources.PleaseWait);
            // A fixed one-second wait follows the spinner before any request is made.
            await Task.Delay(1000);

            var startDate = _datePicker.Date;
            // Picking the first of a month requests up to that month's end as returned by
            // GetMonthBoundaries. Any other day requests 30 days ahead, so March 15 gives April
            // 14.
            var endDate = _datePicker.Date.Day == 1
                ? Date.GetMonthBoundaries(_datePicker.Date).Item2
                : startDate.AddDays(30);

            var dataFetcher = new DataFetcher(Settings.UserNameSettings, Settings.PasswordSettings,
                APIUtils.GetServerURL(Settings.ServerURLSettings), APIUtils.GetAPIKey());
            var unitUseByDay =
                await dataFetcher.GetUnitUseByDayAsync(startDate, endDate, new List<int> {_unit.UnitId});
            if (unitUseByDay == null)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                return;
            }

            if (!unitUseByDay.Any())
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                return;
            }

            if (!unitUseByDay[0].UnitUses.Any())
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(AppResources.NoDataForCreateReport);
                return;
            }

            // The field is replaced only after all three checks pass, so a failed or empty fetch
            // keeps the previous list, header and totals.
            _unitUses = unitUseByDay;

            var fDay = _unitUses.FirstOrDefault();
            var unituses = fDay.UnitUses;

            var dc = string.Format("{0} - {1}",
                fDay.UnitUses.FirstOrDefault().StortDateDayString,
                fDay.UnitUses.LastOrDefault().StortDateDayString);
            unituses.Reverse();

            var firstColumnWidth = Device.RuntimePlatform == Device.Android ? 5 : 10;

            // This repeats the constructor's header construction. Changes to one should be made in
            // both so the header looks the same after a new date is chosen.
            _unitUseListView.Header = new StackLayout
            {
                Padding = new Thickness(firstColumnWidth, 0, 0, 0),
                BackgroundColor = WELNOLIOColors.LightGrey,
                Children =
                {
                    new Label
                    {
                        Text = dc,
                        FontSize = Device.RuntimePlatform == Device.Android
                            ? Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                            : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        FontAttributes = FontAttributes.Bold
                    }
                }
            };
            // Swapping ItemsSource reuses the existing list view and its ItemSelected handler;
            // only the rows change.
            _unitUseListView.ItemsSource = unituses;

            UpdateStatusBar();
        }
        catch (Exception err)
        {
            // Unlike the row handler, errors here are both reported to App Center and shown to the
            // user as the exception message.
            Crashes.TrackError(err, new Dictionary<string, string>
            {
                {"Server", Settings.ServerURLSettings},
                {"UserName", Settings.UserNameSettings}
            });
            UserDialogs.Instance.HideLoading();
            await UserDialogs.Instance.AlertAsync(err.Message);
        }
        finally
        {
            UserDialogs.Instance.HideLoading();
        }
    }

    private void UpdateStatusBar()
    {
        try
        {
            var fDay = _unitUses.FirstOrDefault();

            // The summed Distance is divided by 1000, rounded to one decimal and labelled km. Only
            // the first day of _unitUses is totalled.
            var totalDist = Math.Round(fDay.UnitUses.Sum(u => u.Distance) / 1000, 1);
            var workingHours = fDay.UnitUses.Sum(u => u.WorkingTime);

            // WorkingTime is summed as seconds. Casting TotalHours lets hours pass 24: 93784
            // seconds gives 26 from TotalHours and ":03:04" from the format, shown as 26:03:04.
            var ts = new TimeSpan(0, 0, workingHours);
            var dispWorkingHours = $"{(int)ts.TotalHours}{ts.ToString(@"\:mm\:ss")}";
            _statusBar.ValueLabel.Text = $" {AppResources.Total}: {totalDist} km / {dispWorkingHours}";
        }
        catch (Exception err)
        {
            // A null first day or any other error is reported and leaves the previous status text
            // in place.
            Crashes.TrackError(err, new Dictionary<string, string>
            {
                {"Server", Settings.ServerURLSettings},
                {"UserName", Settings.UserNameSettings}
            });
        }
    }
  }
}
