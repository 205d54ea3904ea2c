/*
 * Fills its whole drawing rect with background grey at 0.9 opacity and sets no content, so it is
 * only a tinted bar.
 */
using WelreNix.Style;
using Xamarin.Forms;
using NGraphics;

using NControl.Controls;
using WelreNix.Helpers;


namespace WelreNix.CustomViews
{
    public class DetailsStatusBar : NVCNControlBase
    {

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            canvas.DrawRectangle(rect, null, new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.9).ToNColor()));

        }

    }
}
