/*
 * Turns the op code and configuration bytes from a device's reply into display decisions: which
 * icon to show, whether authentication succeeded or is busy, whether encoding applies, which
 * settings are visible, and which list entry to preselect for IPv6 addresses and IPv4/IPv6 DNS.
 * The methods compare against the APFValue constants and keep no state, so they can be called in
 * any order. Only ConvertOpCodeToImageFile reads anything outside its arguments, namely the
 * running platform and idiom from MAUI DeviceInfo. GetIPv6AddressIndex is the one method that
 * calls another here, GetAutoIPv6Only, to treat LANDISK and WSS replies specially.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using NLog;
using Microsoft.Maui.Devices;

namespace MagicalFinder.Shared
{
    /// <summary>
    /// Has no fields, so each result depends only on the arguments passed in and, for images, on
    /// the device the app runs on.
    /// </summary>
    public class APFPUtility : IAPFPUtility
    {
        /// <summary>
        /// APFオペレーションコードに対応する表示用の画像パスを取得する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public string ConvertOpCodeToImageFile(byte apfp_op)
		{
			string imagepath = "";
            
            switch(apfp_op)
            {
                case APFValue.APF_REPLY:
                case APFValue.APF_RR_REPLY:
                case APFValue.APF_RA_REPLY:
                case APFValue.APF_WAP_REPLY:
                case APFValue.APF_WRT_REPLY:
                case APFValue.APF_WCB_REPLY:
                case APFValue.APF_WRP_REPLY:
                    // iOS and Android pick the same names: the plain file on phones and the _2x
                    // file on tablets or any other idiom. Every other platform always gets the
                    // plain file. The same pattern repeats for each device group below.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "accesspoint.png" : "accesspoint_2x.png";
                    }
                    else if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "accesspoint.png" : "accesspoint_2x.png";
                    }
                    else
                    {
                        imagepath = "accesspoint.png";
                    }
                    break;

                // Three storage-type replies share one icon set; APF_WSS_REPLY is also the only
                // code IsWSSOperationCode accepts.
                case APFValue.APF_LANDISK_REPLY:
                case APFValue.APF_NAS_REPLY:
                case APFValue.APF_WSS_REPLY:
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "storage.png" : "storage_2x.png";
                    }
                    else if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "storage.png" : "storage_2x.png";
                    }
                    else
                    {
                        imagepath = "storage.png";
                    }
                    break;

                // Both camera reply codes map to the same icon.
                case APFValue.APF_IPCAM_REPLY:
                case APFValue.APF_IPCAM2ND_REPLY:
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "ipcam.png" : "ipcam_2x.png";
                    }
                    else if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "ipcam.png" : "ipcam_2x.png";
                    }
                    else
                    {
                        imagepath = "ipcam.png";
                    }
                    break;

                // Five reply codes share the wired-device icon; APF_WRT_REPLY is in the access
                // point group above, not here.
                case APFValue.APF_RT_REPLY:
                case APFValue.APF_STB_REPLY:
                case APFValue.APF_IPTUNER_REPLY:
                case APFValue.APF_VPNBOX_REPLY:
                case APFValue.APF_WIRED_DEVICE_REPLY:
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "wired_dev.png" : "wired_dev_2x.png";
                    }
                    else if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        imagepath = DeviceInfo.Idiom == DeviceIdiom.Phone ? "wired_dev.png" : "wired_dev_2x.png";
                    }
                    else
                    {
                        imagepath = "wired_dev.png";
                    }
                    break;

                // Any other code, including APF_WIFIODD_REPLY (27), leaves imagepath as an empty
                // string, so callers get "" rather than an exception.
                default:
                    break;
            };

			return imagepath;
		}

        /// <summary>
        /// 認証ステータスが成功状態に対応しているかを判別する
        /// </summary>
        /// <param name="apfp_authstatus"></param>
        /// <returns></returns>
        public bool IsSuccessAuthStatus(byte apfp_authstatus)
        {
            bool isSuccess;

            // Only APF_SUCCESS (0) counts as success; every error code from 1 to 4 and any unknown
            // value returns false.
            switch (apfp_authstatus)
            {
                case APFValue.APF_SUCCESS:
                    isSuccess = true;
                    break;
                default:
                    isSuccess = false;
                    break;
            };

            return isSuccess;
        }

        /// <summary>
        /// 認証ステータスが排他状態に対応しているかを判別する
        /// </summary>
        /// <param name="apfp_authstatus"></param>
        /// <returns></returns>
        public bool IsBusyAuthStatus(byte apfp_authstatus)
        {
            bool isBusy;

            // Only APF_ERR_BUSY (4) is busy; success, wrong password, timeout and locked all
            // return false, so callers test this separately from IsSuccessAuthStatus.
            switch (apfp_authstatus)
            {
                case APFValue.APF_ERR_BUSY:
                    isBusy = true;
                    break;
                default:
                    isBusy = false;
                    break;
            };

            return isBusy;
        }

        /// <summary>
        /// オペレーションコードが暗号化に対応しているかを判別する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <param name="apfp_base64"></param>
        /// <returns></returns>
        public bool CheckEncodeAuthentication(byte apfp_op, bool apfp_base64)
        {
            // LANDISK and WSS replies force true whatever flag is passed; for every other op code
            // the base64 flag is returned unchanged. Example: APF_NAS_REPLY with false gives
            // false, APF_WSS_REPLY with false gives true.
            switch (apfp_op)
            {
                case APFValue.APF_LANDISK_REPLY:
                case APFValue.APF_WSS_REPLY:
                    return true;
                default:
                    break;
            }

            return apfp_base64;
        }

        /// <summary>
        /// オペレーションコードがWSSのものかを判別する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public bool IsWSSOperationCode(byte apfp_op)
        {
            bool isWSS;

            // Only APF_WSS_REPLY (28) matches; LANDISK and NAS replies return false even though
            // they share its storage icon.
            switch (apfp_op)
            {
                case APFValue.APF_WSS_REPLY:
                    isWSS = true;
                    break;
                default:
                    isWSS = false;
                    break;
            };

            return isWSS;
        }

        /// <summary>
        /// IPv4設定（ipv4_cfg）機能を使用している製品かを取得する
        /// </summary>
        /// <param name="ProtocolVer2"></param>
        /// <param name="apfp_ipv4_cfg"></param>
        /// <returns></returns>
        public bool GetIPv4Visible(bool ProtocolVer2, byte apfp_ipv4_cfg)
        {
            // Without protocol version 2 the ipv4_cfg byte is ignored and IPv4 settings are always
            // visible.
            if (ProtocolVer2 == false)
            {
                return true;
            }

            // With version 2 any non-zero byte means visible, e.g. 0 hides while 1 or 255 show.
            return (apfp_ipv4_cfg != 0);
        }

        /// <summary>
        /// IPv6設定（ipv6_cfg）機能を使用している製品かを取得する
        /// </summary>
        /// <param name="ProtocolVer2"></param>
        /// <param name="apfp_ipv6_cfg"></param>
        /// <returns></returns>
        public bool GetIPv6Visible(bool ProtocolVer2, byte apfp_ipv6_cfg)
        {
            // Opposite default to GetIPv4Visible: without protocol version 2, IPv6 settings are
            // never shown, whatever the cfg byte holds.
            if (ProtocolVer2 == false)
            {
                return false;
            }

            return (apfp_ipv6_cfg != 0);
        }

        /// <summary>
        /// DHCPサーバ機能を使用している製品かを取得する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public bool GetDHCPVisible(byte apfp_op)
        {
            var isVisible = true;

            // RR, WRT, RT and VPNBOX replies hide the DHCP setting; every other code, unknown ones
            // included, shows it.
            switch (apfp_op)
            {
                case APFValue.APF_RR_REPLY:
                case APFValue.APF_WRT_REPLY:
                case APFValue.APF_RT_REPLY:
                case APFValue.APF_VPNBOX_REPLY:
                    isVisible = false;
                    break;
                    
                default:
                    isVisible = true;
                    break;
            };

            return isVisible;
        }

        /// <summary>
        /// デフォルトゲートウェイ設定機能を使用している製品かを取得する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public bool GetDefaultGatewayEnable(byte apfp_op)
        {
            var isVisible = true;

            // Uses exactly the same four op codes as GetDHCPVisible, so editing one list and not
            // the other makes the two settings behave differently.
            switch (apfp_op)
            {
                case APFValue.APF_RR_REPLY:
                case APFValue.APF_WRT_REPLY:
                case APFValue.APF_RT_REPLY:
                case APFValue.APF_VPNBOX_REPLY:
                    isVisible = false;
                    break;

                default:
                    isVisible = true;
                    break;
            };

            return isVisible;
        }

        /// <summary>
        /// 機器名設定をつかうオペレーションコードかを判定する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public bool GetDeviceNameEnable(byte apfp_op)
        {
            var isVisible = true;
            // Reverse default from the two methods above: only the three storage codes return
            // true, and any other or unknown code returns false.
            switch (apfp_op)
            {
                case APFValue.APF_LANDISK_REPLY:
                case APFValue.APF_NAS_REPLY:
                case APFValue.APF_WSS_REPLY:
                    isVisible = true;
                    break;

                default:
                    isVisible = false;
                    break;
            };

            return isVisible;
        }

        /// <summary>
        /// apfp_ipv6_setflagから一覧の取得に対応するインデックス値に変換する
        /// </summary>
        /// <param name="apfp_ipv6_cfg"></param>
        /// <param name="apfp_ipv6_set_flag"></param>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public int GetIPv6AddressIndex(byte apfp_ipv6_cfg, byte apfp_ipv6_set_flag, byte apfp_op)
        {
            // The -1 start value is never returned, since every branch below assigns an index.
            var index = -1;

            // The cfg byte chooses the rule and the set flag is read only after that. Cases 2 to 4
            // always give 0, 1 or 2; the default branch can return the flag itself and so a larger
            // number.
            switch (apfp_ipv6_cfg)
            {
                case 2:
                    // Only flag 1 selects index 1; any other flag, e.g. 0 or 2, falls back to 0.
                    index = (apfp_ipv6_set_flag == 1) ? 1 : 0;
                    break;
                case 3:
                    if (apfp_ipv6_set_flag == 1)
                    {
                        index = 1;
                    }
                    else if (apfp_ipv6_set_flag == 2)
                    {
                        index = 2;
                    }
                    else
                    {
                        index = 0;
                    }                    
                    break;

                case 4:
                    // Unlike case 3, flag 3 rather than 2 selects index 2 here; flag 2 gives 0.
                    if (apfp_ipv6_set_flag == 1)
                    {
                        index = 1;
                    }
                    else if (apfp_ipv6_set_flag == 3)
                    {
                        index = 2;
                    }
                    else
                    {
                        index = 0;
                    }
                    break;

                default:
                    // 0xff is mapped to index 0 before any other test.
                    if (apfp_ipv6_set_flag == 0xff)
                    {
                        index = 0;
                    }
                    else if (GetAutoIPv6Only(apfp_op) && apfp_ipv6_set_flag == 3)
                    {
                        index = 2;
                    }
                    else if (apfp_ipv6_set_flag == 4)
                    {
                        index = 2;
                    }
                    else
                    {
                        // Remaining flags pass through unchanged, e.g. 0 gives 0, 1 gives 1 and 5
                        // gives 5.
                        index = apfp_ipv6_set_flag;
                    }
                    break;
            }

            return index;
        }

        /// <summary>
        /// apfp_ipv6_setflagからIPv6アドレス（静的グローバル）の使用判定に変換する
        /// </summary>
        /// <param name="apfp_ipv6_cfg"></param>
        /// <param name="apfp_ipv6_set_flag"></param>
        /// <returns></returns>
        public bool GetIPv6AddressEnable(byte apfp_ipv6_cfg, byte apfp_ipv6_set_flag)
        {
            bool isEnable = false;
            // cfg values 2 through 5 permit the static address, and then only flag 1 enables it;
            // cfg 0, 1 or above 5 returns false. cfg 5 is accepted here although
            // GetIPv6AddressIndex handles it in its default branch.
            switch (apfp_ipv6_cfg)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    isEnable = (apfp_ipv6_set_flag == 1);
                    break;

                default:
                    break;
            }

            return isEnable;
        }

        /// <summary>
        /// DNS設定（ipv4_dns_cfg）とDNSアドレスインデックス（ipv4_dns_set_flag）から一覧の取得に対応するインデックス値に変換する
        /// </summary>
        /// <param name="apfp_ipv4_dns_cfg"></param>
        /// <param name="apfp_ipv4_dns_set_flag"></param>
        /// <returns></returns>
        public int GetIPv4DNSIndex(byte apfp_ipv4_dns_cfg, byte apfp_ipv4_dns_set_flag)
        {
            var index = -1;

            // Only cfg 2 reads the set flag; cfg 1 and any other value give index 0.
            switch (apfp_ipv4_dns_cfg)
            {
                case 1:
                    index = 0;
                    break;

                case 2:
                    // Flag 2 and unknown flags both map to 0, so only flag 1 yields 1. Example:
                    // cfg 2 with flag 1 gives 1, cfg 2 with flag 2 gives 0.
                    if (apfp_ipv4_dns_set_flag == 2)
                    {
                        index = 0;
                    }
                    else if (apfp_ipv4_dns_set_flag == 1)
                    {
                        index = 1;
                    }
                    else
                    {
                        index = 0;
                    }
                    break;

                default:
                    index = 0;
                    break;

            }

            return index;
        }

        /// <summary>
        /// DNS設定（ipv6_dns_cfg）とDNSアドレスインデックス（ipv6_dns_set_flag）から一覧の取得に対応するインデックス値に変換する
        /// </summary>
        /// <param name="apfp_ipv6_dns_cfg"></param>
        /// <param name="apfp_ipv6_dns_set_flag"></param>
        /// <returns></returns>
        public int GetIPv6DNSIndex(byte apfp_ipv6_dns_cfg, byte apfp_ipv6_dns_set_flag)
        {
            var index = -1;

            // With cfg 1 the result is only 0 or 1; any other cfg allows index 2 for flag 2.
            // Example: cfg 1 with flag 2 gives 0, cfg 0 with flag 2 gives 2.
            if (apfp_ipv6_dns_cfg == 1)
            {
                if (apfp_ipv6_dns_set_flag == 1)
                {
                    index = 1;
                }
                else
                {
                    index = 0;
                }
            }
            else
            {
                if (apfp_ipv6_dns_set_flag == 2)
                {
                    index = 2;
                }
                else if (apfp_ipv6_dns_set_flag == 1)
                {
                    index = 1;
                }
                else
                {
                    index = 0;
                }
            }

            return index;
        }

        /// <summary>
        /// 自動固定専用の製品かを判定する
        /// </summary>
        /// <param name="apfp_op"></param>
        /// <returns></returns>
        public bool GetAutoIPv6Only(byte apfp_op)
        {
            bool isAutoOnly = false;

            // LANDISK and WSS are the same two codes that CheckEncodeAuthentication forces to
            // true; GetIPv6AddressIndex calls this to remap set flag 3.
            if (apfp_op == APFValue.APF_LANDISK_REPLY ||
                apfp_op == APFValue.APF_WSS_REPLY)
            {
                isAutoOnly = true;
            }
            else
            {
                isAutoOnly = false;
            }

            return isAutoOnly;
        }

    }
}
