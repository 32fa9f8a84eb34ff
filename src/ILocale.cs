/*
 * Declares reading and setting the app's current culture.
 */
using System.Globalization;

namespace MagicalFinder
{
    public interface ILocale
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
