// Stand-in for Android's part in starting the app: finds the app's [Application] and
// MainLauncher [Activity] classes, creates them in a phone's order, gives the app its window
// and lifecycle, and a minimal handler for the window, the navigation page and the pages, so
// that alerts, navigation and Appearing work as on a device.
using System.Diagnostics;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace AndroidStandIn.Host;

public sealed class PhoneApp
{
    public UiThread Ui { get; } = new();
    public Window Window { get; private set; }
    readonly string home;
    public string LogFile { get; }

    /// <summary>The alert on the screen, waiting for one of its buttons.</summary>
    public (Page Page, AlertArguments Args, TaskCompletionSource<bool> Result)? Alert;

    static readonly FieldInfo HasAppeared = typeof(Page).GetField("_hasAppeared", BindingFlags.Instance | BindingFlags.NonPublic);
    IMauiContext context;
    Page shown;
    object activity;
    public event Action Idle;

    public PhoneApp(string home)
    {
        this.home = Path.GetFullPath(home);
        Directory.CreateDirectory(this.home);
        LogFile = Path.Combine(this.home, "phone.log");
    }

    public Page CurrentPage
    {
        get
        {
            var page = Window?.Page;
            while (page is NavigationPage nav && nav.CurrentPage != null)
                page = nav.CurrentPage;
            return page;
        }
    }

    /// <summary>Starts the app in the order a phone uses.</summary>
    public void Start()
    {
        // LoggingService writes to Trace, which on Android lands in logcat; here in a file.
        Trace.Listeners.Add(new TextWriterTraceListener(new StreamWriter(LogFile, true) { AutoFlush = true }));
        DispatcherProvider.SetCurrent(Ui);
        Essentials.Install(Path.Combine(home, "preferences.json"));
        Phone.Changed += () => Ui.Dispatch(() => { });
        Ui.Idle += OnIdle;

        var assembly = Assembly.Load("MagicalFinder");
        var applicationType = assembly.GetTypes().Single(t => t.GetCustomAttribute<Android.App.ApplicationAttribute>() != null);
        var activityType = assembly.GetTypes().Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);

        Ui.Run(() =>
        {
            var application = (MauiApplication)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();

            activity = Activator.CreateInstance(activityType);
            ((MauiAppCompatActivity)activity).PerformCreate(null);

            context = new MauiContext(new HostServices(application.Services, ShowAlert));
            Window = (Window)application.Application.CreateWindow(new ActivationState(context));
            Window.Handler = new ScreenHandler(context);
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
        });
    }

    Task<bool> ShowAlert(Page page, AlertArguments args)
    {
        var result = new TaskCompletionSource<bool>();
        Alert = (page, args, result);
        Phone.Notify();
        return result.Task;
    }

    /// <summary>After every piece of UI work: give new pages their handler and their Appearing.</summary>
    void OnIdle()
    {
        if (Window == null)
            return;
        if (Window.Page is NavigationPage nav)
        {
            nav.Handler ??= new ScreenHandler(context);
            // The navigation page itself never counts as appeared, so that MAUI does not fire
            // Appearing in the middle of a navigation call: the pages appear below, after the
            // tapping handler has returned, as on a device.
            HasAppeared.SetValue(nav, false);
        }
        var page = CurrentPage;
        if (page != shown)
        {
            shown?.SendDisappearing();
            shown = page;
            if (page != null)
            {
                page.Handler ??= new ScreenHandler(context);
                page.SendAppearing();
            }
        }
        Idle?.Invoke();
    }

    public void Sleep() => Ui.Run(() => ((IWindow)Window).Stopped());
    public void Resume() => Ui.Run(() => ((IWindow)Window).Resumed());

    public void Quit()
    {
        Ui.Run(() =>
        {
            ((IWindow)Window).Stopped();
            ((IWindow)Window).Destroying();
            ((MauiAppCompatActivity)activity).PerformDestroy();
        });
        Trace.Flush();
    }

    /// <summary>The app's services, plus the alert that the screen answers.</summary>
    sealed class HostServices : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider services;
        readonly Func<Page, AlertArguments, Task<bool>> alert;
        public HostServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert) { this.services = services; this.alert = alert; }
        public object GetService(Type serviceType) => services.GetService(serviceType);
        public object GetKeyedService(Type serviceType, object serviceKey)
        {
            if (Equals(serviceKey, "Microsoft.Maui.Controls.DisplayAlert") && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>))
                return alert;
            return (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
        }
        public object GetRequiredKeyedService(Type serviceType, object serviceKey)
            => GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} '{serviceKey}'");
    }
}

/// <summary>A handler with no platform view: it connects elements to the MAUI context, and
/// completes a navigation page's requests once the UI thread has finished the current work.</summary>
sealed class ScreenHandler : IViewHandler
{
    public ScreenHandler(IMauiContext context) { MauiContext = context; }
    public IMauiContext MauiContext { get; private set; }
    public IView VirtualView { get; private set; }
    IElement IElementHandler.VirtualView => VirtualView ?? (IElement)element;
    IElement element;
    public object PlatformView => null;
    public object ContainerView => null;
    public bool HasContainer { get; set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) { element = view; VirtualView = view as IView; }
    public void UpdateValue(string property) { }
    public void DisconnectHandler() { element = null; VirtualView = null; }
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }

    public void Invoke(string command, object args = null)
    {
        if (command == nameof(IStackNavigation.RequestNavigation) && element is IStackNavigation navigation && args is NavigationRequest request)
        {
            // As on a device, the navigation completes after the tapping handler has returned.
            Dispatcher.GetForCurrentThread().Dispatch(() => navigation.NavigationFinished(request.NavigationStack));
        }
    }
}
