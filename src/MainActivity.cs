/*
 * Runs the app's single Android activity. On creation it hooks the process-wide
 * unhandled-exception event, stores a shared analytics instance and takes a Wi-Fi multicast lock
 * so the device keeps receiving multicast packets. It then lets MAUI start, initializes dialogs
 * and applies the WebView customization. OnDestroy releases the lock, pairing the one Acquire with
 * one Release.
 */
using Android.App;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.OS;
using Firebase.Analytics;
using Microsoft.Maui.Controls;

namespace MagicalFinder;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Locale | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
#pragma warning disable CS0618 // 型またはメンバーが古い形式です
    WifiManager.MulticastLock? multicastLock;
#pragma warning restore CS0618 // 型またはメンバーが古い形式です

    public static FirebaseAnalytics? firebaseAnalytics;
    protected override void OnCreate(Bundle? bundle)
    {
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        firebaseAnalytics = FirebaseAnalytics.GetInstance(this);
        var wifiManager = (WifiManager)GetSystemService(WifiService)!;
        multicastLock = wifiManager.CreateMulticastLock("multicastLock")!;
        // With reference counting on, each Acquire needs a matching Release before the lock is
        // actually freed.
        multicastLock.SetReferenceCounted(true);
        multicastLock.Acquire();

        base.OnCreate(bundle);

        // 初期化
        global::Acr.UserDialogs.UserDialogs.Init(this);

        // Relies on the registration in MainApplication's constructor, which runs before any
        // activity is created.
        DependencyService.Get<IWebViewRenderer>().CustomizeWebView();
    }

    protected override void OnDestroy()
    {
        if (multicastLock != null)
        {
            multicastLock.Release();
            // Clearing the field makes a repeated OnDestroy skip Release, so the single
            // acquisition is released only once.
            multicastLock = null;
        }
        base.OnDestroy();
    }

    static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
    {
        var exception = (Exception)unhandledExceptionEventArgs.ExceptionObject;
    }
}
