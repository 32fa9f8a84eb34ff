/*
 * Declares shared helpers: a random number, the host's MAC addresses, and checks on device name,
 * workgroup and IPv4/IPv6 settings.
 */
using System.Collections.Generic;

namespace MagicalFinder
{
    public interface ICommonUtility
    {
        uint GenerateRandomNumber();
        IEnumerable<string> GetMacAddresses();

        /// <summary>
        /// Most checks return a byte rather than a bool, so a caller can tell more than two
        /// outcomes apart.
        /// </summary>
        byte CheckDeviceName(string devicename, bool windows);
        byte CheckWorkGroup(string workgroup, bool windows);

        /// <summary>
        /// Address checks also take the app's own addresses and related mask, gateway or DNS
        /// values, so one field is judged against the others.
        /// </summary>
        byte CheckIPAddress(string ipaddr, List<string> app_ipaddr, string subnetmask, string gateway);
        byte CheckSubnetMask(string subnetmask);
        byte CheckDefaultGateway(string gateway, string subnetmask);
        byte CheckDNS(string dnsaddr, string subnetmask, bool primary);

        byte CheckIPv6Address(string ipaddr, List<string> app_ipaddr, string gateway, List<string> dns);
        byte CheckIPv6AddressPrefix(string prefix);
        byte CheckIPv6DefaultGateway(string gateway);
        byte CheckIPv6DNS(string dnsaddr, bool primary);

        bool CheckDeviceIPv4Address(string ipaddr, string subnetmask, string dev_ipaddr);
    }
}
