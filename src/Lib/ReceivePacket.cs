/*
 * Listens on a UDP port, IPv4 or IPv6, and turns each datagram of at least 132 bytes into an
 * APFPStruct when its first byte is one of the accepted request or device-type reply opcodes.
 * OpenSocket starts a background task that receives datagrams and passes them to
 * SetAPFPStructList. That method decodes the fixed big-endian header and, for longer datagrams,
 * the tagged extension fields through AnalyzeProtocolV2 and its tag helpers. Decoded records
 * collect in a list that the task and callers share under one lock, and getAPFPStructList drains
 * either the discovery records or the rest. Dispose stops the loop, leaves the multicast group,
 * closes the socket and empties the list.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using NLog;
using APFPStruct = MagicalFinder.Lib.APFPStruct;

namespace MagicalFinder.Lib;

public class ReceivePacket : IDisposable
{
    /// <summary>
    /// Minimum datagram length in bytes. Shorter datagrams are dropped, and any bytes past this
    /// length are read as tagged extension fields starting at this offset.
    /// </summary>
    private const Int32 IPV4_PAYLOAD_SIZE = 132;
    /// <summary>
    /// Request opcodes accepted in byte 0, alongside the device-type reply opcodes taken from
    /// APFValue.
    /// </summary>
    private const byte APF_DISCOVERY = 0x00;
    private const byte APF_SETUP = 0x02;
    private const byte APF_AUTH = 0x03;
    private const byte APF_UNLOCK = 0x04;
    private const byte APF_QUERY_ADVANCED_DATA = 0x08;
    private const byte APF_SET_ADVANCED_DATA = 0x09;
    /// <summary>
    /// Tag types read from byte 2 of each extension tag. The client port tag is recognised, but its
    /// body is not read.
    /// </summary>
    private const byte APF_DEVICE_CAPABILITY_TAG = 1;
    private const byte APF_IPV6_TAG = 2;
    private const byte APF_IPV4_DNS_TAG = 3;
    private const byte APF_IPV6_DNS_TAG = 4;
    private const byte APF_DIGEST_AUTH_TAG = 6;
    private const byte APF_CLIENT_PORT_TAG = 5;
    private Boolean _IPv6Support = false;
    private Boolean _ProtocolVer2 = false;
    /// <summary>
    /// Created by OpenSocket and set back to null by Dispose or by a failed open. The receive task
    /// reads it on every pass.
    /// </summary>
    private UdpClient? client = null;
    /// <summary>
    /// Keeps the receive task looping. Dispose clears it before closing the socket.
    /// </summary>
    private Boolean ReceiveLoop = false;
    /// <summary>
    /// Guards every read and write of APFPStructList, which the receive task fills while callers
    /// drain it.
    /// </summary>
    private Object LockObject = new();
    private List<APFPStruct> APFPStructList = new();

    /// <summary>
    /// IPv6ソケット対応の判定に使用.
    /// trueで対応.
    /// </summary>
    public Boolean IPv6Support
    {
        get { return _IPv6Support; }
        set { _IPv6Support = value; }
    }

    public Boolean ProtocolVer2
    {
        get { return _ProtocolVer2; }
        set { _ProtocolVer2 = value; }
    }

    /// <summary>
    /// 受信したアプリケーション構造体のリストを取得する
    /// </summary>
    /// <returns>アプリケーション構造体のリスト</returns>
    public List<APFPStruct>? getAPFPStructList(Boolean bDiscoveryPacket)
    {
        // Stays null only when the list is empty at the time of the call. Once the list has
        // entries, a new list is returned even if none match, so callers can get an empty list.
        List<APFPStruct>? List = null;

        lock(LockObject)
        {
            if (APFPStructList.Count != 0)
            {
                if(bDiscoveryPacket)
                {
                    // Records whose app MAC is all zeros count as discovery records. They are
                    // copied out and then removed under the same lock, so each record is handed
                    // out once and the other kind stays queued for the other call.
                    List = new List<APFPStruct>(APFPStructList.Where(APFPData => APFPData.apfp_app_mac == "00:00:00:00:00:00"));
                    APFPStructList.RemoveAll(APFPData => APFPData.apfp_app_mac == "00:00:00:00:00:00");
                }
                else
                {
                    List = new List<APFPStruct>(APFPStructList.Where(APFPData => APFPData.apfp_app_mac != "00:00:00:00:00:00"));
                    APFPStructList.RemoveAll(APFPData => APFPData.apfp_app_mac != "00:00:00:00:00:00");
                }
            }
        }

        return List;
    }

    /// <summary>
    /// アプリケーション構造体のリストを初期化する
    /// </summary>
    private void clearAPFPStructList()
    {
        lock(LockObject)
        {
            APFPStructList.Clear();
        }
    }

    /// <summary>
    /// ソケットを開いてデータ受信視聴を開始する
    /// </summary>
    /// <param name="PortNumber"></param>
    public void OpenSocket(UInt16 PortNumber)
    {
        IPEndPoint iep;
        // IPv6 all-nodes link-local multicast group. It is joined only on an IPv6 socket and left
        // again on failure or in Dispose.
        IPAddress multiAddr = IPAddress.Parse("FF02::1");

        try
        {
            // Binds to every local address of the chosen family. iep is later passed by ref to
            // Receive, so after each receive it holds the sender's endpoint.
            iep = new IPEndPoint((IPv6Support ? IPAddress.IPv6Any : IPAddress.Any), PortNumber);
            client = new UdpClient((IPv6Support ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork));
            client.Client.SetSocketOption(SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.IpTimeToLive, true);
            client.Client.Bind(iep);

            if (IPv6Support)
            {
                //マルチキャスト受信許可
                client.JoinMulticastGroup(multiAddr);
            }

            // Set before the task starts, so a Dispose that comes first is not undone.
            ReceiveLoop = true;
            // The loop runs on a pool thread until ReceiveLoop is false. Every exception is
            // swallowed, including those Receive raises once Dispose has closed and cleared the
            // socket, so the loop can recheck the flag and end.
            _ = Task.Run(() =>
            {
                while (ReceiveLoop)
                {
                    try
                    {
                        //受信データを読み込む
                        Byte[] ClientData = client.Receive(ref iep);

                        //この値以下は受信処理を行わない

                        //ただし、無視しても良いデータが送られてくることもあるので、取込処理は行って良い
                        //取り込み時に何らかのvalidationをかける可能性もあるため
                        if (ClientData.Length < ReceivePacket.IPV4_PAYLOAD_SIZE)
                            continue;

                        SetAPFPStructList(ClientData);
                    }
                    catch (Exception)
                    { }
                }
            });
        }
        catch (Exception)
        {
            // Opening failed: the multicast membership is dropped on a best-effort basis, and the
            // socket is released and set to null before the exception is rethrown.
            if (client != null)
            {
                if (IPv6Support)
                {
                    try
                    {
                        //マルチキャスト許可を抹消
                        client.DropMulticastGroup(multiAddr);
                    }
                    catch (Exception)
                    { }
                }

                client.Dispose();
                client = null;
            }

            // A bare throw keeps the original exception and its stack trace for the caller.
            throw;
        }
    }

    /// <summary>
    /// アプリケーション構造体リストを作成する
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    private void SetAPFPStructList(byte[] data)
    {
        // Requests and discovery replies (whose op is the device type) are parsed; other opcodes
        // are ignored. Multi-byte fields are big-endian: BitConverter reads host
        // order and NetworkToHostOrder swaps it, so bytes 1F 90 at offset 26 give port 8080.
        byte Opcode = data[0];

        // Besides the listed request opcodes, the range case accepts every device-type reply
        // opcode from APF_WAP_REPLY to APF_IPCAM2ND_REPLY inclusive. Any other first byte is
        // ignored.
        switch(Opcode)
        {
            case APF_DISCOVERY:
            case APF_SETUP:
            case APF_AUTH:
            case APF_UNLOCK:
            case APF_QUERY_ADVANCED_DATA://Device Region
            case APF_SET_ADVANCED_DATA://Set Device Region
            case APFValue.APF_REPLY: case APFValue.APF_RR_REPLY: case APFValue.APF_RA_REPLY: case APFValue.APF_LANDISK_REPLY://Discovery reply (device type)
            case >= APFValue.APF_WAP_REPLY and <= APFValue.APF_IPCAM2ND_REPLY://Discovery reply (device type)

                APFPStruct stApfp = new APFPStruct();

                stApfp.apfp_op = Opcode;

                // Header layout: xid at bytes 1–4, auth status at 5, flags at 6–7, app MAC at
                // 8–13, IPv4 address, mask and gateway at 14–17, 18–21 and 22–25, HTTP port at
                // 26–27, device MAC at 28–33.
                stApfp.apfp_xid = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, 1));

                stApfp.apfp_authstatus = data[5];

                stApfp.apfp_flags = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 6));

                // MACs are formatted as lowercase two-digit hex pairs, so bytes 00 1A at the start
                // give "00:1a:".
                stApfp.apfp_app_mac = string.Format("{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}",
                data[8], data[9], data[10], data[11], data[12], data[13]);

                stApfp.apfp_dev_addr = string.Format("{0}.{1}.{2}.{3}", data[14], data[15], data[16], data[17]);

                stApfp.apfp_dev_mask = string.Format("{0}.{1}.{2}.{3}", data[18], data[19], data[20], data[21]);

                stApfp.apfp_dev_gw = string.Format("{0}.{1}.{2}.{3}", data[22], data[23], data[24], data[25]);

                stApfp.apfp_httppt = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 26));

                stApfp.apfp_mac = string.Format("{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}",
                        data[28], data[29], data[30], data[31], data[32], data[33]);

                // Bytes 34–98 are shared. Advanced-data requests read a 2-byte method, a mode byte
                // and 62 bytes of data there. Every other opcode reads a 65-byte UTF-8 device name
                // there, with trailing NUL padding trimmed.
                if ( (Opcode == APF_QUERY_ADVANCED_DATA)
                || (Opcode == APF_SET_ADVANCED_DATA) )
                {
                    stApfp.apfp_adv_method = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 34));
                    stApfp.apfp_adv_mode = data[36];
                    stApfp.apfp_adv_data = data.Skip(37).Take(62).ToArray();
                }
                else
                {
                    stApfp.apfp_dev_name = System.Text.Encoding.UTF8.GetString(data, 34, 65).TrimEnd('\0') ;
                }

                // Cleared here and set true only by the matching tag parser, so they tell the
                // caller which optional sections were present.
                stApfp.apfp_ipv6_on = false;
                stApfp.apfp_ipv4_dns_on = false;
                stApfp.apfp_ipv6_dns_on = false;

                string? wPassword = null;

                // Bytes 99–114 become a 32-character uppercase hex string, two characters per
                // byte. For example, byte 0x0A adds "0A".
                for (int Cnt = 99; Cnt < 115; Cnt++)
                {
                    wPassword = wPassword + data[Cnt].ToString("X2");
                }
                stApfp.apfp_password = wPassword;

                // Only a datagram longer than 132 bytes carries tags. One of exactly 132 bytes
                // leaves every tag field unset.
                if (data.Length > ReceivePacket.IPV4_PAYLOAD_SIZE)
                {
                    AnalyzeProtocolV2(data, ref stApfp);
                }

                // Added under the lock that getAPFPStructList and Dispose also take, since this
                // runs on the receive task.
                lock(LockObject)
                {
                    APFPStructList.Add(stApfp);
                }
                break;

            default:
                break;
        }
    }

    #region クラス後処理通知用インターフェース

    /// <summary>
    /// クラス後処理通知メソッド
    /// (using文使用時に無くても連続で開放処理が走るのを阻止するためにprotected virtualになってるみたい。
    /// 今回再定義することないのであまり気にしないでよさそう)
    ///</summary>
    ///<param name="disposing">後処理を呼ぶか</param>
    protected virtual void Dispose(bool disposing)
    {
        if(disposing)
        {
            // Any exception while leaving the group or closing is swallowed, so Dispose does not
            // throw. A second call finds client null and only clears the list.
            try
            {
                //IDisposableを実装してないクラスの開放処理はここに記述する
                if(client != null)
                {
                    // Cleared before the socket is closed and nulled, so the exceptions the
                    // receive task then hits end its loop instead of repeating.
                    ReceiveLoop = false;

                    if(IPv6Support)
                    {
                        //マルチキャスト許可を抹消
                        client.DropMulticastGroup(IPAddress.Parse("FF02::1"));
                    }

                    client.Dispose();
                    client = null;
                }

                clearAPFPStructList();
            }
            catch(Exception)
            { }
        }
    }

    /// <summary>
    /// 後処理実行メソッド
    /// (usingを使わない時は利用者側が必要な時に呼ぶ)
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    /// <summary>
    /// protocol v2ポーリング応答解析
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    /// <param name="Value">アプリケーション構造体</param>
    private void AnalyzeProtocolV2(byte[] data, ref APFPStruct Value)
    {
        // Extension tags start right after the fixed header. Each tag is a 2-byte big-endian
        // length covering the whole tag, a 1-byte type at offset 2, and a body from offset 3.
        int index = ReceivePacket.IPV4_PAYLOAD_SIZE;

        while (data.Length > index)
        {
            var type = data[index + 2];

            // An unknown type ends parsing and keeps whatever earlier tags already set.
            switch (type)
            {
                case APF_DEVICE_CAPABILITY_TAG:
                    AnalyzeDeviceCapabilityTag(data, index, ref Value);
                    break;
                case APF_IPV6_TAG:
                    AnalyzeIpv6Tag(data, index, ref Value);
                    break;
                case APF_IPV4_DNS_TAG:
                    AnalyzeIpv4DNSTag(data, index, ref Value);
                    break;
                case APF_IPV6_DNS_TAG:
                    AnalyzeIpv6DNSTag(data, index, ref Value);
                    break;
                case APF_DIGEST_AUTH_TAG:
                    AnalyzeDigestAuthTag(data, index, ref Value);
                    break;
                case APF_CLIENT_PORT_TAG:
                    break;
                default:
                    return;
            }

            // Length bytes 00 33 give 51, so the next tag starts 51 bytes on. A zero length would
            // never advance, so it ends the loop.
            UInt16 Length = (UInt16)(data[index] << 8 | data[index + 1]);
            if (Length == 0)
                return;
            index += Length;
        }
    }

    /// <summary>
    /// 機器機能タグ解析
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    /// <param name="index">解析開始インデックス</param>
    /// <param name="Value">アプリケーション構造体</param>
    private void AnalyzeDeviceCapabilityTag(byte[] data, int index, ref APFPStruct Value)
    {
        // Body layout: five config bytes at +3 to +7, a 32-byte ASCII product name at +8, then
        // five big-endian UInt16 values at +40, +42, +44, +46 and +48.
        Value.apfp_ipv4_cfg = data[index + 3];

        Value.apfp_ipv4_dns_cfg = data[index + 4];

        Value.apfp_ipv6_cfg = data[index + 5];

        Value.apfp_ipv6_dns_cfg = data[index + 6];

        Value.apfp_name_cfg = data[index + 7];

        Value.apfp_product_name = System.Text.Encoding.ASCII.GetString(data, (index + 8), 32).TrimEnd('\0');

        Value.apfp_fw_major_ver = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, (index + 40)));

        Value.apfp_fw_minor_ver = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, (index + 42)));

        Value.apfp_fw_build_num = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, (index + 44)));

        Value.apfp_dev_category = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, (index + 46)));

        Value.apfp_dev_structure = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, (index + 48)));
    }

    /// <summary>
    /// IPv6情報タグ解析
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    /// <param name="index">解析開始インデックス</param>
    /// <param name="Value">アプリケーション構造体</param>
    private void AnalyzeIpv6Tag(byte[] data, int index, ref APFPStruct Value)
    {
        // Each address is 16 bytes. The link-local and global ones are each followed by a one-byte
        // prefix length appended as "/n", so a prefix byte of 64 adds "/64". The gateway at +38
        // has no prefix.
        Value.apfp_ipv6_set_flag = data[index + 3];

        byte[] ipv6LinkLocalAddr = new byte[16];

        Array.Copy(data, (index + 4), ipv6LinkLocalAddr, 0, ipv6LinkLocalAddr.Length);

        Value.apfp_ipv6_link_local_addr = ConvertBytestoIPAddress(ipv6LinkLocalAddr) + string.Format("/{0}", data[(index + 20)]);

        byte[] ipv6GlobalAddr = new byte[16];

        Array.Copy(data, (index + 21), ipv6GlobalAddr, 0, ipv6GlobalAddr.Length);

        Value.apfp_ipv6_global_addr = ConvertBytestoIPAddress(ipv6GlobalAddr) + string.Format("/{0}", data[(index + 37)]);

        byte[] ipv6GwAddr = new byte[16];

        Array.Copy(data, (index + 38), ipv6GwAddr, 0, ipv6GwAddr.Length);

        Value.apfp_ipv6_gateway_addr = ConvertBytestoIPAddress(ipv6GwAddr);

        Value.apfp_ipv6_on = true;
    }

    /// <summary>
    /// IPv4DNSタグ解析
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    /// <param name="index">解析開始インデックス</param>
    /// <param name="Value">アプリケーション構造体</param>
    private void AnalyzeIpv4DNSTag(byte[] data, int index, ref APFPStruct Value)
    {
        // Two 4-byte addresses follow the flag, primary at +4 and secondary at +8, each turned
        // into dotted text.
        Value.apfp_ipv4_dns_set_flag = data[index + 3];

        byte[] dnsPrimaryDnsAddr = new byte[4];

        Array.Copy(data, (index + 4), dnsPrimaryDnsAddr, 0, dnsPrimaryDnsAddr.Length);

        Value.apfp_ipv4_dns_primary_dns_addr = ConvertBytestoIPAddress(dnsPrimaryDnsAddr);

        byte[] dnsSecondaryDnsAddr = new byte[4];

        Array.Copy(data, (index + 8), dnsSecondaryDnsAddr, 0, dnsSecondaryDnsAddr.Length);

        Value.apfp_ipv4_dns_secondary_dns_addr = ConvertBytestoIPAddress(dnsSecondaryDnsAddr);

        Value.apfp_ipv4_dns_on = true;
    }

    /// <summary>
    /// IPv6DNSタグ解析
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    /// <param name="index">解析開始インデックス</param>
    /// <param name="Value">アプリケーション構造体</param>
    private void AnalyzeIpv6DNSTag(byte[] data, int index, ref APFPStruct Value)
    {
        // Two 16-byte addresses follow the flag, primary at +4 and secondary at +20.
        Value.apfp_ipv6_dns_set_flag = data[index + 3];

        byte[] ipv6PrimaryDnsAddr = new byte[16];

        Array.Copy(data, (index + 4), ipv6PrimaryDnsAddr, 0, ipv6PrimaryDnsAddr.Length);

        Value.apfp_ipv6_dns_primary_dns_addr = ConvertBytestoIPAddress(ipv6PrimaryDnsAddr);

        byte[] ipv6SecondaryDnsAddr = new byte[16];

        Array.Copy(data, (index + 20), ipv6SecondaryDnsAddr, 0, ipv6SecondaryDnsAddr.Length);

        Value.apfp_ipv6_dns_secondary_dns_addr = ConvertBytestoIPAddress(ipv6SecondaryDnsAddr);

        Value.apfp_ipv6_dns_on = true;
    }

    /// <summary>
    /// Dignestチャレンジタグ解析
    /// </summary>
    /// <param name="data">バイナリデータ</param>
    /// <param name="index">解析開始インデックス</param>
    /// <param name="Value">アプリケーション構造体</param>
    private void AnalyzeDigestAuthTag(byte[] data, int index, ref APFPStruct Value)
    {
        // The 16-byte nonce at +3 becomes 32 lowercase hex characters, unlike the uppercase
        // password string.
        StringBuilder Nonce = new StringBuilder();

        byte[] noonceBin = new byte[16];

        Array.Copy(data, (index + 3), noonceBin, 0, noonceBin.Length);

        for (int Index = 0; Index < 16; Index++)
        {
            Nonce.Append(noonceBin[Index].ToString("x2"));
        }

        Value.apfp_digestauth_nonce = Nonce.ToString();
    }

    /// <summary>
    /// IPアドレスをbyte配列よりIPアドレスを得る
    /// </summary>
    /// <param name="ipaddr">byte配列</param>
    /// <returns>IPアドレス</returns>
    private string ConvertBytestoIPAddress(byte[] ipaddr)
    {
        // A 4-byte array gives dotted IPv4 text and a 16-byte array gives IPv6 text. IPAddress
        // rejects any other length with an exception.
        return new IPAddress(ipaddr).ToString();
    }
}
