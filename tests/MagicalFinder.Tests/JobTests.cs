// One test a job, through the app's own pages on the stand-in host and LAN.
using System.Diagnostics;
using Xunit;

namespace MagicalFinder.Tests;

/// <summary>
/// Shares one PhoneFixture, and so one running app, with RuleTests through the "phone" collection.
/// xUnit runs a collection's tests one at a time. Each test first steers the app to a known page
/// (BackToList, OpenDevice, Login) instead of relying on where the previous test left it.
/// </summary>
[Collection("phone")]
public class JobTests
{
    readonly PhoneFixture phone;
    public JobTests(PhoneFixture phone) { this.phone = phone; }

    /// <summary>Runs the README's start command's host as its own process, fed the given commands.</summary>
    static string RunHost(string home, string commands, string netns = null)
    {
        // The host assembly is looked up next to the test assembly in the build output. RunHost
        // starts a second app process, apart from the one the fixture drives.
        var host = Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll");
        // With a namespace name the host runs under "ip netns exec", so it sees only that
        // namespace's interfaces.
        var start = netns == null
            ? new ProcessStartInfo("dotnet", $"\"{host}\"")
            : new ProcessStartInfo("ip", $"netns exec {netns} dotnet \"{host}\"");
        // Output is read by a task started before any command is written. That way the child never
        // stalls on a full output pipe while commands are still being fed in.
        start.RedirectStandardInput = start.RedirectStandardOutput = true;
        // The home folder holds what the app saves between runs. Two runs on the same folder see
        // each other's saved state, which the first test depends on.
        start.Environment["PHONE_HOME"] = home;
        using var process = Process.Start(start);
        var output = process.StandardOutput.ReadToEndAsync();
        // A "sleep N" line pauses the test N milliseconds (for example, "sleep 2000" waits two
        // seconds for the first page). Every other line goes to the host as one command.
        foreach (var line in commands.Split('\n'))
        {
            if (line.StartsWith("sleep "))
                Thread.Sleep(int.Parse(line.Substring(6)));
            else
                process.StandardInput.WriteLine(line);
        }
        // Closing standard input ends the command stream after "quit". The host then gets up to 60
        // seconds to exit, and the test fails instead of hanging if it does not.
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(60000));
        // The output task completes only when the host closes its output, so Result holds the
        // whole transcript.
        return output.Result;
    }

    [Fact]
    public void FirstStartShowsTheAgreementThenALaterStartGoesToTheList()
    {
        // FirstScreen was captured by the fixture on its first start, before the alert was
        // answered.
        Assert.Contains("[UserAgreementPage]", phone.FirstScreen);
        Assert.Contains("[alert] Licence update", phone.FirstScreen);
        Assert.Contains("Software licence agreement", phone.FirstScreen);

        // A new, empty home makes this run a first start again, with the agreement shown.
        var home = Directory.CreateTempSubdirectory("phone-").FullName;
        // The commands answer the alert, tap the privacy policy span in the text, tick the
        // agreement check box and accept, then wait a second and print the screen.
        var first = RunHost(home, "sleep 2000\nanswer OK\nspan privacy policy\ncheck CheckBoxAgreement\ntap Agree\nsleep 1000\nshow\nquit");
        Assert.Contains("[UserAgreementPage]", first);
        Assert.Contains("[browser] http://www.draleno.jp/privacy/", first);
        Assert.Contains("[analytics] collection off", first);
        // The second run reuses the same home, so it passes only if the first run's acceptance was
        // saved there.
        var later = RunHost(home, "sleep 2000\nshow\nquit");
        Assert.DoesNotContain("UserAgreementPage", later);
        Assert.Contains("Network devices [MainPage]", later);
    }

    [Fact]
    public void TheSearchListsEveryDeviceOnTheLan()
    {
        // Tapping Update needs the list page, whatever page an earlier test left open.
        phone.BackToList();
        phone.Do("tap Update");
        // Waits (40 seconds by default) until all four MACs are on screen, so the rows asserted
        // below have been listed.
        var text = phone.Wait(s => new[] { Lan.Nas, Lan.Router, Lan.Wss, Lan.Landisk }.All(s.Contains));
        Assert.Contains("(NAS-STANDIN) | WORKGROUP", text);
        Assert.Contains("LANDISK01 | DOMAIN", text);
        Assert.Contains("IPv4 : 192.0.2.1", text);
        Assert.Contains("IPv6 : fd00::", text);
        Assert.Contains("Searching for devices...", text);
    }

    [Fact]
    public void WithoutANetworkTheSearchSaysNotConnected()
    {
        var home = Directory.CreateTempSubdirectory("phone-").FullName;
        // A namespace of its own with only a loopback interface gives the host no network to
        // search.
        var ns = "mf-alone-test";
        Ip($"netns add {ns}");
        try
        {
            // Loopback is brought up so local sockets still work; there is still no other
            // interface.
            Ip($"-n {ns} link set lo up");
            // A fresh home means the agreement comes first. The three-second pause gives the
            // search time to report before the screen is shown.
            var output = RunHost(home, "sleep 2000\nanswer OK\ntap Agree\nsleep 3000\nshow\nquit", ns);
            Assert.Contains("not connected to a network", output);
        }
        finally
        {
            // Deleted in finally so the name is free again even when the assert fails.
            Ip($"netns del {ns}");
        }
    }

    [Fact]
    public void TheDetailsShowEachDevicesOwnValues()
    {
        // OpenDevice runs a new search before opening the row, so the details reflect the device's
        // current values.
        phone.OpenDevice(Lan.Nas);
        var nas = phone.Screen.Text;
        Assert.Contains("NAS-STANDIN", nas);
        Assert.Contains("fe80::21/64", nas);
        Assert.Contains("fd00::53", nas);
        Assert.Contains("Static", nas);

        phone.OpenDevice(Lan.Router);
        var router = phone.Screen.Text;
        Assert.Contains("ROUTER01", router);
        Assert.Contains("DHCP off", router);
        // The router's page must leave out the IPv6 link-local and DNS rows that the NAS page
        // shows.
        Assert.DoesNotContain("Link-local address", router);
        Assert.DoesNotContain("Primary DNS", router);
    }

    [Fact]
    public void WebSettingsOpenTheDeviceOrSayDifferentSubnet()
    {
        phone.OpenDevice(Lan.Wss);
        phone.Do("tap Web settings");
        phone.WaitFor("[browser] http://198.51.100.28:8080/");

        phone.OpenDevice(Lan.Router);
        phone.Do("tap Web settings");
        phone.WaitFor("different subnet");
        phone.Do("answer OK");
        // Without an IPv4 address the phone has no mask, and the browser opens unchecked.
        WithPhoneAddress(null, () => { phone.Do("tap Web settings"); phone.WaitFor("[browser] http://192.0.2.1/"); });
        // In a /27 the WSS (.28) shares the phone's (.10) subnet.
        phone.OpenDevice(Lan.Wss);
        WithPhoneAddress("198.51.100.10/27", () => { phone.Do("tap Web settings"); phone.WaitFor("[browser] http://198.51.100.28:8080/"); });
    }

    /// <summary>
    /// Blocks until ip exits; its exit code is not read.
    /// </summary>
    static void Ip(string args) => Process.Start("ip", args).WaitForExit();

    /// <summary>Runs the action with this IPv4 address (or none) on the phone's wlan0 in place of its /24.</summary>
    static void WithPhoneAddress(string address, Action action)
    {
        Ip("addr del 198.51.100.10/24 dev wlan0");
        if (address != null)
            Ip($"addr add {address} dev wlan0");
        try
        {
            action();
        }
        finally
        {
            if (address != null)
                Ip($"addr del {address} dev wlan0");
            Ip("addr add 198.51.100.10/24 dev wlan0");
        }
    }

    [Fact]
    public void LoginOpensTheSettingsOnlyWithTheRightPassword()
    {
        // After the wrong-password alert, Settings is tapped again on the details page and the
        // right password goes into the new dialog.
        phone.Login(Lan.Nas, "wrong");
        phone.WaitFor("[alert]  | The password is wrong.");
        phone.Do("answer OK");
        phone.Do("tap Settings");
        phone.Wait(_ => AndroidStandIn.Phone.Dialog != null);
        phone.Do("dialog OK nas-pass");
        phone.WaitFor("[IPSettingPage]");
        // Each device logs its own login method: digest for the NAS, legacy for the router, Base64
        // for the WSS.
        Assert.Contains("NAS01@WORKGROUP: logged in (digest)", phone.DevicesLog);

        phone.Login(Lan.Router, "wrong");
        phone.WaitFor("[alert]  | The password is wrong.");
        phone.Do("answer OK");
        phone.Login(Lan.Router, "router-pass");
        phone.WaitFor("[IPSettingPage]");
        Assert.Contains("ROUTER01: logged in (legacy)", phone.DevicesLog);

        phone.Login(Lan.Wss, "wss-pass");
        phone.WaitFor("[IPSettingPage]");
        Assert.Contains("WSS01@WORKGROUP: logged in (Base64)", phone.DevicesLog);
    }

    [Fact]
    public void ADomainModeDeviceIsRefusedAndCancelDoesNothing()
    {
        phone.OpenDevice(Lan.Landisk);
        phone.Do("tap Settings");
        // A device in domain mode gets a message and no password dialog at all.
        phone.WaitFor("LANDISK01 is in domain mode");
        Assert.Null(AndroidStandIn.Phone.Dialog);
        phone.Do("answer OK");

        phone.OpenDevice(Lan.Nas);
        phone.Do("tap Settings");
        phone.Wait(_ => AndroidStandIn.Phone.Dialog != null);
        // Cancel in the password dialog returns to the details page with no loading indicator left
        // on it.
        phone.Do("dialog Cancel");
        var text = phone.WaitFor("[DeviceInformationPage]");
        Assert.DoesNotContain("[loading]", text);
    }

    [Fact]
    public void AChangeIsSentAndTheListShowsTheNewSettings()
    {
        phone.Login(Lan.Nas, "nas-pass");
        phone.WaitFor("[IPSettingPage]");
        phone.Do("type DeviceNameEntry NAS09");
        // The NAS starts with DHCP on; the toggle turns it off so the address entry can be typed.
        phone.Do("toggle IPv4Switch");
        phone.Do("type IPv4AddressEntry 198.51.100.29");
        phone.Do("tap OK");
        phone.WaitFor("have been changed");
        phone.Do("answer OK");
        // The list is waited for rather than asserted at once. It shows the new name and address
        // only after the device answers a new search.
        var list = phone.Wait(s => s.Contains("NAS09(NAS-STANDIN)") && s.Contains("IPv4 : 198.51.100.29"));
        Assert.Contains("[MainPage]", list);

        // Back as it was: DHCP on again and the old name.
        phone.Login(Lan.Nas, "nas-pass");
        phone.WaitFor("[IPSettingPage]");
        phone.Do("type DeviceNameEntry NAS01");
        // Toggling again turns DHCP back on; the "flags 0" in the log line below is that DHCP-on
        // state.
        phone.Do("toggle IPv4Switch");
        phone.Do("type IPv4AddressEntry 198.51.100.21");
        phone.Do("tap OK");
        phone.WaitFor("have been changed");
        phone.Do("answer OK");
        phone.Wait(s => s.Contains("NAS01(NAS-STANDIN)") && s.Contains("IPv4 : 198.51.100.21"));
        Assert.Contains("NAS01@WORKGROUP: set up: flags 0, 198.51.100.21", phone.DevicesLog);
    }

    [Fact]
    public void CancelUnlocksTheDeviceAndBackIsSwallowed()
    {
        phone.Login(Lan.Router, "router-pass");
        phone.WaitFor("[IPSettingPage]");
        // The back button must not leave the settings page. Only Cancel does, and it unlocks the
        // device, as the device log shows.
        phone.Do("back");
        Assert.Contains("[IPSettingPage]", phone.Screen.Text);
        phone.Do("tap Cancel");
        phone.WaitFor("[DeviceInformationPage]");
        Assert.Contains("ROUTER01: unlocked", phone.DevicesLog);
    }

    [Fact]
    public void ThePhonesOwnAddressesShowTheWifiInterface()
    {
        phone.OpenDevice(Lan.Nas);
        phone.Do("tap Terminal");
        var text = phone.WaitFor("[IPInformationPage]");
        // The page lists the machine running the test as the phone, with wlan0 and its addresses.
        Assert.Contains($"Addresses of {Environment.MachineName}", text);
        Assert.Contains("wlan0", text);
        Assert.Contains("198.51.100.10", text);
        Assert.Contains("fe80::", text);
    }

    [Fact]
    public void HelpShowsTheBundledEnglishHelp()
    {
        phone.BackToList();
        phone.Do("tap Help");
        var text = phone.WaitFor("[ManualPage]");
        Assert.Contains("file:///android_asset/magicalfinder-en-help/index.html", text);
        Assert.Contains("Update searches the network for devices.", text);
    }

    [Fact]
    public void TheVersionPageShowsTheVersionAndItsLinks()
    {
        phone.BackToList();
        phone.Do("tap Version");
        var text = phone.WaitFor("[VersionPage]");
        Assert.Contains("1.0.0", text);
        phone.Do("tap Open the Google Play page");
        phone.WaitFor("[browser] https://play.google.com/store/apps/details?id=");
        // The preference is read before and after, so the test holds for whichever value earlier
        // runs left. Ticking the box must flip it and switch analytics collection to match.
        var before = Microsoft.Maui.Storage.Preferences.Default.Get("firebase_Agreement", false);
        phone.Do("check CheckBoxAgreement");
        Assert.Equal(!before, Microsoft.Maui.Storage.Preferences.Default.Get("firebase_Agreement", false));
        phone.WaitFor($"[analytics] collection {(!before ? "on" : "off")}");
        phone.Do("tap Software licence");
        phone.WaitFor("[SoftwareLicenseAgreementPage]");
        // A link inside the licence web view is handed to the outside browser, and the command's
        // result reports that.
        Assert.Equal("ok (left the web view)", phone.Do("link http://www.draleno.jp/"));
        phone.WaitFor("[browser] http://www.draleno.jp/");
    }

    [Fact]
    public void EveryStartAndEndIsLogged()
    {
        phone.BackToList();
        // Read after BackToList, so the main page has appeared at least once and its OnAppearing
        // end is logged.
        var log = File.ReadAllText(phone.App.LogFile);
        Assert.Contains("|Info|App.OnStart START", log);
        Assert.Contains("|Info|MainPage.OnAppearing END", log);
    }
}
