// The phone stand-in's screen and finger: starts the app as MAUI's Android host does
// (MauiProgram.CreateMauiApp, the App from its services, its Window from IApplication.CreateWindow),
// runs the commands that a user's taps and typing would be, and shows the current page as text.
// While no platform view exists MAUI queues a page's alerts in the page's private _pendingActions
// list; this host reads and clears that queue by reflection and prints each alert.
using System.Reflection;
using System.Text;
using EmployeeRota;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;

namespace PhoneHost;

public sealed class Phone
{
    static readonly FieldInfo PendingActions = typeof(Page).GetField("_pendingActions", BindingFlags.Instance | BindingFlags.NonPublic);

    public UiThread Ui { get; } = UiThread.Instance;
    public Window Window { get; private set; }
    public TimeSpan SettleTime { get; set; } = TimeSpan.FromMilliseconds(600);

    // Starts the app with the saved settings in settingsFolder, after setting each of settings there.
    public static Phone Start(string settingsFolder, IDictionary<string, string> settings = null)
    {
        Phone phone = new();
        phone.Ui.Invoke(() =>
        {
            AndroidDevice.Install(settingsFolder);
            foreach (KeyValuePair<string, string> setting in settings ?? new Dictionary<string, string>())
                Preferences.Default.Set(setting.Key, setting.Value);

            MauiApp mauiApp = MauiProgram.CreateMauiApp();
            IApplication app = mauiApp.Services.GetRequiredService<IApplication>();
            phone.Window = (Window)app.CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
            IWindow window = phone.Window;
            window.Created();
            window.Activated();
        });
        phone.Ui.Settle(phone.SettleTime, TimeSpan.FromSeconds(10));
        return phone;
    }

    // The page the user sees: the top of the current tab's navigation stack.
    public Page CurrentPage => Ui.Invoke(() =>
    {
        // Modal pages are not looked at: a page pushed with PushModalAsync, which a real phone
        // shows on top, is not what this returns.
        Page page = Window.Page;
        if (page is TabbedPage tabs) page = tabs.CurrentPage;
        if (page is NavigationPage nav) page = nav.CurrentPage;
        return page;
    });

