/*
 * Sets the app locale through a platform ILocale service and looks up translated strings in an
 * embedded resource, using that service's current culture.
 */
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace MagicalFinder
{
    public class Localization
    {
        const string ResourceId = "MagicalFinder.Resources.AppResources";

        public static void SetLocale(System.Globalization.CultureInfo ci)
        {
            Microsoft.Maui.Controls.DependencyService.Get<ILocale>().SetLocale(ci);
        }
        public static string Localize(string key, string comment)
        {
            var ci = Microsoft.Maui.Controls.DependencyService.Get<ILocale>().GetCurrentCultureInfo();

            // Built anew on each lookup.
            ResourceManager? resourceManager = new(ResourceId, typeof(Localization).GetTypeInfo().Assembly);

            var translation = resourceManager.GetString(key, ci);
            // A missing key returns the key itself.
            if (translation == null)
            {
                translation = key;
            }
            return translation;
        }
    }
}
