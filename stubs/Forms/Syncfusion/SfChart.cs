// Stand-in for Syncfusion.SfChart.XForms: SfChart with its title, axes, behaviours and line series (the data is kept for the host to print).
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
	/// <summary>
	/// Only X is defined here, while Syncfusion's ZoomMode also has Y and XY.
	/// </summary>
	public enum ZoomMode { X }

	public class ChartTitle
	{
		public string Text { get; set; }
	}

	public class ChartAxisTitle
	{
		public string Text { get; set; }
	}

	public class ChartAxisLabelStyle
	{
		public string LabelFormat { get; set; }
	}

	public abstract class ChartAxis
	{
		public ChartAxisTitle Title { get; } = new ChartAxisTitle();
		public ChartAxisLabelStyle LabelStyle { get; set; } = new ChartAxisLabelStyle();
	}

	public class DateTimeAxis : ChartAxis { }

	public class NumericalAxis : ChartAxis
	{
		public double? Minimum { get; set; }
		public double? Maximum { get; set; }
	}

	public abstract class ChartBehavior { }

	public class ChartZoomPanBehavior : ChartBehavior
	{
		public ZoomMode ZoomMode { get; set; }
	}

	public class ChartTrackballBehavior : ChartBehavior { }

	/// <summary>
	/// These are plain properties, not bindable ones as in Syncfusion, so a XAML binding cannot
	/// target them.
	/// </summary>
	public abstract class ChartSeries
	{
		public IEnumerable ItemsSource { get; set; }
		public string XBindingPath { get; set; }
		public string YBindingPath { get; set; }
		public Color Color { get; set; }
		public bool EnableTooltip { get; set; }
		public DataTemplate TooltipTemplate { get; set; }
	}

	public class LineSeries : ChartSeries
	{
		public double StrokeWidth { get; set; }
		public DataTemplate TrackballLabelTemplate { get; set; }
	}

	public class SfChart : View
	{
		public ChartTitle Title { get; } = new ChartTitle();
		public ChartAxis PrimaryAxis { get; set; }
		public ChartAxis SecondaryAxis { get; set; }
		public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();
		public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
	}
}
