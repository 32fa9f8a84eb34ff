/*
 * Shows one discovered device's identity, IPv4, IPv6 and DNS settings, and offers buttons that
 * lead on from it. The constructor copies the FindDeviceInfo into a ViewModel once, turning
 * numeric flags into localized text through the Convert methods, and binds it to the page. The
 * web-setting button checks the device against the terminal's subnet before opening a browser. The
 * IP-setting button asks for a password, authenticates, and only then pushes IPSettingPage.
 * PushedNextPage is shared by all navigation handlers so that a second tap cannot push a second
 * page; OnAppearing clears it when the user comes back.
 */
using Acr.UserDialogs;
using MagicalFinder.Resources;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Devices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MagicalFinder;

public partial class DeviceInformationPage : ContentPage
{
    /// <summary>
    /// Snapshot built once in the constructor and used as the BindingContext; IPSettingBtn_Click
    /// also reads DeviceName from it for the password prompt.
    /// </summary>
    private DeviceInformationPage.ViewModel m_ViewData;

    /// <summary>
    /// Device record the page was opened for; the handlers read its addresses, HTTP port, op code
    /// and workgroup flag when buttons are pressed.
    /// </summary>
    private FindDeviceInfo SelectedDevice;
    /// <summary>
    /// Navigation guard: true from the moment a handler starts leaving the page until OnAppearing
    /// runs again, so repeated taps are ignored.
    /// </summary>
    private bool PushedNextPage;

