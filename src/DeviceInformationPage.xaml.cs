using Acr.UserDialogs;
using MagicalFinder.Resources;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Devices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MagicalFinder;

public partial class DeviceInformationPage : ContentPage
{
    private DeviceInformationPage.ViewModel m_ViewData;

    private FindDeviceInfo SelectedDevice;
    private bool PushedNextPage;

    protected override void OnAppearing()
    {
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("START", GetType().Name, "OnAppearing");
        try
        {
            base.OnAppearing();
            PushedNextPage = false;
        }
        catch (Exception exception)
        {
            (DependencyService.Get<ILoggingService>() as ILoggingService).Error(exception.ToString(), GetType().Name, "OnAppearing");
        }
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "OnAppearing");
    }

    private async void WebSettingBtn_Click(object sender, EventArgs e)
    {
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("START", GetType().Name, "WebSettingBtn_Click");
        try
        {
            bool sameSubnet = true;
            // An empty or null mask from the platform leaves sameSubnet true, so the browser opens
            // without a subnet check.
            var subnetMask = (DependencyService.Get<IPlatformUniqueUtility>() as IPlatformUniqueUtility).GetTerminalSubnetMask(SelectedDevice.IPv4Address);
            if (!string.IsNullOrEmpty(subnetMask))
            {
                sameSubnet = (DependencyService.Get<ICommonUtility>() as ICommonUtility).CheckDeviceIPv4Address(SelectedDevice.IPv4Address, subnetMask, SelectedDevice.apfp_dev_addr);
            }

            if (sameSubnet == true)
            {
                Uri uri;
                // On Windows an op value of 22 gets a trailing "/?" on the URL; every other case
                // uses the bare host and port form.
                if (SelectedDevice.apfp_op == 22 && DeviceInfo.Platform == DevicePlatform.WinUI)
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
                await DisplayAlert("", AppResources.DeviceIPv4AddressDifferentTerminalSubnetMaskMessage, "OK");
            }
        }
        catch (Exception exception)
        {
            (DependencyService.Get<ILoggingService>() as ILoggingService).Error(exception.ToString(), GetType().Name, "WebSettingBtn_Click");
        }
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "WebSettingBtn_Click");
    }

    // 編集ボタン押下
    private async void IPSettingBtn_Click(object sender, EventArgs e)
    {
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("START", GetType().Name, "IPSettingBtn_Click");
        try
        {
            if (PushedNextPage == true)
            {
                return;
            }
            // Set before the first await so a second tap during the dialogs or authentication
            // returns early instead of pushing a second settings page.
            PushedNextPage = true;

            // A device not in workgroup mode is refused before any password is asked; the flag is
            // cleared so the user can tap again.
            if (SelectedDevice.APFP_WorkGroup == false)
            {
                var message = string.Format(AppResources.DomainModeNotIPSettingMessage, SelectedDevice.APFP_DeviceName);
                await DisplayAlert("", message, "OK");
                PushedNextPage = false;
                return;
            }
            var dlgResult = await (DependencyService.Get<IPlatformUniqueUtility>() as IPlatformUniqueUtility).ShowPasswordDialog(
                string.Format(AppResources.InputLoginPasswordMessage, m_ViewData.DeviceName),
                "OK", AppResources.CancelBtnText);
            // Cancelling the dialog releases the guard and logs END itself because it returns
            // before the shared END log at the bottom.
            if (dlgResult.OK == false)
            {
                (DependencyService.Get<ILoggingService>() as ILoggingService).Trace("PasswordDialog Cancel", GetType().Name, "IPSettingBtn_Click");
                (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "IPSettingBtn_Click");
                PushedNextPage = false;
                return;
            }

            bool bEncode = false;
            CommunicationHelper.PasswordChekcResult result;
            // On macOS the indicator is created but never added to the page, so no progress is
            // shown there; other platforms use the Acr.UserDialogs loading overlay instead.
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
                // Whether the password is sent encoded depends on the device's op value and its
                // base64 flag, and is decided per attempt.
                bEncode = (DependencyService.Get<IAPFPUtility>() as IAPFPUtility).CheckEncodeAuthentication(SelectedDevice.apfp_op, SelectedDevice.APFP_BASE64);
                result = await CommunicationHelper.PasswordCheck(SelectedDevice, dlgResult.Password, bEncode);
                loadingIndicator.IsRunning = false;
                loadingIndicator.IsVisible = false;
            }
            else
            {
                var overlay_message = AppResources.AuthenticatingMessage;
                // Disposing the loading handle hides the overlay, so it stays up only while the
                // password check is awaited.
                using (UserDialogs.Instance.Loading(overlay_message))
                {
                    bEncode = (DependencyService.Get<IAPFPUtility>() as IAPFPUtility).CheckEncodeAuthentication(SelectedDevice.apfp_op, SelectedDevice.APFP_BASE64);
                    result = await CommunicationHelper.PasswordCheck(SelectedDevice, dlgResult.Password, bEncode);
                }
            }
            // On success PushedNextPage stays true; OnAppearing clears it when the user returns to
            // this page.
            if ((DependencyService.Get<IAPFPUtility>() as IAPFPUtility).IsSuccessAuthStatus(result.AuthStatus))
            {
                // The page is pushed without awaiting, and it receives the password from the check
                // result rather than the raw dialog text.
                Navigation.PushAsync(new IPSettingPage(SelectedDevice, result.Password));
            }
            else
            {
                var auth_result = ConvertAuthStatusString(result.AuthStatus);
                await DisplayAlert("", auth_result, "OK");
                // A failed check releases the guard so the user can retry with another password.
                PushedNextPage = false;
            }
        }
        catch (Exception exception)
        {
            (DependencyService.Get<ILoggingService>() as ILoggingService).Error(exception.ToString(), GetType().Name, "IPSettingBtn_Click");
            // Any exception also releases the guard, then shows the current platform name in an
            // alert.
            PushedNextPage = false;
            await DisplayAlert("RuntimePlatform", DeviceInfo.Platform.ToString(), "OK");
        }
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "IPSettingBtn_Click");
    }

    // マニュアルボタン押下
    private void ManualBtn_Click(object sender, EventArgs e)
    {
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("START", GetType().Name, "ManualBtn_Click");
        try
        {
            // These navigation buttons share the guard with the settings button, so only one page
            // push is allowed until this page appears again.
            if (PushedNextPage == true)
            {
                return;
            }
            Navigation.PushAsync(new ManualPage());
            // The flag is set after the push call; the push is not awaited, so setting it here
            // still happens before another tap is handled.
            PushedNextPage = true;
        }
        catch (Exception exception)
        {
            (DependencyService.Get<ILoggingService>() as ILoggingService).Error(exception.ToString(), GetType().Name, "ManualBtn_Click");
        }
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "ManualBtn_Click");
    }

    // ターミナル情報ボタン押下
    private void TerminalInfoBtn_Click(object sender, EventArgs e)
    {
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("START", GetType().Name, "TerminalInfoBtn_Click");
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
            (DependencyService.Get<ILoggingService>() as ILoggingService).Error(exception.ToString(), GetType().Name, "TerminalInfoBtn_Click");
        }
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "TerminalInfoBtn_Click");
    }

    // バージョンボタン押下
    private void VersionBtn_Click(object sender, EventArgs e)
    {
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("START", GetType().Name, "VersionBtn_Click");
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
            (DependencyService.Get<ILoggingService>() as ILoggingService).Error(exception.ToString(), GetType().Name, "VersionBtn_Click");
        }
        (DependencyService.Get<ILoggingService>() as ILoggingService).Info("END", GetType().Name, "VersionBtn_Click");
    }

    /// <summary>
    /// Maps an auth status byte to a message; every value other than 1, 2 and 3, including 0, shows
    /// the device-not-found text.
    /// </summary>
    public string ConvertAuthStatusString(byte apfp_authstatus)
    {
        var deviceStatus = "";
        switch (apfp_authstatus)
        {
            case 1:
                deviceStatus = AppResources.AuthStatusPasswordWrongMessage;
                break;
            case 2:
                deviceStatus = AppResources.AuthStatusDeviceTimeoutMessage;
                break;
            case 3:
                deviceStatus = AppResources.AuthStatusUserLoginMessage;
                break;
            default:
                deviceStatus = AppResources.AuthStatusDeviceNotFoundMessage;
                break;
        }

        return deviceStatus;
    }


    /// <summary>
    /// Maps the DHCP flags to text; values other than 0, 1 and 2 give an empty string, as does any
    /// combination of bits.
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
    /// When AutoIPv6Only is true, values 2, 3 and 4 all collapse to the auto-IP text; otherwise 2
    /// and 3 show stateless and DHCPv6-on text. Unlisted values give an empty string in both cases.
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
    /// Unlisted values give an empty string.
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
    /// The IPv6 set flag is checked first: with no IPv6 setting (0) the DNS flag is ignored and "no
    /// setting" is shown.
    /// </summary>
    public string ConvertIPv6DNSSetFlagString(byte apfp_ipv6_dns_set_flag, byte apfp_ipv6_set_flag)
    {
        if (apfp_ipv6_set_flag == 0)
        {
            return AppResources.DNSNoSettingText;
        }

        var result = "";
        // The codes differ from the IPv4 DNS mapping: here 1 is fixed and 2 is DHCP, the reverse
        // of the IPv4 method. Unlisted values give an empty string.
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
}
