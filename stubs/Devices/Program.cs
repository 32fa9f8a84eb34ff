// Stand-in for the network devices that the app finds and sets up. It plays every device of
// a data file (devices.json) at once over UDP, in the layout that the app's Lib/SendPacket.cs
// builds and Lib/ReceivePacket.cs parses: a fixed 132-byte part, then protocol-v2 tags.
// Run it only inside the stand-in LAN's devices namespace (stubs/lan/lan.sh).
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

var file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "devices.json");
var devices = JsonSerializer.Deserialize<List<Device>>(File.ReadAllText(file), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
var lan = new Lan(devices);
lan.Listen(new IPEndPoint(IPAddress.Any, 51165), v2Port: true);
lan.Listen(new IPEndPoint(IPAddress.Any, 51065), v2Port: false);
lan.Listen(new IPEndPoint(IPAddress.IPv6Any, 51165), v2Port: true, multicast: IPAddress.Parse("ff02::1"));
Console.WriteLine($"devices: {string.Join(", ", devices.Select(d => d.Name))} listening on 51165 (v2, IPv4 and ff02::1) and 51065 (v1)");
await Task.Delay(Timeout.Infinite);

public class Tag
{
    public byte Flag { get; set; }
    public string LinkLocal { get; set; }
    public string Global { get; set; }
    public string Gateway { get; set; }
    public string Primary { get; set; }
    public string Secondary { get; set; }
}

public class Device
{
    public byte Op { get; set; }
    public bool V2 { get; set; }
    public string Name { get; set; }
    public string Mac { get; set; }
    public byte Flags { get; set; }
    public string Address { get; set; }
    public string Mask { get; set; }
    public string Gateway { get; set; }
    public ushort HttpPort { get; set; }
    public string Password { get; set; }
    public bool Challenge { get; set; }
    public string PasswordField { get; set; }
    public string Product { get; set; }
    public int[] Cfg { get; set; }
    public Tag Ipv6 { get; set; }
    public Tag Ipv4Dns { get; set; }
    public Tag Ipv6Dns { get; set; }

    /// <summary>The session key of the open login, or null.</summary>
    public byte[] Session;
    public byte[] Nonce;
    public (byte, uint, string)? LastRequest;
    public byte[] LastReply;
}

public class Lan
{
    const int FixedSize = 132;
    readonly List<Device> devices;
    readonly object sync = new();
    byte[] lastSent;

    public Lan(List<Device> devices) { this.devices = devices; }

    public void Listen(IPEndPoint endPoint, bool v2Port, IPAddress multicast = null)
    {
        var client = new UdpClient(endPoint.AddressFamily);
        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        client.Client.Bind(endPoint);
        if (multicast != null)
            client.JoinMulticastGroup(multicast);
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var result = await client.ReceiveAsync();
                try { Handle(client, result.Buffer, result.RemoteEndPoint, v2Port); }
                catch (Exception e) { Console.WriteLine($"dropped a request from {result.RemoteEndPoint}: {e.Message}"); }
            }
        });
    }

    void Handle(UdpClient client, byte[] data, IPEndPoint from, bool v2Port)
    {
        if (data.Length < FixedSize)
            return;
        var tags = Tags(data);
        int? clientPort = tags.TryGetValue(5, out var portTag) ? portTag[3] << 8 | portTag[4] : null;
        var replyTo = new IPEndPoint(from.Address, clientPort ?? 51065);
        byte op = data[0];
        var mac = Mac(data, 28);
        Console.WriteLine($"request op {op} xid {Xid(data)} from {from} for {(op == 0 ? "all" : mac)}{(clientPort != null ? $" (v2, reply port {clientPort})" : " (v1)")}");
        lock (sync)
        {
            if (op == 0)
            {
                foreach (var device in devices)
                {
                    bool v2 = clientPort != null && device.V2;
                    if (v2Port && !v2)
                        continue;
                    Send(client, Discovery(device, data, v2), replyTo, $"{device.Name}: discovery reply{(v2 ? " with tags" : "")}, status {(device.Session != null ? 4 : 0)}");
                }
                return;
            }
            var target = devices.FirstOrDefault(d => d.Mac.Equals(mac, StringComparison.OrdinalIgnoreCase));
            if (target == null)
                return;
            // The app sends each request three times: a repeat gets the same answer again.
            var key = (op, Xid(data), Mac(data, 8));
            if (target.LastRequest == key)
            {
                Send(client, target.LastReply, replyTo, $"{target.Name}: the same answer to a repeated request");
                return;
            }
            target.LastRequest = key;
            switch (op)
            {
                case 3: Auth(client, target, data, tags, replyTo); break;
                case 2: Setup(client, target, data, tags, replyTo); break;
                case 4:
                    target.Session = null;
                    Send(client, Reply(target, data, 0, null), replyTo, $"{target.Name}: unlocked, status 0");
                    break;
            }
            target.LastReply = lastSent;
        }
    }

    void Auth(UdpClient client, Device device, byte[] data, Dictionary<byte, byte[]> tags, IPEndPoint replyTo)
    {
        string name = Encoding.UTF8.GetString(data, 34, 65).TrimEnd('\0');
        var password = data.Skip(99).Take(16).ToArray();
        bool probe = name.Length == 0 && password.All(b => b == 0) && !tags.ContainsKey(6);
        if (probe)
        {
            if (string.IsNullOrEmpty(device.Password))
            {
                Login(client, device, data, replyTo, "no password");
                return;
            }
            byte[] extra = null;
            if (device.Challenge)
            {
                device.Nonce = RandomNumberGenerator.GetBytes(16);
                extra = new byte[19];
                extra[1] = 19;
                extra[2] = 6;
                device.Nonce.CopyTo(extra, 3);
            }
            Send(client, Reply(device, data, 1, null, extra), replyTo, $"{device.Name}: password needed{(device.Challenge ? " (challenge)" : " (legacy)")}, status 1");
            return;
        }
        bool right;
        string how;
        if (tags.TryGetValue(6, out var digest))
        {
            how = "digest";
            var cnonce = Convert.ToHexString(digest, 3, 8).ToLowerInvariant();
            var ha1 = Md5("." + device.Password);
            var expected = Md5(ha1 + "." + Convert.ToHexString(device.Nonce ?? Array.Empty<byte>()).ToLowerInvariant() + "." + cnonce);
            right = device.Nonce != null && expected == Convert.ToHexString(digest, 11, 16).ToLowerInvariant();
        }
        else if (name == device.Name)
        {
            how = "legacy";
            var wanted = new byte[16];
            var bytes = Encoding.ASCII.GetBytes(device.Password);
            Array.Copy(bytes, wanted, Math.Min(16, bytes.Length));
            right = wanted.SequenceEqual(password);
        }
        else
        {
            how = "Base64";
            try { right = Encoding.ASCII.GetString(Convert.FromBase64String(name)) == device.Password; }
            catch (FormatException) { right = false; }
        }
        if (right)
            Login(client, device, data, replyTo, how);
        else
            Send(client, Reply(device, data, 1, null), replyTo, $"{device.Name}: wrong password ({how}), status 1");
    }

    void Login(UdpClient client, Device device, byte[] data, IPEndPoint replyTo, string how)
    {
        device.Session = RandomNumberGenerator.GetBytes(16);
        Send(client, Reply(device, data, 0, device.Session), replyTo, $"{device.Name}: logged in ({how}), status 0");
    }

    void Setup(UdpClient client, Device device, byte[] data, Dictionary<byte, byte[]> tags, IPEndPoint replyTo)
    {
        if (device.Session == null || !device.Session.SequenceEqual(data.Skip(99).Take(16)))
        {
            Send(client, Reply(device, data, 1, null), replyTo, $"{device.Name}: setup refused (no login), status 1");
            return;
        }
        device.Name = Encoding.UTF8.GetString(data, 34, 65).TrimEnd('\0');
        if (device.Flags != 2)
            device.Flags = data[7];
        device.Address = new IPAddress(data[14..18]).ToString();
        device.Mask = new IPAddress(data[18..22]).ToString();
        device.Gateway = new IPAddress(data[22..26]).ToString();
        if (tags.TryGetValue(2, out var v6) && device.Ipv6 != null)
        {
            device.Ipv6.Flag = v6[3];
            device.Ipv6.Global = $"{new IPAddress(v6[21..37])}/{v6[37]}";
            device.Ipv6.Gateway = new IPAddress(v6[38..54]).ToString();
        }
        if (tags.TryGetValue(3, out var dns4) && device.Ipv4Dns != null)
        {
            device.Ipv4Dns.Flag = dns4[3];
            device.Ipv4Dns.Primary = new IPAddress(dns4[4..8]).ToString();
            device.Ipv4Dns.Secondary = new IPAddress(dns4[8..12]).ToString();
        }
        if (tags.TryGetValue(4, out var dns6) && device.Ipv6Dns != null)
        {
            device.Ipv6Dns.Flag = dns6[3];
            device.Ipv6Dns.Primary = new IPAddress(dns6[4..20]).ToString();
            device.Ipv6Dns.Secondary = new IPAddress(dns6[20..36]).ToString();
        }
        device.Session = null;
        Send(client, Reply(device, data, 0, null), replyTo,
            $"{device.Name}: set up: flags {device.Flags}, {device.Address}/{device.Mask} gw {device.Gateway}"
            + (device.Ipv6 != null ? $", IPv6 {device.Ipv6.Flag} {device.Ipv6.Global} gw {device.Ipv6.Gateway}" : "")
            + (device.Ipv4Dns != null ? $", DNS {device.Ipv4Dns.Flag} {device.Ipv4Dns.Primary} {device.Ipv4Dns.Secondary}" : "")
            + (device.Ipv6Dns != null ? $", IPv6 DNS {device.Ipv6Dns.Flag} {device.Ipv6Dns.Primary} {device.Ipv6Dns.Secondary}" : "")
            + ", status 0");
    }

    /// <summary>A discovery reply: the device type as op, the request's xid, an all-zero app MAC.</summary>
    static byte[] Discovery(Device d, byte[] request, bool v2)
    {
        var fixedPart = Fixed(d, d.Op, request, d.Session != null ? (byte)4 : (byte)0, null);
        Array.Clear(fixedPart, 8, 6);
        Convert.FromHexString(d.PasswordField).CopyTo(fixedPart, 99);
        var reply = new List<byte>(fixedPart);
        if (v2)
        {
            var cap = new byte[50];
            cap[1] = 50; cap[2] = 1;
            (d.Cfg ?? new int[5]).Select(c => (byte)c).ToArray().CopyTo(cap, 3);
            Encoding.ASCII.GetBytes(d.Product ?? "").Take(32).ToArray().CopyTo(cap, 8);
            reply.AddRange(cap);
            if (d.Ipv6 != null)
            {
                var t = new byte[54];
                t[1] = 54; t[2] = 2; t[3] = d.Ipv6.Flag;
                Address(d.Ipv6.LinkLocal, t, 4, 20);
                Address(d.Ipv6.Global, t, 21, 37);
                Address(d.Ipv6.Gateway, t, 38, -1);
                reply.AddRange(t);
            }
            if (d.Ipv4Dns != null)
            {
                var t = new byte[12];
                t[1] = 12; t[2] = 3; t[3] = d.Ipv4Dns.Flag;
                Address(d.Ipv4Dns.Primary, t, 4, -1);
                Address(d.Ipv4Dns.Secondary, t, 8, -1);
                reply.AddRange(t);
            }
            if (d.Ipv6Dns != null)
            {
                var t = new byte[36];
                t[1] = 36; t[2] = 4; t[3] = d.Ipv6Dns.Flag;
                Address(d.Ipv6Dns.Primary, t, 4, -1);
                Address(d.Ipv6Dns.Secondary, t, 20, -1);
                reply.AddRange(t);
            }
        }
        return reply.ToArray();
    }

    /// <summary>A reply to setup, authentication or unlock: the request's op, xid and app MAC.</summary>
    static byte[] Reply(Device d, byte[] request, byte status, byte[] passwordField, byte[] extra = null)
    {
        var fixedPart = Fixed(d, request[0], request, status, passwordField);
        return extra == null ? fixedPart : fixedPart.Concat(extra).ToArray();
    }

    static byte[] Fixed(Device d, byte op, byte[] request, byte status, byte[] passwordField)
    {
        var b = new byte[FixedSize];
        b[0] = op;
        Array.Copy(request, 1, b, 1, 4);
        b[5] = status;
        b[7] = d.Flags;
        Array.Copy(request, 8, b, 8, 6);
        IPAddress.Parse(d.Address).GetAddressBytes().CopyTo(b, 14);
        IPAddress.Parse(d.Mask).GetAddressBytes().CopyTo(b, 18);
        IPAddress.Parse(d.Gateway).GetAddressBytes().CopyTo(b, 22);
        b[26] = (byte)(d.HttpPort >> 8); b[27] = (byte)d.HttpPort;
        Convert.FromHexString(d.Mac.Replace(":", "")).CopyTo(b, 28);
        Encoding.UTF8.GetBytes(d.Name).Take(65).ToArray().CopyTo(b, 34);
        passwordField?.CopyTo(b, 99);
        Encoding.ASCII.GetBytes("DRALENO").CopyTo(b, 115);
        return b;
    }

    static void Address(string text, byte[] into, int at, int prefixAt)
    {
        var parts = (text ?? "::").Split('/');
        IPAddress.Parse(parts[0]).GetAddressBytes().CopyTo(into, at);
        if (prefixAt >= 0 && parts.Length > 1)
            into[prefixAt] = byte.Parse(parts[1]);
    }

    static Dictionary<byte, byte[]> Tags(byte[] data)
    {
        var tags = new Dictionary<byte, byte[]>();
        for (int i = FixedSize; i + 3 <= data.Length;)
        {
            int length = data[i] << 8 | data[i + 1];
            if (length < 3 || i + length > data.Length)
                break;
            tags[data[i + 2]] = data[i..(i + length)];
            i += length;
        }
        return tags;
    }

    void Send(UdpClient client, byte[] reply, IPEndPoint to, string what)
    {
        lastSent = reply;
        client.Send(reply, reply.Length, to);
        Console.WriteLine($"  -> {to}: {what}");
    }

    static string Mac(byte[] data, int at) => string.Join(":", data.Skip(at).Take(6).Select(b => b.ToString("x2")));
    static uint Xid(byte[] data) => (uint)(data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4]);
    static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
}
