/*
 * Gathers the byte codes, tag numbers, fixed strings and payload sizes shared by the finder code
 * as compile-time constants in an internal class with no state.
 */
namespace MagicalFinder.Lib;

class APFValue
{
    /// <summary>
    /// Operation codes run 0 through 10, and the device-type reply codes below start at 16, so no
    /// constant here uses 11 to 15.
    /// </summary>
    public const byte APF_DISCOVERY = 0;
    public const byte APF_REPLY = 1;
    public const byte APF_SETUP = 2;
    public const byte APF_AUTH = 3;
    public const byte APF_UNLOCK = 4;
    public const byte APF_RR_REPLY = 5;
    public const byte APF_RA_REPLY = 6;
    public const byte APF_LANDISK_REPLY = 7;
    public const byte APF_QUERY_ADVANCED_DATA = 8;
    public const byte APF_SET_ADVANCED_DATA = 9;
    public const byte APF_REPLY_ADVANCED_DATA = 10;

    public const byte APF_WAP_REPLY = 16;
    public const byte APF_WRT_REPLY = 17;
    public const byte APF_WCB_REPLY = 18;
    public const byte APF_WRP_REPLY = 19;
    public const byte APF_RT_REPLY = 20;
    public const byte APF_NAS_REPLY = 21;
    public const byte APF_IPCAM_REPLY = 22;
    public const byte APF_STB_REPLY = 23;
    public const byte APF_IPTUNER_REPLY = 24;
    public const byte APF_VPNBOX_REPLY = 25;
    public const byte APF_WIRED_DEVICE_REPLY = 26;
    public const byte APF_WIFIODD_REPLY = 27;
    public const byte APF_WSS_REPLY = 28;
    public const byte APF_IPCAM2ND_REPLY = 29;

    /// <summary>
    /// Tag numbers reuse the values 1 to 6 that also serve as operation codes, so a byte only has
    /// meaning once it is known which group it belongs to.
    /// </summary>
    public const byte APF_DEVICE_CAPABILITY_TAG = 1;
    public const byte APF_IPV6_TAG = 2;
    public const byte APF_IPV4_DNS_TAG = 3;
    public const byte APF_IPV6_DNS_TAG = 4;
    public const byte APF_CLIENT_PORT_TAG = 5;
    public const byte APF_DIGEST_AUTH_TAG = 6;

    /// <summary>
    /// Being const, these strings are copied into calling code at build time.
    /// </summary>
    public const string APFP_SIGNATURE = "DRALENO";
    public const string APFP_SEND_DEV_NAME = "FROM-PC";

    public const int APF_INTERVAL = 250;

    public const int IPV4_PAYLOAD_SIZE = 132;
    public const UInt16 IPV6_PAYLOAD_SIZE = 54;
    public const UInt16 IPV4_DNS_PAYLOAD_SIZE = 12;
    public const UInt16 IPV6_DNS_PAYLOAD_SIZE = 36;
    public const UInt16 CLIENT_PORT_PAYLOAD_SIZE = 5;
    public const UInt16 DIGEST_AUTH_CLIENT_PAYLOAD_SIZE = 27;
}
