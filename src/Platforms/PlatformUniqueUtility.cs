/*
 * Supplies the Android versions of the platform helpers: the asset base URL, a password prompt,
 * network interface and Wi-Fi address queries, the subnet mask, file paths, quitting and analytics
 * switching, with several iOS-only hooks left empty. ShowPasswordDialog returns a task that its
 * dismiss listener completes from two fields written by the button handlers, so those fields are
 * shared state that each call resets. GetWifiInfomation combines GetNicInfomation, which builds
 * one record per active interface, with getWifiIPv4Address, which reads the active network's first
 * IPv4 address, and keeps the interface whose address matches.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Text;
using Android.Views.Animations;
using Android.Widget;
using Java.Net;
using Microsoft.Maui.ApplicationModel;
using System.Collections.Generic;
using System.Net;
using Application = Android.App.Application;
using Environment = System.Environment;

namespace MagicalFinder.Platforms;

class PlatformUniqueUtility : IPlatformUniqueUtility
{
    /// <summary>
    /// Written by the dialog button handlers and read by the dismiss listener. Every call to
    /// ShowPasswordDialog resets them on this same instance.
    /// </summary>
    private bool bOKPushed = false;
    private string PasswordText = "";

    public string GetBaseUrl()
    {
        return "file:///android_asset/";
    }

    public Task<PasswordDialogResult> ShowPasswordDialog(string LoginMessage, string OKBtnText, string CancelBtnText)
    {
        // Reset first, so a dismissal without either button completes the task with OK false and
        // an empty password.
        bOKPushed = false;
        PasswordText = "";

        var activity = Android.App.Application.Context;
        var tcs = new TaskCompletionSource<PasswordDialogResult>();

        var editText = new EditText(activity)
        {
            InputType = InputTypes.TextVariationVisiblePassword | InputTypes.ClassText,
        };

        // Input is capped at 20 characters and shown unmasked as a visible-password field.
        editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(20) });

        // alert_dialog.xmlテーマのIDを取得
        var int_Theme = activity.Resources.GetIdentifier("CustomAlertDialogTheme", "style", activity.PackageName);

        using AlertDialog.Builder alert = new AlertDialog.Builder(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, int_Theme);

        alert.SetTitle("");
        alert.SetMessage(LoginMessage);
        alert.SetView(editText);

        // The OK text is placed on the negative button. Which choice was made reaches the caller
        // only through bOKPushed, not through the button's role.
        alert.SetNegativeButton(OKBtnText, (o, e) =>
        {
            bOKPushed = true;
            PasswordText = editText.Text;
        });
        alert.SetPositiveButton(CancelBtnText, (o, e) =>
        {
            bOKPushed = false;
            PasswordText = "";
        });

        //パスワードダイアログが閉じられたときのイベント登録
        alert.SetOnDismissListener(new OnDismissListener(() =>
        {
            // Completes the returned task on dismissal, using whatever the button handlers last
            // stored.
            tcs.SetResult(new PasswordDialogResult
            {
                OK = bOKPushed,
                Password = PasswordText
            });
        }));

        //アラートダイアログ作成
        var dialog = alert.Create();
        alert.Dispose();
        dialog.Show();

        return tcs.Task;
    }

    private string? SelectIPv4Address(Java.Net.Inet4Address addrV4)
    {
        // A non-null HostAddress is used directly. Otherwise the canonical name and then the host
        // name are tried, each kept only if it parses as an IP address, and null is returned when
        // neither does.
        if (addrV4.HostAddress != null)
            return addrV4.HostAddress;

        string? ReturnValue = null;

        // The name lookups run on a pool thread while this call blocks on Wait, keeping them off
        // the calling thread.
        Task.Run(() =>
        {
            IPAddress? TargetAddress = null;
            if (IPAddress.TryParse(addrV4.CanonicalHostName, out TargetAddress))
            {
                ReturnValue = addrV4.CanonicalHostName;
                return;
            }

            if (IPAddress.TryParse(addrV4.HostName, out TargetAddress))
            {
                ReturnValue = addrV4.HostName;
                return;
            }
        }).Wait();

        return ReturnValue;
    }

    public List<NICParamter> GetNicInfomation()
    {
        var IPs = new List<NICParamter>();


        var networkInterfaces = Java.Net.NetworkInterface.NetworkInterfaces;
        while (networkInterfaces.HasMoreElements)
        {
            var networkInterface = networkInterfaces.NextElement() as Java.Net.NetworkInterface;

            // Each interface that is up yields one record, even with no addresses. When it has
            // several addresses of one kind, the last one enumerated wins.
            if (networkInterface.IsUp)
            {
                NICParamter NICData = new NICParamter();

                NICData.NICName = networkInterface.Name;

                var ipAddresses = networkInterface.InetAddresses;
                while (ipAddresses.HasMoreElements)
                {
                    var ipAddress = ipAddresses.NextElement();

                    if (ipAddress is Java.Net.Inet6Address addrV6)
                    {
                        if (addrV6.IsLinkLocalAddress)
                        {
                            // The textual scope after '%' is replaced by the numeric ScopeId, so
                            // "fe80::1%wlan0" with scope 3 becomes "fe80::1%3".
                            var split = addrV6.HostAddress.Split('%');

#pragma warning disable CA1416 // このコードをすべてのプラットフォーム上でコンパイルできているわけではありません
                            NICData.IPv6LinkLocalAddress = string.Format("{0}%{1}", split[0], addrV6.ScopeId);
#pragma warning restore CA1416 // このコードをすべてのプラットフォーム上でコンパイルできているわけではありません
                        }
                        else
                        {
#pragma warning disable CA1416 // このコードをすべてのプラットフォーム上でコンパイルできているわけではありません
                            NICData.IPv6GlobalAddress = addrV6.HostAddress;
#pragma warning restore CA1416 // このコードをすべてのプラットフォーム上でコンパイルできているわけではありません
                        }
                    }
                    else if (ipAddress is Java.Net.Inet4Address addrV4)
                    {
                        NICData.IPv4Address = SelectIPv4Address(addrV4);
                    }
                }

                IPs.Add(NICData);
            }
        }

        return IPs;
    }

    public string getWifiIPv4Address()
    {
        string IPv4Addr = "";

        // Wi-Fi接続用のインスタンスを生成
        var cm = (ConnectivityManager?)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
        // The active network is not checked for transport. Its first IPv4 link address is taken,
        // and "" is returned when it has none.
        var wifiNetwork = cm.ActiveNetwork;
        var linkPros = cm.GetLinkProperties(wifiNetwork);
        // With no active network there are no link properties.
        if (linkPros == null)
        {
            return "";
        }
        foreach (var ip in linkPros.LinkAddresses)
        {
            var address = ip.Address;
            if (address is Inet4Address)
            {
                IPv4Addr = address.HostAddress;
                break;
            }
        }

        return IPv4Addr;
    }

    public List<NICParamter> GetWifiInfomation()
    {
        var OriginalIPs = GetNicInfomation();
        var wifiIPAddressv4 = getWifiIPv4Address();
        var wifiAddrList = new List<NICParamter>();

        // Matching is by IPv4 text only. The first match is copied into a new record and the loop
        // stops, so the list holds zero or one entry.
        foreach (var NICData in OriginalIPs)
        {
            if (NICData.IPv4Address == wifiIPAddressv4)
            {
                NICParamter newData = new NICParamter();
                newData.NICName = NICData.NICName;
                newData.IPv4Address = NICData.IPv4Address;
                newData.IPv6LinkLocalAddress = NICData.IPv6LinkLocalAddress;
                newData.IPv6GlobalAddress = NICData.IPv6GlobalAddress;
                wifiAddrList.Add(newData);
                break;
            }
        }

        return wifiAddrList;
    }

    public bool GetWifiEnable()
    {
        // Wi-Fi接続用のインスタンスを生成
        var wifi = (WifiManager?)global::Android.App.Application.Context.GetSystemService(Context.WifiService);

        // Reports whether the Wi-Fi radio is switched on, not whether it is connected.
        return wifi.IsWifiEnabled;
    }

    public List<string> GetIPv4Address()
    {
        var IPs = new List<string>();

        var networkInterfaces = Java.Net.NetworkInterface.NetworkInterfaces;
        while (networkInterfaces.HasMoreElements)
        {
            var networkInterface = networkInterfaces.NextElement() as Java.Net.NetworkInterface;

            if (networkInterface.IsUp)
            {
                var ipAddresses = networkInterface.InetAddresses;
                while (ipAddresses.HasMoreElements)
                {
                    var ipAddress = ipAddresses.NextElement();

                    if (ipAddress is Java.Net.Inet4Address addrV4)
                    {
                        // SelectIPv4Address can return null, so this list can contain null
                        // entries.
                        IPs.Add(SelectIPv4Address(addrV4));
                    }
                }
            }
        }

        return IPs;
    }

    public List<string> GetIPv6Address()
    {
        var IPs = new List<string>();

        var networkInterfaces = Java.Net.NetworkInterface.NetworkInterfaces;
        while (networkInterfaces.HasMoreElements)
        {
            var networkInterface = networkInterfaces.NextElement() as Java.Net.NetworkInterface;

            if (networkInterface.IsUp)
            {
                var ipAddresses = networkInterface.InetAddresses;
                while (ipAddresses.HasMoreElements)
                {
                    var ipAddress = ipAddresses.NextElement();
                    if (ipAddress is Java.Net.Inet6Address addrV6)
                    {
                        // Any scope suffix after '%' is removed, so link-local addresses lose
                        // their zone.
                        IPs.Add(addrV6.HostAddress.Split('%')[0]);
                    }
                }
            }
        }

        return IPs;
    }

    public string GetTerminalSubnetMask(string TerminalIPv4Address)
    {
        var subnetMask = "";

        // Wi-Fi接続用のインスタンスを生成
        var cm = (ConnectivityManager?)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
        var wifiNetwork = cm.ActiveNetwork;
        var linkPros = cm.GetLinkProperties(wifiNetwork);
        // With no active network there are no link properties.
        if (linkPros == null)
        {
            return "";
        }
        foreach (var ip in linkPros.LinkAddresses)
        {
            var address = ip.Address;
            if (address is Inet4Address)
            {
                var prefixLength = ip.PrefixLength;
                subnetMask = new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(-1 << (32 - prefixLength)))).ToString();
                break;
            }
        }

        return subnetMask;
    }

    public string GetLocalFilePath(string filename)
    {
        // The file name is joined to the folder .NET reports for MyDocuments on this device.
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
    }

    public void AppClose()
    {
        // An Android process has no main window to close; the MAUI application quits instead.
        Microsoft.Maui.Controls.Application.Current.Quit();
    }

    public void StatusBarCustomization()
    {
        //基本的に何もしない
    }

    public string GetTerminalName()
    {
        // Returns the device model string reported by the OS build information.
        return Android.OS.Build.Model;
    }

    /// <summary>
    /// Location access only gates the search on iOS; Android always allows it.
    /// </summary>
    public uint AllowLocateEnable()
    {
        return 0;
    }

    public void OpenSettingUrl()
    {
        //iOSのみ設定アプリを開く
    }

    public void SetAnalyticsCollectionEnabled(bool IsEnable)
    {
        // The first page is built in the application's OnCreate, before MainActivity has set
        // firebaseAnalytics, so the instance is fetched here when it is not set yet.
        (MainActivity.firebaseAnalytics ?? Firebase.Analytics.FirebaseAnalytics.GetInstance(Application.Context)).SetAnalyticsCollectionEnabled(IsEnable);
    }

    /// <summary>
    /// Adapts a C# Action to Android's dismiss-listener interface. Deriving from Java.Lang.Object
    /// lets the Java side hold and call it.
    /// </summary>
    class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        private readonly Action action;

        public OnDismissListener(Action action)
        {
            this.action = action;
        }

        public void OnDismiss(IDialogInterface? dialog)
        {
            action();
        }
    }
}
