/*
 * Declares one call that returns the platform's current culture.
 */
using System.Globalization;

namespace WelreNix.DependencyServices
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
