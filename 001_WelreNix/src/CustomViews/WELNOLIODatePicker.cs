/*
 * DatePicker that adds an OKPressed event, raised when outside code calls FireOKPressed.
 */
using System;
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    public class WELNOLIODatePicker : DatePicker
    {
        public event EventHandler OKPressed;

        public void FireOKPressed()
        {
            OKPressed?.Invoke(this, new EventArgs());
        }
    }
}
