// Stand-in for Syncfusion.SfSparkline.XForms: SfLineSparkline (a trend line over ItemsSource, the values read through YBindingPath).
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.SfSparkline.XForms
{
	public class SfLineSparkline : View
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfLineSparkline));

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Plain properties in this stub; Syncfusion makes these bindable.
		/// </summary>
		public string YBindingPath { get; set; }
		public double StrokeWidth { get; set; }
		public Color StrokeColor { get; set; }
	}
}
