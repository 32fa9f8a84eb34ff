// The app started once for all tests through the stand-in host, as the README's start command
// does, in the stand-in LAN's phone namespace; helpers that read its screen and tap it.
using AndroidStandIn.Host;
using Xunit;

namespace MagicalFinder.Tests;

public sealed class PhoneFixture
{
    public PhoneApp App { get; }
    public Screen Screen { get; }
    /// <summary>What the first start showed before the agreement was accepted.</summary>
    public string FirstScreen { get; }

    public PhoneFixture()
    {
        App = new PhoneApp(Directory.CreateTempSubdirectory("phone-").FullName);
        Screen = new Screen(App);
        App.Start();
        FirstScreen = Wait(s => s.Contains("[alert]"));
        Do("answer OK");
        Do("tap Agree");
        Wait(s => s.Contains("[MainPage]"));
    }

    public string Do(string command)
    {
        var result = Screen.Command(command);
        Assert.True(result.StartsWith("ok"), $"{command}: {result}\n{Screen.Text}");
        return result;
    }

    public string Wait(Func<string, bool> seen, int seconds = 40)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        string text;
        while (!seen(text = Screen.Text))
        {
            Assert.True(DateTime.Now < until, "not seen in time:\n" + text);
            Thread.Sleep(100);
        }
        return text;
    }

    public string WaitFor(string text, int seconds = 40) => Wait(s => s.Contains(text), seconds);

    /// <summary>Back to the device list, out of whatever the last test left open.</summary>
    public void BackToList()
    {
        for (int i = 0; i < 10; i++)
        {
            var text = Screen.Text;
            if (App.Alert is { } alert)
                Screen.Command("answer " + (alert.Args.Cancel ?? alert.Args.Accept));
            else if (AndroidStandIn.Phone.Dialog != null)
                Screen.Command("dialog Cancel");
            else if (text.Contains("[IPSettingPage]"))
                Screen.Command("tap Cancel");
            else if (!text.Contains("[MainPage]"))
                Screen.Command("back");
            else
                return;
            Thread.Sleep(300);
            if (text.Contains("[IPSettingPage]"))
                Wait(s => !s.Contains("[IPSettingPage]"));
        }
    }

    /// <summary>The list row of the device with this MAC, once the search has listed it.</summary>
    public int Row(string mac)
    {
        var text = WaitFor(mac);
        var line = text.Split('\n').First(l => l.Contains(mac));
        return int.Parse(line.Substring(line.IndexOf("[row ") + 5).Split(']')[0]);
    }

    public void OpenDevice(string mac)
    {
        // A fresh search, so that the device shows what it has now.
        BackToList();
        Do("tap Update");
        WaitFor("Searching for devices...");
        Do($"row {Row(mac)}");
        WaitFor("[DeviceInformationPage]");
    }

    public void Login(string mac, string password)
    {
        OpenDevice(mac);
        Do("tap Settings");
        Wait(_ => AndroidStandIn.Phone.Dialog != null);
        Do($"dialog OK {password}");
    }

    public string DevicesLog => File.Exists(Lan.DevicesLog) ? File.ReadAllText(Lan.DevicesLog) : "";
}

[CollectionDefinition("phone")]
public class PhoneCollection : ICollectionFixture<PhoneFixture> { }

public static class Lan
{
    public const string Nas = "02:00:5e:00:00:21", Router = "02:00:5e:00:00:17", Wss = "02:00:5e:00:00:28", Landisk = "02:00:5e:00:00:07";
    public static string DevicesLog => Environment.GetEnvironmentVariable("DEVICES_LOG") ?? "devices.log";
}
