/*
 * Shows a bold parameter name followed by a dark grey value in one stack, laid out in whichever
 * orientation the caller passes; callers fill in the text through the two public labels.
 */
using WelreNix.Style;
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
  public class ParamValueStack : StackLayout
  {
    /// <summary>
    /// Android uses the Small named size and every other platform uses Micro, the same rule the
    /// value label follows.
    /// </summary>
    public readonly Label ParamLabel = new Label
    { 
      FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
      FontAttributes = FontAttributes.Bold,
      HorizontalTextAlignment = TextAlignment.Start,
    };
    public readonly Label ValueLabel = new Label 
    { 
      FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
      FontAttributes = FontAttributes.None,
      TextColor = WELNOLIOColors.DarkGrey,
      HorizontalTextAlignment = TextAlignment.Start,
    };

    public ParamValueStack(StackOrientation orientation)
    {
      HorizontalOptions = LayoutOptions.StartAndExpand;
      Orientation = orientation;
      Children.Add(ParamLabel);
      Children.Add(ValueLabel);
    }
  }
}
