/*
 * Adds a mapping to the global WebView handler mapper so each native web view uses a wide viewport
 * and loads zoomed out to fit its page.
 */
using Microsoft.Maui.Handlers;

namespace MagicalFinder.Platforms;

public class WebViewRenderer : IWebViewRenderer
{
    public void CustomizeWebView()
    {
        WebViewHandler.Mapper.AppendToMapping("MyCustomization", (IWebViewHandler handler, IWebView view) =>
        {
            if (handler.PlatformView is not null)
            {
                handler.PlatformView.Settings.UseWideViewPort = true;
                handler.PlatformView.Settings.LoadWithOverviewMode = true;
            }
        });
    }
}
