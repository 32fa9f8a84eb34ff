/*
 * Shows the software license agreement in a WebView, choosing the Japanese or the English license
 * file under a platform-provided base URL from the current culture. Unlike the help page, on every
 * platform any navigation whose URL starts with "http" is handed to the external browser and
 * cancelled. Errors during construction are logged instead of propagating.
 */
using MagicalFinder;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace MagicalFinder;
internal class SoftwareLicenseAgreementPage : ContentPage
{
    public SoftwareLicenseAgreementPage()
    {
        DependencyService.Get<ILoggingService>().Debug("START", GetType().Name, ".ctor");
        try
        {
            Title = MagicalFinder.Resources.AppResources.SowtwareTOSText;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Padding = new Thickness(0, 20, 0, 0);
            }
            else
            {
                Padding = new Thickness(0, 0, 0, 0);
            }
            var lc = DependencyService.Get<ILocale>();
            var culture = lc.GetCurrentCultureInfo();
            var baseurl = DependencyService.Get<IPlatformUniqueUtility>().GetBaseUrl();
            var uri = baseurl + (culture.TwoLetterISOLanguageName == "ja" ? "SOFTWARE_LICENSE.html" : "SOFTWARE_LICENSE_EN.html");

            // WebView
            var webview = new WebView
            {
                Source = new Uri(uri)
            };
            Content = webview;

            webview.Navigating += (s, e) =>
            {
                // The prefix test matches both http and https; other schemes still navigate inside
                // the WebView.
                if (e.Url.StartsWith("http"))
                {
                    try
                    {
                        var uri = new Uri(e.Url);
                        // OpenAsync is not awaited, so only synchronous errors, such as a
                        // malformed URL, reach the empty catch.
                        Browser.Default.OpenAsync(uri);
                    }
                    catch (Exception) { }
                    e.Cancel = true;
                }
            };
        }
        catch (Exception ex)
        {
            DependencyService.Get<ILoggingService>().Error(ex.ToString(), GetType().Name, ".ctor");
        }
        DependencyService.Get<ILoggingService>().Debug("END", GetType().Name, ".ctor");
    }
}
