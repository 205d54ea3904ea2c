using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    /// <summary>
    /// https://github.com/xamarin/Xamarin.Forms/issues/4533
    /// </summary>
    public class NoCrashLabel : Label
    {
    }
}
