/*
 * A Button that carries an integer UnitId as a bindable property, defaulting to 0, so the id can
 * be set through data binding.
 */
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    public class UnitButton : Button
    {

        public static readonly BindableProperty UnitIdProperty =
            BindableProperty.Create(nameof(UnitId), typeof(int), typeof(UnitButton), 0);

        public int UnitId
        {
            get => (int)GetValue(UnitIdProperty);
            set => SetValue(UnitIdProperty, value);
        }

    }
}
