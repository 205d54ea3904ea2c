/*
 * Declares one platform call, CloseApp, with no arguments or result.
 */
namespace WelreNix.DependencyServices
{
    public interface IAndroidMethods
    {
        void CloseApp();
    }
}
