/*
 * Turns one received device record into an entry for a device list. APFPStruct is a plain set of
 * received fields. FindDeviceInfo derives from it and its constructor copies every one of those
 * fields from the passed-in record. It also stores the address, port and protocol values it is
 * given, and works out display values once: the name and workgroup split, the icon file, the
 * password flag and the IPv4/IPv6 visibility. The expression-bodied properties are read again from
 * these stored fields on each access.
 */
using System;
using Microsoft.Maui.Controls;

namespace MagicalFinder
{
    //詳細情報を保存
    public class APFPStruct
    {
        /// <summary>
        /// The constructor passes this op code to ConvertOpCodeToImageFile to choose the device
        /// icon.
        /// </summary>
        public byte apfp_op;
        public uint apfp_xid;
        public byte apfp_authstatus;
        public ushort apfp_flags;
        public string apfp_app_mac;
        public string apfp_dev_addr;
        public string apfp_dev_mask;
        public string apfp_dev_gw;
        public ushort apfp_httppt;
        public string apfp_mac;
        /// <summary>
        /// The constructor compares this with a fixed 32-character string to set APFP_BASE64.
        /// </summary>
        public string apfp_password;
        /// <summary>
        /// This may carry a workgroup after an '@' or '?' separator, which the constructor splits
        /// off.
        /// </summary>
        public string apfp_dev_name;
        /// <summary>
        /// The constructor combines this with ProtocolVer2 to decide whether the IPv4 address is
        /// shown; apfp_ipv6_cfg is used the same way for IPv6.
        /// </summary>
        public byte apfp_ipv4_cfg;
        public byte apfp_ipv4_dns_cfg;
        public byte apfp_ipv6_cfg;
        public byte apfp_ipv6_dns_cfg;
        public byte apfp_name_cfg;
        public string apfp_product_name;
        public ushort apfp_fw_major_ver;
        public ushort apfp_fw_minor_ver;
        public ushort apfp_fw_build_num;
        public ushort apfp_dev_category;
        public ushort apfp_dev_structure;
        public byte apfp_ipv6_set_flag;
        public string apfp_ipv6_link_local_addr;
        public string apfp_ipv6_global_addr;
        public string apfp_ipv6_gateway_addr;
        /// <summary>
        /// IPv6AddressVisiblity is false whenever this is false, whatever APFP_IPv6Visible says.
        /// </summary>
        public bool apfp_ipv6_on;
        public byte apfp_ipv4_dns_set_flag;
        public string apfp_ipv4_dns_primary_dns_addr;
        public string apfp_ipv4_dns_secondary_dns_addr;
        public bool apfp_ipv4_dns_on;
        public byte apfp_ipv6_dns_set_flag;
        public string apfp_ipv6_dns_primary_dns_addr;
        public string apfp_ipv6_dns_secondary_dns_addr;
        public bool apfp_ipv6_dns_on;
        public string apfp_digestauth_nonce;
    }

    //Find結果リスト用クラス
    public class FindDeviceInfo : APFPStruct
    {
        /// <summary>
        /// These are stored exactly as passed to the constructor; ShowIPv4Address reads
        /// apfp_dev_addr instead of this.
        /// </summary>
        public string IPv4Address;
        public string IPv6Address;
        public bool IPv6Support;
        public bool ProtocolVer2;
        public ushort SendPortNumber;
        public ushort RecvPortNumber;

        //以下はメソッドで取得する値
        public string? APFP_DeviceName;
        public string? APFP_DeviceWorkGroup;
        public string? APFP_DeviceIconFile;
        /// <summary>
        /// Null when the name had no separator, true for '@', false for '?'.
        /// </summary>
        public bool? APFP_WorkGroup;
        /// <summary>
        /// True only on an exact match with the fixed password string; any other value, null
        /// included, leaves it false.
        /// </summary>
        public bool APFP_BASE64;
        public bool APFP_IPv4Visible;
        public bool APFP_IPv6Visible;

