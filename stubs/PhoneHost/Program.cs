// The phone stand-in's command line: KEY=VALUE arguments are saved settings set before the app
// starts, as a configured phone would have them; then one command a line from standard input.
// The settings folder is PHONEHOST_SETTINGS, else PhoneHost under the user's local app data.
using PhoneHost;

string folder = Environment.GetEnvironmentVariable("PHONEHOST_SETTINGS");
if (string.IsNullOrEmpty(folder))
    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhoneHost");

Dictionary<string, string> settings = new();
foreach (string arg in args)
{
    int eq = arg.IndexOf('=');
    if (eq > 0) settings[arg[..eq]] = arg[(eq + 1)..];
}

Phone phone = Phone.Start(folder, settings);
Console.WriteLine(phone.Show());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Console.WriteLine(phone.Run(line));
}