    /// <summary>
    /// If any step throws, the error is only logged and the page is still created, possibly with no
    /// BindingContext, so the labels stay empty.
    /// </summary>
    public DeviceInformationPage(FindDeviceInfo SelectedDevice)
    {
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, ".ctor");
        try
        {
            Title = AppResources.DeviceInformationTitle;
            InitializeComponent();

            this.SelectedDevice = SelectedDevice;
            // This flag is derived from apfp_op and changes how the IPv6 set flag is worded by
            // ConvertIPv6SetFlagString.
            bool autoIPv6Only = DependencyService.Get<IAPFPUtility>().GetAutoIPv6Only(SelectedDevice.apfp_op);

            // The DNS sections are shown only when their address section is visible and the device
            // reports DNS as on. The IPv4 and IPv6 DNS visibility use APFP_IPv4Visible and
            // APFP_IPv6Visible, while IPv6Visible itself comes from IPv6AddressVisiblity.
            m_ViewData = new DeviceInformationPage.ViewModel
            {
                DeviceIcon = SelectedDevice.APFP_ImageDataFile,
                DeviceName = SelectedDevice.APFP_DeviceName,
                DeviceWorkGroup = SelectedDevice.APFP_DeviceWorkGroup,
                DeviceProductName = SelectedDevice.apfp_product_name,
                DeviceMACAddress = SelectedDevice.apfp_mac,
                IPv4Visible = SelectedDevice.APFP_IPv4Visible,
                IPv4DHCP = ConvertFlagsString(SelectedDevice.apfp_flags),
                IPv4Address = SelectedDevice.apfp_dev_addr,
                IPv4SubnetMask = SelectedDevice.apfp_dev_mask,
                IPv4DefaultGateway = SelectedDevice.apfp_dev_gw,
                IPv4DNSVisible = SelectedDevice.APFP_IPv4Visible && SelectedDevice.apfp_ipv4_dns_on,
                IPv4DNSDHCP = ConvertIPv4DNSSetFlagString(SelectedDevice.apfp_ipv4_dns_set_flag),
                IPv4PrimaryDNSServerAddress = SelectedDevice.apfp_ipv4_dns_primary_dns_addr,
                IPv4SecondaryDNSServerAddress = SelectedDevice.apfp_ipv4_dns_secondary_dns_addr,
                IPv6Visible = SelectedDevice.IPv6AddressVisiblity,
                IPv6DHCP = ConvertIPv6SetFlagString(SelectedDevice.apfp_ipv6_set_flag, autoIPv6Only),
                IPv6LinkLocalAddress = SelectedDevice.apfp_ipv6_link_local_addr,
                IPv6GlobalAddress = SelectedDevice.apfp_ipv6_global_addr,
                IPv6GatewayAddress = SelectedDevice.apfp_ipv6_gateway_addr,
                IPv6DNSVisible = SelectedDevice.APFP_IPv6Visible && SelectedDevice.apfp_ipv6_dns_on,
                IPv6DNSDHCP = ConvertIPv6DNSSetFlagString(SelectedDevice.apfp_ipv6_dns_set_flag, SelectedDevice.apfp_ipv6_set_flag),
                IPv6PrimaryDNSServerAddress = SelectedDevice.apfp_ipv6_dns_primary_dns_addr,
                IPv6SecondaryDNSServerAddress = SelectedDevice.apfp_ipv6_dns_secondary_dns_addr,
                // The web settings open http://address:port, so they need the device's HTTP port.
                WebSettingVisible = SelectedDevice.apfp_httppt != 0,
            };
            // Assigned after every property is filled, so the bindings read the complete snapshot
            // in one pass.
            BindingContext = m_ViewData;
        }
        catch (Exception exception)
        {
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, ".ctor");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, ".ctor");
    }

    /// <summary>
    /// Runs again when a pushed page is popped, which re-enables the navigation buttons by clearing
    /// the guard.
    /// </summary>
    protected override void OnAppearing()
    {
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "OnAppearing");
        try
        {
            base.OnAppearing();
            PushedNextPage = false;
        }
        catch (Exception exception)
        {
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, "OnAppearing");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "OnAppearing");
    }

    /// <summary>
    /// Unlike the other navigation handlers, this one does not check or set PushedNextPage, because
    /// it opens an external browser rather than pushing a page.
    /// </summary>
    private async void WebSettingBtn_Click(object sender, EventArgs e)
    {
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "WebSettingBtn_Click");
        try
        {
            // Starts as true, so when the terminal mask is null or empty the subnet check is
            // skipped and the browser opens directly.
            bool sameSubnet = true;
            var subnetMask = DependencyService.Get<IPlatformUniqueUtility>().GetTerminalSubnetMask(SelectedDevice.IPv4Address);
            if (!string.IsNullOrEmpty(subnetMask))
            {
                // The result for the terminal's address, its mask and the device address decides
                // whether the browser is opened or the mismatch alert is shown.
                sameSubnet = DependencyService.Get<ICommonUtility>().CheckDeviceIPv4Address(SelectedDevice.IPv4Address, subnetMask, SelectedDevice.apfp_dev_addr);
            }

            if (sameSubnet == true)
            {
                Uri uri;
                // On Windows an IP camera (op 22) gets a trailing "/?" on the URL; every other case
                // uses the bare host and port form.
                if (SelectedDevice.apfp_op == Shared.APFValue.APF_IPCAM_REPLY && DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    uri = new Uri(string.Format("http://{0}:{1}/?", SelectedDevice.apfp_dev_addr, SelectedDevice.apfp_httppt));
                }
                else
                {
                    uri = new Uri(string.Format("http://{0}:{1}", SelectedDevice.apfp_dev_addr, SelectedDevice.apfp_httppt));
                }
                await Microsoft.Maui.ApplicationModel.Browser.Default.OpenAsync(uri);
            }
            else
            {
                // Shown instead of opening the browser when the check above reports that the
                // device is outside the terminal's subnet.
                await DisplayAlert("", AppResources.DeviceIPv4AddressDifferentTerminalSubnetMaskMessage, "OK");
            }
        }
        catch (Exception exception)
        {
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, "WebSettingBtn_Click");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "WebSettingBtn_Click");
    }

    // 編集ボタン押下
    private async void IPSettingBtn_Click(object sender, EventArgs e)
    {
        // Flow: guard, then workgroup check, then password dialog, then authentication, then push
        // IPSettingPage. Every path that stays on this page clears PushedNextPage; only the
        // successful push leaves it set until OnAppearing.
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "IPSettingBtn_Click");
        try
        {
            if (PushedNextPage == true)
            {
                return;
            }
            // Set before the first await, so a second tap while the alert or the password dialog
            // is open returns at once.
            PushedNextPage = true;

            // When APFP_WorkGroup is false, IP setting is refused with a message naming the
            // device, and no password is asked for.
            if (SelectedDevice.APFP_WorkGroup == false)
            {
                var message = string.Format(AppResources.DomainModeNotIPSettingMessage, SelectedDevice.APFP_DeviceName);
                await DisplayAlert("", message, "OK");
                PushedNextPage = false;
                return;
            }
            var dlgResult = await DependencyService.Get<IPlatformUniqueUtility>().ShowPasswordDialog(
                string.Format(AppResources.InputLoginPasswordMessage, m_ViewData.DeviceName),
                "OK", AppResources.CancelBtnText);
            // This return leaves from inside the try, which would skip the closing log line, so
            // the END entry is written here as well.
            if (dlgResult.OK == false)
            {
                DependencyService.Get<ILoggingService>().Trace("PasswordDialog Cancel", GetType().Name, "IPSettingBtn_Click");
                DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "IPSettingBtn_Click");
                PushedNextPage = false;
                return;
            }

            // Whether the password is sent encoded depends on apfp_op and APFP_BASE64; the same
            // value is passed to PasswordCheck on both platform branches.
            bool bEncode = false;
            CommunicationHelper.PasswordChekcResult result;
            // macOS uses a MAUI ActivityIndicator around the check; every other platform uses the
            // UserDialogs loading overlay instead.
            if (DeviceInfo.Platform == DevicePlatform.macOS)
            {
                var loadingIndicator = new ActivityIndicator
                {
                    Color = new Color(0, 0, 0, 255),
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                loadingIndicator.IsRunning = true;
                loadingIndicator.IsVisible = true;
                bEncode = DependencyService.Get<IAPFPUtility>().CheckEncodeAuthentication(SelectedDevice.apfp_op, SelectedDevice.APFP_BASE64);
                result = await CommunicationHelper.PasswordCheck(SelectedDevice, dlgResult.Password, bEncode);
                loadingIndicator.IsRunning = false;
                loadingIndicator.IsVisible = false;
            }
            else
            {
                var overlay_message = AppResources.AuthenticatingMessage;
                // The using block disposes the overlay when PasswordCheck completes or throws, so
                // it cannot be left on screen.
                using (UserDialogs.Instance.Loading(overlay_message))
                {
                    bEncode = DependencyService.Get<IAPFPUtility>().CheckEncodeAuthentication(SelectedDevice.apfp_op, SelectedDevice.APFP_BASE64);
                    result = await CommunicationHelper.PasswordCheck(SelectedDevice, dlgResult.Password, bEncode);
                }
            }
            // On success the guard stays true, and the password returned in result is handed to
            // IPSettingPage.
            if (DependencyService.Get<IAPFPUtility>().IsSuccessAuthStatus(result.AuthStatus))
            {
                Navigation.PushAsync(new IPSettingPage(SelectedDevice, result.Password));
            }
            else
            {
                // Any failed status is turned into text by ConvertAuthStatusString and shown, and
                // then the buttons are enabled again.
                var auth_result = ConvertAuthStatusString(result.AuthStatus);
                await DisplayAlert("", auth_result, "OK");
                PushedNextPage = false;
            }
        }
        catch (Exception exception)
        {
            // Clears the guard so the user can retry, then shows the current platform name in an
            // alert.
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, "IPSettingBtn_Click");
            PushedNextPage = false;
            await DisplayAlert("RuntimePlatform", DeviceInfo.Platform.ToString(), "OK");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "IPSettingBtn_Click");
    }

    // マニュアルボタン押下
    private void ManualBtn_Click(object sender, EventArgs e)
    {
        // Same guard pattern as the other navigation buttons: it ignores the tap while a push is
        // pending and sets the flag after the push has been requested.
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "ManualBtn_Click");
        try
        {
            if (PushedNextPage == true)
            {
                return;
            }
            Navigation.PushAsync(new ManualPage());
            PushedNextPage = true;
        }
        catch (Exception exception)
        {
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, "ManualBtn_Click");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "ManualBtn_Click");
    }

    // ターミナル情報ボタン押下
    private void TerminalInfoBtn_Click(object sender, EventArgs e)
    {
        // Opens IPInformationPage under the same PushedNextPage guard.
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "TerminalInfoBtn_Click");
        try
        {
            if (PushedNextPage == true)
            {
                return;
            }
            Navigation.PushAsync(new IPInformationPage());
            PushedNextPage = true;
        }
        catch (Exception exception)
        {
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, "TerminalInfoBtn_Click");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "TerminalInfoBtn_Click");
    }

    // バージョンボタン押下
    private void VersionBtn_Click(object sender, EventArgs e)
    {
        // Opens VersionPage under the same PushedNextPage guard.
        DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "VersionBtn_Click");
        try
        {
            if (PushedNextPage == true)
            {
                return;
            }
            Navigation.PushAsync(new VersionPage());
            PushedNextPage = true;
        }
        catch (Exception exception)
        {
            DependencyService.Get<ILoggingService>().Error(exception.ToString(), GetType().Name, "VersionBtn_Click");
        }
        DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "VersionBtn_Click");
    }

    /// <summary>
    /// Only the three listed error codes get their own message; any other status, including unknown
    /// codes, is reported as device-not-found.
    /// </summary>
    public string ConvertAuthStatusString(byte apfp_authstatus)
    {
        var deviceStatus = "";
        switch (apfp_authstatus)
        {
            case Shared.APFValue.APF_ERR_PASSWORD_WRONG:
                deviceStatus = AppResources.AuthStatusPasswordWrongMessage;
                break;
            case Shared.APFValue.APF_ERR_TIMEOUT:
                deviceStatus = AppResources.AuthStatusDeviceTimeoutMessage;
                break;
            case Shared.APFValue.APF_ERR_LOCKED:
                deviceStatus = AppResources.AuthStatusUserLoginMessage;
                break;
            default:
                deviceStatus = AppResources.AuthStatusDeviceNotFoundMessage;
                break;
        }

        return deviceStatus;
    }


    /// <summary>
    /// 0 maps to DHCP on, 1 to DHCP off and 2 to disabled; any other value returns an empty string,
    /// which leaves the bound label blank.
    /// </summary>
    public string ConvertFlagsString(ushort apfp_flags)
    {
        var dhcpStr = "";

        switch (apfp_flags)
        {
            case 0:
                dhcpStr = AppResources.DHCPONText;
                break;
            case 1:
                dhcpStr = AppResources.DHCPOFFText;
                break;
            case 2:
                dhcpStr = AppResources.DHCPDisableText;
                break;
        }

        return dhcpStr;
    }

    /// <summary>
    /// The two tables differ only for flags 2 and 3. With AutoIPv6Only false, 2 is stateless auto
    /// and 3 is DHCPv6 on; with it true, flags 2, 3 and 4 all read as auto IP. For example, flag 3
    /// shows DHCPv6ONText normally but DHCPv6AutoIPText when AutoIPv6Only is true. Values that are
    /// not listed give an empty string.
    /// </summary>
    public string ConvertIPv6SetFlagString(byte apfp_ipv6_set_flag, bool AutoIPv6Only)
    {
        var result = "";
        if (AutoIPv6Only == false)
        {

            switch (apfp_ipv6_set_flag)
            {
                case 0:
                    result = AppResources.DHCPv6NoSettingText;
                    break;
                case 1:
                    result = AppResources.DHCPv6StaticText;
                    break;
                case 2:
                    result = AppResources.DHCPv6StatelessAutoIPText;
                    break;
                case 3:
                    result = AppResources.DHCPv6ONText;
                    break;
                case 4:
                    result = AppResources.DHCPv6AutoIPText;
                    break;
                case 255:
                    result = AppResources.DHCPv6DisableText;
                    break;
            }
        }
        else
        {
            switch (apfp_ipv6_set_flag)
            {
                case 0:
                    result = AppResources.DHCPv6NoSettingText;
                    break;
                case 1:
                    result = AppResources.DHCPv6StaticText;
                    break;
                case 2:
                    result = AppResources.DHCPv6AutoIPText;
                    break;
                case 3:
                    result = AppResources.DHCPv6AutoIPText;
                    break;
                case 4:
                    result = AppResources.DHCPv6AutoIPText;
                    break;
                case 255:
                    result = AppResources.DHCPv6DisableText;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// 0 maps to no setting, 1 to DHCP and 2 to fixed; any other value gives an empty string.
    /// </summary>
    public string ConvertIPv4DNSSetFlagString(byte apfp_ipv4_dns_set_flag)
    {
        var result = "";
        switch (apfp_ipv4_dns_set_flag)
        {
            case 0:
                result = AppResources.DNSNoSettingText;
                break;
            case 1:
                result = AppResources.DNSDHCPText;
                break;
            case 2:
                result = AppResources.DNSFixedSettingText;
                break;
        }
        return result;
    }
    /// <summary>
    /// The codes for 1 and 2 are the reverse of the IPv4 DNS mapping: here 1 is fixed and 2 is
    /// DHCP. For example, a DNS flag of 1 reads as fixed, but it reads as no setting if
    /// apfp_ipv6_set_flag is 0.
    /// </summary>
    public string ConvertIPv6DNSSetFlagString(byte apfp_ipv6_dns_set_flag, byte apfp_ipv6_set_flag)
    {
        // When IPv6 itself has no setting, DNS is reported as no setting whatever the DNS flag
        // holds.
        if (apfp_ipv6_set_flag == 0)
        {
            return AppResources.DNSNoSettingText;
        }

        var result = "";
        switch (apfp_ipv6_dns_set_flag)
        {
            case 0:
                result = AppResources.DNSNoSettingText;
                break;
            case 1:
                result = AppResources.DNSFixedSettingText;
                break;
            case 2:
                result = AppResources.DNSDHCPText;
                break;
        }
        return result;
    }

    /// <summary>
    /// Minimal INotifyPropertyChanged base; CallerMemberName fills in the name of the calling
    /// property setter, so setters call OnPropertyChanged() without arguments.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        //プロパティに値が設定された際に呼び出されるイベント
        public event PropertyChangedEventHandler? PropertyChanged;

        //プロパティに値をセットして、PropertyChangedをコールする
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // PropertyChanged is null until a binding subscribes, as during the object initializer
            // in the constructor, where setters run before BindingContext is assigned.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Every setter stores the value and raises PropertyChanged unconditionally, even when the new
    /// value equals the old one.
    /// </summary>
    public class ViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled from APFP_ImageDataFile in the constructor.
        /// </summary>
        private ImageSource _DeviceIcon;
        public ImageSource DeviceIcon
        {
            get { return _DeviceIcon; }
            set
            {
                _DeviceIcon = value;
                OnPropertyChanged();
            }
        }

        private string? _DeviceProductName;
        public string? DeviceProductName
        {
            get { return _DeviceProductName; }
            set
            {
                _DeviceProductName = value;
                OnPropertyChanged();
            }
        }

        private string? _DeviceName;
        public string? DeviceName
        {
            get { return _DeviceName; }
            set
            {
                _DeviceName = value;
                OnPropertyChanged();
            }
        }

        private string? _DeviceWorkGroup;
        public string? DeviceWorkGroup
        {
            get { return _DeviceWorkGroup; }
            set
            {
                _DeviceWorkGroup = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Controls whether the IPv4 section is shown, and also gates IPv4DNSVisible in the
        /// constructor.
        /// </summary>
        private bool _IPv4Visible;
        public bool IPv4Visible
        {
            get { return _IPv4Visible; }
            set
            {
                _IPv4Visible = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4DHCP;
        public string? IPv4DHCP
        {
            get { return _IPv4DHCP; }
            set
            {
                _IPv4DHCP = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4Address;
        public string? IPv4Address
        {
            get { return _IPv4Address; }
            set
            {
                _IPv4Address = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4SubnetMask;
        public string? IPv4SubnetMask
        {
            get { return _IPv4SubnetMask; }
            set
            {
                _IPv4SubnetMask = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4DefaultGateway;
        public string? IPv4DefaultGateway
        {
            get { return _IPv4DefaultGateway; }
            set
            {
                _IPv4DefaultGateway = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the IPv4 section is visible and apfp_ipv4_dns_on is set.
        /// </summary>
        private bool _IPv4DNSVisible;
        public bool IPv4DNSVisible
        {
            get { return _IPv4DNSVisible; }
            set
            {
                _IPv4DNSVisible = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4DNSDHCP;
        public string? IPv4DNSDHCP
        {
            get { return _IPv4DNSDHCP; }
            set
            {
                _IPv4DNSDHCP = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4PrimaryDNSServerAddress;
        public string? IPv4PrimaryDNSServerAddress
        {
            get { return _IPv4PrimaryDNSServerAddress; }
            set
            {
                _IPv4PrimaryDNSServerAddress = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv4SecondaryDNSServerAddress;
        public string? IPv4SecondaryDNSServerAddress
        {
            get { return _IPv4SecondaryDNSServerAddress; }
            set
            {
                _IPv4SecondaryDNSServerAddress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled from IPv6AddressVisiblity, which is a different source from the APFP_IPv6Visible
        /// flag used for the IPv6 DNS section.
        /// </summary>
        private bool _IPv6Visible;
        public bool IPv6Visible
        {
            get { return _IPv6Visible; }
            set
            {
                _IPv6Visible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds text from ConvertIPv6SetFlagString, not the raw flag.
        /// </summary>
        private string? _IPv6DHCP;
        public string? IPv6DHCP
        {
            get { return _IPv6DHCP; }
            set
            {
                _IPv6DHCP = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv6LinkLocalAddress;
        public string? IPv6LinkLocalAddress
        {
            get { return _IPv6LinkLocalAddress; }
            set
            {
                _IPv6LinkLocalAddress = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv6GlobalAddress;
        public string? IPv6GlobalAddress
        {
            get { return _IPv6GlobalAddress; }
            set
            {
                _IPv6GlobalAddress = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv6GatewayAddress;
        public string? IPv6GatewayAddress
        {
            get { return _IPv6GatewayAddress; }
            set
            {
                _IPv6GatewayAddress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when APFP_IPv6Visible and apfp_ipv6_dns_on are both set.
        /// </summary>
        private bool _IPv6DNSVisible;
        public bool IPv6DNSVisible
        {
            get { return _IPv6DNSVisible; }
            set
            {
                _IPv6DNSVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds text from ConvertIPv6DNSSetFlagString, which already accounts for the IPv6 set
        /// flag.
        /// </summary>
        private string? _IPv6DNSDHCP;
        public string? IPv6DNSDHCP
        {
            get { return _IPv6DNSDHCP; }
            set
            {
                _IPv6DNSDHCP = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv6PrimaryDNSServerAddress;
        public string? IPv6PrimaryDNSServerAddress
        {
            get { return _IPv6PrimaryDNSServerAddress; }
            set
            {
                _IPv6PrimaryDNSServerAddress = value;
                OnPropertyChanged();
            }
        }

        private string? _IPv6SecondaryDNSServerAddress;
        public string? IPv6SecondaryDNSServerAddress
        {
            get { return _IPv6SecondaryDNSServerAddress; }
            set
            {
                _IPv6SecondaryDNSServerAddress = value;
                OnPropertyChanged();
            }
        }

        private string? _DeviceMACAddress;
        public string? DeviceMACAddress
        {
            get { return _DeviceMACAddress; }
            set
            {
                _DeviceMACAddress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when apfp_httppt is non-zero, because WebSettingBtn_Click builds its URL from
        /// that port.
        /// </summary>
        private bool _WebSettingVisible;
        public bool WebSettingVisible
        {
            get { return _WebSettingVisible; }
            set
            {
                _WebSettingVisible = value;
                OnPropertyChanged();
            }
        }

    }
}
