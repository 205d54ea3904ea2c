/*
 * Adds a bindable string property, Image, to the standard Picker; it defaults to an empty string.
 */
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    public class WELNOLIOPicker : Picker
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(WELNOLIOPicker), string.Empty);

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
