using NControl;
using NControl.Abstractions;

namespace WelreNix.CustomViews
{/// <summary>
/// https://github.com/xamarin/Xamarin.Forms/issues/4533
/// </summary>
    public class NoCrashNControlView : NControlView
    {
    }
}
