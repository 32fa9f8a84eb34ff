/*
 * Declares helpers that turn single byte fields of an APFP record (op code, auth status, IPv4/IPv6
 * settings and their set flags) into image file names, yes/no answers or int indexes.
 */
namespace MagicalFinder
{
    public interface IAPFPUtility
    {
        string ConvertOpCodeToImageFile(byte apfp_op);
        bool IsSuccessAuthStatus(byte apfp_authstatus);
        bool IsBusyAuthStatus(byte apfp_authstatus);
        bool CheckEncodeAuthentication(byte apfp_op, bool apfp_base64);
        bool IsWSSOperationCode(byte apfp_op);
        /// <summary>
        /// Both visibility checks also take ProtocolVer2, so the answer can differ by protocol
        /// version.
        /// </summary>
        bool GetIPv4Visible(bool ProtocolVer2, byte apfp_ipv4_cfg);
        bool GetIPv6Visible(bool ProtocolVer2, byte apfp_ipv6_cfg);
        bool GetDHCPVisible(byte apfp_op);
        bool GetDefaultGatewayEnable(byte apfp_op);
        bool GetDeviceNameEnable(byte apfp_op);
        /// <summary>
        /// Only the IPv6 address index also takes the op code.
        /// </summary>
        int GetIPv6AddressIndex(byte apfp_ipv6_cfg, byte apfp_ipv6_set_flag, byte apfp_op);
        bool GetIPv6AddressEnable(byte apfp_ipv6_cfg, byte apfp_ipv6_set_flag);
        int GetIPv4DNSIndex(byte apfp_ipv4_dns_cfg, byte apfp_ipv4_dns_set_flag);
        int GetIPv6DNSIndex(byte apfp_ipv6_dns_cfg, byte apfp_ipv6_dns_set_flag);
        bool GetAutoIPv6Only(byte apfp_op);
    }
}
