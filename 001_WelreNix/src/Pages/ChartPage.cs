/*
 * Shows one unit's data points as a zoomable orange line chart, and lets the user pick a day to
 * reload the chart from the server. The constructor builds the chart, applies the optional
 * ChartDef from the passed data (value calculator, titles, Y limits) and plots the converted
 * points. The toolbar calendar focuses a hidden date picker. On Android its DateSelected event,
 * and on iOS its OKPressed event, runs DateSelected. DateSelected fetches downsampled points for
 * that day, applies the same ChartDef and swaps in a new series. Errors are reported to App Center
 * and shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using WelreNix.API;
using WelreNix.CustomViews;
using WelreNix.Helpers;
using WelreNix.Style;

using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using NavCenterCore.Utils;

using Syncfusion.SfChart.XForms;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace WelreNix.Pages
{
    public class ChartPage : ContentPage
    {
        /// <summary>
        /// The data the page opened with; its Unit, Type and GetChartDef drive the title, analytics
        /// and every later fetch, while its Points are replaced by the calculated values in the
        /// constructor.
        /// </summary>
        NVCAPIDataPoints _dataPoints;
        SfChart _chart;
        /// <summary>
        /// Never shown itself: it sits in a zero-height grid row and is opened from the toolbar
        /// through ShowDatePicker.
        /// </summary>
        WELNOLIODatePicker _datePicker;

        public ChartPage(NVCAPIDataPoints dataPoints)
        {
            _dataPoints = dataPoints;

            On<iOS>().SetUseSafeArea(true);
            Visual = VisualMarker.Material;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);
            Title = string.Format("{0} {1}", _dataPoints.Unit.Label, AppResources.Chart.ToLower());
            Padding = new Thickness(0);

            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "calendar.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() =>
                {
                    ShowDatePicker();
                })
            });

            _chart = new SfChart();

            // Adding Zooming and Panning
            ChartZoomPanBehavior zoomPanBehavior = new ChartZoomPanBehavior()
            {
                ZoomMode = ZoomMode.X,
            };

            // Zoom and pan act on the time axis only, so the value range stays fixed while the
            // user stretches a period.
            _chart.ChartBehaviors.Add(zoomPanBehavior);

            // decide what template is used to show label
            DataTemplate trackballBallLabelTemplate = new DataTemplate(() => {
                Label label = new Label()
                {
                    TextColor = Color.White
                };
                label.SetBinding(Label.TextProperty, "DateWithValue");


                return label;
            });

            _chart.ChartBehaviors.Add(new ChartTrackballBehavior());

			//Initializing Primary Axis
			_chart.PrimaryAxis = new DateTimeAxis
			{
				LabelStyle = new ChartAxisLabelStyle
				{
                    LabelFormat = "HH:mm:ss"
				}
			};

			//Initializing Secondary Axis
			NumericalAxis numericalAxis = new NumericalAxis();
            numericalAxis.Title.Text = "";
			_chart.SecondaryAxis = numericalAxis;

            // When no ChartDef exists, the points are plotted unconverted and both titles stay
            // empty with an automatic Y range.
            ChartDef def = _dataPoints.GetChartDef();

            if (def != null)
            {
                if (def.DataCalculator != null)
                {
                    // Stored back into _dataPoints, so the series below binds to the calculated
                    // values rather than the raw ones.
                    _dataPoints.Points = _dataPoints.Points.Select(def.DataCalculator).ToList();
                }

                _chart.Title.Text = $"{def.Title} [{AppResources.Nowdays.ToLower()}]";
                numericalAxis.Title.Text = def.YTitle;
                // double.MinValue marks an unset bound for both limits; for example YMinValue 0
                // with YMaxValue double.MinValue pins the bottom at 0 and lets the top follow the
                // data.
                if (def.YMinValue != double.MinValue)
                {
                    numericalAxis.Minimum = def.YMinValue;
                }
                if (def.YMaxValue != double.MinValue)
                {
                    numericalAxis.Maximum = def.YMaxValue;
                }
            }

            var series = new LineSeries();
            // Each point must expose Date for the DateTimeAxis, Value for the NumericalAxis and
            // DateWithValue for the tooltip and trackball labels.
            series.ItemsSource = _dataPoints.Points;
            series.XBindingPath = "Date";
            series.YBindingPath = "Value";
            series.Color = WELNOLIOColors.DarkOrange;
            series.StrokeWidth = 1;
            series.EnableTooltip = true;
            DataTemplate tooltipTemplate = new DataTemplate(() =>
            {
                var label = new Label();
                label.TextColor = Color.White;
                label.SetBinding(Label.TextProperty, "DateWithValue");
                return label;
            });
            series.TooltipTemplate = tooltipTemplate;
            series.TrackballLabelTemplate = trackballBallLabelTemplate;
			_chart.Series.Add(series);

            _datePicker = new WELNOLIODatePicker
            {
                Format = "D",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            if (Device.RuntimePlatform == Device.Android)
            {
                // DateSelected fires only when the date changes, so starting at tomorrow means
                // picking today still raises it.
                _datePicker.Date = DateTime.Now.AddDays(1);
                _datePicker.DateSelected += async (object sender, DateChangedEventArgs e)=>
                {
                    await DateSelected();
                };
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                _datePicker.OKPressed += async (object sender, EventArgs e) =>
                {
                    await DateSelected();
                };
            }

            // The second row has zero absolute height, so the picker takes no space and the chart
            // fills the page.
            var content = new Grid
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.9),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) }
                }
            };
            content.Children.Add(_chart, 0, 0);
            content.Children.Add(_datePicker, 0, 1);

            Content = content;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including return from another page, so each visit is
            // logged with the server, user, unit and data type.
            Analytics.TrackEvent("ChartPage", new Dictionary<string, string> {
                                                   { "Server", Settings.ServerURLSettings },
                                                   { "UserName", Settings.UserNameSettings },
                                                   { "Unit", _dataPoints.Unit.Label },
                                                   { "Type", _dataPoints.Type.ToString() }
                                               });
        }

        void ShowDatePicker()
        {
            // Focusing the invisible picker opens the platform's date dialog; the chosen date
            // comes back through the events wired in the constructor.
            _datePicker.Focus();
        }

        async Task DateSelected()
        {
            try
            {
                // Item1 and Item2 are passed below as the start and end of the fetch for the
                // chosen day.
                Tuple<DateTime, DateTime> dateBoundaries = Date.GetBoundaries(_datePicker.Date);

                UserDialogs.Instance.ShowLoading(AppResources.PleaseWait, MaskType.Gradient);
                await Task.Delay(1000); // Allow for screen to settle...

                DataFetcher dataFetcher = new DataFetcher(Settings.UserNameSettings,
                                                          Settings.PasswordSettings,
                                                          APIUtils.GetServerURL(Settings.ServerURLSettings),
                                                          APIUtils.GetAPIKey());

                // A local copy, so the substituted type affects only this request and
                // _dataPoints.Type keeps its value for later picks and analytics.
                var dataType = _dataPoints.Type;

                // Since we can't downsample position data this will break
                if (dataType == 2 || 
                    dataType == 3)
                {
                    dataType = 5;
                }

                NVCAPIDataPoints dataPoints = await dataFetcher.GetDownSampledDataPointsAsync(_dataPoints.Unit.UnitId,
                                                                                              dateBoundaries.Item1,
                                                                                              dateBoundaries.Item2,
                                                                                              dataType,
                                                                                              300);
                // A null result and an empty point list both end with the same no-data alert, and
                // the chart keeps its previous series.
                if (dataPoints == null)
                {
                    // The loading overlay is hidden before the alert so it does not cover it.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForChart);
                    return;
                }

                if (!dataPoints.Points.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataForChart);
                    return;
                }

                UserDialogs.Instance.HideLoading();

                // The ChartDef comes from the original data, so the calculator and title follow
                // the unit's original type even when the request used a substituted one.
                ChartDef def = _dataPoints.GetChartDef();

                if (def != null)
                {
                    if (def.DataCalculator != null)
                    {
                        dataPoints.Points = dataPoints.Points.Select(def.DataCalculator).ToList();
                    }

                    // The title now shows the picked date in short format instead of the resource
                    // text set in the constructor.
                    _chart.Title.Text = $"{def.Title} [{ _datePicker.Date.ToString("d")}]";
                }

                var series = new LineSeries();
                series.ItemsSource = dataPoints.Points;
                series.XBindingPath = "Date";
                series.YBindingPath = "Value";
                series.Color = WELNOLIOColors.DarkOrange;
                series.StrokeWidth = 1;
				series.EnableTooltip = true;
				DataTemplate tooltipTemplate = new DataTemplate(() =>
				{
					var label = new Label();
					label.TextColor = Color.White;
					label.SetBinding(Label.TextProperty, "DateWithValue");
					return label;
				});
				series.TooltipTemplate = tooltipTemplate;

                DataTemplate trackballBallLabelTemplate = new DataTemplate(() => {
                    Label label = new Label()
                    {
                        TextColor = Color.White
                    };
                    label.SetBinding(Label.TextProperty, "DateWithValue");


                    return label;
                });

				series.TrackballLabelTemplate = trackballBallLabelTemplate;
				// Clearing first keeps only one line on the chart, the newly fetched day.
				_chart.Series.Clear();
                _chart.Series.Add(series);
            }
            catch (Exception ex)
            {
                // Only server and user name go with the error report; the exception message itself
                // is shown to the user.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                                                 { "Server", Settings.ServerURLSettings },
                                                 { "UserName", Settings.UserNameSettings }
                                             });
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                // Runs after every path, so the overlay is gone even if an alert above returned
                // early.
                UserDialogs.Instance.HideLoading();
            }
        }
	}
}
