/*
 * Builds a tappable tile that shows an image above a caption on a half-transparent black
 * background. The constructor lays both out in a three-row grid and attaches a tap recognizer to
 * that grid. A tap first runs a short shrink-and-restore animation on the image and then raises
 * Tapped. If the animation throws, the error goes to App Center Crashes together with the server
 * URL and user name settings, and the event is still raised. Draw adds an orange corner triangle
 * and a stripe along the bottom edge.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using NGraphics;
using System.Threading.Tasks;
using WelreNix.Style;
using Microsoft.AppCenter.Crashes;

using WelreNix.Helpers;

using NControl.Controls;

namespace WelreNix.CustomViews
{
    public class CommandButton : NVCNControlBase
    {
        /// <summary>
        /// The tap handler animates this field, while the grid holds the constructor's image
        /// argument, so assigning a new Image later changes what is animated but not what is shown.
        /// </summary>
        public Image Image;
        public string Caption;

        public event EventHandler<EventArgs> Tapped;

        public CommandButton(string caption, Image image)
        {
            Caption = caption;
            Image = image;



            this.BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.Black, 0.5);

            var captionLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                Text = Caption
            };

            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // A 2-unit spacer, then a fixed 40-unit image row, with the caption taking
                        // all remaining height.
                        Height = new GridLength (2, GridUnitType.Absolute)
                    },
                     new RowDefinition{
                        Height = new GridLength (40, GridUnitType.Absolute)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength (1, GridUnitType.Star)
                    },
                 }
            };

            grid.Children.Add(image, 0, 1);
            grid.Children.Add(captionLabel, 0, 2);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                // Copied before the awaits, so whoever was subscribed when the tap began is
                // notified even if they unsubscribe during the animation.
                var handler = Tapped;
                try
                {
                    await Image.ScaleTo(0.8, 25);
                    await Image.ScaleTo(1, 25);
                    await Task.Delay(1);
                }
                catch (Exception ex)
                {
                    // Restores full size so a failed animation does not leave the image stuck at
                    // 0.8 scale.
                    Image.Scale = 1;
                    Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        {"Server", Settings.ServerURLSettings },
                        {"UserName", Settings.UserNameSettings }
                    });
                }
                // Placed after the try/catch so the event fires whether or not the animation
                // succeeded.
                handler?.Invoke(this, new EventArgs());
            };

            grid.GestureRecognizers.Add(tapGestureRecognizer);

            base.Content = grid;

        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            // The legs scale with height: a 80-unit-tall button gets a 10-unit triangle in its
            // top-left corner.
            var triangleSize = rect.Height / 8;
            var firstTriangle = CreatePathOp(new Point[] { new Point(0, 0), new Point(triangleSize, 0), new Point(0, triangleSize) });
            var firstTriangleBrush = new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.DarkOrange, 0.75).ToNColor());

            canvas.DrawPath(firstTriangle, null, firstTriangleBrush);

            var lineWidth = 10;
            var stripeColor = WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.DarkOrange, 0.9).ToNColor();
            // The stripe runs along y = rect.Height, the bottom edge, across the full width.
            canvas.DrawLine(0, rect.Height, rect.Width, rect.Height, stripeColor, lineWidth);

        }
    }
}
