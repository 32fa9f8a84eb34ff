using System.Globalization;

namespace MagicalFinder.Platforms;

/// <summary>
/// The phone's culture, and SetLocale for the app's threads.
/// </summary>
public class Localize : ILocale
{
    public CultureInfo GetCurrentCultureInfo()
    {
        return CultureInfo.CurrentUICulture;
    }

    public void SetLocale(CultureInfo ci)
    {
        Thread.CurrentThread.CurrentCulture = ci;
        Thread.CurrentThread.CurrentUICulture = ci;
        CultureInfo.DefaultThreadCurrentCulture = ci;
        CultureInfo.DefaultThreadCurrentUICulture = ci;
    }
}
