/*
 * Builds a bottom bar with a 28-unit top row, a flexible middle row and a 20-unit row holding the
 * "Refreshed: -" label. The top row holds a blank, transparent button that serves as the tap area.
 * Draw fills the bar with translucent grey, then draws a small grey arrow centred in the top row.
 * The arrow points down while IsOpened is true and up otherwise. Draw reads IsOpened only when it
 * runs, and nothing in this class changes it after construction.
 */
using Xamarin.Forms;
using NGraphics;

using NControl.Controls;
using WelreNix.Helpers;
using WelreNix.Style;

namespace WelreNix.CustomViews
{
    public class MainPageBottomBar : NVCNControlBase
    {

        /// <summary>
        /// These are mutable statics. Row heights copy them at construction, but the triangle
        /// geometry reads them at every draw, so changing them affects every bar.
        /// </summary>
        public static int SWITCHBUTTONHEIGHT = 28;
        public static int REFRESHEDLABELHEIGHT = 20;
        public bool IsOpened { get; set; }

        public Grid MainGrid;
        public Button TopButton;
        public Label RefreshedDateLabel;

        public MainPageBottomBar() : base()
        {
            MainGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 5),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(SWITCHBUTTONHEIGHT, GridUnitType.Absolute)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(REFRESHEDLABELHEIGHT, GridUnitType.Absolute)},
                }
            };

            TopButton = new Button()
            {
                BackgroundColor = Color.Transparent,
                Text = string.Empty
            };

            MainGrid.Children.Add(TopButton, 0, 0);

            RefreshedDateLabel = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = WELNOLIOColors.DarkGrey,
                VerticalTextAlignment = TextAlignment.Center,
                Text = string.Format("{0}: -", AppResources.Refreshed)
            };

            MainGrid.Children.Add(RefreshedDateLabel, 0, 2);

            // Starts opened, so the first draw shows the downward arrow.
            IsOpened = true;

            base.Content = MainGrid;

        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            canvas.DrawRectangle(rect, null, new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.95).ToNColor()));

            var triangle = IsOpened ? CreateCloseTriangle(rect) : CreateOpenTriangle(rect);
            var triangleBrush = new SolidBrush(Color.Gray.ToNColor());

            canvas.DrawPath(triangle, null, triangleBrush);

        }

        /// <summary>
        /// Integer division gives 28/3 = 9, so the points are (w/2−9, 9), (w/2+9, 9) and (w/2, 19),
        /// a triangle pointing down.
        /// </summary>
        private PathOp[] CreateCloseTriangle(Rect rect)
        {
            return CreatePathOp(new Point[] {
                new Point(rect.Width/2 - SWITCHBUTTONHEIGHT/3, SWITCHBUTTONHEIGHT/3) ,
                new Point(rect.Width/2 + SWITCHBUTTONHEIGHT/3, SWITCHBUTTONHEIGHT/3) ,
                new Point(rect.Width/2 , SWITCHBUTTONHEIGHT- SWITCHBUTTONHEIGHT/3)
            });
        }

        /// <summary>
        /// Same 18-by-10 box with the apex at (w/2, 9) and the base at y = 19, so it points up.
        /// </summary>
        private PathOp[] CreateOpenTriangle(Rect rect)
        {
            return CreatePathOp(new Point[] {
                new Point(rect.Width/2, SWITCHBUTTONHEIGHT /3) ,
                new Point(rect.Width/2 - SWITCHBUTTONHEIGHT/3, SWITCHBUTTONHEIGHT- SWITCHBUTTONHEIGHT/3) ,
                new Point(rect.Width/2 + SWITCHBUTTONHEIGHT/3, SWITCHBUTTONHEIGHT- SWITCHBUTTONHEIGHT/3)
            });
        }

    }
}
