/*
 * Wraps a Lib.ReceivePacket receiver so shared code can open a socket, read received structures
 * and close it without using the library types directly. IPv6Support and ProtocolVer2 forward
 * straight to the wrapped receiver. ProtocolVer2 should be set before OpenSocket, because it
 * decides how many ports are tried. OpenSocket records the port it bound in RecvPortNumber.
 * getAPFPStructList turns each library struct into the shared APFPStruct by assigning its members
 * one at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using MagicalFinder.Shared;

namespace MagicalFinder.Shared
{
    class ReceivePacket : IReceivePacket
    {
        /// <summary>
        /// Upper bound of the port scan in OpenSocket when ProtocolVer2 is on; if the start port is
        /// above this value, the scan runs zero times.
        /// </summary>
        private const ushort PROTOCOL_V2_MAX_PORT = 51265;
        /// <summary>
        /// The one wrapped receiver that every property, the socket calls and the list read go
        /// through; CloseSocket disposes it.
        /// </summary>
        private Lib.ReceivePacket rp = new Lib.ReceivePacket();
        /// <summary>
        /// Stays 0 until OpenSocket succeeds, and keeps its last value if a later OpenSocket fails.
        /// </summary>
        private ushort _RecvPortNumber = 0;

        public bool IPv6Support
        {
            get { return this.rp.IPv6Support; }
            set { this.rp.IPv6Support = value; }
        }

        public bool ProtocolVer2
        {
            get { return this.rp.ProtocolVer2; }
            set { this.rp.ProtocolVer2 = value; }
        }

        public ushort RecvPortNumber
        {
            get { return this._RecvPortNumber; }
        }

        public bool OpenSocket(ushort PortNumber)
        {
            bool bRet = false;
            // With ProtocolVer2 on and PortNumber 51262, last is 51265, so ports 51262 through
            // 51265 are tried in turn; with it off, last equals PortNumber and only one bind is
            // attempted.
            ushort last = (this.ProtocolVer2) ? PROTOCOL_V2_MAX_PORT : PortNumber;

            for (ushort pn = PortNumber; pn <= last; pn++)
            {
                try
                {
                    this.rp.OpenSocket(pn);
                    this._RecvPortNumber = pn;
                    bRet = true;
                    break;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    // A socket failure on this port is only a warning: the settings and port are
                    // logged, then the loop goes on to the next port.
                    DependencyService.Get<ILoggingService>().Warn(string.Format("IPv6Support={0}, ProtocolVer2={1}, PortNumber={2}", this.IPv6Support.ToString(), this.ProtocolVer2.ToString(), pn), this.GetType().Name, "OpenSocket");
                    DependencyService.Get<ILoggingService>().Warn(ex.ToString(), this.GetType().Name, "OpenSocket");
                    continue;
                }
                catch (Exception e)
                {
                    // Any other exception ends the scan at once and is logged as an error, so
                    // later ports are not tried.
                    DependencyService.Get<ILoggingService>().Error(string.Format("IPv6Support={0}, ProtocolVer2={1}, PortNumber={2}", this.IPv6Support.ToString(), this.ProtocolVer2.ToString(), pn), this.GetType().Name, "OpenSocket");
                    DependencyService.Get<ILoggingService>().Error(e.ToString(), this.GetType().Name, "OpenSocket");
                    bRet = false;
                    break;
                }
            }
            // False when every tried port raised a socket error, when another exception stopped
            // the scan, or when the range was empty.
            return bRet;
        }

        public void CloseSocket()
        {
            // Releases the socket by disposing the wrapped receiver.
            this.rp.Dispose();
        }

        public List<APFPStruct> getAPFPStructList(bool bDiscoveryPacket)
        {
            // bDiscoveryPacket is passed through unchanged; what it selects is decided by the
            // library receiver.
            List<MagicalFinder.Lib.APFPStruct> ThreadResult = this.rp.getAPFPStructList(bDiscoveryPacket);
            // A null from the library comes back as null, not as an empty list, so callers must
            // handle both.
            if(ThreadResult == null)
            {
                return null;
            }

            List<APFPStruct> OutputData = new List<APFPStruct>();

            foreach(MagicalFinder.Lib.APFPStruct InputData in ThreadResult)
            {
                APFPStruct ThreadData = new APFPStruct();
                // Each element is filled through the ref parameter before it is added, so the
                // output keeps the input's order and count.
                this.InitializeMagicalFinderAPFPStruct(InputData, ref ThreadData);
                OutputData.Add(ThreadData);
            }

            return OutputData;
        }
        /// <summary>
        /// Assigns 37 members one by one; a member added to either struct type has to be added here
        /// too, or it keeps its default in the shared copy.
        /// </summary>
        private void InitializeMagicalFinderAPFPStruct(Lib.APFPStruct InputData, ref APFPStruct OutputData)
        {
            OutputData.apfp_op = InputData.apfp_op;
            OutputData.apfp_xid = InputData.apfp_xid;
            OutputData.apfp_authstatus = InputData.apfp_authstatus;
            OutputData.apfp_flags = InputData.apfp_flags;
            OutputData.apfp_app_mac = InputData.apfp_app_mac;
            OutputData.apfp_dev_addr = InputData.apfp_dev_addr;
            OutputData.apfp_dev_mask = InputData.apfp_dev_mask;
            OutputData.apfp_dev_gw = InputData.apfp_dev_gw;
            OutputData.apfp_httppt = InputData.apfp_httppt;
            OutputData.apfp_mac = InputData.apfp_mac;
            OutputData.apfp_dev_name = InputData.apfp_dev_name;
            OutputData.apfp_password = InputData.apfp_password;
            OutputData.apfp_ipv4_cfg = InputData.apfp_ipv4_cfg;
            OutputData.apfp_ipv4_dns_cfg = InputData.apfp_ipv4_dns_cfg;
            OutputData.apfp_ipv6_cfg = InputData.apfp_ipv6_cfg;
            OutputData.apfp_ipv6_dns_cfg = InputData.apfp_ipv6_dns_cfg;
            OutputData.apfp_name_cfg = InputData.apfp_name_cfg;
            OutputData.apfp_product_name = InputData.apfp_product_name;
            OutputData.apfp_fw_major_ver = InputData.apfp_fw_major_ver;
            OutputData.apfp_fw_minor_ver = InputData.apfp_fw_minor_ver;
            OutputData.apfp_fw_build_num = InputData.apfp_fw_build_num;
            OutputData.apfp_dev_category = InputData.apfp_dev_category;
            OutputData.apfp_dev_structure = InputData.apfp_dev_structure;
            OutputData.apfp_ipv6_set_flag = InputData.apfp_ipv6_set_flag;
            OutputData.apfp_ipv6_link_local_addr = InputData.apfp_ipv6_link_local_addr;
            OutputData.apfp_ipv6_global_addr = InputData.apfp_ipv6_global_addr;
            OutputData.apfp_ipv6_gateway_addr = InputData.apfp_ipv6_gateway_addr;
            OutputData.apfp_ipv6_on = InputData.apfp_ipv6_on;
            OutputData.apfp_ipv4_dns_set_flag = InputData.apfp_ipv4_dns_set_flag;
            OutputData.apfp_ipv4_dns_primary_dns_addr = InputData.apfp_ipv4_dns_primary_dns_addr;
            OutputData.apfp_ipv4_dns_secondary_dns_addr = InputData.apfp_ipv4_dns_secondary_dns_addr;
            OutputData.apfp_ipv4_dns_on = InputData.apfp_ipv4_dns_on;
            OutputData.apfp_ipv6_dns_set_flag = InputData.apfp_ipv6_dns_set_flag;
            OutputData.apfp_ipv6_dns_primary_dns_addr = InputData.apfp_ipv6_dns_primary_dns_addr;
            OutputData.apfp_ipv6_dns_secondary_dns_addr = InputData.apfp_ipv6_dns_secondary_dns_addr;
            OutputData.apfp_ipv6_dns_on = InputData.apfp_ipv6_dns_on;
            OutputData.apfp_digestauth_nonce = InputData.apfp_digestauth_nonce;
        }
    }
}
