/*
 * Holds the protocol constants and a stateless helper that produces random values and validates
 * user-entered network settings before they are used. The validators take strings and return a
 * byte cast from a per-check result-code enum. All of them catch exceptions and report
 * EXCEPTION_ERROR, except CheckDeviceIPv4Address, which lets parse errors reach the caller. IPv4
 * checks share SimpleIPv4AddressCheck, and IPv6 checks share SimpleIPv6AddressCheck plus
 * CheckInvalidIPv6Address for the allowed address ranges. The order of tests inside each validator
 * decides which code is reported when several problems apply at once, so reordering them changes
 * what the user is told.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using NLog;

namespace MagicalFinder.Shared
{
    /// <summary>
    /// Op codes name the kind of device that replied and are compared by the switches in
    /// APFPUtility; the response codes 0 to 4 are authentication results, of which only 0 and 4 are
    /// tested there.
    /// </summary>
    internal class APFValue
    {
        // オペレーションコード
        public const byte APF_REPLY = 1;                 // アクセスポイント
        public const byte APF_RR_REPLY = 5;              // WLAリピーター
        public const byte APF_RA_REPLY = 6;              // AirStationNet
        public const byte APF_LANDISK_REPLY = 7;         // LANDISK
        public const byte APF_WAP_REPLY = 16;            // 多機能アクセスポイント
        public const byte APF_WRT_REPLY = 17;            // ルーター
        public const byte APF_WCB_REPLY = 18;            // コンバータ
        public const byte APF_WRP_REPLY = 19;            // 交換器
        public const byte APF_RT_REPLY = 20;             // RT
        public const byte APF_NAS_REPLY = 21;            // NAS
        public const byte APF_IPCAM_REPLY = 22;          // IPCAM
        public const byte APF_STB_REPLY = 23;            // STB
        public const byte APF_IPTUNER_REPLY = 24;        // IPTUNER
        public const byte APF_VPNBOX_REPLY = 25;         // VPNBOX
        public const byte APF_WIRED_DEVICE_REPLY = 26;   // WIRED_DEVICE
        public const byte APF_WIFIODD_REPLY = 27;        // WIFIODD
        public const byte APF_WSS_REPLY = 28;            // WIFI STORAGE SYSTEM
        public const byte APF_IPCAM2ND_REPLY = 29;       // IPCAM2 IPCAM_EB

        // 応答コード
        public const byte APF_SUCCESS = 0;              // SUCCESS
        public const byte APF_ERR_PASSWORD_WRONG = 1;   // パスワード誤り
        public const byte APF_ERR_TIMEOUT = 2;          // TimeOut
        public const byte APF_ERR_LOCKED = 3;           // ロック中
        public const byte APF_ERR_BUSY = 4;             // ビジー
    }

    /// <summary>
    /// Keeps no fields, so every method depends only on its arguments and any call order works.
    /// </summary>
    internal class CommonUtility : ICommonUtility
    {

        /// <summary>
        /// 乱数を生成する
        /// </summary>
        /// <returns></returns>
        public UInt32 GenerateRandomNumber()
        {
            // Four random bytes give exactly one UInt32.
            byte[] arrbytSource = new byte[4];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(arrbytSource);

            }
            // Byte order follows the machine's endianness, which does not matter for a random
            // value; any number from 0 to 4294967295 can result.
            return BitConverter.ToUInt32(arrbytSource, 0);
        }

        /// <summary>
        /// MACアドレスを作成する
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetMacAddresses()
        {
            // GetNonZeroBytes below overwrites all six bytes with values from 1 to 255, so the
            // zero initializer never reaches the output.
            byte[] arrbytMACAddress = new byte[6] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetNonZeroBytes(arrbytMACAddress);


                // Redraws the whole address while its first three bytes equal either fixed prefix,
                // at most three times; the bytes from the third redraw are used without a further
                // check.
                for (int i = 0; i < 3; i++)
                {
                    if (
                        (arrbytMACAddress[0] == 0x00 && arrbytMACAddress[1] == 0xa0 && arrbytMACAddress[2] == 0xb0) ||
                        (arrbytMACAddress[0] == 0x34 && arrbytMACAddress[1] == 0x76 && arrbytMACAddress[2] == 0xc5)
                        )
                        generator.GetNonZeroBytes(arrbytMACAddress);
                    else
                        break;
                }
            }
            // Lowercase two-digit hex joined by colons, e.g. bytes 0x12, 0xAB, 0x05, 0xFF, 0x10,
            // 0x9C become "12:ab:05:ff:10:9c".
            string mac = String.Format("{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}",
                arrbytMACAddress[0],
                arrbytMACAddress[1],
                arrbytMACAddress[2],
                arrbytMACAddress[3],
                arrbytMACAddress[4],
                arrbytMACAddress[5]);
            // The list always holds exactly one freshly generated address, so repeated calls
            // return different values.
            return new List<string> { mac };
        }

        /// <summary>
        /// 簡易IPv4アドレスの形式チェックを行う
        /// </summary>
        /// <param name="ipaddr"></param>
        /// <returns></returns>
        private bool SimpleIPv4AddressCheck(string ipaddr)
        {
            // 0.0.0.0形式になっていない場合は不正なIPアドレス
            if (ipaddr.Count(c => c == '.') != 3)
                return false;

            // IPv4のアドレスであるかを確認する
            IPAddress ipaddress = null;
            // The dot count matters because IPAddress.TryParse also accepts short forms such as
            // "10.1" or "1". A null string throws in Count, and the try blocks of the callers turn
            // that into EXCEPTION_ERROR.
            if (!IPAddress.TryParse(ipaddr, out ipaddress))
                return false;

            return (ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }

        /// <summary>
        /// UTF8エンコードの日本語文字（全角文字）判別
        /// </summary>
        /// <param name="TargetChar"></param>
        /// <returns></returns>
        private bool ZenkakuCharCheck(char TargetChar)
        {
            // Any character whose UTF-8 encoding is longer than one byte counts, i.e. everything
            // outside ASCII: 'A' takes 1 byte and gives false, 'あ' takes 3 bytes and gives true.
            int ByteLength = System.Text.Encoding.UTF8.GetByteCount(TargetChar.ToString());

            if (ByteLength == 1)
                return false;

            else
                return true;
        }

        /// <summary>
        /// 機器名検査を行う
        /// </summary>
        /// <param name="devicename"></param>
        /// <param name="windows"></param>
        /// <returns></returns>
        public byte CheckDeviceName(string devicename, bool windows)
        {
            // Null or empty gives INVALID_CHARACTER. The first ASCII character must be a letter or
            // digit (INVALID_CHARACTER), later ones may also be a hyphen (INVALID_NEXT). Only when
            // every character passes is the UTF-8 byte length checked: at most 15 with windows, 14
            // without. Example: five 3-byte characters are 15 bytes, which passes with windows.
            try
            {
                // NULLの場合は抜ける
                if (string.IsNullOrEmpty(devicename))
                    return (byte)DeviceNameCheckCode.INVALID_CHARACTER;

                // 先頭文字か判別するためのフラグ
                bool first = false;

                // Without windows, non-ASCII characters are not skipped and fail the
                // letter-or-digit patterns.
                foreach (char key in devicename)
                {
                    // Windowsの全角文字はOK
                    if (windows && ZenkakuCharCheck(key))
                    {
                        // 先頭が全角の場合はfirstをtrueに
                        if (!first)
                            first = true;

                        // A leading non-ASCII character also uses up the first-character check, so
                        // an ASCII hyphen directly after it is accepted as a later character.
                        continue;
                    }

                    // 先頭文字チェック
                    if (!first)
                    {
                        // ここを抜けたら先頭文字ではない
                        first = true;

                        // 先頭文字はハイフン以外のASCII文字
                        if (Regex.IsMatch(key.ToString(), @"[^a-zA-Z0-9]"))
                            return (byte)DeviceNameCheckCode.INVALID_CHARACTER;
                    }
                    else
                    {
                        // 先頭文字以外はハイフンを含むASCII文字
                        if (Regex.IsMatch(key.ToString(), @"[^-a-zA-Z0-9]"))
                            return (byte)DeviceNameCheckCode.INVALID_NEXT;
                    }
                }

                // 文字数判別
                if (Encoding.UTF8.GetByteCount(devicename) > (windows ? 15 : 14))
                    return (byte)DeviceNameCheckCode.INVALID_LENGTH;

                // ここまで来たら大丈夫
                return (byte)DeviceNameCheckCode.OK;
            }
            catch (Exception)
            {
                // Any exception during the checks is reported as EXCEPTION_ERROR rather than
                // propagated.
                return (byte)DeviceNameCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        /// <summary>
        /// ワークグループ検査を行う
        /// </summary>
        /// <param name="workgroup"></param>
        /// <param name="windows"></param>
        /// <returns></returns>
        public byte CheckWorkGroup(string workgroup, bool windows)
        {
            // Unlike CheckDeviceName, an empty or null value is OK here. The length limit is 15
            // UTF-8 bytes in both modes and is checked only after all characters pass.
            try
            {
                // NULLの場合はOK
                if (string.IsNullOrEmpty(workgroup))
                    return (byte)WorkGroupCheckCode.OK;

                // 先頭文字か判別するためのフラグ
                bool first = false;

                // A leading hyphen is rejected in both modes; every other character, the first one
                // included, then goes through the tests below.
                foreach (char key in workgroup)
                {
                    // 先頭文字チェック
                    if (!first)
                    {
                        // ここをしたら先頭文字ではない
                        first = true;

                        // ハイフンは不正
                        if (key == '-')
                            return (byte)WorkGroupCheckCode.INVALID_CHARACTER;
                    }


                    // Windowsの全角文字はOK
                    if (ZenkakuCharCheck(key) == true)
                    {
                        // Non-ASCII characters are allowed only in windows mode; otherwise they
                        // give INVALID_NEXT.
                        if (!windows)
                            return (byte)WorkGroupCheckCode.INVALID_NEXT;

                        continue;
                    }

                    // Windowsの検査条件はハイフン以外のASCII、ハイフンも先頭文字チェックで弾いているので
                    // 少ない判別になる
                    if (windows)
                    {
                        // Windows mode permits only ASCII letters, digits and hyphens after the
                        // first character; e.g. '_' or '.' gives INVALID_NEXT.
                        if (Regex.IsMatch(key.ToString(), @"[^a-zA-Z0-9-]"))
                            return (byte)WorkGroupCheckCode.INVALID_NEXT;
                        else
                            continue;
                    }

                    // http://technet.microsoft.com/ja-jp/library/cc736055(v=ws.10)
                    // Non-printing characters (ASCII 0-31)-Double space
                    switch (key)
                    {
                        // Without windows only these punctuation characters are refused; any other
                        // ASCII character, such as '-', '_' or a control character, passes to the
                        // length check.
                        case ' ':
                        case '"':
                        case '$':
                        case '\'':
                        case '*':
                        case '+':
                        case '.':
                        case '/':
                        case ':':
                        case ';':
                        case '<':
                        case '=':
                        case '>':
                        case '?':
                        case '[':
                        case '\\':
                        case ']':
                        case '`':
                        case '|':
                        case '~':
                            return (byte)WorkGroupCheckCode.INVALID_NEXT;
                        default:
                            break;
                    }
                }

                // 文字数判別
                if (Encoding.UTF8.GetByteCount(workgroup) > 15)
                    return (byte)WorkGroupCheckCode.INVALID_LENGTH;

                // ここまで来たら大丈夫
                return (byte)WorkGroupCheckCode.OK;
            }
            catch (Exception)
            {

                // Any exception during the checks is reported as EXCEPTION_ERROR rather than
                // propagated.
                return (byte)WorkGroupCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        /// <summary>
        /// IPアドレス検査を行う
        /// </summary>
        /// <param name="ipaddr"></param>
        /// <param name="app_ipaddr"></param>
        /// <param name="subnetmask"></param>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public byte CheckIPAddress(string ipaddr, List<string> app_ipaddr, string subnetmask, string gateway)
        {
            // Checks run in this order: format, three fixed forbidden addresses, duplicates,
            // equality with the gateway, then network and broadcast address and gateway subnet
            // when the mask and gateway strings are valid. The first failing test decides the
            // code.
            try
            {
                // 形式チェック
                if (SimpleIPv4AddressCheck(ipaddr) == false)
                    return (byte)IPAddressCheckCode.INVALID_VALUE;

                // 有効範囲チェック
                IPAddress ipaddress = IPAddress.Parse(ipaddr);
                byte[] bytIPAddr = ipaddress.GetAddressBytes();

                // IPアドレスが00.00.00.00,F0.00.00.00,E0.00.00.00
                if ((bytIPAddr[0] == 0x00 && bytIPAddr[1] == 0x00 && bytIPAddr[2] == 0x00 && bytIPAddr[3] == 0x00) ||
                    (bytIPAddr[0] == 0xF0 && bytIPAddr[1] == 0x00 && bytIPAddr[2] == 0x00 && bytIPAddr[3] == 0x00) ||
                    (bytIPAddr[0] == 0xE0 && bytIPAddr[1] == 0x00 && bytIPAddr[2] == 0x00 && bytIPAddr[3] == 0x00))
                    return (byte)IPAddressCheckCode.INVALID_RANGE;

                // 重複チェック
                foreach (var address in app_ipaddr)
                {
                    // 新設定値と重複ならアウト
                    if (ipaddr.CompareTo(address) == 0)
                        return (byte)IPAddressCheckCode.DUPLICATION;
                }

                // IPアドレスとゲートウェイの重複チェック
                if (ipaddr.CompareTo(gateway) == 0)
                    return (byte)IPAddressCheckCode.GATEWAY_DUPLICATION;

                // ネットワークアドレスとのチェック
                bool bSubnetMaskAddr = SimpleIPv4AddressCheck(subnetmask);
                // An invalid subnet mask string does not fail the check; the network, broadcast
                // and gateway subnet tests are just skipped.
                if (bSubnetMaskAddr == true)
                {
                    // Mask and address are converted with the same byte order, so the bitwise
                    // tests below compare matching octets whatever the endianness.
                    UInt32 arrSubnetMask = BitConverter.ToUInt32(IPAddress.Parse(subnetmask).GetAddressBytes(), 0);
                    UInt32 arrIP = BitConverter.ToUInt32(ipaddress.GetAddressBytes(), 0);

                    // ネットワークアドレス
                    if ((arrIP & arrSubnetMask) == arrIP)
                        return (byte)IPAddressCheckCode.INVALID_NETWORK;

                    // ブロードキャストアドレス
                    if ((arrIP & ~arrSubnetMask) == ~arrSubnetMask)
                        return (byte)IPAddressCheckCode.INVALID_BROADCAST;
                }

                // 有効なサブネットマスクが指定された場合は、
                // IPアドレスとゲートウェイの不一致のチェック
                bool bGatewayAddr = SimpleIPv4AddressCheck(gateway);

                // Both strings must pass the format test; the mask is not checked for contiguous
                // bits here, which is left to CheckSubnetMask.
                if (bSubnetMaskAddr && bGatewayAddr)
                {
                    UInt32 arrSubnetMask = BitConverter.ToUInt32(IPAddress.Parse(subnetmask).GetAddressBytes(), 0);
                    UInt32 arrIP = BitConverter.ToUInt32(ipaddress.GetAddressBytes(), 0);
                    UInt32 arrGateway = BitConverter.ToUInt32(IPAddress.Parse(gateway).GetAddressBytes(), 0);

                    if ((arrGateway != 0) && ((arrGateway & arrSubnetMask) != (arrIP & arrSubnetMask)))
                        return (byte)IPAddressCheckCode.INVALID_GATEWAY;
                }

                // ここまで来たら大丈夫
                return (byte)IPAddressCheckCode.OK;
            }
            catch (Exception)
            {
                // Any exception, e.g. from a null gateway reaching the format check, is reported
                // as EXCEPTION_ERROR.
                return (byte)IPAddressCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        // サブネットマスク
        /// <summary>
        /// サブネットマスク検査を行う
        /// </summary>
        /// <param name="subnetmask"></param>
        /// <returns></returns>
        public byte CheckSubnetMask(string subnetmask)
        {
            try
            {
                // 形式チェック
                if (SimpleIPv4AddressCheck(subnetmask) == false)
                    return (byte)SubnetMaskCheckCode.INVALID_VALUE;

                // 有効範囲チェック
                byte[] arrSubnetMask = IPAddress.Parse(subnetmask).GetAddressBytes();

                // The list holds 30 entries, one for each prefix length from 1 to 30; adding or
                // removing a line changes which prefix lengths are accepted.
                if (arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0xFC ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0xF8 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0xF0 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0xE0 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0xC0 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0x80 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFF && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFE && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xFC && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xF8 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xF0 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xE0 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0xC0 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0x80 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFF && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFE && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xFC && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xF8 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xF0 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xE0 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0xC0 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0x80 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFF && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFE && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xFC && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xF8 && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xF0 && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xE0 && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0xC0 && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00 ||
                    arrSubnetMask[0] == 0x80 && arrSubnetMask[1] == 0x00 && arrSubnetMask[2] == 0x00 && arrSubnetMask[3] == 0x00)
                    return (byte)SubnetMaskCheckCode.OK;
                else
                    return (byte)SubnetMaskCheckCode.INVALID_RANGE;
            }
            catch (Exception)
            {
                // Any exception, e.g. from a null string, is reported as EXCEPTION_ERROR.
                return (byte)SubnetMaskCheckCode.EXCEPTION_ERROR; //異常終了
            }
        }

        // デフォルトゲートウェイ
        /// <summary>
        /// デフォルトゲートウェイ検査を行う
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="subnetmask"></param>
        /// <returns></returns>
        public byte CheckDefaultGateway(string gateway, string subnetmask)
        {
            // Only the gateway string gets the format test; a mask that IPAddress.Parse refuses
            // throws and ends as EXCEPTION_ERROR.
            try
            {
                // 形式チャック
                if (SimpleIPv4AddressCheck(gateway) == false)
                    return (byte)DefaultGatewayCheckCode.INVALID_VALUE;

                IPAddress ipaddrG = IPAddress.Parse(gateway);
                IPAddress ipaddrS = IPAddress.Parse(subnetmask);
                // Both values use the same BitConverter byte order, so the masks line up octet by
                // octet.
                UInt32 arrGateway = BitConverter.ToUInt32(ipaddrG.GetAddressBytes(), 0);
                UInt32 arrSubnetMask = BitConverter.ToUInt32(ipaddrS.GetAddressBytes(), 0);

                // 0.0.0.0
                if (arrGateway == 0)
                    return (byte)DefaultGatewayCheckCode.OK;

                // ネットワークアドレスのチェック
                // ネットワークアドレスと一致するなら・・・アウト
                if ((arrGateway & arrSubnetMask) == arrGateway)
                    return (byte)DefaultGatewayCheckCode.INVALID_NETWORK;

                // ブロードキャストアドレスと一致するなら・・・アウト
                if ((arrGateway & ~arrSubnetMask) == ~arrSubnetMask)
                    return (byte)DefaultGatewayCheckCode.INVALID_BROADCAST;

                // Unlike CheckIPAddress, the gateway is not compared with any device address here;
                // the subnet test happens only in that method.
                return (byte)DefaultGatewayCheckCode.OK;
            }
            catch (Exception)
            {
                return (byte)DefaultGatewayCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        // DNS
        /// <summary>
        /// DNSアドレス検査を行う
        /// </summary>
        /// <param name="dnsaddr"></param>
        /// <param name="subnetmask"></param>
        /// <param name="primary"></param>
        /// <returns></returns>
        public byte CheckDNS(string dnsaddr, string subnetmask, bool primary)
        {
            try
            {
                // 形式チャック
                if (SimpleIPv4AddressCheck(dnsaddr) == false)
                    return (byte)DNSCheckCode.INVALID_VALUE;

                IPAddress ipaddr = IPAddress.Parse(dnsaddr);
                byte[] bytIPAddr = ipaddr.GetAddressBytes();

                // 0.0.0.0
                if (bytIPAddr[0] == 0x00 && bytIPAddr[1] == 0x00 && bytIPAddr[2] == 0x00 && bytIPAddr[3] == 0x00)
                {
                    // プライマリDNSの場合は有効DNSが必須なのでアウト
                    if (primary == true)
                        return (byte)DNSCheckCode.EMPTY_VALUE;
                    else
                        return (byte)DNSCheckCode.OK;
                }

                // ネットワークアドレスのチェック
                IPAddress ipaddrS = IPAddress.Parse(subnetmask);
                // The mask string is not format-checked first; if it cannot be parsed, the
                // exception ends as EXCEPTION_ERROR.
                UInt32 arrIP = BitConverter.ToUInt32(ipaddr.GetAddressBytes(), 0);
                UInt32 arrSubnetMask = BitConverter.ToUInt32(ipaddrS.GetAddressBytes(), 0);

                // ブロードキャストアドレスと一致するなら・・・アウト
                if ((arrIP & ~arrSubnetMask) == ~arrSubnetMask)
                    return (byte)DNSCheckCode.INVALID_BROADCAST;

                // An address outside the mask's subnet is still accepted, since only the broadcast
                // address is tested.
                return (byte)DNSCheckCode.OK;
            }
            catch (Exception)
            {
                return (byte)DNSCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        /// <summary>
        /// 簡易IPv6アドレスの形式チェックを行う
        /// </summary>
        /// <param name="ipaddr"></param>
        /// <returns></returns>
        private bool SimpleIPv6AddressCheck(string ipaddr)
        {
            // IPv6のアドレスであるかを確認する
            IPAddress ipaddress = null;
            // IPAddress.TryParse returns false for null, so a null string is simply invalid here
            // rather than an exception.
            if (!IPAddress.TryParse(ipaddr, out ipaddress))
                return false;

            return (ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
        }

        // IPv6アドレスチェック
        /// <summary>
        /// IPv6アドレス検査を行う
        /// </summary>
        /// <param name="ipaddr"></param>
        /// <param name="app_ipaddr"></param>
        /// <param name="gateway"></param>
        /// <param name="dns"></param>
        /// <returns></returns>
        public byte CheckIPv6Address(string ipaddr, List<string> app_ipaddr, string gateway, List<string> dns)
        {
            // Checks run in this order: format, allowed range, duplicate of an existing address,
            // equality with the gateway, equality with any DNS entry. The first failing test
            // decides the code.
            try
            {
                // 形式チェック
                if (SimpleIPv6AddressCheck(ipaddr) == false)
                    return (byte)IPv6CheckCode.INVALID_VALUE;

                // IPv6 addresses always yield 16 bytes, and the comparison loops below run over
                // all of them.
                byte[] bytIPAddr = IPAddress.Parse(ipaddr).GetAddressBytes();

                // CheckInvalidIPv6Address returns true for addresses that are allowed, so false
                // here means the address lies outside the accepted ranges.
                if (CheckInvalidIPv6Address(bytIPAddr) == false)
                    return (byte)IPv6CheckCode.INVALID_NETWORK;

                // The bytes are compared, not the text, so "2001:db9::1" and "2001:0db9:0:0::1"
                // count as the same address; an entry that cannot be parsed throws and ends as
                // EXCEPTION_ERROR.
                foreach (var address in app_ipaddr)
                {
                    byte[] bytAppIp = IPAddress.Parse(address).GetAddressBytes();
                    bool bfind = true;
                    for (int i = 0; i < bytIPAddr.Length; i++)
                    {
                        if (bytIPAddr[i] != bytAppIp[i])
                        {
                            bfind = false;
                            break;
                        }
                    }

                    if (bfind)
                        return (byte)IPv6CheckCode.DUPLICATION;

                }

                // A gateway string that is not valid IPv6, including an empty one, skips this
                // comparison instead of failing.
                if (SimpleIPv6AddressCheck(gateway) == true)
                {
                    byte[] bytGateway = IPAddress.Parse(gateway).GetAddressBytes();
                    bool bfind = true;
                    for (int i = 0; i < bytIPAddr.Length; i++)
                    {
                        if (bytIPAddr[i] != bytGateway[i])
                        {
                            bfind = false;
                            break;
                        }
                    }

                    if (bfind)
                        return (byte)IPv6CheckCode.GATEWAY_DUPLICATION;
                }

                // DNS entries that are not valid IPv6 are skipped, so an empty entry in the list
                // is harmless.
                foreach (var dAddress in dns)
                {
                    if (SimpleIPv6AddressCheck(dAddress) == true)
                    {
                        byte[] bytIPv6AddressDns = IPAddress.Parse(dAddress).GetAddressBytes();
                        bool bfind = true;
                        for (int i = 0; i < bytIPAddr.Length; i++)
                        {
                            if (bytIPAddr[i] != bytIPv6AddressDns[i])
                            {
                                bfind = false;
                                break;
                            }
                        }

                        if (bfind)
                            return (byte)IPv6CheckCode.EQUAL_DNS;
                    }
                }

                // Reaching here means the address is in an allowed range and differs from every
                // address, gateway and DNS entry it was compared with.
                return (byte)IPv6CheckCode.OK;
            }
            catch (Exception)
            {
                return (byte)IPv6CheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        // IPv6アドレスプレフィックスチェック
        /// <summary>
        /// IPv6アドレスプレフィックス検査を行う
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public byte CheckIPv6AddressPrefix(string prefix)
        {
            byte bytPrefix;

            try
            {
                // Byte.Parse limits the number to 0–255, so only values from 129 to 255 reach the
                // range test. Examples: "64" and "0" give OK, "129" gives INVALID_VALUE.
                bytPrefix = Byte.Parse(prefix);
                if (bytPrefix < 0 || 128 < bytPrefix)
                {
                    return (byte)IPv6PrefixCheckCode.INVALID_VALUE;
                }

                return (byte)IPv6PrefixCheckCode.OK;
            }
            catch (System.OverflowException)
            {
                // Negative or larger-than-255 input such as "300" or "-1" overflows Byte and is
                // reported as INVALID_VALUE.
                return (byte)IPv6PrefixCheckCode.INVALID_VALUE;
            }
            catch (System.FormatException)
            {
                // Non-numeric text such as "abc" or "" is also INVALID_VALUE.
                return (byte)IPv6PrefixCheckCode.INVALID_VALUE;
            }
            catch (Exception)
            {
                // Anything else, for example the ArgumentNullException raised by a null string,
                // becomes EXCEPTION_ERROR.
                return (byte)IPv6PrefixCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        // IPv6デフォルトゲートウェイ
        /// <summary>
        /// IPv6デフォルトゲートウェイ検査を行う
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public byte CheckIPv6DefaultGateway(string gateway)
        {
            try
            {
                // 形式チャック
                if (SimpleIPv6AddressCheck(gateway) == false)
                    return (byte)IPv6DefaultGatewayCheckCode.INVALID_VALUE;

                byte[] bytIPv6Gateway = IPAddress.Parse(gateway).GetAddressBytes();

                // Uses the gateway variant, which additionally allows link-local addresses;
                // otherwise the same ranges as for device addresses apply.
                if (CheckInvalidIPv6DefaultGateway(bytIPv6Gateway) == false)
                    return (byte)IPv6DefaultGatewayCheckCode.INVALID_NETWORK;

                return (byte)IPv6DefaultGatewayCheckCode.OK;
            }
            catch (Exception)
            {
                return (byte)IPv6DefaultGatewayCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        // IPv6のDNS
        /// <summary>
        /// IPv6DNS検査を行う
        /// </summary>
        /// <param name="dnsaddr"></param>
        /// <param name="primary"></param>
        /// <returns></returns>
        public byte CheckIPv6DNS(string dnsaddr, bool primary)
        {
            // Unlike the IPv4 DNS check, no subnet is involved; validity depends only on format
            // and address range.
            try
            {
                // 形式チャック
                if (SimpleIPv6AddressCheck(dnsaddr) == false)
                    return (byte)IPv6DnsCheckCode.INVALID_VALUE;

                byte[] bytIPAddr = IPAddress.Parse(dnsaddr).GetAddressBytes();

                // 0
                if (!primary)
                {
                    // For a secondary server an address whose first six bytes are zero, such as
                    // "::", is accepted before the range test; a primary "::" fails the range test
                    // with INVALID_NETWORK.
                    if (bytIPAddr[0] == 0x00 && bytIPAddr[1] == 0x00 && bytIPAddr[2] == 0x00 && bytIPAddr[3] == 0x00 &&
                        bytIPAddr[4] == 0x00 && bytIPAddr[5] == 0x00)
                    {
                        return (byte)IPv6DnsCheckCode.OK;
                    }
                }

                // Link-local addresses are not allowed for DNS, because this uses the address
                // rules rather than the gateway rules.
                if (CheckInvalidIPv6Address(bytIPAddr) == false)
                    return (byte)IPv6DnsCheckCode.INVALID_NETWORK;

                return (byte)IPv6DnsCheckCode.OK;
            }
            catch (Exception)
            {
                return (byte)IPv6DnsCheckCode.EXCEPTION_ERROR; // 異常終了
            }
        }

        /// <summary>
        /// IPv6デフォルトゲートウェイに入力できない値をチェックする
        /// </summary>
        /// <param name="IPv6Bytes"></param>
        /// <returns></returns>
        private bool CheckInvalidIPv6DefaultGateway(byte[] IPv6Bytes)
        {
            UInt16 value;

            // Combines the first two bytes into the first 16-bit group, e.g. fe80:: gives 0xfe <<
            // 8 plus 0x80, which is 0xfe80.
            value = (UInt16)(IPv6Bytes[0] << 8);
            value += IPv6Bytes[1];

            // 0xfe80 to 0xfebf is the link-local range fe80::/10, accepted only for gateways.
            if (0xfe80 <= value && value <= 0xfebf)
                return true;

            // Any other gateway must meet the same ranges as a device address.
            return CheckInvalidIPv6Address(IPv6Bytes);
        }


        /// <summary>
        /// IPv6アドレス設定に入力できない値をチェックする
        /// </summary>
        /// <param name="IPv6Bytes"></param>
        /// <returns></returns>
        private bool CheckInvalidIPv6Address(byte[] IPv6Bytes)
        {
            // A first byte from 0x20 to 0x3f covers the global unicast block 2000::/3.
            if (0x20 <= IPv6Bytes[0] && IPv6Bytes[0] <= 0x3f)
            {
                // The prefix 2001:0db8 is refused within that block, so 2001:db8::1 returns false
                // while 2001:db9::1 returns true.
                if (IPv6Bytes[0] == 0x20 &&
                    IPv6Bytes[1] == 0x01 &&
                    IPv6Bytes[2] == 0x0d &&
                    IPv6Bytes[3] == 0xb8)
                {
                    // ドキュメンテーション用アドレスは不可
                    return false;
                }

                return true;
            }

            // First bytes 0xfc and 0xfd make up the unique local block fc00::/7, which is allowed.
            if (IPv6Bytes[0] == 0xfc)
                return true;

            if (IPv6Bytes[0] == 0xfd)
                return true;

            // Everything else returns false, e.g. "::", "::1", "fe80::1" or "ff02::1".
            return false;
        }

        /// <summary>
        /// IPアドレスとサブネットマスクとネットワークアドレスが有効かを判定する
        /// </summary>
        /// <param name="ipaddr"></param>
        /// <param name="subnetmask"></param>
        /// <param name="dev_ipaddr"></param>
        /// <returns></returns>
        public bool CheckDeviceIPv4Address(string ipaddr, string subnetmask, string dev_ipaddr)
        {
            // There is no try block, so a null or unparsable string makes IPAddress.Parse throw to
            // the caller.
            IPAddress ipaddr1 = IPAddress.Parse(ipaddr);
            IPAddress ipaddr2 = IPAddress.Parse(subnetmask);
            IPAddress ipaddr3 = IPAddress.Parse(dev_ipaddr);

            UInt32 arrIP1 = BitConverter.ToUInt32(ipaddr1.GetAddressBytes(), 0);
            UInt32 arrSubnetMask = BitConverter.ToUInt32(ipaddr2.GetAddressBytes(), 0);
            UInt32 arrNetWorkAddress = BitConverter.ToUInt32(ipaddr3.GetAddressBytes(), 0);

            if ((arrIP1 & arrSubnetMask) != (arrNetWorkAddress & arrSubnetMask))
                return false;

            return true;

        }
    }
}
