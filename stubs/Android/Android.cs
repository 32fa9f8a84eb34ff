// Stand-in for the Android SDK types that the app calls. Each does its work on this machine:
// the network services read System.Net.NetworkInformation, the dialog is shown on the host's
// console screen (AndroidStandIn.Phone), resources are read from the app's Android resource files.
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.Linq;
using AndroidStandIn;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 4, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024,
        SmallestScreenSize = 2048, Density = 4096,
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>Finds a named resource in the app's res/values files; 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored and only res/values XML is read, so drawables and other
            // resource folders give 0, unlike Android. Ids are counted up from 0x7f000001 in file
            // and element order within defType, so they do not match the app's generated R values.
            var folder = Path.Combine(Phone.ResourceFolder, "values");
            if (!Directory.Exists(folder))
                return 0;
            int id = 0x7f000000;
            foreach (var file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
            {
                foreach (var element in XDocument.Load(file).Root.Elements(defType))
                {
                    id++;
                    if ((string)element.Attribute("name") == name)
                        return id;
                }
            }
            return 0;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";

        public Android.Content.Res.Resources Resources { get; } = new();
        /// <summary>
        /// This is a fixed name, not the app's package as Android reports it.
        /// </summary>
        public string PackageName => "jp.standin.app";

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            WifiService => new Android.Net.Wifi.WifiManager(),
            ConnectivityService => new Android.Net.ConnectivityManager(),
            _ => null,
        };
    }

    public interface IDialogInterface { }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public static class Build
    {
        /// <summary>The terminal's model: this machine's name.</summary>
        public static string Model => Environment.MachineName;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; private set; }

        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
        {
            Context = this;
        }

        public virtual void OnCreate() { }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnDestroy() { }
    }

    /// <summary>A dialog shown on the console screen until one of its buttons is pressed.</summary>
    public class AlertDialog : Java.Lang.Object, Android.Content.IDialogInterface
    {
        internal string Title, Message;
        internal Android.Views.View View;
        internal readonly List<(string Text, EventHandler<Android.Content.DialogClickEventArgs> Handler)> Buttons = new();
        internal Android.Content.IDialogInterfaceOnDismissListener DismissListener;

        public string ScreenMessage => Message;
        public IEnumerable<string> ButtonTexts => Buttons.Select(b => b.Text);

        public void Show()
        {
            // Only one dialog is held: showing another replaces it on the screen, where Android
            // would stack both.
            Phone.Dialog = this;
            Phone.Notify();
        }

        internal bool Press(string button, string text)
        {
            var pressed = Buttons.FirstOrDefault(b => b.Text == button);
            if (pressed.Text == null)
                return false;
            if (View is Android.Widget.EditText edit && text != null)
                edit.Text = text;
            Phone.Dialog = null;
            // Android runs the button's handler, then dismisses the dialog.
            pressed.Handler?.Invoke(this, new Android.Content.DialogClickEventArgs());
            DismissListener?.OnDismiss(this);
            Phone.Notify();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new();
            /// <summary>
            /// The context and theme are ignored. Each button setter appends, so setting the same
            /// kind twice keeps both, where Android keeps the last. Create returns the same dialog
            /// each time, where Android builds a new one.
            /// </summary>
            public Builder(Android.Content.Context context, int themeResId) { }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(Android.Views.View view) { dialog.View = view; return this; }
            public Builder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
            public Builder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
            public Builder SetOnDismissListener(Android.Content.IDialogInterfaceOnDismissListener listener) { dialog.DismissListener = listener; return this; }
            public AlertDialog Create() => dialog;
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, TextVariationVisiblePassword = 144 }

    public interface IInputFilter { }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public int Max { get; }
        public InputFilterLengthFilter(int max) { Max = max; }
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        string text = "";
        int max = int.MaxValue;
        public EditText(Android.Content.Context context) : base(context) { }
        public Android.Text.InputTypes InputType { get; set; }
        public void SetFilters(Android.Text.IInputFilter[] filters)
        {
            // Only length filters are read. A later call without one keeps the old limit, whereas
            // Android replaces every filter.
            foreach (var f in filters.OfType<Android.Text.InputFilterLengthFilter>())
                max = f.Max;
        }
        /// <summary>Typed text, cut at the length filter as Android's field does.</summary>
        public string Text
        {
            get => text;
            set => text = value.Length > max ? value.Substring(0, max) : value;
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
    }

    public class WebView : Java.Lang.Object
    {
        public WebSettings Settings { get; } = new();
    }
}

namespace Android.Net
{
    public class Network : Java.Lang.Object
    {
        internal readonly Java.Net.NetworkInterface Nic;
        internal Network(Java.Net.NetworkInterface nic) { Nic = nic; }
    }

    public class LinkAddress : Java.Lang.Object
    {
        public Java.Net.InetAddress Address { get; }
        public int PrefixLength { get; }
        internal LinkAddress(Java.Net.InetAddress address, int prefixLength) { Address = address; PrefixLength = prefixLength; }
    }

    public class LinkProperties : Java.Lang.Object
    {
        public IList<LinkAddress> LinkAddresses { get; }
        internal LinkProperties(IList<LinkAddress> addresses) { LinkAddresses = addresses; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>The first up, non-loopback interface that has an IPv4 address.</summary>
        internal static Java.Net.NetworkInterface FindActive()
        {
            var all = Java.Net.NetworkInterface.NetworkInterfaces;
            while (all.HasMoreElements)
            {
                var nic = (Java.Net.NetworkInterface)all.NextElement();
                if (nic.IsUp && !nic.IsLoopback && nic.Unicast.Any(u => u.Address.AddressFamily == AddressFamily.InterNetwork))
                    return nic;
            }
            return null;
        }

        public Network ActiveNetwork => FindActive() is { } nic ? new Network(nic) : null;

        public LinkProperties GetLinkProperties(Network network)
        {
            if (network == null)
                return null;
            return new LinkProperties(network.Nic.Unicast
                .Select(u => new LinkAddress(Java.Net.InetAddress.From(u.Address), u.PrefixLength)).ToList());
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        /// <summary>True while an up, non-loopback interface with IPv4 exists.</summary>
        public bool IsWifiEnabled => Android.Net.ConnectivityManager.FindActive() != null;

        /// <summary>
        /// IsWifiEnabled above also counts wired interfaces, where Android reports the Wi-Fi
        /// radio's state. The tag is ignored, and the lock changes nothing on the host, whereas
        /// Android filters out multicast packets unless a lock is held.
        /// </summary>
        public MulticastLock CreateMulticastLock(string tag) => new MulticastLock();

        public class MulticastLock : Java.Lang.Object
        {
            bool counted = true;
            int held;
            public void SetReferenceCounted(bool refCounted) { counted = refCounted; }
            public void Acquire() { held = counted ? held + 1 : 1; }
            public void Release()
            {
                if (held == 0)
                    throw new InvalidOperationException("MulticastLock under-locked");
                held = counted ? held - 1 : 0;
            }
        }
    }
}
