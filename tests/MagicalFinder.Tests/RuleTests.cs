// The rules that the jobs rest on: the input checks and their messages, the protocol mappings,
// the reply parser, the list's update rule, the details' wording, and the settings' mapping.
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MagicalFinder.Lib;
using MagicalFinder.Shared;
using Xunit;
using R = MagicalFinder.Resources.AppResources;

namespace MagicalFinder.Tests;

/// <summary>
/// Checks the app's rules one at a time by calling page and helper members directly, many private
/// ones by reflection. It shares the running app of the "phone" collection, whose device log and
/// pages some checks need.
/// </summary>
[Collection("phone")]
public class RuleTests
{
    readonly PhoneFixture phone;
    public RuleTests(PhoneFixture phone) { this.phone = phone; }

    /// <summary>
    /// Finds the member by name among public and non-public instance methods. A missing name gives
    /// a null method and so a NullReferenceException; an overloaded name throws an ambiguous-match
    /// exception.
    /// </summary>
    static object Call(object target, string method, params object[] args)
        => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    /// <summary>Calls a page's check that reports through a ref message; returns (result, message).</summary>
    static (object, string) Check(object page, string method, params object[] args)
    {
        // One extra null slot is appended for the check's trailing ref message. Reflection writes
        // a ref argument's final value back into the args array, which is why the message is read
        // from all[^1] after the call.
        var all = args.Append(null).ToArray();
        var result = Call(page, method, all);
        return (result, (string)all[^1]);
    }

    /// <summary>
    /// Builds device data shaped like the NAS on the LAN, with op, name and flags overridable.
    /// Tests change further fields on the returned value before use.
    /// </summary>
    static MagicalFinder.APFPStruct Data(byte op = 21, string name = "NAS01@WORKGROUP", ushort flags = 1)
        => new()
        {
            apfp_op = op, apfp_dev_name = name, apfp_flags = flags, apfp_mac = "02:00:5e:00:00:21",
            apfp_dev_addr = "198.51.100.21", apfp_dev_mask = "255.255.255.0", apfp_dev_gw = "198.51.100.1",
            apfp_ipv4_cfg = 1, apfp_ipv4_dns_cfg = 2, apfp_ipv4_dns_set_flag = 2, apfp_ipv4_dns_on = true,
            apfp_ipv4_dns_primary_dns_addr = "198.51.100.53", apfp_ipv4_dns_secondary_dns_addr = "0.0.0.0",
            apfp_ipv6_cfg = 5, apfp_ipv6_set_flag = 1, apfp_ipv6_on = true, apfp_ipv6_link_local_addr = "fe80::21/64",
            apfp_ipv6_global_addr = "fd00::21/64", apfp_ipv6_gateway_addr = "fd00::1",
            apfp_ipv6_dns_cfg = 2, apfp_ipv6_dns_set_flag = 1, apfp_ipv6_dns_on = true,
            apfp_ipv6_dns_primary_dns_addr = "fd00::53", apfp_ipv6_dns_secondary_dns_addr = "::",
            apfp_password = "00000000000000000000000000000000",
        };

    /// <summary>
    /// The v2 flag selects one of two port sets: a v2 device gets two different ports, a v1 device
    /// the same port twice.
    /// </summary>
    static FindDeviceInfo Device(MagicalFinder.APFPStruct data, bool v2 = true)
        => new("198.51.100.10", "", false, v2, v2 ? (ushort)51165 : (ushort)51065, v2 ? (ushort)51170 : (ushort)51065, data);

    /// <summary>
    /// The page is constructed inside phone.App.Ui.Run, as are the other calls below that touch a
    /// page or its view model.
    /// </summary>
    IPSettingPage SettingsPage(FindDeviceInfo device, string password = "")
        => phone.App.Ui.Run(() => new IPSettingPage(device, password));

