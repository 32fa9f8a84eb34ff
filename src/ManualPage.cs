/*
 * Builds the help page as a full-screen WebView on a locale-specific help index under a
 * platform-provided base URL: Japanese gets one folder and every other language the English one.
 * On iOS it adds 20 units of top padding, and links under a support-site prefix open in the
 * external browser instead of inside the view. Any failure during construction is logged rather
 * than thrown, which can leave the page without content.
 */
using MagicalFinder;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace MagicalFinder;
public class ManualPage : ContentPage
{
    public ManualPage()
    {
        DependencyService.Get<ILoggingService>().Debug("START", GetType().Name, ".ctor");
        try
        {
            Title = MagicalFinder.Resources.AppResources.HelpTitlleText;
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
            // Plain concatenation, so for a French culture the result is the base URL followed
            // directly by the English help path; the base must end with a separator.
            var uri = baseurl + (culture.TwoLetterISOLanguageName == "ja" ? "magicalfinder-help/index.html" : "magicalfinder-en-help/index.html");

            // WebView
            var webview = new WebView
            {
                Source = new Uri(uri)
            };
            Content = webview;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                webview.Navigating += (s, e) =>
                {
                    if (e.Url.StartsWith("https://support.example"))
                    {
                        try
                        {
                            var uri = new Uri(e.Url);
                            Browser.Default.OpenAsync(uri);
                        }
                        catch (System.Exception) { }
                        // Cancelling keeps the WebView on its current page whether or not the
                        // external launch succeeded.
                        e.Cancel = true;
                    }
                };
            }
        }
        catch (System.Exception ex)
        {
            DependencyService.Get<ILoggingService>().Error(ex.ToString(), GetType().Name, ".ctor");
        }
        DependencyService.Get<ILoggingService>().Debug("END", GetType().Name, ".ctor");
    }
}
