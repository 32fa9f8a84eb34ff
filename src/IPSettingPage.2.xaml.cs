using IXTABEX.Communicate.APFP;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace MagicalFinder;

public partial class IPSettingPage : ContentPage
{
    /// <summary>
    /// Runs the checks in a fixed order and stops at the first hard failure, leaving that check's
    /// localized message in ErrMessage. Returns true when every enabled check passes. ErrMessage
    /// may still be non-empty on success, because a result of 7 from an address check counts as a
    /// warning, not a failure.
    /// </summary>
    private bool CheckInputParameters(ref string ErrMessage)
    {
        DependencyService.Get<ILoggingService>().Info("START", this.GetType().Name, nameof(CheckInputParameters));

        // Holds the message from a result-7 address check. Every later check that passes
        // overwrites ErrMessage with an empty string, so the warning text must be kept here and
        // put back at the end.
        string IPv6Err = null;

        // Whether WSS-enabled device or not
        bool isWSSDevice = DependencyService.Get<IAPFPUtility>().IsWSSOperationCode(SelectedDevice.apfp_op);

        // Runs before any field check, so unchanged settings are always rejected with the
        // no-change message, even if some fields would also fail validation.
        if (CheckSameInputParameters())
        {
            ErrMessage = MagicalFinder.Resources.AppResources.NetworkSettingNoChangeMessage;
            DependencyService.Get<ILoggingService>().Error("IPSettingPage.CheckSameInputParameters Failed", this.GetType().Name, nameof(CheckInputParameters));
            DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
            return false;
        }

        /*** Check Device Name & Workgroup Name ***/
        if (m_ViewData.DeviceNameEnable)
        {
            // Check Device Name
            if (!CheckDeviceName(m_ViewData.DeviceName, isWSSDevice, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckDeviceName Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }

            // Check Workgroup
            if (!CheckWorkGroup(m_ViewData.DeviceWorkGroup, isWSSDevice, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckWorkGroup Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }
        }

        /*** Check IPv4 Address ***/
        if (m_ViewData.IPv4AddressEnable)
        {
            // Check IPv4 Address Subnet-Mask
            if (!CheckSubnetMask(m_ViewData.IPv4SubnetMask, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckSubnetMask Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }
            // Check IPv4 Address Default-Gateway
            if (m_ViewData.IPv4DefaultGatewayEnable)
            {
                // This check runs only when the gateway field is enabled.
                if (!CheckDefaultGateway(m_ViewData.IPv4DefaultGateway, m_ViewData.IPv4SubnetMask, ref ErrMessage))
                {
                    DependencyService.Get<ILoggingService>().Error("CheckDefaultGateway Failed", this.GetType().Name, nameof(CheckInputParameters));
                    DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                    return false;
                }
            }
            // Check IPv4 Address
            List<string> AppIPAddress = DependencyService.Get<IPlatformUniqueUtility>().GetIPv4Address();
            // The gateway string is passed here whether or not the gateway field is enabled, so a
            // disabled gateway's current value still takes part in this check.
            var res = CheckIPAddress(m_ViewData.IPv4Address, AppIPAddress, m_ViewData.IPv4SubnetMask, m_ViewData.IPv4DefaultGateway, ref ErrMessage);
            // Result 7 maps to the different-gateway-network message. It is not treated as a
            // failure: validation goes on, and the message is kept for the caller.
            if (res == 7)
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPAddress Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                IPv6Err = ErrMessage;
            }
            else if (res != 0)
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPAddress Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }
        }

        /*** Check IPv4 Address DNS ***/
        if (m_ViewData.IPv4DNSAddressEnable && m_ViewData.IPv4DNSVisible)
        {
            // Check Primary DNS
            if (!CheckDNS(m_ViewData.IPv4PrimaryDNSServerAddress, m_ViewData.IPv4SubnetMask, true, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckDNS(1) Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }
            // Check Secondary DNS
            if (!CheckDNS(m_ViewData.IPv4SecondaryDNSServerAddress, m_ViewData.IPv4SubnetMask, false, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckDNS(2) Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }
        }

        /*** Check IPv6 Address ***/
        if (m_ViewData.IPv6AddressEnable && m_ViewData.IPv6Visible)
        {
            // Both values are filled in by IPv6AddressRemovePrefix. An entry without "/" gives
            // prefix "0".
            string refIPv6Addr = null;
            string refIPv6Prefix = null;
            IPv6AddressRemovePrefix(m_ViewData.IPv6GlobalAddress, ref refIPv6Addr, ref refIPv6Prefix);

            // Check IPv6 Address
            var AppIPv6Address = DependencyService.Get<IPlatformUniqueUtility>().GetIPv6Address();
            // The primary and secondary IPv6 DNS entries are passed in that order. They are
            // collected even when the IPv6 DNS section is disabled or hidden.
            List<string> AppDns = new List<string>();
            AppDns.Add(m_ViewData.IPv6PrimaryDNSServerAddress);
            AppDns.Add(m_ViewData.IPv6SecondaryDNSServerAddress);
            // Only the address part, without the prefix, is compared against the device's own IPv6
            // addresses, the gateway and the DNS list.
            var res = CheckIPv6Address(refIPv6Addr, AppIPv6Address, m_ViewData.IPv6GatewayAddress, AppDns, ref ErrMessage);
            // As with IPv4, result 7 is kept as a warning. If both address checks return 7, the
            // IPv6 message replaces the IPv4 one.
            if (res == 7)
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPv6Address Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                IPv6Err = ErrMessage;
            }
            else if (res != 0)
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPv6Address Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }

            // Check IPv6 Address Prefix
            if (!CheckIPv6AddressPrefix(refIPv6Prefix, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPv6AddressPrefix Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }

            // Check IPv6 Address Default-Gateway
            if (m_ViewData.IPv6GatewayAddressEnable)
            {
                if (!CheckIPv6DefaultGateway(m_ViewData.IPv6GatewayAddress, ref ErrMessage))
                {
                    DependencyService.Get<ILoggingService>().Error("CheckIPv6DefaultGateway Failed", this.GetType().Name, nameof(CheckInputParameters));
                    DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                    return false;
                }
            }
        }

        /*** Check IPv6 Address DNS ***/
        if (m_ViewData.IPv6DNSAddressEnable && m_ViewData.IPv6DNSVisible)
        {
            // Check IPv6 Address Primary DNS
            if (!CheckIPv6DNS(m_ViewData.IPv6PrimaryDNSServerAddress, true, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPv6DNS(1) Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }

            // Check IPv6 Address Secondary DNS
            if (!CheckIPv6DNS(m_ViewData.IPv6SecondaryDNSServerAddress, false, ref ErrMessage))
            {
                DependencyService.Get<ILoggingService>().Error("CheckIPv6DNS(2) Failed", this.GetType().Name, nameof(CheckInputParameters));
                DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
                return false;
            }
        }

        // Restores the warning message that later passing checks cleared. Without this step, the
        // caller would get true with an empty message and the warning would be lost.
        if (!string.IsNullOrEmpty(IPv6Err))
        {
            ErrMessage = IPv6Err;
        }

        DependencyService.Get<ILoggingService>().Info("END true", this.GetType().Name, nameof(CheckInputParameters));
        return true;
    }

    /// <summary>IPv6アドレス・プレフィクス分割</summary>
    /// <param name="ipv6addr">IPv6アドレス</param>
    /// <param name="addr">IPv6アドレス部</param>
    /// <param name="prefix">プレフィクス部</param>
    private void IPv6AddressRemovePrefix(string ipv6addr, ref string addr, ref string prefix)
    {
        // Splits at "/". For example, "2001:db8::1/64" gives addr "2001:db8::1" and prefix "64".
        // If the text has more than one "/", anything after the second one is dropped. A null
        // ipv6addr throws here.
        if (ipv6addr.IndexOf('/') != -1)    // Contains "/prefix"
        {
            addr = ipv6addr.Split('/')[0];
            prefix = ipv6addr.Split('/')[1];
        }
        else
        {
            addr = ipv6addr;
            // "0" stands for a missing prefix. The prefix check decides whether that value is
            // accepted.
            prefix = "0";
        }
    }

    /// <summary>デバイス名チェック</summary>
    /// <param name="devicename">デバイス名</param>
    /// <param name="windows">WSS対応版デバイスか</param>
    /// <returns>true:成功 false:失敗</returns>
    private bool CheckDeviceName(string devicename, bool windows, ref string errormessage)
    {
        // The utility returns 0 for success. Codes 1 to 3 get specific messages, and anything else
        // gets the internal-error message.
        byte res = DependencyService.Get<ICommonUtility>().CheckDeviceName(m_ViewData.DeviceName, windows);
        // ErrMessage is always overwritten here, with an empty string when the name passes.
        errormessage = ConvertDeviceNameErrorCodeToString(res, windows);
        return res == 0;
    }

    /// <summary>デバイス名チェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <param name="windows">WSS対応版デバイスか</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertDeviceNameErrorCodeToString(byte errorcode, bool windows)
    {
        string errormessage;

        // Codes 1 and 3 have separate messages for WSS devices. Code 2 uses the same message for
        // both kinds of device.
        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                if (!windows)
                {
                    errormessage = MagicalFinder.Resources.AppResources.DeviceNameHeaderInvalidCharMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.DeviceNameWSSHeaderInvalidCharMessage;
                }
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.DeviceNameInvalidCharMessage;
                break;
            case 3:
                if (!windows)
                {
                    errormessage = MagicalFinder.Resources.AppResources.DeviceNameCharLengthOverMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.DeviceNameWSSCharLengthOverMessage;
                }
                break;
            // Any code the utility adds later shows the internal-error message until a case is
            // added for it.
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>ワークグループチェック</summary>
    /// <param name="workgroup">ワークグループ</param>
    /// <param name="windows">WSS対応版デバイスか</param>
    /// <returns>true:成功 false:失敗</returns>
    private bool CheckWorkGroup(string workgroup, bool windows, ref string errormessage)
    {
        byte res;
        // Returns 0 for success. A non-zero code marks failure and is turned into a message below.
        res = DependencyService.Get<ICommonUtility>().CheckWorkGroup(workgroup, windows);
        errormessage = ConvertWorkGroupErrorCodeToString(res, windows);
        return (res == 0);
    }

    /// <summary>ワークグループチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <param name="windows">WSS対応版デバイスか</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertWorkGroupErrorCodeToString(byte errorcode, bool windows)
    {
        string errormessage;

        // Only code 3, the length limit, has a WSS-specific message. Header and invalid-character
        // errors use the same text for both kinds of device.
        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.WorkGroupHeaderInvalidCharMessage;
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.WorkGroupInvalidCharMessage;
                break;
            case 3:
                if (!windows)
                {
                    errormessage = MagicalFinder.Resources.AppResources.WorkGroupCharLengthOverMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.WorkGroupWSSCharLengthOverMessage;
                }
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv4 Address チェック</summary>
    /// <param name="ipaddr">IPv4 Address</param>
    /// <param name="app_ipaddr">Application土のIP Address</param>
    /// <param name="subnetmask">Subnet Mask</param>
    /// <param name="gateway">Default Gateway</param>
    /// <returns>0：成功 0以外：失敗</returns>
    private byte CheckIPAddress(string ipaddr, List<string> app_ipaddr, string subnetmask, string gateway, ref string errormessage)
    {
        // The raw code is returned, not a bool, because the caller treats code 7 differently from
        // other failures.
        byte res = DependencyService.Get<ICommonUtility>().CheckIPAddress(ipaddr, app_ipaddr, subnetmask, gateway);
        errormessage = ConvertIPv4AddressErrorCodeToString(res);
        return res;
    }

    /// <summary>IPv4 Addressチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv4AddressErrorCodeToString(byte errorcode)
    {
        string errormessage;

        // These codes must stay the same as the ones ICommonUtility.CheckIPAddress returns. Case 7
        // is the code the caller treats as a warning.
        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressInputFailedMessage;
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressInvalidAddressMessage;
                break;
            case 3:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameSendAddressMessage;
                break;
            case 4:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameGatewayMessage;
                break;
            case 5:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameNetworkAddressMessage;
                break;
            case 6:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameBroadcastAddressMessage;
                break;
            case 7:
                errormessage = MagicalFinder.Resources.AppResources.IPv4AddressDifferentGatewayNetworkMessage;
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv4サブネットマスクチェック</summary>
    /// <param name="subnetmask">IPv4サブネットマスク</param>
    /// <returns>true:成功 false:失敗</returns>
    private bool CheckSubnetMask(string subnetmask, ref string errormessage)
    {
        // Returns 0 for a valid mask. Code 1 is an input failure and code 2 an invalid mask.
        byte res = DependencyService.Get<ICommonUtility>().CheckSubnetMask(subnetmask);
        errormessage = ConvertIPv4SubnetMaskErrorCodeToString(res);
        return res == 0;
    }

    /// <summary>IPv4サブネットマスクチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv4SubnetMaskErrorCodeToString(byte errorcode)
    {
        string errormessage;

        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.IPv4SubnetMaskInputFailedMessage;
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.IPv4SubnetMaskInvalidAddressMessage;
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv4デフォルトゲートウェイチェック</summary>
    /// <param name="gateway">IPv4デフォルトゲートウェイ</param>
    /// <param name="subnetmask">サブネットマスク</param>
    /// <returns>true:成功 false:失敗</returns>
    private bool CheckDefaultGateway(string gateway, string subnetmask, ref string errormessage)
    {
        // The gateway is checked against the mask. Codes 2 and 3 report a gateway that equals the
        // network or broadcast address.
        byte res = DependencyService.Get<ICommonUtility>().CheckDefaultGateway(gateway, subnetmask);
        errormessage = ConvertIPv4DefaultGatewayErrorCodeToString(res);
        return res == 0;
    }

    /// <summary>IPv4デフォルトゲートウェイチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv4DefaultGatewayErrorCodeToString(byte errorcode)
    {
        string errormessage;

        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.IPv4DefaultGatewayInputFailedMessage;
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.IPv4DefaultGatewaySameNetworkAddressMessage;
                break;
            case 3:
                errormessage = MagicalFinder.Resources.AppResources.IPv4DefaultGatewaySameBroadcastAddressMessage;
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv4 Address DNSチェック</summary>
    /// <param name="dnsaddr">DNSアドレス</param>
    /// <param name="subnetmask">Subnet Mask</param>
    /// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
    /// <returns>true：成功 false：失敗</returns>
    private bool CheckDNS(string dnsaddr, string subnetmask, bool primary, ref string errormessage)
    {
        // The primary flag is passed to both the utility and the message mapping, so the two must
        // agree on which field is meant.
        byte res = DependencyService.Get<ICommonUtility>().CheckDNS(dnsaddr, subnetmask, primary);
        errormessage = ConvertIPv4DNSErrorCodeToString(res, primary);
        return res == 0;
    }

    // <summary>IPv4 Address DNSチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv4DNSErrorCodeToString(byte errorcode, bool primary)
    {
        string errormessage;

        // Each code has separate primary and secondary messages, so the user can tell which DNS
        // field failed.
        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                if (primary)
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv4PrimaryDNSInputFailedMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv4SecondaryDNSInputFailedMessage;
                }
                break;
            case 2:
                if (primary)
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv4PrimaryDNSInvalidAddressMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv4SecondaryDNSInvalidAddressMessage;
                }
                break;
            case 3:
                if (primary)
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv4PrimaryDNSSameBroadcastAddressMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv4SecondaryDNSSameBroadcastAddressMessage;
                }
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv6 Address チェック</summary>
    /// <param name="ipaddr">IPv6 Address</param>
    /// <param name="app_ipaddr">Application土のIP Address</param>
    /// <param name="gateway">Default Gateway</param>
    /// <param name="dns">PrimaryおよびSecondaryのDNSリスト</param>
    /// <returns>0：成功 0以外：失敗</returns>
    private byte CheckIPv6Address(string ipaddr, List<string> app_ipaddr, string gateway, List<string> dns, ref string errormessage)
    {
        // The raw code is returned so the caller can treat code 7 apart from other failures. Code
        // 7 has no case in the IPv6 mapping below, so its message comes from the default case.
        byte res = DependencyService.Get<ICommonUtility>().CheckIPv6Address(ipaddr, app_ipaddr, gateway, dns);
        errormessage = ConvertIPv6AddressErrorCodeToString(res);
        return res;
    }

    /// <summary>IPv6 Addressチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv6AddressErrorCodeToString(byte errorcode)
    {
        string errormessage;

        // Codes 3 to 5 report the address clashing with the device's own address, the gateway or a
        // DNS entry.
        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.IPv6AddressInputFailedMessage;
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.IPv6AddressInvalidAddressMessage;
                break;
            case 3:
                errormessage = MagicalFinder.Resources.AppResources.IPv6AddressSameSendAddressMessage;
                break;
            case 4:
                errormessage = MagicalFinder.Resources.AppResources.IPv6AddressSameGatewayMessage;
                break;
            case 5:
                errormessage = MagicalFinder.Resources.AppResources.IPv6AddressSameDNSMessage;
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv6アドレスプレフィックスチェック</summary>
    /// <param name="prefix">IPv6アドレスプレフィックス</param>
    /// <returns>true:成功 false:失敗</returns>
    private bool CheckIPv6AddressPrefix(string prefix, ref string errormessage)
    {
        // Receives the prefix part produced by IPv6AddressRemovePrefix, which may be "0" when no
        // prefix was entered.
        byte res = DependencyService.Get<ICommonUtility>().CheckIPv6AddressPrefix(prefix);
        errormessage = ConvertIPv6AddressPrefixErrorCodeToString(res);
        return res == 0;
    }

    /// <summary>IPv6アドレスプレフィクスチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv6AddressPrefixErrorCodeToString(byte errorcode)
    {
        string errormessage;

        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.IPv6AddressPrefixInvalidPrefixMessage;
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv6デフォルトゲートウェイチェック</summary>
    /// <param name="gateway">IPv6デフォルトゲートウェイ</param>
    /// <returns>true:成功 false:失敗</returns>
    private bool CheckIPv6DefaultGateway(string gateway, ref string errormessage)
    {
        // Only the gateway text is checked here. Conflicts with the address are handled by
        // CheckIPv6Address.
        byte res = DependencyService.Get<ICommonUtility>().CheckIPv6DefaultGateway(gateway);
        errormessage = ConvertIPv6DefaultGatewayErrorCodeToString(res);
        return res == 0;
    }

    /// <summary>IPv6デフォルトゲートウェイチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv6DefaultGatewayErrorCodeToString(byte errorcode)
    {
        string errormessage;

        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                errormessage = MagicalFinder.Resources.AppResources.IPv6DefaultGatewayInputFailedMessage;
                break;
            case 2:
                errormessage = MagicalFinder.Resources.AppResources.IPv6DefaultGatewayInvalidAddressMessage;
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>IPv6 Address DNSチェック</summary>
    /// <param name="dnsaddr">DNSアドレス</param>
    /// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
    /// <returns>true：成功 false：失敗</returns>
    public bool CheckIPv6DNS(string dnsaddr, bool primary, ref string errormessage)
    {
        // Public, unlike the other checks, but it follows the same pattern: it sets errormessage
        // and returns true only for code 0.
        byte res = DependencyService.Get<ICommonUtility>().CheckIPv6DNS(dnsaddr, primary);
        errormessage = ConvertIPv6DNSErrorCodeToString(res, primary);
        return res == 0;
    }

    /// <summary>IPv6 Address DNSチェック結果メッセージ変換</summary>
    /// <param name="errorcode">結果エラーコード</param>
    /// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
    /// <returns>変換後メッセージ</returns>
    private string ConvertIPv6DNSErrorCodeToString(byte errorcode, bool primary)
    {
        string errormessage;

        // Codes 1 and 2 have separate primary and secondary messages. Any other non-zero code
        // shows the internal-error message.
        switch (errorcode)
        {
            case 0:
                errormessage = "";
                break;
            case 1:
                if (primary)
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv6PrimaryDNSInputFailedMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv6SecondaryDNSInputFailedMessage;
                }
                break;
            case 2:
                if (primary)
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv6PrimaryDNSInvalidAddressMessage;
                }
                else
                {
                    errormessage = MagicalFinder.Resources.AppResources.IPv6SecondaryDNSInvalidAddressMessage;
                }
                break;
            default:
                errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
                break;
        }

        return errormessage;
    }

    /// <summary>
    /// Maps an auth status byte to a scan message. Any value other than WRONGPW, TIMEOUT or USER,
    /// including values not defined in SCAN_STATUS, falls back to the device-not-found message.
    /// </summary>
    private string ConvertAuthStatusString(byte apfp_authstatus)
    {
        string scanActionMessage = "";

        // The cast does not check the value, so unknown bytes reach the default case instead of
        // throwing.
        switch ((SCAN_STATUS)apfp_authstatus)
        {
            case SCAN_STATUS.WRONGPW:
                scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusPasswordWrongMessage;
                break;
            case SCAN_STATUS.TIMEOUT:
                scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusDeviceTimeoutMessage;
                break;
            case SCAN_STATUS.USER:
                scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusUserLoginMessage;
                break;
            default:
                scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusDeviceNotFoundMessage;
                break;
        }

        return scanActionMessage;
    }
}
