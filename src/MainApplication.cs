/*
 * Android application entry point. Its constructor registers the platform implementations of
 * locale, platform utility and WebView customization with DependencyService before MAUI builds the
 * app through MauiProgram.
 */
using Android.App;
using Android.Runtime;
using MagicalFinder.Platforms;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace MagicalFinder;
[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
        DependencyService.Register<ILocale, Localize>();
        DependencyService.Register<IPlatformUniqueUtility, PlatformUniqueUtility>();
        DependencyService.Register<IWebViewRenderer, WebViewRenderer>();
    }
    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