    /// <summary>
    /// Reads the page's private m_ViewData field; if that field is renamed, GetField returns null
    /// and this throws.
    /// </summary>
    static IPSettingPage.ViewModel View(IPSettingPage page)
        => (IPSettingPage.ViewModel)typeof(IPSettingPage).GetField("m_ViewData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

    [Fact]
    public void EachCheckCodeGivesItsOwnMessage()
    {
        var page = SettingsPage(Device(Data()));
        var util = new CommonUtility();
        // The page turns CheckDeviceName's code into text, and the second argument marks a WSS.
        // Fifteen letters are already too long for other devices and sixteen for a WSS, and each
        // limit has its own message.
        Assert.Equal(R.DeviceNameHeaderInvalidCharMessage, Call(page, "ConvertDeviceNameErrorCodeToString", util.CheckDeviceName("-NAS", false), false));
        Assert.Equal(R.DeviceNameInvalidCharMessage, Call(page, "ConvertDeviceNameErrorCodeToString", util.CheckDeviceName("NA_S", false), false));
        Assert.Equal(R.DeviceNameCharLengthOverMessage, Call(page, "ConvertDeviceNameErrorCodeToString", util.CheckDeviceName("ABCDEFGHIJKLMNO", false), false));
        Assert.Equal(R.DeviceNameWSSCharLengthOverMessage, Call(page, "ConvertDeviceNameErrorCodeToString", util.CheckDeviceName("ABCDEFGHIJKLMNOP", true), true));

        // The workgroup check follows the same pattern: a leading hyphen, a character such as "*",
        // and sixteen characters each give a different message.
        Assert.Equal(R.WorkGroupHeaderInvalidCharMessage, Check(page, "CheckWorkGroup", "-WG", false).Item2);
        Assert.Equal(R.WorkGroupInvalidCharMessage, Check(page, "CheckWorkGroup", "W*G", false).Item2);
        Assert.Equal(R.WorkGroupCharLengthOverMessage, Check(page, "CheckWorkGroup", "WORKGROUPWORKGRO", false).Item2);

        var mine = new List<string> { "198.51.100.10" };
        string Address(string ip, string gw) => Check(page, "CheckIPAddress", ip, mine, "255.255.255.0", gw).Item2;
        Assert.Equal(R.IPv4AddressInputFailedMessage, Address("198.51.100", "198.51.100.1"));
        Assert.Equal(R.IPv4AddressInvalidAddressMessage, Address("0.0.0.0", "198.51.100.1"));
        Assert.Equal(R.IPv4AddressSameSendAddressMessage, Address("198.51.100.10", "198.51.100.1"));
        // With a /24 mask, .0 is the network address and .255 the broadcast address, and the
        // gateway .1 may not be reused either.
        Assert.Equal(R.IPv4AddressSameGatewayMessage, Address("198.51.100.1", "198.51.100.1"));
        Assert.Equal(R.IPv4AddressSameNetworkAddressMessage, Address("198.51.100.0", "198.51.100.1"));
        Assert.Equal(R.IPv4AddressSameBroadcastAddressMessage, Address("198.51.100.255", "198.51.100.1"));
        Assert.Equal(R.IPv4AddressDifferentGatewayNetworkMessage, Address("198.51.100.20", "192.0.2.1"));
        Assert.Equal("", Address("198.51.100.20", "198.51.100.1"));

        Assert.Equal(R.IPv4SubnetMaskInputFailedMessage, Check(page, "CheckSubnetMask", "255.255.0").Item2);
        Assert.Equal(R.IPv4SubnetMaskInvalidAddressMessage, Check(page, "CheckSubnetMask", "255.0.255.0").Item2);
        Assert.Equal(R.IPv4DefaultGatewaySameNetworkAddressMessage, Check(page, "CheckDefaultGateway", "198.51.100.0", "255.255.255.0").Item2);
        Assert.Equal(R.IPv4DefaultGatewaySameBroadcastAddressMessage, Check(page, "CheckDefaultGateway", "198.51.100.255", "255.255.255.0").Item2);
        // An unparsable mask reaches the gateway check as an internal error rather than an input
        // message.
        Assert.Equal(R.InternalErrorOccurredMessage, Check(page, "CheckDefaultGateway", "198.51.100.1", "mask").Item2);
        Assert.Equal(R.IPv4PrimaryDNSInvalidAddressMessage, Check(page, "CheckDNS", "0.0.0.0", "255.255.255.0", true).Item2);
        Assert.Equal("", Check(page, "CheckDNS", "0.0.0.0", "255.255.255.0", false).Item2);
        Assert.Equal(R.IPv4SecondaryDNSSameBroadcastAddressMessage, Check(page, "CheckDNS", "198.51.100.255", "255.255.255.0", false).Item2);

        // The IPv6 address check takes the phone's addresses, the gateway and the DNS list.
        // fd00::5, equal to the first DNS entry, gives the same-DNS message.
        Assert.Equal(R.IPv6AddressInvalidAddressMessage, Check(page, "CheckIPv6Address", "2001:db8::5", new List<string>(), "", new List<string> { "", "" }).Item2);
        Assert.Equal(R.IPv6AddressSameDNSMessage, Check(page, "CheckIPv6Address", "fd00::5", new List<string>(), "fd00::1", new List<string> { "fd00::5", "" }).Item2);
        // A prefix of 129 exceeds IPv6's 128 bits. ff02::1 is a multicast address and fe80::1 a
        // link-local one, and each is refused in its role.
        Assert.Equal(R.IPv6AddressPrefixInvalidPrefixMessage, Check(page, "CheckIPv6AddressPrefix", "129").Item2);
        Assert.Equal(R.IPv6DefaultGatewayInvalidAddressMessage, Check(page, "CheckIPv6DefaultGateway", "ff02::1").Item2);
        Assert.Equal(R.IPv6PrimaryDNSInvalidAddressMessage, Check(page, "CheckIPv6DNS", "fe80::1", true).Item2);
    }

    [Fact]
    public void InputCheckSaysNoChangeFirstAndKeepsTheGatewayWarning()
    {
        // Unchanged settings are rejected as such, even with a name that would fail its check.
        var page = SettingsPage(Device(Data(name: "-NAS@WORKGROUP")));
        // With only the message slot as argument, the whole input is checked against the device
        // data the page was built from.
        var (ok, message) = Check(page, "CheckInputParameters");
        Assert.False((bool)ok);
        Assert.Equal(R.NetworkSettingNoChangeMessage, message);

        // The name is checked before the addresses.
        View(page).IPv4Address = "0.0.0.0";
        (ok, message) = Check(page, "CheckInputParameters");
        Assert.Equal(R.DeviceNameHeaderInvalidCharMessage, message);

        // A gateway in another subnet is a warning: the change still goes, with its message.
        page = SettingsPage(Device(Data()));
        View(page).IPv4DefaultGateway = "192.0.2.1";
        (ok, message) = Check(page, "CheckInputParameters");
        // A true result with a non-empty message marks a warning: the caller still sends the
        // change and shows the text.
        Assert.True((bool)ok);
        Assert.Equal(R.IPv4AddressDifferentGatewayNetworkMessage, message);
    }

    [Fact]
    public void TheSettingsPageLocksAndUnlocksItsFields()
    {
        // Flags 0 is the DHCP-on state: the address and gateway fields are locked, and the DNS
        // picker is open.
        var page = SettingsPage(Device(Data(flags: 0)));
        var view = View(page);
        Assert.False(view.IPv4AddressEnable);
        Assert.False(view.IPv4DefaultGatewayEnable);
        Assert.True(view.IPv4DNSEnable);
        // The toggle handler is invoked as the switch would call it, with the switch now off. The
        // DNS picker is locked and reset to index 0, fixed.
        phone.App.Ui.Run(() => Call(page, "IPv4Switch_Toggled", null, new ToggledEventArgs(false)));
        Assert.True(view.IPv4AddressEnable);
        Assert.True(view.IPv4DefaultGatewayEnable);
        Assert.False(view.IPv4DNSEnable);
        Assert.Equal(0, view.IPv4DNSIndex);

        // Choosing IPv6 index 0 locks the IPv6 address fields, and resets and locks the IPv6 DNS
        // picker too.
        view.IPv6AddressIndex = 0;
        phone.App.Ui.Run(() => Call(page, "IPv6Picker_SelectedIndexChanged", null, EventArgs.Empty));
        Assert.False(view.IPv6AddressEnable);
        Assert.Equal(0, view.IPv6DNSIndex);
        Assert.False(view.IPv6DNSEnable);
    }

    [Fact]
    public void APFPUtilityMapsOpCodesAndSettings()
    {
        var u = new APFPUtility();
        // Each op code maps to its list icon; an unknown op, here 0, gets an empty file name.
        Assert.Equal("storage.png", u.ConvertOpCodeToImageFile(21));
        Assert.Equal("accesspoint.png", u.ConvertOpCodeToImageFile(17));
        Assert.Equal("ipcam.png", u.ConvertOpCodeToImageFile(29));
        Assert.Equal("wired_dev.png", u.ConvertOpCodeToImageFile(26));
        Assert.Equal("", u.ConvertOpCodeToImageFile(0));
        Assert.True(u.IsBusyAuthStatus(4));
        Assert.False(u.IsSuccessAuthStatus(1));
        // Ops 28 and 7 use encoded authentication even with false; op 21 only when the second
        // argument is true.
        Assert.True(u.CheckEncodeAuthentication(28, false));
        Assert.True(u.CheckEncodeAuthentication(7, false));
        Assert.False(u.CheckEncodeAuthentication(21, false));
        Assert.True(u.CheckEncodeAuthentication(21, true));
        // The IPv6 picker index depends on cfg, set flag and op. cfg 5 with set flag 3 gives 2 for
        // op 28 but 3 for op 21, and set flag 0xff gives 0.
        Assert.Equal(2, u.GetIPv6AddressIndex(4, 3, 21));
        Assert.Equal(2, u.GetIPv6AddressIndex(5, 3, 28));
        Assert.Equal(3, u.GetIPv6AddressIndex(5, 3, 21));
        Assert.Equal(0, u.GetIPv6AddressIndex(5, 0xff, 21));
        // The first argument decides the DNS index: GetIPv4DNSIndex gives 1 for 2 and 0 for 1, and
        // the IPv6 form gives 2 or 0 the same way.
        Assert.Equal(1, u.GetIPv4DNSIndex(2, 1));
        Assert.Equal(0, u.GetIPv4DNSIndex(1, 1));
        Assert.Equal(2, u.GetIPv6DNSIndex(2, 2));
        Assert.Equal(0, u.GetIPv6DNSIndex(1, 2));
        Assert.True(u.GetIPv4Visible(false, 0));
        Assert.False(u.GetIPv6Visible(false, 5));
    }

    [Fact]
    public void PasswordsAndNamesAreReadAsTheDeviceWritesThem()
    {
        var pw = new APPassword();
        // Encode and Decode round-trip the password through Base64, the form the WSS login uses.
        Assert.Equal("d3NzLXBhc3M=", pw.Encode("wss-pass"));
        Assert.Equal("wss-pass", pw.Decode("d3NzLXBhc3M="));

        var wg = Device(Data(name: "NAS01@WORKGROUP"));
        // The name splits at "@" into name and workgroup with APFP_WorkGroup true, and at "?" with
        // false for domain mode. With no separator the workgroup is empty, null and hidden.
        Assert.Equal(("NAS01", "WORKGROUP", (bool?)true), (wg.APFP_DeviceName, wg.APFP_DeviceWorkGroup, wg.APFP_WorkGroup));
        var domain = Device(Data(name: "LANDISK01?DOMAIN"));
        Assert.Equal(("LANDISK01", "DOMAIN", (bool?)false), (domain.APFP_DeviceName, domain.APFP_DeviceWorkGroup, domain.APFP_WorkGroup));
        var plain = Device(Data(name: "ROUTER01"));
        Assert.Equal(("ROUTER01", "", (bool?)null), (plain.APFP_DeviceName, plain.APFP_DeviceWorkGroup, plain.APFP_WorkGroup));
        Assert.False(plain.APFP_WorkGroupVisiblity);
        // APFP_MACAddress returns apfp_mac unchanged.
        Assert.Equal(plain.apfp_mac, plain.APFP_MACAddress);
    }

    /// <summary>
    /// Builds one reply: a 132-byte fixed part followed by the given tags in order. The parse test
    /// expects from it xid 7, flags 1, the NAS's address, port 80, MAC and name, and a password
    /// field starting AB.
    /// </summary>
    static byte[] Reply(byte op, bool fromApp, params byte[][] tags)
    {
        var b = new byte[132];
        b[0] = op; b[4] = 7; b[7] = 1;
        // Only replies marked fromApp carry a non-zero app MAC byte, read back as
        // 00:00:00:00:00:09.
        if (fromApp) b[13] = 9;
        new byte[] { 198, 51, 100, 21, 255, 255, 255, 0, 198, 51, 100, 1, 0, 80, 2, 0, 0x5e, 0, 0, 0x21 }.CopyTo(b, 14);
        Encoding.UTF8.GetBytes("NAS01@WORKGROUP").CopyTo(b, 34);
        b[99] = 0xAB;
        return tags.Aggregate(b.AsEnumerable(), (all, t) => all.Concat(t)).ToArray();
    }

    static byte[] Tag(byte type, int length, Action<byte[]> fill)
    {
        var t = new byte[length];
        // The first two bytes hold the whole tag's length, high byte first, and the third holds
        // its type; a 50-byte tag starts 0x00, 0x32. fill writes the body from byte 3 on.
        t[0] = (byte)(length >> 8); t[1] = (byte)length; t[2] = type;
        fill(t);
        return t;
    }

    [Fact]
    public void ReceivePacketParsesEachTagAndDropsATruncatedOne()
    {
        // One parser receives a discovery reply with four tags, then a reply of op 3 carrying only
        // a nonce tag; each lands in its own list.
        var rp = new Lib.ReceivePacket();
        var capability = Tag(1, 50, t => { t[3] = 1; t[5] = 5; Encoding.ASCII.GetBytes("NAS-STANDIN").CopyTo(t, 8); t[43] = 2; });
        var ipv6 = Tag(2, 54, t => { t[3] = 1; IPAddress.Parse("fe80::21").GetAddressBytes().CopyTo(t, 4); t[20] = 64; IPAddress.Parse("fd00::21").GetAddressBytes().CopyTo(t, 21); t[37] = 64; IPAddress.Parse("fd00::1").GetAddressBytes().CopyTo(t, 38); });
        var dns4 = Tag(3, 12, t => { t[3] = 2; new byte[] { 198, 51, 100, 53 }.CopyTo(t, 4); });
        var dns6 = Tag(4, 36, t => { t[3] = 1; IPAddress.Parse("fd00::53").GetAddressBytes().CopyTo(t, 4); });
        var nonce = Tag(6, 19, t => t[3] = 0x0f);
        Call(rp, "SetAPFPStructList", Reply(21, false, capability, ipv6, dns4, dns6));
        Call(rp, "SetAPFPStructList", Reply(3, true, nonce));

        // getAPFPStructList(true) returns the discovery entries and false the other list; each
        // must hold exactly one entry.
        var discovery = Assert.Single(rp.getAPFPStructList(true));
        Assert.Equal((21, 7u, (ushort)1, "198.51.100.21", (ushort)80, "02:00:5e:00:00:21", "NAS01@WORKGROUP", "AB000000000000000000000000000000"),
            (discovery.apfp_op, discovery.apfp_xid, discovery.apfp_flags, discovery.apfp_dev_addr, discovery.apfp_httppt, discovery.apfp_mac, discovery.apfp_dev_name, discovery.apfp_password));
        // These values come from the capability tag: product name from byte 8, IPv6 cfg from byte
        // 5, minor firmware version from byte 43.
        Assert.Equal(("NAS-STANDIN", (byte)5, (ushort)2), (discovery.apfp_product_name, discovery.apfp_ipv6_cfg, discovery.apfp_fw_minor_ver));
        Assert.Equal(("fe80::21/64", "fd00::21/64", "fd00::1", true), (discovery.apfp_ipv6_link_local_addr, discovery.apfp_ipv6_global_addr, discovery.apfp_ipv6_gateway_addr, discovery.apfp_ipv6_on));
        Assert.Equal(((byte)2, "198.51.100.53", "0.0.0.0"), (discovery.apfp_ipv4_dns_set_flag, discovery.apfp_ipv4_dns_primary_dns_addr, discovery.apfp_ipv4_dns_secondary_dns_addr));
        Assert.Equal(("fd00::53", true), (discovery.apfp_ipv6_dns_primary_dns_addr, discovery.apfp_ipv6_dns_on));
        var auth = Assert.Single(rp.getAPFPStructList(false));
        Assert.Equal(("00:00:00:00:00:09", "0f000000000000000000000000000000"), (auth.apfp_app_mac, auth.apfp_digestauth_nonce));
        // A second read of the same list returns null, so reading takes the entries out.
        Assert.Null(rp.getAPFPStructList(false));

        // A tag that runs past the end fails the parse (the receive loop drops the packet).
        Assert.ThrowsAny<Exception>(() => Call(rp, "SetAPFPStructList", Reply(21, false, capability.Take(30).ToArray())));
        // The 30-byte tail still claims 50 bytes, so the parse throws (reflection wraps the
        // exception, hence ThrowsAny) and no entry is stored.
        Assert.Null(rp.getAPFPStructList(true));
    }

    [Fact]
    public void TheListReplacesAV1AnswerByTheV2OneAndLeavesBusyDevicesOut()
    {
        phone.BackToList();
        // The main page is taken from CurrentPage, so BackToList must have made it current first.
        var main = phone.App.Ui.Run(() => (MainPage)phone.App.CurrentPage);
        var v1 = Data(op: 17, name: "R9"); v1.apfp_mac = "02:00:5e:00:99:01";
        var v2 = Data(op: 17, name: "R9"); v2.apfp_mac = v1.apfp_mac;
        var busy = Data(op: 21); busy.apfp_mac = "02:00:5e:00:99:02"; busy.apfp_authstatus = 4;
        // UpdateFindDeviceList returns true for a new row, false when a row was replaced, and null
        // when the list is left unchanged.
        bool? Update(FindDeviceInfo d) => phone.App.Ui.Run(() => (bool?)Call(main, "UpdateFindDeviceList", d));
        // Auth status 4 is busy, so this device is not listed.
        Assert.Null(Update(Device(busy)));
        Assert.True(Update(Device(v1, v2: false)));
        // For the same MAC, the v2 answer replaces the v1 row. Repeating it, or a later v1 answer
        // for that MAC, changes nothing.
        Assert.False(Update(Device(v2)));
        Assert.Null(Update(Device(v2)));
        Assert.Null(Update(Device(v1, v2: false)));
    }

    [Fact]
    public void TheDetailsWordEachValue()
    {
        // GetUninitializedObject builds the page without running its constructor. The conversion
        // methods called below must not rely on any field the constructor sets.
        var page = (DeviceInformationPage)RuntimeHelpers.GetUninitializedObject(typeof(DeviceInformationPage));
        Assert.Equal(R.AuthStatusPasswordWrongMessage, page.ConvertAuthStatusString(1));
        Assert.Equal(R.AuthStatusUserLoginMessage, page.ConvertAuthStatusString(3));
        Assert.Equal(R.AuthStatusDeviceNotFoundMessage, page.ConvertAuthStatusString(255));
        Assert.Equal(R.DHCPOFFText, page.ConvertFlagsString(1));
        Assert.Equal(R.DHCPDisableText, page.ConvertFlagsString(2));
        Assert.Equal("", page.ConvertFlagsString(3));
        // The bool changes only set flags 2 and 3, both to AutoIP text when true; 255 reads as
        // disabled either way.
        Assert.Equal(R.DHCPv6StatelessAutoIPText, page.ConvertIPv6SetFlagString(2, false));
        Assert.Equal(R.DHCPv6AutoIPText, page.ConvertIPv6SetFlagString(2, true));
        Assert.Equal(R.DHCPv6ONText, page.ConvertIPv6SetFlagString(3, false));
        Assert.Equal(R.DHCPv6AutoIPText, page.ConvertIPv6SetFlagString(3, true));
        Assert.Equal(R.DHCPv6DisableText, page.ConvertIPv6SetFlagString(255, true));
        Assert.Equal(R.DNSDHCPText, page.ConvertIPv4DNSSetFlagString(1));
        Assert.Equal(R.DNSFixedSettingText, page.ConvertIPv4DNSSetFlagString(2));
        Assert.Equal(R.DNSFixedSettingText, page.ConvertIPv6DNSSetFlagString(1, 1));
        Assert.Equal(R.DNSDHCPText, page.ConvertIPv6DNSSetFlagString(2, 1));
        // The IPv6 DNS wording needs both arguments: set flag 2 reads as DHCP with a second
        // argument of 1 and as no setting with 0.
        Assert.Equal(R.DNSNoSettingText, page.ConvertIPv6DNSSetFlagString(2, 0));
    }

    [Fact]
    public void TheSettingsGoToTheDeviceAsItExpectsThem()
    {
        phone.BackToList();
        // Only log text written after this offset is searched, so lines from earlier tests cannot
        // match.
        var log = phone.DevicesLog.Length;
        string Send(Action<MagicalFinder.APFPStruct> device, Action<IPSettingPage.ViewModel> change)
        {
            var data = Data(flags: 0);
            device(data);
            var nas = Device(data);
            // A real login against the NAS yields the session password the settings page must send
            // with the change.
            var login = CommunicationHelper.PasswordCheck(nas, "nas-pass", false).GetAwaiter().GetResult();
            Assert.Equal(0, login.AuthStatus);
            var page = SettingsPage(nas, login.Password);
            phone.App.Ui.Run(() => change(View(page)));
            // The returned task is waited on after phone.App.Ui.Run returns, blocking the test
            // thread until the device answers.
            var result = phone.App.Ui.Run(() => (Task<CommunicationHelper.NetworkSetupResult>)Call(page, "NetworkParametersChange")).GetAwaiter().GetResult();
            Assert.True(result.SetupSuccess);
            var lines = phone.DevicesLog.Substring(log).Split('\n').Where(l => l.Contains("set up:")).ToList();
            // The newest "set up:" line is the one this send produced; if there is none, this
            // indexing throws.
            return lines[^1];
        }

        // cfg 4: the third item (DHCPv6 on) is type 3; IPv4 DNS from DHCP (index 1) is 1.
        var sent = Send(d => d.apfp_ipv6_cfg = 4, v => { v.IPv6AddressIndex = 2; v.IPv4DNSIndex = 1; v.DeviceName = "NAS02"; });
        // The name typed as NAS02 is sent with the workgroup kept.
        Assert.Contains("NAS02@WORKGROUP: set up: flags 0, ", sent);
        Assert.Contains(", IPv6 3 ", sent);
        Assert.Contains(", DNS 1 ", sent);
        // cfg 5 with set flag 4: the third item (automatic) is type 4; DHCP off is sent as 1,
        // and it forces the IPv4 DNS to fixed (index 0), sent as 2.
        sent = Send(d => { d.apfp_ipv6_cfg = 5; d.apfp_ipv6_set_flag = 4; }, v => { v.IPv6AddressIndex = 2; v.IPv4DNSIndex = 1; v.IPv4DHCP = false; });
        // Turning DHCP off sends flags 1.
        Assert.Contains("NAS01@WORKGROUP: set up: flags 1, ", sent);
        Assert.Contains(", IPv6 4 ", sent);
        Assert.Contains(", DNS 2 ", sent);
        // An auto-IPv6-only device (op 28) with set flag 3 also shows AutoIP third, sent as 4.
        sent = Send(d => { d.apfp_op = 28; d.apfp_ipv6_cfg = 5; d.apfp_ipv6_set_flag = 3; }, v => v.IPv6AddressIndex = 2);
        Assert.Contains(", IPv6 4 ", sent);
        // Without the login's session key the device refuses, and the page gets its status.
        var refused = SettingsPage(Device(Data(flags: 0)), "0123456789ABCDEF0123456789ABCDEF");
        var answer = phone.App.Ui.Run(() => (Task<CommunicationHelper.NetworkSetupResult>)Call(refused, "NetworkParametersChange")).GetAwaiter().GetResult();
        // The device answers, so SetupSuccess is true. The refusal is carried by AuthStatus 1,
        // which the details page words as a wrong password.
        Assert.Equal((true, (byte)1), (answer.SetupSuccess, answer.AuthStatus));
        Assert.Contains("setup refused", phone.DevicesLog.Substring(log));
        // Back as the data file has it: DHCP on, static IPv6.
        sent = Send(d => { }, v => v.IPv6AddressIndex = 1);
        // Index 1 is the static IPv6 item, sent as type 1 with the NAS's fd00::21/64, and flags 0
        // puts DHCP back on.
        Assert.Contains("flags 0, 198.51.100.21/255.255.255.0 gw 198.51.100.1, IPv6 1 fd00::21/64", sent);
    }
}
