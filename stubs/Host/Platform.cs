// Stand-in for the platform services that plain net10.0 MAUI leaves throwing: one UI thread
// with its dispatcher, DeviceInfo (Android, phone), Preferences kept in a file, and a Browser
// that opens nothing and shows the URL on the screen.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace AndroidStandIn.Host;

/// <summary>Runs every posted action on one thread, in order, as a phone's main thread does.</summary>
public sealed class UiThread : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;

    public UiThread()
    {
        thread = new Thread(() =>
        {
            // Awaits in the app's handlers come back to this thread, as on a phone.
            SynchronizationContext.SetSynchronizationContext(new Context(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.Error.WriteLine("UI thread: " + e); }
                if (queue.Count == 0)
                {
                    try { Idle?.Invoke(); }
                    catch (Exception e) { Console.Error.WriteLine("UI thread: " + e); }
                }
            }
        }) { IsBackground = true, Name = "main" };
        thread.Start();
    }

    /// <summary>Runs on the UI thread whenever it has nothing more to do.</summary>
    public event Action Idle;

    sealed class Context : SynchronizationContext
    {
        readonly UiThread ui;
        public Context(UiThread ui) { this.ui = ui; }
        public override void Post(SendOrPostCallback d, object state) => ui.Dispatch(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => ui.Run(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;
    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Runs the function on the UI thread and waits for its result.</summary>
    public T Run<T>(Func<T> func)
    {
        if (!IsDispatchRequired)
            return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Run(Action action) => Run(() => { action(); return true; });

    sealed class Timer : IDispatcherTimer
    {
        readonly UiThread ui;
        System.Threading.Timer timer;
        public Timer(UiThread ui) { this.ui = ui; }
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;
        public void Start()
        {
            timer = new System.Threading.Timer(_ => ui.Dispatch(() =>
            {
                Tick?.Invoke(this, EventArgs.Empty);
                if (!IsRepeating)
                    Stop();
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop() { timer?.Dispose(); timer = null; }
    }
}

sealed class PhoneDeviceInfo : IDeviceInfo
{
    public string Model => Android.OS.Build.Model;
    public string Manufacturer => "stand-in";
    public string Name => Environment.MachineName;
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

/// <summary>Preferences kept in a JSON file, so that a later start remembers them.</summary>
sealed class FilePreferences : IPreferences
{
    readonly string path;
    readonly object sync = new();
    Dictionary<string, JsonElement> values;

    public FilePreferences(string path)
    {
        this.path = path;
        values = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
            : new();
    }

    static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string sharedName = null) { lock (sync) return values.ContainsKey(Key(key, sharedName)); }
    public void Remove(string key, string sharedName = null) { lock (sync) { values.Remove(Key(key, sharedName)); Save(); } }
    public void Clear(string sharedName = null) { lock (sync) { values.Clear(); Save(); } }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (sync)
        {
            values[Key(key, sharedName)] = JsonSerializer.SerializeToElement(value);
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (sync)
            return values.TryGetValue(Key(key, sharedName), out var v) ? v.Deserialize<T>() : defaultValue;
    }

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllText(path, JsonSerializer.Serialize(values));
    }
}

/// <summary>Opens nothing: the screen shows the URL it was asked to open.</summary>
sealed class ScreenBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        lock (Phone.Sync)
            Phone.OpenedUrls.Add(uri.ToString());
        Phone.Notify();
        return Task.FromResult(true);
    }
}

static class Essentials
{
    /// <summary>Essentials' defaults have internal setters: set them as a platform does.</summary>
    public static void Install(string preferencesFile)
    {
        Set(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
        Set(typeof(Preferences), "SetDefault", new FilePreferences(preferencesFile));
        Set(typeof(Browser), "SetDefault", new ScreenBrowser());
    }

    static void Set(Type type, string method, object value)
        => type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, new[] { value });
}