        //一覧表示用の値（受信データから求める）
        public ImageSource APFP_ImageDataFile => ImageSource.FromFile(APFP_DeviceIconFile);
        public string? APFP_WorkGroupName => APFP_DeviceWorkGroup;
        /// <summary>
        /// The constructor defaults the workgroup to "", so names without a separator hide the
        /// workgroup.
        /// </summary>
        public bool APFP_WorkGroupVisiblity => !string.IsNullOrEmpty(APFP_DeviceWorkGroup);
        public string ShowIPv4Address => apfp_dev_addr;
        public bool IPv4AddressVisiblity => APFP_IPv4Visible;
        /// <summary>
        /// The global address when the device has one set, else its link-local address.
        /// </summary>
        public string ShowIPv6Address => string.IsNullOrEmpty(apfp_ipv6_global_addr) || apfp_ipv6_global_addr.StartsWith("::/") ? apfp_ipv6_link_local_addr : apfp_ipv6_global_addr;
        public bool IPv6AddressVisiblity => APFP_IPv6Visible && apfp_ipv6_on;
        public string APFP_MACAddress => apfp_mac;

        //コンストラクタ
        public FindDeviceInfo(string IPv4Address, string IPv6Address, bool IPv6Support, bool ProtocolVer2, ushort SendPortNumber, ushort RecvPortNumber, APFPStruct DeviceData)
        {
            // Logs the start and, below, the end of construction under this type's name.
            DependencyService.Get<ILoggingService>().Info("START", this.GetType().Name);
            DependencyService.Get<ILoggingService>().Debug($"IPv4Address={IPv4Address}, IPv6Address={IPv6Address}, IPv6Support={IPv6Support}, ProtocolVer2={ProtocolVer2} SendPortNumber={SendPortNumber} RecvPortNumber={RecvPortNumber}", this.GetType().Name);
            this.IPv4Address = IPv4Address;
            this.IPv6Address = IPv6Address;
            this.IPv6Support = IPv6Support;
            this.ProtocolVer2 = ProtocolVer2;
            this.SendPortNumber = SendPortNumber;
            this.RecvPortNumber = RecvPortNumber;

            //デバイス名をセット
            APFP_DeviceName = DeviceData.apfp_dev_name;
            APFP_DeviceWorkGroup = "";
            APFP_WorkGroup = null;
            // '@' is tested before '?', so a name holding both splits on '@'. For "PC01@OFFICE"
            // the name becomes "PC01", the workgroup "OFFICE" and APFP_WorkGroup true. Split cuts
            // at every '@' and only the first two parts are kept, so "a@b@c" loses "c".
            if (DeviceData.apfp_dev_name.IndexOf('@') != -1)
            {
                //@が含まれていた場合は文字列を分割して、デバイス名・ワークグループにセットしてWGがあるフラグにtrueをセットする
                String[] DevInfo =
                    DeviceData.apfp_dev_name.Split('@');
                APFP_DeviceName = DevInfo[0];
                APFP_DeviceWorkGroup = DevInfo[1];
                APFP_WorkGroup = true;
            }
            else if (DeviceData.apfp_dev_name.IndexOf('?') != -1)
            {
                //?が含まれていた場合は文字列を分割して、デバイス名・ワークグループにセットしてWGがあるフラグにfalseをセットする（旧デバイスはWGが存在しない為）
                String[] DevInfo =
                    DeviceData.apfp_dev_name.Split('?');
                APFP_DeviceName = DevInfo[0];
                APFP_DeviceWorkGroup = DevInfo[1];
                APFP_WorkGroup = false;
            }

            //デバイスアイコン設定
            APFP_DeviceIconFile = DependencyService.Get<IAPFPUtility>().ConvertOpCodeToImageFile(DeviceData.apfp_op);

            //パスワードのデフォルト状態のチェック
            APFP_BASE64 = false;
            // Ordinal equality on the whole string, so case and length must match exactly.
            if (DeviceData.apfp_password == "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF")
            {
                APFP_BASE64 = true;
            }

            //IPv4表示フラグのセット
            APFP_IPv4Visible = DependencyService.Get<IAPFPUtility>().GetIPv4Visible(ProtocolVer2, DeviceData.apfp_ipv4_cfg);

            //IPv6表示フラグのセット
            APFP_IPv6Visible = DependencyService.Get<IAPFPUtility>().GetIPv6Visible(ProtocolVer2, DeviceData.apfp_ipv6_cfg);

            //------------------------------------
            //受信データの保存（GetDeviceDetailsのデータはすべて保存します。））
            //------------------------------------
            this.apfp_op = DeviceData.apfp_op;
            this.apfp_xid = DeviceData.apfp_xid;
            this.apfp_authstatus = DeviceData.apfp_authstatus;
            this.apfp_flags = DeviceData.apfp_flags;
            this.apfp_app_mac = DeviceData.apfp_app_mac;
            this.apfp_dev_addr = DeviceData.apfp_dev_addr;
            this.apfp_dev_mask = DeviceData.apfp_dev_mask;
            this.apfp_dev_gw = DeviceData.apfp_dev_gw;
            this.apfp_httppt = DeviceData.apfp_httppt;
            this.apfp_mac = DeviceData.apfp_mac;
            // Keeps the unsplit name, while APFP_DeviceName holds only the part before the
            // separator.
            this.apfp_dev_name = DeviceData.apfp_dev_name;
            this.apfp_password = DeviceData.apfp_password;
            this.apfp_ipv4_cfg = DeviceData.apfp_ipv4_cfg;
            this.apfp_ipv4_dns_cfg = DeviceData.apfp_ipv4_dns_cfg;
            this.apfp_ipv6_cfg = DeviceData.apfp_ipv6_cfg;
            this.apfp_ipv6_dns_cfg = DeviceData.apfp_ipv6_dns_cfg;
            this.apfp_name_cfg = DeviceData.apfp_name_cfg;
            this.apfp_product_name = DeviceData.apfp_product_name;
            this.apfp_fw_major_ver = DeviceData.apfp_fw_major_ver;
            this.apfp_fw_minor_ver = DeviceData.apfp_fw_minor_ver;
            this.apfp_fw_build_num = DeviceData.apfp_fw_build_num;
            this.apfp_dev_category = DeviceData.apfp_dev_category;
            this.apfp_dev_structure = DeviceData.apfp_dev_structure;
            this.apfp_ipv6_set_flag = DeviceData.apfp_ipv6_set_flag;
            this.apfp_ipv6_link_local_addr = DeviceData.apfp_ipv6_link_local_addr;
            this.apfp_ipv6_global_addr = DeviceData.apfp_ipv6_global_addr;
            this.apfp_ipv6_gateway_addr = DeviceData.apfp_ipv6_gateway_addr;
            this.apfp_ipv6_on = DeviceData.apfp_ipv6_on;
            this.apfp_ipv4_dns_set_flag = DeviceData.apfp_ipv4_dns_set_flag;
            this.apfp_ipv4_dns_primary_dns_addr = DeviceData.apfp_ipv4_dns_primary_dns_addr;
            this.apfp_ipv4_dns_secondary_dns_addr = DeviceData.apfp_ipv4_dns_secondary_dns_addr;
            this.apfp_ipv4_dns_on = DeviceData.apfp_ipv4_dns_on;
            this.apfp_ipv6_dns_set_flag = DeviceData.apfp_ipv6_dns_set_flag;
            this.apfp_ipv6_dns_primary_dns_addr = DeviceData.apfp_ipv6_dns_primary_dns_addr;
            this.apfp_ipv6_dns_secondary_dns_addr = DeviceData.apfp_ipv6_dns_secondary_dns_addr;
            this.apfp_ipv6_dns_on = DeviceData.apfp_ipv6_dns_on;
            this.apfp_digestauth_nonce = DeviceData.apfp_digestauth_nonce;
            DependencyService.Get<ILoggingService>().Info("END", this.GetType().Name);
        }
    }


}