    // Runs one command line and returns what the screen shows after it.
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return Show();
        string error = null;
        try
        {
            error = Ui.Invoke(() => Do(words));
        }
        catch (Exception e)
        {
            error = e.GetBaseException().Message;
        }
        if (words[0] == "wait")
            Thread.Sleep(TimeSpan.FromSeconds(words.Length > 1 ? double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1));
        Ui.Settle(SettleTime, TimeSpan.FromSeconds(10));
        return (error == null ? "" : "ERROR " + error + "\n") + Show();
    }

    string Do(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : null;
        string rest = words.Length > 2 ? words[2] : "";
        switch (words[0])
        {
            case "show":
            case "wait":
                return null;
            case "tab":
                TabbedPage tabs = (TabbedPage)Window.Page;
                tabs.CurrentPage = tabs.Children[int.Parse(arg) - 1];
                return null;
            case "tap":
                // NAME may be a button's text with spaces; a last word that is a number is N.
                string name = (arg + " " + rest).Trim();
                int space = name.LastIndexOf(' ');
                if (space > 0 && int.TryParse(name[(space + 1)..], out int nth)) name = name[..space];
                else nth = 1;
                VisualElement target = Find(name, nth);
                if (target == null) return "no " + name + " to tap";
                if (!target.IsEnabled) return name + " is disabled";
                if (target is not IButton button) return name + " is not a button";
                // The three calls go straight to the button with no hit test, unlike a real touch:
                // a control covered by another is still pressed.
                button.Pressed();
                button.Released();
                button.Clicked();
                return null;
        }

        VisualElement element = Find(arg, 1);
        if (element == null) return "no " + arg + " on this page";
        if (!element.IsEnabled) return arg + " is disabled";
        switch (words[0])
        {
            case "type":
                ((InputView)element).Text = rest;
                return null;
            case "enter":
                ((IEntryController)element).SendCompleted();
                return null;
            case "pick":
                Picker picker = (Picker)element;
                int index = picker.Items.IndexOf(rest);
                picker.SelectedIndex = index >= 0 ? index : int.Parse(rest);
                return null;
            case "date":
                ((DatePicker)element).Date = DateTime.ParseExact(rest, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                return null;
            case "toggle":
                ((Switch)element).IsToggled = !((Switch)element).IsToggled;
                return null;
        }
        return "unknown command " + words[0];
    }

    // The Nth visible control named NAME (its x:Name), or else the Nth button whose text is NAME.
    public VisualElement Find(string name, int nth = 1)
    {
        Page page = CurrentPage;
        Dictionary<Element, string> names = Names(page);
        List<VisualElement> found = Visible(page).Where(e => names.TryGetValue(e, out string n) && n == name).ToList();
        if (found.Count == 0) found = Visible(page).Where(e => e is Button b && b.Text == name).ToList();
        return found.Count >= nth ? found[nth - 1] : null;
    }

    // The x:Name of each named element of a page: the fields that the XAML generator made for them.
    static Dictionary<Element, string> Names(Page page)
    {
        Dictionary<Element, string> names = new();
        for (Type type = page.GetType(); type != typeof(ContentPage) && type != null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (field.GetValue(page) is Element element) names.TryAdd(element, field.Name);
            }
        }
        return names;
    }

    static IEnumerable<VisualElement> Visible(Element element)
    {
        if (element is VisualElement ve && !ve.IsVisible) yield break;
        if (element is VisualElement self) yield return self;
        foreach (Element child in Children(element))
            foreach (VisualElement e in Visible(child)) yield return e;
    }

    static IEnumerable<Element> Children(Element element) => element switch
    {
        ContentPage page => page.Content == null ? [] : [page.Content],
        ScrollView scroll => scroll.Content == null ? [] : [scroll.Content],
        ContentView view => view.Content == null ? [] : [view.Content],
        Border border => border.Content is Element c ? [c] : [],
        Layout layout => layout.Children.OfType<Element>(),
        _ => [],
    };

    // Prints and clears the alerts that the app's pages have raised since the last look.
    public string TakeAlerts() => Ui.Invoke(() =>
    {
        StringBuilder sb = new();
        foreach (Page page in Pages(Window.Page))
        {
            List<Action> pending = (List<Action>)PendingActions.GetValue(page);
            foreach (Action action in pending.ToList())
            {
                FieldInfo argsField = action.Target?.GetType().GetFields().FirstOrDefault(f => f.FieldType == typeof(AlertArguments));
                if (argsField == null) continue;
                AlertArguments args = (AlertArguments)argsField.GetValue(action.Target);
                sb.Append("ALERT ").Append(args.Title).Append(": ").Append(args.Message).Append('\n');
                // Each alert is answered as if its cancel button were tapped, so a DisplayAlert
                // with an accept button returns false, where a real user could accept.
                args.SetResult(false);
                pending.Remove(action);
            }
        }
        return sb.ToString();
    });

    static IEnumerable<Page> Pages(Page page)
    {
        yield return page;
        IEnumerable<Page> children = page switch
        {
            TabbedPage tabs => tabs.Children,
            NavigationPage nav => nav.Navigation.NavigationStack,
            _ => [],
        };
        foreach (Page child in children)
            foreach (Page p in Pages(child)) yield return p;
    }

    // The alerts since the last look, then the current page as text: a line per visible control.
    public string Show()
    {
        string alerts = TakeAlerts();
        return alerts + Ui.Invoke(() =>
        {
            Page page = CurrentPage;
            StringBuilder sb = new();
            sb.Append("== ").Append(page.GetType().Name).Append(" ==\n");
            Render(page, Names(page), sb);
            return sb.ToString();
        });
    }

    static void Render(Element element, Dictionary<Element, string> names, StringBuilder sb)
    {
        if (element is VisualElement ve && !ve.IsVisible) return;
        names.TryGetValue(element, out string name);
        if (element is Grid grid && name == null && !Children(grid).Any(c => Descendants(c).Any(names.ContainsKey)))
        {
            RenderTable(grid, sb);
            return;
        }
        string text = Describe(element);
        if (text != null)
        {
            sb.Append(element.GetType().Name);
            if (name != null) sb.Append(' ').Append(name);
            if (text != "") sb.Append(": ").Append(text);
            if (element is VisualElement v && !v.IsEnabled) sb.Append(" (disabled)");
            sb.Append('\n');
        }
        foreach (Element child in Children(element)) Render(child, names, sb);
    }

    static IEnumerable<Element> Descendants(Element element) => Children(element).SelectMany(Descendants).Prepend(element);

    // A grid that the code built: a table row per grid row, cells joined by " | ", buttons in brackets.
    static void RenderTable(Grid grid, StringBuilder sb)
    {
        foreach (IGrouping<int, IView> row in grid.Children.Where(c => c is not VisualElement v || v.IsVisible).GroupBy(grid.GetRow).OrderBy(g => g.Key))
        {
            IEnumerable<string> cells = row.OrderBy(grid.GetColumn).Select(c => string.Join(" ", Descendants((Element)c)
                .Where(e => e is not VisualElement v || v.IsVisible).Select(Cell).Where(t => t != null)));
            sb.Append("| ").Append(string.Join(" | ", cells)).Append(" |\n");
        }
    }

    static string Cell(Element element) => element switch
    {
        Button b => "[" + b.Text + "]" + (b.IsEnabled ? "" : "(disabled)"),
        Label l => LabelText(l).Trim() + ColourName(l.TextColor),
        Frame f when f.BackgroundColor != null && NamedColours.TryGetValue(f.BackgroundColor.ToArgbHex(), out string n) && n != "transparent" => "(" + n + ")",
        _ => null,
    };

    static string Describe(Element element) => element switch
    {
        Label l => LabelText(l),
        Button b => "[" + b.Text + "]",
        ImageButton ib => "(" + Source(ib.Source) + ")",
        Image i => i.Source == null ? null : "(" + Source(i.Source) + ")",
        Entry e => e.IsPassword ? new string('*', (e.Text ?? "").Length) : e.Text ?? "",
        Editor ed => ed.Text ?? "",
        Picker p => "[" + string.Join(", ", p.Items) + "] selected: " + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : ""),
        DatePicker d => d.Date?.ToString("yyyy-MM-dd") ?? "",
        Switch s => s.IsToggled ? "on" : "off",
        Layout or ScrollView or ContentView or Border => null,
        View => "",
        _ => null,
    };

    static string LabelText(Label label) =>
        label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";

    static string Source(ImageSource source) => source switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString(),
        null => "",
        _ => "image",
    };

    static readonly Dictionary<string, string> NamedColours = typeof(Colors).GetFields(BindingFlags.Public | BindingFlags.Static)
        .Where(f => f.FieldType == typeof(Color)).GroupBy(f => ((Color)f.GetValue(null)).ToArgbHex())
        .ToDictionary(g => g.Key, g => g.First().Name.ToLowerInvariant());

    // A coloured cell text carries its colour's name, as a reader of the screen would see it.
    static string ColourName(Color colour) =>
        colour == null || colour == Colors.Black ? "" : " (" + (NamedColours.TryGetValue(colour.ToArgbHex(), out string n) ? n : colour.ToArgbHex()) + ")";
}
