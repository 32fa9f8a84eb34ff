// Stand-in for the phone: starts the app (PhoneApp) and shows it on the console screen,
// with typed commands for taps. PHONE_HOME names the folder for preferences and the log.
using AndroidStandIn.Host;

var phone = new PhoneApp(Environment.GetEnvironmentVariable("PHONE_HOME") ?? "phone-data");
var screen = new Screen(phone);
phone.Idle += screen.Refresh;
phone.Start();
Console.WriteLine($"(log: {phone.LogFile}; type 'help' for the commands)");
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() == "quit")
        break;
    Console.WriteLine(screen.Command(line));
}
phone.Quit();
