// Stand-in for MAUI's Android host classes (MauiApplication, MauiAppCompatActivity,
// Platform.CurrentActivity) and the Android view behind a WebView handler.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui
{
    /// <summary>As on Android: OnCreate builds the MAUI app and resolves its IApplication.</summary>
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership) { }

        protected abstract MauiApp CreateMauiApp();

        public IServiceProvider Services { get; protected set; }
        public IApplication Application { get; protected set; }

        public override void OnCreate()
        {
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            Microsoft.Maui.ApplicationModel.AndroidPlatformExtensions.Activity = this;
            base.OnCreate(savedInstanceState);
        }

        protected override void OnDestroy()
        {
            Microsoft.Maui.ApplicationModel.AndroidPlatformExtensions.Activity = null;
            base.OnDestroy();
        }

        /// <summary>Lets the host play Android's calls into the activity.</summary>
        public void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);
        public void PerformDestroy() => OnDestroy();
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>Android's Platform.CurrentActivity, which net10.0's Platform lacks.</summary>
    public static class AndroidPlatformExtensions
    {
        internal static Android.App.Activity Activity;

        extension(Platform)
        {
            public static Android.App.Activity CurrentActivity => Activity;
        }
    }
}

namespace Microsoft.Maui.Handlers
{
    /// <summary>On net10.0 a handler's PlatformView is an object; on Android it is the WebView.</summary>
    public static class AndroidWebViewExtensions
    {
        extension(object platformView)
        {
            public Android.Webkit.WebSettings Settings => ((Android.Webkit.WebView)platformView).Settings;
        }
    }
}
