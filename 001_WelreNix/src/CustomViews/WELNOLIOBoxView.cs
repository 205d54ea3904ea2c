/*
 * Fills its whole drawing rect with solid dark orange and sets no content, so it is a plain
 * coloured block.
 */
using NGraphics;
using NControl.Controls;
using WelreNix.Style;

namespace WelreNix.CustomViews
{
    public class WELNOLIOBoxView : NVCNControlBase
    {
        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);
            canvas.DrawRectangle(rect, null, new SolidBrush(WELNOLIOColors.DarkOrange.ToNColor()));

        }
    }
}
