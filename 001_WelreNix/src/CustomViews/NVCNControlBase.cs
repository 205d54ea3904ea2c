/*
 * Shared base for the drawn views. CreatePathOp turns the first three points into a closed
 * triangle path and ignores any extra points. An array with fewer than three points throws.
 */
using Xamarin.Forms;
using NGraphics;

using NControl.Controls;
using WelreNix.Helpers;
using WelreNix.Style;

namespace WelreNix.CustomViews
{
    public abstract class NVCNControlBase : NoCrashNControlView
    {

        protected static PathOp[] CreatePathOp(Point[] points)
        {
            return new PathOp[]{
                new MoveTo(points[0]),
                new LineTo(points[1]),
                new LineTo(points[2]),
                new ClosePath(),
            };
        }

    }
}
