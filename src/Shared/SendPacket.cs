/*
 * Wraps a Lib.SendPacket sender and turns its exceptions into bool results with logging. The
 * address, port, IPv6Support, ProtocolVer2 and ClientPortNumber properties forward to the wrapped
 * sender, so the values live only there, not in this class. Each Send method passes its arguments
 * unchanged to the library method of the same name. It returns true if that call returns normally.
 * On any exception it writes two error entries, the current property values and then the exception
 * text, and returns false.
 */
using Microsoft.Maui.Controls;
using MagicalFinder.Shared;

namespace MagicalFinder.Shared
{
    class SendPacket : ISendPacket
    {
        /// <summary>
        /// The single sender shared by all properties and Send calls; nothing here recreates or
        /// disposes it.
        /// </summary>
        Lib.SendPacket sp = new Lib.SendPacket();

        /// <summary>
        /// Getters read back from the wrapped sender, so they show whatever it currently holds.
        /// </summary>
        public string IPv4Address
        {
            get { return this.sp.IPv4Address; }
            set { this.sp.IPv4Address = value; }
        }
        public string IPv6Address
        {
            get { return sp.IPv6Address; }
            set { this.sp.IPv6Address = value; }
        }

        public ushort PortNumber
        {
            get { return this.sp.PortNumber; }
            set { this.sp.PortNumber = value; }
        }

        public bool IPv6Support
        {
            get { return this.sp.IPv6Support; }
            set { this.sp.IPv6Support = value; }
        }

        public bool ProtocolVer2
        {
            get { return this.sp.ProtocolVer2; }
            set { this.sp.ProtocolVer2 = value; }
        }

        /// <summary>
        /// Forwarded like the other properties and included in every failure log entry.
        /// </summary>
        public ushort ClientPortNumber
        {
            get { return this.sp.ClientPortNumber; }
            set { this.sp.ClientPortNumber = value; }
        }

        /// <summary>
        /// apfp_xid is passed through unchanged and, unlike in the other Send methods, is also
        /// written into the failure log line.
        /// </summary>
        public bool SendDiscoveryPacket(uint apfp_xid)
        {
            try
            {
                this.sp.SendDiscoveryPacket(apfp_xid);
                return true;
            }
            catch (System.Exception e)
            {
                // The first entry records the sender settings, so a failure can be matched to the
                // address and port in use; the second carries the full exception text with its
                // stack trace.
                DependencyService.Get<ILoggingService>().Error(string.Format("IPv4Address={0}, IPv6Address={1}, PortNumber={2}, IPv6Support={3}, ProtocolVer2={4}, ClientPortNumber={5}, apfp_xid={6}",
                    this.IPv4Address,
                    this.IPv6Address,
                    this.PortNumber.ToString(),
                    this.IPv6Support.ToString(),
                    this.ProtocolVer2.ToString(),
                    this.ClientPortNumber.ToString(),
                    apfp_xid.ToString()), this.GetType().Name, "SendDiscoveryPacket");
                DependencyService.Get<ILoggingService>().Error(e.ToString(), this.GetType().Name, "SendDiscoveryPacket");
                return false;
            }
        }

