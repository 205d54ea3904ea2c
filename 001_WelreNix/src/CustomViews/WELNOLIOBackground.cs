/*
 * Paints the general backdrop over a flat grey fill, where later shapes cover earlier ones, so the
 * drawing order matters. The top-left corner gets three nested right triangles with legs of 1/2,
 * 1/3 and 1/8 of the size, in light orange, dark orange and white. The bottom-right corner gets a
 * dark orange half triangle topped by a small white one.
 */
using Xamarin.Forms;
using NGraphics;

using NControl.Controls;
using WelreNix.Helpers;
using WelreNix.Style;

namespace WelreNix.CustomViews
{
    public class WELNOLIOBackground : NVCNControlBase
    {
        public WELNOLIOBackground() : base()
        {
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            canvas.DrawRectangle(rect, null, new SolidBrush(WELNOLIOColors.BackgroundGrey.ToNColor()));

            // For a 400×800 view this triangle spans from (0,0) to x = 200 and y = 400.
            var halfTriangle = CreatePathOp(new Point[] { new Point(0, 0), new Point(rect.Width / 2, 0), new Point(0, rect.Height / 2) });
            var halfTriangleBrush = new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.LightOrange, 0.75).ToNColor());
            canvas.DrawPath(halfTriangle, null, halfTriangleBrush);

            var centerTriangle = CreatePathOp(new Point[] { new Point(0, 0), new Point(rect.Width / 3, 0), new Point(0, rect.Height / 3) });
            var centerTriangleBrush = new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.DarkOrange, 0.95).ToNColor());
            canvas.DrawPath(centerTriangle, null, centerTriangleBrush);

            var smallTriangle = CreatePathOp(new Point[] { new Point(0, 0), new Point(rect.Width / 8, 0), new Point(0, rect.Height / 8) });
            var smallTriangleBrush = new SolidBrush(Colors.White);
            canvas.DrawPath(smallTriangle, null, smallTriangleBrush);

            // The right angle sits at the bottom-right corner, with legs running up to Height/2
            // and left to Width/2.
            var secHalfTriangle = CreatePathOp(new Point[] { new Point(rect.Width, rect.Height / 2), new Point(rect.Width, rect.Height), new Point(rect.Width / 2, rect.Height) });
            var secHalfTriangleBrush = new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.DarkOrange, 0.9).ToNColor());
            canvas.DrawPath(secHalfTriangle, null, secHalfTriangleBrush);

            // With a height of 880 the upper point lands at y = 800, so the white tip is about 9%
            // of the size.
            var secsmallTriangle = CreatePathOp(new Point[] { new Point(rect.Width, rect.Height / 1.1), new Point(rect.Width, rect.Height), new Point(rect.Width / 1.1, rect.Height) });
            var secsmallTriangleBrush = new SolidBrush(Colors.White);
            canvas.DrawPath(secsmallTriangle, null, secsmallTriangleBrush);
        }
    }
}
