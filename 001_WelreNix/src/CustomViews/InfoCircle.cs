/*
 * Draws a round badge behind a centred label. Draw paints a ring and then a filled circle in
 * CircleColor, with the ring DarkOrange when Selected and LightGrey otherwise. Setting Selected
 * calls Invalidate so the ring repaints, and a tap on the label raises Clicked.
 */
using System;
using WelreNix.Style;
using NControl.Controls;
using NGraphics;
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    public class InfoCircle : NVCNControlBase
    {
        public enum InfoCircleType
        {
            All = 1,
            IgnitionOn = 2,
            IgnitionOff = 3,
            Problem = 4
        }

        private bool _selected;

        public Color CircleColor { get; private set; }
        public Color TextColor { get; private set; }
        public InfoCircleType InfoType { get; private set; }
        public Label InfoLabel { get; private set; }

        public event EventHandler Clicked;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                Invalidate();
            }
        }

        public InfoCircle(Color circleColor, Color textColor, InfoCircleType infoType)
        {
            CircleColor = circleColor;
            TextColor = textColor;
            InfoType = infoType;

            InfoLabel = new Label
            {
                Text = "-",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                TextColor = textColor,
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The recognizer sits on the label, which is the whole content, so a tap anywhere on
            // the label raises Clicked; with no subscriber nothing happens.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Clicked?.Invoke(this, new EventArgs());
            };
            InfoLabel.GestureRecognizers.Add(tapGestureRecognizer);

            Content = InfoLabel;
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            var ringWidth = 3;
            var diameter = Math.Min(rect.Width, rect.Height);
            // The ring square uses the shorter side and is centred; for example, a 100 by 60 rect
            // gives diameter 60 and a ring square at (20, 0).
            var ringRect = new Rect((rect.Width - diameter) / 2, (rect.Height - diameter) / 2, diameter, diameter);
            // Inset by the ring width on every side, so the 60 example gives a 54-wide circle at
            // (23, 3); because the circle is drawn after the ring, a 3-wide band of ring colour
            // stays visible.
            var circleRect = new Rect(ringRect.X + ringWidth, ringRect.Y + ringWidth, diameter - 2 * ringWidth, diameter - 2 * ringWidth);
            var ringColor = Selected ? WELNOLIOColors.DarkOrange : WELNOLIOColors.LightGrey;

            canvas.DrawEllipse(ringRect, null, new SolidBrush(ringColor.ToNColor()));
            canvas.DrawEllipse(circleRect, null, new SolidBrush(CircleColor.ToNColor()));
        }
    }
}
