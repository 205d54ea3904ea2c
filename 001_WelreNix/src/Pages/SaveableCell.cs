/*
 * Builds a table cell holding a caption, a numeric text entry and a Save button in one row, and
 * exposes all three so callers can read the entry and handle the button.
 */
using System;
using WelreNix.Style;
using Xamarin.Forms;

namespace WelreNix.Pages
{
    public class SaveableCell : ViewCell
    {
        public Label Label { get; set; }
        public Entry Entry { get; set; }
        public Button Button { get; set; }

        /// <summary>
        /// Places the caption in the star column, the entry in a fixed 75-wide column and the
        /// button in a fixed 100-wide column. Padding is 15 on the left, then 5, 10 and 5 on iOS or
        /// 2, 5 and 2 elsewhere.
        /// </summary>
        public static SaveableCell Build(string labelText, string entryText, string entryPlaceHolder)
        {
            try
            {
                var grid = new Grid
                {
                    Padding = new Thickness(15, Device.RuntimePlatform == Device.iOS ? 5 : 2, Device.RuntimePlatform == Device.iOS ? 10 : 5, Device.RuntimePlatform == Device.iOS ? 5 : 2),
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Absolute) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) });

                var label = new Label
                {
                    Text = labelText,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };
                grid.Children.Add(label, 0, 0);

                var entry = new Entry
                {
                     Text = entryText,
                     Placeholder = entryPlaceHolder,
                     HorizontalTextAlignment = TextAlignment.Center,
                     Visual = VisualMarker.Default,
                     Keyboard = Keyboard.Numeric
                };
                // Attaches the effect registered under this name to the entry.
                entry.Effects.Add(Effect.Resolve("KeyboardEffects.KeyboardDoneEffect"));
                grid.Children.Add(entry, 1, 0);

                // No click handler is set here; callers subscribe through the Button property.
                var button = new Button { Text = AppResources.Save, BackgroundColor = WELNOLIOColors.Orange };
                grid.Children.Add(button, 2, 0);

                return new SaveableCell
                {
                    View = grid,
                    Label = label,
                    Entry = entry,
                    Button = button
                };
            }
            catch (Exception)
            {
                // On any exception the cell comes back with no View and with Label, Entry and
                // Button all null, so callers must check them before use.
                return new SaveableCell();
            }
        }

    }
}
