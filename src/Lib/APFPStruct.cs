/*
 * Holds one set of device fields as public, mutable members with no behavior. Addresses, MACs,
 * names and the password are strings, and firmware version parts and category are 16-bit numbers.
 * The IPv6, IPv4 DNS and IPv6 DNS sections each pair a set-flag byte with address strings and an
 * on switch.
 */
namespace MagicalFinder.Lib;

public class APFPStruct
{
    public Byte apfp_op;
    public UInt32 apfp_xid;
    public Byte apfp_authstatus;
    public UInt16 apfp_flags;
    public string apfp_app_mac;
    public string apfp_dev_addr;
    public string apfp_dev_mask;
    public string apfp_dev_gw;
    public UInt16 apfp_httppt;
    public string apfp_mac;
    public string apfp_password;
    public string apfp_dev_name;
    public Byte apfp_ipv4_cfg;
    public Byte apfp_ipv4_dns_cfg;
    public Byte apfp_ipv6_cfg;
    public Byte apfp_ipv6_dns_cfg;
    public Byte apfp_name_cfg;
    public string apfp_product_name;
    public UInt16 apfp_fw_major_ver;
    public UInt16 apfp_fw_minor_ver;
    public UInt16 apfp_fw_build_num;
    public UInt16 apfp_dev_category;
    public UInt16 apfp_dev_structure;

    public Byte apfp_ipv6_set_flag;
    public string apfp_ipv6_link_local_addr;
    public string apfp_ipv6_global_addr;
    public string apfp_ipv6_gateway_addr;
    public bool apfp_ipv6_on;

    public Byte apfp_ipv4_dns_set_flag;
    public string apfp_ipv4_dns_primary_dns_addr;
    public string apfp_ipv4_dns_secondary_dns_addr;
    public bool apfp_ipv4_dns_on;

    public Byte apfp_ipv6_dns_set_flag;
    public string apfp_ipv6_dns_primary_dns_addr;
    public string apfp_ipv6_dns_secondary_dns_addr;
    public bool apfp_ipv6_dns_on;

    public string apfp_digestauth_nonce;
    
    public UInt16 apfp_adv_method;
    public byte apfp_adv_mode;
    /// <summary>
    /// Starts null, as do all the string fields, until a caller assigns it.
    /// </summary>
    public byte[] apfp_adv_data;
}