        /// <summary>
        /// The 23 arguments go to the library in the same positional order; many neighbouring
        /// parameters are strings, so swapping two of them still compiles and only shows up in what
        /// is sent.
        /// </summary>
        public bool SendSetupPacket(uint apfp_xid, byte apfp_flags, string apfp_app_mac, string apfp_dev_addr, string apfp_dev_mask, string apfp_dev_gw, ushort apfp_httppt, string apfp_mac, string apfp_dev_name, string apfp_password, byte ipv6_set_flag, string ipv6_link_local_addr, string ipv6_global_addr, string ipv6_gateway_addr, bool ipv6_on, byte ipv4_dns_set_flag, string ipv4_primary_addr, string ipv4_secondary_addr, bool ipv4_dns_on, byte ipv6_dns_set_flag, string ipv6_primary_addr, string ipv6_secondary_addr, bool ipv6_dns_on)
        {
            try
            {
                this.sp.SendSetupPacket(apfp_xid, apfp_flags, apfp_app_mac, apfp_dev_addr, apfp_dev_mask, apfp_dev_gw, apfp_httppt, apfp_mac, apfp_dev_name, apfp_password, ipv6_set_flag, ipv6_link_local_addr, ipv6_global_addr, ipv6_gateway_addr, ipv6_on, ipv4_dns_set_flag, ipv4_primary_addr, ipv4_secondary_addr, ipv4_dns_on, ipv6_dns_set_flag, ipv6_primary_addr, ipv6_secondary_addr, ipv6_dns_on);
                return true;
            }
            catch (System.Exception e)
            {
                // Only the sender settings are logged, not this call's own arguments such as the
                // password or addresses.
                DependencyService.Get<ILoggingService>().Error(string.Format("IPv4Address={0}, IPv6Address={1}, PortNumber={2}, IPv6Support={3}, ProtocolVer2={4}, ClientPortNumber={5}",
                    this.IPv4Address,
                    this.IPv6Address,
                    this.PortNumber.ToString(),
                    this.IPv6Support.ToString(),
                    this.ProtocolVer2.ToString(),
                    this.ClientPortNumber.ToString()),this.GetType().Name , "SendSetupPacket");
                DependencyService.Get<ILoggingService>().Error(e.ToString(), this.GetType().Name, "SendSetupPacket");
                return false;
            }
        }
        /// <summary>
        /// EncodeAuthentication is forwarded as is; whether and how the password is encoded is left
        /// to the library sender.
        /// </summary>
        public bool SendAuthPacket(uint apfp_xid, string apfp_app_mac, string apfp_mac, string apfp_dev_name, string apfp_password, bool EncodeAuthentication)
        {
            try
            {
                this.sp.SendAuthPacket(apfp_xid, apfp_app_mac, apfp_mac, apfp_dev_name, apfp_password, EncodeAuthentication);
                return true;
            }
            catch (System.Exception e)
            {
                // Same two-entry logging as the other Send methods, tagged with this method's name
                // so the entries can be told apart.
                DependencyService.Get<ILoggingService>().Error(string.Format("IPv4Address={0}, IPv6Address={1}, PortNumber={2}, IPv6Support={3}, ProtocolVer2={4}, ClientPortNumber={5}",
                    this.IPv4Address,
                    this.IPv6Address,
                    this.PortNumber.ToString(),
                    this.IPv6Support.ToString(),
                    this.ProtocolVer2.ToString(),
                    this.ClientPortNumber.ToString()), this.GetType().Name, "SendAuthPacket");
                DependencyService.Get<ILoggingService>().Error(e.ToString(), this.GetType().Name, "SendAuthPacket");
                return false;
            }
        }
        /// <summary>
        /// Differs from SendAuthPacket only by the nonce, passed before the password; the receiver
        /// copies a field of the same name, apfp_digestauth_nonce, out of each received struct.
        /// </summary>
        public bool SendDigestAuthPacket(uint apfp_xid, string apfp_app_mac, string apfp_mac, string apfp_dev_name, string apfp_digestauth_nonce, string apfp_password, bool EncodeAuthentication)
        {
            try
            {
                this.sp.SendDigestAuthPacket(apfp_xid, apfp_app_mac, apfp_mac, apfp_dev_name, apfp_digestauth_nonce, apfp_password, EncodeAuthentication);
                return true;
            }
            catch (System.Exception e)
            {
                DependencyService.Get<ILoggingService>().Error(string.Format("IPv4Address={0}, IPv6Address={1}, PortNumber={2}, IPv6Support={3}, ProtocolVer2={4}, ClientPortNumber={5}",
                    this.IPv4Address,
                    this.IPv6Address,
                    this.PortNumber.ToString(),
                    this.IPv6Support.ToString(),
                    this.ProtocolVer2.ToString(),
                    this.ClientPortNumber.ToString()), this.GetType().Name, "SendDigestAuthPacket");
                DependencyService.Get<ILoggingService>().Error(e.ToString(), this.GetType().Name, "SendDigestAuthPacket");
                return false;
            }
        }
        /// <summary>
        /// Takes no device name, unlike the authentication calls; the four arguments are passed
        /// unchanged.
        /// </summary>
        public bool SendUnlockPacket(uint apfp_xid, string apfp_app_mac, string apfp_mac, string apfp_password)
        {
            try
            {
                this.sp.SendUnlockPacket(apfp_xid, apfp_app_mac, apfp_mac, apfp_password);
                return true;
            }
            catch (System.Exception e)
            {
                DependencyService.Get<ILoggingService>().Error(string.Format("IPv4Address={0}, IPv6Address={1}, PortNumber={2}, IPv6Support={3}, ProtocolVer2={4}, ClientPortNumber={5}",
                    this.IPv4Address,
                    this.IPv6Address,
                    this.PortNumber.ToString(),
                    this.IPv6Support.ToString(),
                    this.ProtocolVer2.ToString(),
                    this.ClientPortNumber.ToString()), this.GetType().Name, "SendUnlockPacket");
                DependencyService.Get<ILoggingService>().Error(e.ToString(), this.GetType().Name, "SendUnlockPacket");
                // False here means an exception was caught and logged, not that the device refused
                // anything; no reply is checked by these methods.
                return false;
            }
        }
    }
}
