/*
 * Supplies three list-cell templates built from the same pieces: a bold label bound to LabelLabel
 * and a plain label bound to ValueLabel, placed in a grid inside a light grey frame. The
 * horizontal and trends variants add a narrow coloured strip bound to StatusColor. The trends
 * variant also adds a sparkline row bound to TrendLinePoints.Points. Each factory lambda runs once
 * per cell, so every cell gets its own views and reads the shared static colours at that moment.
 */
using Syncfusion.SfSparkline.XForms;
using Xamarin.Forms;
using WelreNix.Style;

namespace WelreNix.CustomViews
{
  public static class PosDetailsTemplates
  {

    /// <summary>
    /// Stacks the name above the value, both centred, in a single star-sized cell that fills the
    /// frame; this variant shows no status strip.
    /// </summary>
    public static DataTemplate CreateSimpleVerticalTemplate()
    {
      return new DataTemplate(() =>
      {
        var labelLabel = new Label
        {
          MaxLines = 1,
          FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          FontAttributes = FontAttributes.Bold,
          HorizontalTextAlignment = TextAlignment.Center,
          TextColor = _textColor,
        };
        // Binding paths resolve against each row's item, so items need LabelLabel and ValueLabel
        // properties for the texts to appear.
        labelLabel.SetBinding(Label.TextProperty, "LabelLabel");

        var valueLabel = new Label
        {
          MaxLines = 1,
          FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          FontAttributes = FontAttributes.None,
          HorizontalTextAlignment = TextAlignment.Center,
          TextColor = _textColor,
        };
        valueLabel.SetBinding(Label.TextProperty, "ValueLabel");

        var boxLabels = new StackLayout
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          Orientation = StackOrientation.Vertical,
          Margin = new Thickness(5),
          Children = { labelLabel, valueLabel}
        };
        var grid = new Grid
        {
          ColumnSpacing = 0,
          Margin = new Thickness(0),
          ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
          RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
        };
        grid.Children.Add(boxLabels, 0, 0);
        var frame = new Frame
        {
          BackgroundColor = _backgroundColor,
          Padding = new Thickness(5),
          Content = grid,
          BorderColor = _borderColor,
        };
        // Each call of the factory returns a new cell wrapping the frame, which is what
        // DataTemplate expects for list rows.
        return new ViewCell{ View = frame };
      });
    }

    /// <summary>
    /// Uses the same labels as the vertical template but places them side by side, with a status
    /// strip to their left.
    /// </summary>
    public static DataTemplate CreateSimpleHorizontalTemplate()
    {
      return new DataTemplate(() =>
      {
        var labelLabel = new Label
        {
          MaxLines = 1,
          FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          FontAttributes = FontAttributes.Bold,
          HorizontalTextAlignment = TextAlignment.Center,
          TextColor = _textColor,
        };
        labelLabel.SetBinding(Label.TextProperty, "LabelLabel");

        var valueLabel = new Label
        {
          MaxLines = 1,
          FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          FontAttributes = FontAttributes.None,
          HorizontalTextAlignment = TextAlignment.Center,
          TextColor = _textColor,
        };
        valueLabel.SetBinding(Label.TextProperty, "ValueLabel");

        var boxLabels = new StackLayout
        {
          HorizontalOptions = LayoutOptions.CenterAndExpand,
          Orientation = StackOrientation.Horizontal,
          Margin = new Thickness(5),
          Children = { labelLabel, valueLabel}
        };
        // Column 0 is fixed at 2 units for the strip and column 1 takes all remaining width, so a
        // 300-unit-wide grid gives the labels 298.
        var grid = new Grid
        {
          ColumnSpacing = 0,
          Margin = new Thickness(0),
          ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(2, GridUnitType.Absolute) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
          RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
        };
        var validTrapeze = new BoxView();
        // The strip's colour comes from the item's StatusColor, which gives each row its own
        // indicator.
        validTrapeze.SetBinding(BoxView.BackgroundColorProperty, "StatusColor");
        grid.Children.Add(validTrapeze, 0, 0);
        grid.Children.Add(boxLabels, 1, 0);
        var frame = new Frame
        {
          BackgroundColor = _backgroundColor,
          Padding = new Thickness(5),
          Content = grid,
          BorderColor = _borderColor,
        };
        return new ViewCell { View = frame };
      });
    }

    /// <summary>
    /// Places horizontal labels over a sparkline, with a status strip running down the left of
    /// both.
    /// </summary>
    public static DataTemplate CreateTrendsTemplate()
    {
      return new DataTemplate(() =>
      {
        var labelLabel = new Label
        {
          MaxLines = 1,
          FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          FontAttributes = FontAttributes.Bold,
          HorizontalTextAlignment = TextAlignment.Center,
          TextColor = _textColor,
        };
        labelLabel.SetBinding(Label.TextProperty, "LabelLabel");

        var valueLabel = new Label
        {
          MaxLines = 1,
          FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          FontAttributes = FontAttributes.None,
          TextColor = _textColor,
          HorizontalTextAlignment = TextAlignment.Center,
        };
        valueLabel.SetBinding(Label.TextProperty, "ValueLabel");

        var boxLabels = new StackLayout
        {
          HorizontalOptions = LayoutOptions.CenterAndExpand,
          Orientation = StackOrientation.Horizontal,
          Margin = new Thickness(5),
          Children = { labelLabel, valueLabel}
        };
        // Row 0 takes whatever height is left after row 1's fixed 40 units for the sparkline.
        var grid = new Grid
        {
          ColumnSpacing = 0,
          Margin = new Thickness(0),
          ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
          RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) } },
        };
        grid.Children.Add(boxLabels, 0, 0);
        // YBindingPath names the property read from each point for its y value, so point objects
        // need a Value property.
        var sparkline = new SfLineSparkline
        {
          Margin = new Thickness(5, 0),
          BackgroundColor = Color.Transparent,
          StrokeWidth = 1,
          StrokeColor = WELNOLIOColors.DarkOrange,
          YBindingPath = "Value",
        };
        // Points come from the nested path TrendLinePoints.Points on each item.
        sparkline.SetBinding(SfLineSparkline.ItemsSourceProperty, "TrendLinePoints.Points");
        var stackAndSparkline = new Grid
        {
          Children = { sparkline }
        };
        grid.Children.Add(sparkline, 0, 1);
        // The outer grid puts the strip beside the whole labels-and-sparkline grid, so the strip
        // spans the full height of both rows.
        var wrapper = new Grid
        {
          ColumnSpacing = 0,
          Margin = new Thickness(0),
          ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(2, GridUnitType.Absolute) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
          RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
        };
        var validTrapeze = new BoxView();
        validTrapeze.SetBinding(BoxView.BackgroundColorProperty, "StatusColor");
        wrapper.Children.Add(validTrapeze, 0, 0);
        wrapper.Children.Add(grid, 1, 0);
        // The frame padding of 5 plus the 5-unit margin on the label stack keeps the text at least
        // 10 units from the frame edge.
        var frame = new Frame
        {
          BackgroundColor = _backgroundColor,
          Padding = new Thickness(5),
          Content = wrapper,
          BorderColor = _borderColor,
        };
        return new ViewCell { View = frame };
      });
    }

    /// <summary>
    /// These shared colours are read each time a cell is built, not when a template is created, so
    /// changing them affects only cells created afterwards.
    /// </summary>
    static Color _textColor = Color.Black;
    static Color _backgroundColor = WELNOLIOColors.LightGrey;
    static Color _borderColor = WELNOLIOColors.LightGrey;
  }
}
