/*
 * Declares a contract for sending five kinds of packets: discovery, setup, authentication, digest
 * authentication and unlock. Each send method takes a uint transaction id and returns a bool. The
 * settable address, port and flag properties sit beside the send methods on one instance, so
 * callers can set them before sending; how they are used is left to implementers.
 */
using System;

namespace MagicalFinder
{
    /// <summary>
    /// Every send method takes the uint transaction id first, and the setup, authentication, digest
    /// and unlock methods also take the app MAC, device MAC and password strings.
    /// </summary>
    public interface ISendPacket
    {
        string IPv4Address { get; set; }
        string IPv6Address { get; set; }
        /// <summary>
        /// UInt16 limits both port numbers to 0 through 65535.
        /// </summary>
        UInt16 PortNumber { get; set; }
        bool IPv6Support { get; set; }
        bool ProtocolVer2 { get; set; }
        UInt16 ClientPortNumber { get; set; }

        //Discovery packet
        bool SendDiscoveryPacket(uint apfp_xid);
        //Setup packet
        bool SendSetupPacket(
            uint        apfp_xid,
            Byte        apfp_flags,
            String      apfp_app_mac,
            string      apfp_dev_addr,
            string      apfp_dev_mask,
            string      apfp_dev_gw,
            UInt16      apfp_httppt,
            string      apfp_mac,
            string      apfp_dev_name,
            string      apfp_password,
            Byte        ipv6_set_flag,
            string      ipv6_link_local_addr,
            string      ipv6_global_addr,
            string      ipv6_gateway_addr,
            bool        ipv6_on,
            Byte        ipv4_dns_set_flag,
            string      ipv4_primary_addr,
            string      ipv4_secondary_addr,
            bool        ipv4_dns_on,
            Byte        ipv6_dns_set_flag,
            string      ipv6_primary_addr,
            string      ipv6_secondary_addr,
            bool        ipv6_dns_on
            );
        //Authentication packet
        bool SendAuthPacket(
            uint    apfp_xid,
            string  apfp_app_mac,
            string  apfp_mac,
            string  apfp_dev_name,
            string  apfp_password,
            bool    EncodeAuthentication
            );

        //Digest authentication packet
        bool SendDigestAuthPacket(
            uint    apfp_xid,
            string  apfp_app_mac,
            string  apfp_mac,
            string  apfp_dev_name,
            string  apfp_nonce,
            string  apfp_password,
            bool    EncodeAuthentication
            );

        //Unlock packet
        bool SendUnlockPacket(
            uint    apfp_xid,
            string  apfp_app_mac,
            string  apfp_mac,
            string  apfp_password
            );

    }
}
