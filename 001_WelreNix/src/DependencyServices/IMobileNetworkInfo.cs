/*
 * Declares one call that returns the mobile carrier as a string.
 */
namespace WelreNix.DependencyServices
{
    public interface IMobileNetworkInfo
    {
        string Carrier();
    }
}
