/*
 * A bar holding one text label, whose text callers set through ValueLabel; Draw fills the
 * background with a colour derived from BackgroundGrey and 0.9.
 */
using WelreNix.Style;
using NControl.Controls;
using NGraphics;
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    public class SimpleBottomBar : NVCNControlBase
    {
        public Label ValueLabel { get; private set; }

        public SimpleBottomBar()
        {
            // Starts empty; Android gets the Small named font size and other platforms the smaller
            // Micro size.
            ValueLabel = new Label
            {
                Text = "",
                FontSize = Device.RuntimePlatform == Device.Android ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = WELNOLIOColors.DarkGrey,
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Start
            };

            Content = ValueLabel;
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);
            canvas.DrawRectangle(rect, null, new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.9).ToNColor()));
        }

    }
}
