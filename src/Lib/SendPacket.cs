using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

using System.Runtime.InteropServices;
using System.Security.Cryptography;

#if NOT_MAUI
namespace MagicalFinder
#else
namespace MagicalFinder.Lib
#endif
{
    public class SendPacket
    {
        const int IPV4_PAYLOAD_SIZE     = 132;
        const ushort IPV6_PAYLOAD_SIZE  = 54;
        const ushort IPV4_DNS_PAYLOAD_SIZE = 12;
        const ushort IPV6_DNS_PAYLOAD_SIZE = 36;
        const ushort CLIENT_PORT_PAYLOAD_SIZE = 5;
        const ushort DIGEST_AUTH_CLIENT_PAYLOAD_SIZE = 27;

        const byte APF_DISCOVERY        = 0;
        const byte APF_SETUP            = 2;
        const byte APF_AUTH             = 3;
        const byte APF_UNLOCK           = 4;
        const byte APF_QUERY_ADVANCED_DATA = 8;
        const byte APF_SET_ADVANCED_DATA = 9;

        const string APFP_SIGNATURE     = "DRALENO";
        const string APFP_SEND_DEV_NAME = "FROM-PC";

        const byte APF_IPV6_TAG         = 2;
        const byte APF_IPV4_DNS_TAG     = 3;
        const byte APF_IPV6_DNS_TAG     = 4;
        const byte APF_CLIENT_PORT_TAG  = 5;
        const byte APF_DIGEST_AUTH_TAG  = 6;

        const int APF_INTERVAL          = 250;

        const int StartSendUdpPortNum   = 52235;
        const int EndSendUdpPortNum     = 52335;

        private string _IPv4Address;
        private string _IPv6Address;
        private ushort _PortNumber;
        private bool _IPv6Support;
        private bool _ProtocolVer2;
        private ushort _ClientPortNumber;

        public string IPv4Address { get => _IPv4Address; set => _IPv4Address = value; }
        public string IPv6Address { get => _IPv6Address; set => _IPv6Address = value; }
        public ushort PortNumber { get => _PortNumber; set => _PortNumber = value; }
        public bool IPv6Support { get => _IPv6Support; set => _IPv6Support = value; }
        public bool ProtocolVer2 { get => _ProtocolVer2; set => _ProtocolVer2 = value; }
        public ushort ClientPortNumber { get => _ClientPortNumber; set => _ClientPortNumber = value; }

        /// <summary>
        /// Send discovery packet
        /// </summary>
        public void SendDiscoveryPacket(uint apfp_xid)
        {
            List<byte> sendBuffer = new(MakeSendPacket(APF_DISCOVERY, apfp_xid, 0, null, null, null, null, 0, null, null, null, false, 0, 0, null));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);
            }
            sendPacket(sendBuffer.ToArray());
        }

        /// <summary>
        /// Send setup packet
        /// </summary>
        public void SendSetupPacket(uint apfp_xid, byte apfp_flags, string apfp_app_mac, string apfp_dev_addr, string apfp_dev_mask, string apfp_dev_gw, ushort apfp_httppt,
            string apfp_mac, string apfp_dev_name, string apfp_password,
            byte ipv6_set_flag,
            string ipv6_link_local_addr, string ipv6_global_addr, string ipv6_gateway_addr, bool ipv6_on,
            byte ipv4_dns_set_flag,
            string ipv4_primary_addr, string ipv4_secondary_addr, bool ipv4_dns_on,
            byte ipv6_dns_set_flag,
            string ipv6_primary_addr, string ipv6_secondary_addr, bool ipv6_dns_on)
        {
            List<byte> sendBuffer = new(MakeSendPacket(APF_SETUP, apfp_xid, apfp_flags, apfp_app_mac, apfp_dev_addr, apfp_dev_mask, apfp_dev_gw, apfp_httppt, 
                apfp_mac, apfp_dev_name, apfp_password, false, 0, 0, null));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);
                if (ipv6_on)
                {
                    byte[] ipv6PayloadTag = MakeIpv6PayloadTag(ipv6_set_flag, ipv6_link_local_addr, ipv6_global_addr, ipv6_gateway_addr);
                    sendBuffer.AddRange(ipv6PayloadTag);
                }
                if (ipv4_dns_on) 
                {
                    byte[] ipv4DNSPayloadTag = MakeIpv4DNSPayloadTag(ipv4_dns_set_flag, ipv4_primary_addr, ipv4_secondary_addr);
                    sendBuffer.AddRange(ipv4DNSPayloadTag);
                }
                if (ipv6_dns_on)
                {
                    byte[] ipv6DNSPayloadTag = MakeIpv6DNSPayloadTag(ipv6_dns_set_flag, ipv6_primary_addr, ipv6_secondary_addr);
                    sendBuffer.AddRange(ipv6DNSPayloadTag);
                }
            }
            sendPacket(sendBuffer.ToArray());
        }

        /// <summary>
        /// Send auth packet
        /// </summary>
        public void SendAuthPacket(uint apfp_xid, string apfp_app_mac, string apfp_mac, string apfp_dev_name, string apfp_password, bool EncodeAuthentication)
        {
            List<byte> sendBuffer = new(MakeSendPacket(APF_AUTH, apfp_xid, 0, apfp_app_mac, null, null, null, 0, 
                apfp_mac, apfp_dev_name, apfp_password, EncodeAuthentication, 0, 0, null));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);
            }
            sendPacket(sendBuffer.ToArray());
        }
        private string _LastCnonce = string.Empty;

        private string GetCurrentNonce()
        {
            string cnonce;
            do
            {
                cnonce = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16);
            } while (_LastCnonce == cnonce);
            _LastCnonce = cnonce;
            return _LastCnonce;
        }

        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hashBytes = MD5.Create().ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            foreach (byte hashByte in hashBytes)
            {
                sb.Append(hashByte.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Send digest auth packet
        /// </summary>
        public void SendDigestAuthPacket(uint apfp_xid, string apfp_app_mac, string apfp_mac, string apfp_dev_name, string apfp_digestauth_nonce, string apfp_password, bool EncodeAuthentication)
        {

            string serverPassword = "" + "." + apfp_password;
            string cnonce = GetCurrentNonce();

            string ha1 = CreateMD5(serverPassword);
            string response = CreateMD5(ha1 + "." + apfp_digestauth_nonce + "." + cnonce);

            List<byte> sendBuffer = new(MakeSendPacket(APF_AUTH, apfp_xid, 0, apfp_app_mac, null, null, null, 0,
                apfp_mac, "", "", false, 0, 0, null));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);

                byte[] digestAuthClientPayloadTag = MakeDigestAuthClientPayloadTag(cnonce, response);
                sendBuffer.AddRange(digestAuthClientPayloadTag);
            }
            sendPacket(sendBuffer.ToArray());
        }

        /// <summary>
        /// Send Unlock packet
        /// </summary>
        public void SendUnlockPacket(uint apfp_xid, string apfp_app_mac, string apfp_mac, string apfp_password)
        {
            List<byte> sendBuffer = new(MakeSendPacket(APF_UNLOCK, apfp_xid, 0, apfp_app_mac, null, null, null, 0,
                apfp_mac, null, apfp_password, false, 0, 0, null));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);
            }
            sendPacket(sendBuffer.ToArray());
        }

        /// <summary>
        /// Send QueryAdvancedData packet
        /// </summary>
        public void SendQueryAdvancedDataPacket(uint apfp_xid, byte apfp_flags, string apfp_app_mac, string apfp_dev_addr, string apfp_dev_mask, string apfp_dev_gw, ushort apfp_httppt,
            string apfp_mac, string apfp_password, ushort apfp_adv_method, byte apfp_adv_mode)
        {
            List<byte> sendBuffer = new(MakeSendPacket(APF_QUERY_ADVANCED_DATA, apfp_xid, apfp_flags, apfp_app_mac, apfp_dev_addr, apfp_dev_mask, apfp_dev_gw, apfp_httppt,
                apfp_mac, null, apfp_password, false, apfp_adv_method, apfp_adv_mode, null));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);
            }
            sendPacket(sendBuffer.ToArray());
        }

        /// <summary>
        /// Send SetAdvancedData packet
        /// </summary>
        public void SendSetAdvancedDataPacket(uint apfp_xid, byte apfp_flags, string apfp_app_mac, string apfp_dev_addr, string apfp_dev_mask, string apfp_dev_gw, ushort apfp_httppt,
            string apfp_mac, string apfp_password, ushort apfp_adv_method, byte apfp_adv_mode, byte[] apfp_adv_data)
        {
            List<byte> sendBuffer = new(MakeSendPacket(APF_SET_ADVANCED_DATA, apfp_xid, apfp_flags, apfp_app_mac, apfp_dev_addr, apfp_dev_mask, apfp_dev_gw, apfp_httppt,
                apfp_mac, null, apfp_password, false, apfp_adv_method, apfp_adv_mode, apfp_adv_data));
            if (ProtocolVer2)
            {
                byte[] clientPortPayloadTag = MakeClientPortPayloadTag(ClientPortNumber);
                sendBuffer.AddRange(clientPortPayloadTag);
            }
            sendPacket(sendBuffer.ToArray());
        }

        /// <summary>
        /// Send packets
        /// </summary>
        private void sendPacket(byte[] sendBuffer)
        {
            var task = Task.Run(async () =>
            {
                UdpClient? client = null;

                IPAddress GrpAddr = IPAddress.Parse("FF02::1");
                bool bJoinSuccess = false;

                try
                {
                    for (int port = StartSendUdpPortNum; port < EndSendUdpPortNum; port++)
                    {
                        try
                        {

                            IPEndPoint e = new IPEndPoint(IPAddress.Parse(!IPv6Support ? IPv4Address : IPv6Address), port);
                            client = new UdpClient(e);
                            if (IPv6Support)
                            {
                                GrpAddr.ScopeId = e.Address.ScopeId;
                                client.JoinMulticastGroup(GrpAddr);
                                bJoinSuccess = true;
                                break;
                            }
                            try
                            {
                                client.EnableBroadcast = true;
                                break;
                            }
                            catch (SocketException)
                            {
                                client.Close();
                                client = null;
                                continue;
                            }
                        }
                        catch (SocketException)
                        {
                            // A client that bound but could not join the group is closed here.
                            client?.Close();
                            client = null;
                        }
                    }

                    client.Send(sendBuffer, sendBuffer.Length,
                        new IPEndPoint(!IPv6Support ? IPAddress.Broadcast : GrpAddr, PortNumber));
                    await Task.Delay(APF_INTERVAL);
                    client.Send(sendBuffer, sendBuffer.Length,
                        new IPEndPoint(!IPv6Support ? IPAddress.Broadcast : GrpAddr, PortNumber));
                    await Task.Delay(APF_INTERVAL);
                    client.Send(sendBuffer, sendBuffer.Length,
                        new IPEndPoint(!IPv6Support ? IPAddress.Broadcast : GrpAddr, PortNumber));
                    await Task.Delay(APF_INTERVAL);
                }
                finally
                {
                    if (client != null)
                    {
                        if (bJoinSuccess)
                        {
                            client.DropMulticastGroup(GrpAddr);
                        }
                        client.Close();
                    }
                }
                return;
            });
            task.Wait();
        }

        private byte[] MakeSendPacket(byte apfp_op, uint apfp_xid, byte apfp_flags, string apfp_app_mac, string apfp_dev_addr, string apfp_dev_mask, string apfp_dev_gw, ushort apfp_httppt,
            string apfp_mac, string apfp_dev_name, string apfp_password, bool EncodeAuthentication, ushort apfp_adv_method, byte apfp_adv_mode, byte[] apfp_adv_data)
        {
            byte[] sendBuffer = new byte[IPV4_PAYLOAD_SIZE];
            for (int i = 0; i < sendBuffer.Length; i++) sendBuffer[i] = 0;
            sendBuffer[0] = apfp_op;

            sendBuffer[1] = (byte)((apfp_xid & 0xFF000000) >> 24);
            sendBuffer[2] = (byte)((apfp_xid & 0x00FF0000) >> 16);
            sendBuffer[3] = (byte)((apfp_xid & 0x0000FF00) >> 8);
            sendBuffer[4] = (byte)((apfp_xid & 0x000000FF));
            sendBuffer[7] = apfp_flags;
            if (apfp_op == APF_SETUP || apfp_op == APF_AUTH || apfp_op == APF_UNLOCK || apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {
                string[] Values = apfp_app_mac.Split(':');
                sendBuffer[8] = Byte.Parse(Values[0], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[9] = Byte.Parse(Values[1], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[10] = Byte.Parse(Values[2], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[11] = Byte.Parse(Values[3], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[12] = Byte.Parse(Values[4], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[13] = Byte.Parse(Values[5], System.Globalization.NumberStyles.HexNumber);
            }
            if (apfp_op == APF_SETUP || apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {
                if (apfp_dev_addr != null)
                {
                    string[] Values = apfp_dev_addr.Split('.');
                    sendBuffer[14] = byte.Parse(Values[0]);
                    sendBuffer[15] = byte.Parse(Values[1]);
                    sendBuffer[16] = byte.Parse(Values[2]);
                    sendBuffer[17] = byte.Parse(Values[3]);
                }
            }
            if (apfp_op == APF_SETUP || apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {
                if (apfp_dev_mask != null)
                {
                    string[] Values = apfp_dev_mask.Split('.');
                    sendBuffer[18] = byte.Parse(Values[0]);
                    sendBuffer[19] = byte.Parse(Values[1]);
                    sendBuffer[20] = byte.Parse(Values[2]);
                    sendBuffer[21] = byte.Parse(Values[3]);
                }
            }
            if (apfp_op == APF_SETUP || apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {
                if (apfp_dev_gw != null)
                {
                    string[] Values = apfp_dev_gw.Split('.');
                    sendBuffer[22] = Byte.Parse(Values[0]);
                    sendBuffer[23] = Byte.Parse(Values[1]);
                    sendBuffer[24] = Byte.Parse(Values[2]);
                    sendBuffer[25] = Byte.Parse(Values[3]);
                }
            }
            if (apfp_op == APF_SETUP || apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {

                sendBuffer[26] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)apfp_httppt))[0];
                sendBuffer[27] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)apfp_httppt))[1];
            }
            if (apfp_mac != null)
            {
                string[] Values = apfp_mac.Split(':');
                sendBuffer[28] = Byte.Parse(Values[0], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[29] = Byte.Parse(Values[1], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[30] = Byte.Parse(Values[2], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[31] = Byte.Parse(Values[3], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[32] = Byte.Parse(Values[4], System.Globalization.NumberStyles.HexNumber);
                sendBuffer[33] = Byte.Parse(Values[5], System.Globalization.NumberStyles.HexNumber);
            }

            string DevicePassword = apfp_dev_name;

            if (apfp_op == APF_DISCOVERY || apfp_op == APF_UNLOCK)
            {
                DevicePassword = APFP_SEND_DEV_NAME;
            }
            else if (apfp_op == APF_AUTH)
            {
                if (EncodeAuthentication)
                {
                    APPassword pw = new APPassword();
                    DevicePassword = pw.Encode(apfp_password);
                }
            }

            if (apfp_op == APF_DISCOVERY || apfp_op == APF_UNLOCK || apfp_op == APF_AUTH || apfp_op == APF_SETUP)
            {
                if (DevicePassword != null)
                {
                    byte[] pw = Encoding.UTF8.GetBytes(DevicePassword);
                    int len = pw.Length > 65 ? 65 : pw.Length;
                    for (int i = 0; i < len; i++)
                    {
                        sendBuffer[34 + i] = pw[i];
                    }
                }
            }
            if (apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {
                sendBuffer[34] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)apfp_adv_method))[0];
                sendBuffer[35] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)apfp_adv_method))[1];
            }
            if (apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
                sendBuffer[36] = apfp_adv_mode;

            if (apfp_op == APF_SET_ADVANCED_DATA && apfp_adv_data != null)
            {
                int len = apfp_adv_data.Length > 62 ? 62 : apfp_adv_data.Length;
                for (int i = 0; i < len; i++)
                {
                    sendBuffer[37 + i] = apfp_adv_data[i];
                }
            }

            if (apfp_op == APF_AUTH && !EncodeAuthentication || apfp_op == APF_UNLOCK && apfp_password != null)
            {
                byte[] pw = Encoding.ASCII.GetBytes(apfp_password);
                int len = pw.Length > 16 ? 16 : pw.Length;
                for (int i = 0; i < len; i++)
                {
                    sendBuffer[99 + i] = pw[i];
                }
            }
            else if (apfp_op == APF_SETUP || apfp_op == APF_QUERY_ADVANCED_DATA || apfp_op == APF_SET_ADVANCED_DATA)
            {
                if (apfp_password != null)
                {
                    int len = apfp_password.Length > 32 ? 32 : apfp_password.Length;
                    string? hex = apfp_password;
                    if (hex.Length % 2 != 0)
                    {
                        hex += "0";
                    }
                    int j = 0;
                    for (int i = 0; i < len; i += 2)
                    {
                        sendBuffer[99 + (j++)] = Byte.Parse(hex.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
                    }
                }
            }

            var Signature = Encoding.ASCII.GetBytes(APFP_SIGNATURE);
            {
                int len = Signature.Length > 17 ? 17 : Signature.Length;
                for (int i = 0; i < len; i++)
                {
                    sendBuffer[115 + i] = Signature[i];
                }
            }

            return sendBuffer;

        }

        private byte[] MakeIpv6PayloadTag(byte ipv6_set_flag, string ipv6_link_local_addr, string ipv6_global_addr, string ipv6_gateway_addr)
        {
            byte[] ipv6PayloadTag = new byte[IPV6_PAYLOAD_SIZE];
            for (int i = 0; i < ipv6PayloadTag.Length; i++) ipv6PayloadTag[i] = 0;
            ipv6PayloadTag[0] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)IPV6_PAYLOAD_SIZE))[0];
            ipv6PayloadTag[1] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)IPV6_PAYLOAD_SIZE))[1];
            ipv6PayloadTag[2] = APF_IPV6_TAG;
            ipv6PayloadTag[3] = ipv6_set_flag;

            string[] link_local_addr_prefix = ipv6_link_local_addr.Split('/');
            IPAddress link_local_addr = IPAddress.Parse(link_local_addr_prefix[0]);
            byte[] link_local_addr_bytes = link_local_addr.GetAddressBytes();
            for (int i = 0; i < 16; i++)
                ipv6PayloadTag[4 + i] = link_local_addr_bytes[i];
            ipv6PayloadTag[20] = (link_local_addr_prefix.Length > 1) ? byte.Parse(link_local_addr_prefix[1]) : (byte)0x00;

            string[] global_addr_prefix = ipv6_global_addr.Split('/');
            IPAddress global_addr = IPAddress.Parse(global_addr_prefix[0]);
            byte[] global_addr_bytes = global_addr.GetAddressBytes();
            for (int i = 0; i < 16; i++)
                ipv6PayloadTag[21 + i] = global_addr_bytes[i];
            ipv6PayloadTag[37] = (global_addr_prefix.Length > 1) ? byte.Parse(global_addr_prefix[1]) : (byte)0x00;

            IPAddress router_addr = IPAddress.Parse(ipv6_gateway_addr);
            byte[] router_addr_bytes = router_addr.GetAddressBytes();
            for (int i = 0; i < 16; i++)
                ipv6PayloadTag[38 + i] = router_addr_bytes[i];

            return ipv6PayloadTag;
        }

        private byte[] MakeIpv4DNSPayloadTag(byte dns_set_flag, string primary_addr, string secondary_addr)
        {
            byte[] ipv4DNSPayloadTag = new byte[IPV4_DNS_PAYLOAD_SIZE];
            for (int i = 0; i < ipv4DNSPayloadTag.Length; i++) ipv4DNSPayloadTag[i] = 0;
            ipv4DNSPayloadTag[0] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)IPV4_DNS_PAYLOAD_SIZE))[0];
            ipv4DNSPayloadTag[1] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)IPV4_DNS_PAYLOAD_SIZE))[1];
            ipv4DNSPayloadTag[2] = APF_IPV4_DNS_TAG;
            ipv4DNSPayloadTag[3] = dns_set_flag;

            IPAddress dns_addr = IPAddress.Parse(primary_addr);
            byte[] dns_addr_bytes = dns_addr.GetAddressBytes();
            for (int i = 0; i < 4; i++)
                ipv4DNSPayloadTag[4 + i] = dns_addr_bytes[i];

            IPAddress dns2_addr = IPAddress.Parse(secondary_addr);
            byte[] dns2_addr_bytes = dns2_addr.GetAddressBytes();
            for (int i = 0; i < 4; i++)
                ipv4DNSPayloadTag[8 + i] = dns2_addr_bytes[i];

            return ipv4DNSPayloadTag;
        }

        private byte[] MakeIpv6DNSPayloadTag(byte dns_set_flag, string primary_addr, string secondary_addr)
        {
            byte[] ipv6DNSPayloadTag = new byte[IPV6_DNS_PAYLOAD_SIZE];
            for (int i = 0; i < ipv6DNSPayloadTag.Length; i++) ipv6DNSPayloadTag[i] = 0;
            ipv6DNSPayloadTag[0] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)IPV6_DNS_PAYLOAD_SIZE))[0];
            ipv6DNSPayloadTag[1] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)IPV6_DNS_PAYLOAD_SIZE))[1];
            ipv6DNSPayloadTag[2] = APF_IPV6_DNS_TAG;
            ipv6DNSPayloadTag[3] = dns_set_flag;

            IPAddress dns_addr = IPAddress.Parse(primary_addr);
            byte[] dns_addr_bytes = dns_addr.GetAddressBytes();
            for (int i = 0; i < 16; i++)
                ipv6DNSPayloadTag[4 + i] = dns_addr_bytes[i];

            IPAddress dns2_addr = IPAddress.Parse(secondary_addr);
            byte[] dns2_addr_bytes = dns2_addr.GetAddressBytes();
            for (int i = 0; i < 16; i++)
                ipv6DNSPayloadTag[20 + i] = dns2_addr_bytes[i];

            return ipv6DNSPayloadTag;
        }

        private byte[] MakeClientPortPayloadTag(ushort ClientPortNumber)
        {
            byte[] clientPortPayloadTag = new byte[CLIENT_PORT_PAYLOAD_SIZE];
            for (int i = 0; i < clientPortPayloadTag.Length; i++) clientPortPayloadTag[i] = 0;
            clientPortPayloadTag[0] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)CLIENT_PORT_PAYLOAD_SIZE))[0];
            clientPortPayloadTag[1] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)CLIENT_PORT_PAYLOAD_SIZE))[1];
            clientPortPayloadTag[2] = APF_CLIENT_PORT_TAG;
            clientPortPayloadTag[3] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)ClientPortNumber))[0];
            clientPortPayloadTag[4] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)ClientPortNumber))[1];
            return clientPortPayloadTag;
        }

        private byte[] MakeDigestAuthClientPayloadTag(string cconce, string response)
        {
            byte[] digestAuthClientPayloadTag = new byte[DIGEST_AUTH_CLIENT_PAYLOAD_SIZE];
            for (int i = 0; i < digestAuthClientPayloadTag.Length; i++) digestAuthClientPayloadTag[i] = 0;
            digestAuthClientPayloadTag[0] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)DIGEST_AUTH_CLIENT_PAYLOAD_SIZE))[0];
            digestAuthClientPayloadTag[1] = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)DIGEST_AUTH_CLIENT_PAYLOAD_SIZE))[1];
            digestAuthClientPayloadTag[2] = APF_DIGEST_AUTH_TAG;

            int t = 0;

            for (int i = 0; i < 8; i++)
            {
                digestAuthClientPayloadTag[3 + i] = Convert.ToByte(cconce.Substring(t, 2), 16);
                t += 2;
            }
            t = 0;
            for (int i = 0; i < 16; i++)
            {
                digestAuthClientPayloadTag[11 + i] = Convert.ToByte(response.Substring(t, 2), 16);
                t += 2;
            }

            return digestAuthClientPayloadTag;
        }

    }
}
