/*
 * Lays out a trend tile as a grid of four rows: a 6-unit strip, centred name and value labels, a
 * 40-unit sparkline and a 6-unit spacer. The strip, the labels and the sparkline are public
 * read-only fields, so callers set their colour, text and points directly on the instance.
 */
using WelreNix.Style;
using Syncfusion.SfSparkline.XForms;
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
  public class TrendGrid : Grid
  {
    public readonly Label ParamLabel = new Label
    {
      FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
      FontAttributes = FontAttributes.Bold,
      HorizontalTextAlignment = TextAlignment.Center,
    };
    public readonly Label ValueLabel = new Label
    {
      FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
      FontAttributes = FontAttributes.None,
      HorizontalTextAlignment = TextAlignment.Center,
    };
    /// <summary>
    /// The 2-unit margin inside a 6-unit row leaves a visible bar 2 units high.
    /// </summary>
    public readonly BoxView ValidTrapeze = new BoxView { Margin = new Thickness(2) };
    /// <summary>
    /// Each item's Value property supplies the y value, but callers still need to set ItemsSource.
    /// </summary>
    public readonly SfLineSparkline SparkLine = new SfLineSparkline
    {
      Margin = new Thickness(5, 0),
      BackgroundColor = Color.Transparent,
      StrokeWidth = 1,
      StrokeColor = WELNOLIOColors.DarkOrange,
      YBindingPath = "Value",
    };

    public TrendGrid()
    {
      var labelsStack = new StackLayout
      {
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        Orientation = StackOrientation.Horizontal,
        Margin = new Thickness(5),
        Children = { ParamLabel, ValueLabel},
      };
      BackgroundColor = WELNOLIOColors.BackgroundGrey;
      ColumnSpacing = 0;
      Margin = new Thickness(0);
      ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      // Only row 1 is star-sized, so it receives the height left after the 52 fixed units of rows
      // 0, 2 and 3.
      RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Absolute) });
      RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
      RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
      RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Absolute) });
      Children.Add(ValidTrapeze, 0, 0);
      Children.Add(labelsStack, 0, 1);
      Children.Add(SparkLine, 0, 2);
      Children.Add(new BoxView { Margin = new Thickness(2) }, 0, 3);
    }

  }
}
