// Stand-in for the phone's screen: a console rendering of what the phone shows, and typed
// commands that act as a finger, each through MAUI's own entry points.
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls.Internals;

namespace AndroidStandIn.Host;

public sealed class Screen
{
    public const string Help = @"commands:
  tap <button text or x:Name>     press a button
  row <n>                         tap list row n (from 1)
  label <n>                       tap the labels of list row n
  span <text>                     tap a linked text
  type <x:Name> <text>            type into an entry (replaces its text)
  toggle <x:Name>                 flip a switch
  pick <x:Name> <item text>       choose a picker item
  check <x:Name>                  flip a check box
  answer <button>                 answer the alert
  password <text>                 types into the password dialog and presses OK
  dialog <button> [text]          presses a password dialog button
  link <url>                      follow a link in the web view
  back | sleep | resume | show | quit";

    readonly PhoneApp phone;
    string last = "";
    readonly Dictionary<object, Cell> cells = new();

    public Screen(PhoneApp phone) { this.phone = phone; }

    /// <summary>Prints the screen when it has changed (runs on the UI thread).</summary>
    public void Refresh()
    {
        var text = Render();
        if (text == last)
            return;
        last = text;
        Console.WriteLine(text);
    }

    /// <summary>The screen as text, read on the UI thread.</summary>
    public string Text => phone.Ui.Run(Render);

    string Render()
    {
        var sb = new StringBuilder();
        var page = phone.CurrentPage;
        sb.AppendLine($"==== {page?.Title} [{page?.GetType().Name}] ====");
        if (page is ContentPage content)
            Walk(page, content.Content, sb, "  ");
        if (phone.Alert is { } alert)
            sb.AppendLine($"[alert] {alert.Args.Title} | {alert.Args.Message} | buttons: {string.Join(" / ", new[] { alert.Args.Accept, alert.Args.Cancel }.Where(b => b != null))}");
        if (Phone.Dialog is { } dialog)
            sb.AppendLine($"[password dialog] {dialog.ScreenMessage} | buttons: {string.Join(" / ", dialog.ButtonTexts)}");
        lock (Phone.Sync)
        {
            foreach (var loading in Phone.Loading)
                sb.AppendLine($"[loading] {loading}");
            if (Phone.OpenedUrls.Count > 0)
                sb.AppendLine($"[browser] {Phone.OpenedUrls[^1]}");
        }
        if (Phone.AnalyticsEnabled is bool on)
            sb.AppendLine($"[analytics] collection {(on ? "on" : "off")}");
        return sb.ToString();
    }

    void Walk(Page page, IView view, StringBuilder sb, string indent)
    {
        if (view is not VisualElement element || !element.IsVisible)
            return;
        string name = NameOf(page, element);
        switch (element)
        {
            case Label label:
                var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                if (!string.IsNullOrEmpty(text))
                    sb.AppendLine($"{indent}{text}");
                return;
            case Entry entry:
                sb.AppendLine($"{indent}[entry {name}] \"{entry.Text}\"{(entry.IsEnabled ? "" : " (disabled)")}");
                return;
            case Switch sw:
                sb.AppendLine($"{indent}[switch {name}] {(sw.IsToggled ? "on" : "off")}{(sw.IsEnabled ? "" : " (disabled)")}");
                return;
            case Picker picker:
                sb.AppendLine($"{indent}[picker {name}] {string.Join(" | ", picker.Items.Select((t, i) => i == picker.SelectedIndex ? $"*{t}*" : t))}{(picker.IsEnabled ? "" : " (disabled)")}");
                return;
            case CheckBox box:
                sb.AppendLine($"{indent}[check {name}] {(box.IsChecked ? "checked" : "unchecked")}");
                return;
            case Button button:
                sb.AppendLine($"{indent}[button{(name != null ? " " + name : "")}] {button.Text}");
                return;
            case Image image:
                if (image.Source is FileImageSource file)
                    sb.AppendLine($"{indent}[image] {file.File}");
                return;
            case ActivityIndicator indicator:
                if (indicator.IsRunning)
                    sb.AppendLine($"{indent}[busy]");
                return;
            case WebView web:
                var url = (web.Source as UrlWebViewSource)?.Url;
                sb.AppendLine($"{indent}[web] {url}");
                foreach (var l in PageText(url))
                    sb.AppendLine($"{indent}  {l}");
                return;
            case ListView list:
                int n = 0;
                foreach (var item in (IEnumerable)list.ItemsSource ?? Array.Empty<object>())
                {
                    var row = new StringBuilder();
                    if (CellFor(list, item) is ViewCell cell)
                        Walk(page, cell.View, row, "");
                    sb.AppendLine($"{indent}[row {++n}] {row.ToString().Replace(Environment.NewLine, " | ").TrimEnd(' ', '|')}");
                }
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren())
        {
            // A grid row of height 0 hides what stands in it.
            if (element is Grid grid && child is BindableObject b && Grid.GetRow(b) < grid.RowDefinitions.Count
                && grid.RowDefinitions[Grid.GetRow(b)].Height is { IsAbsolute: true, Value: 0 })
                continue;
            Walk(page, child as IView, sb, indent);
        }
    }

    static string NameOf(Page page, Element element)
        => page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && ReferenceEquals(f.GetValue(page), element))?.Name;

    /// <summary>A row's cell, made from the list's template and bound to the row's item.</summary>
    Cell CellFor(ListView list, object item)
    {
        if (!cells.TryGetValue(item, out var cell))
        {
            cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            cell.Parent = list;
            cells[item] = cell;
        }
        return cell;
    }

    /// <summary>The text of a local page that a web view shows, and its links.</summary>
    static IEnumerable<string> PageText(string url)
    {
        const string assets = "file:///android_asset/";
        if (url == null || !url.StartsWith(assets))
            yield break;
        var file = Path.Combine(AppContext.BaseDirectory, "assets", url.Substring(assets.Length));
        if (!File.Exists(file))
        {
            yield return "(page not found)";
            yield break;
        }
        var html = File.ReadAllText(file);
        foreach (Match m in Regex.Matches(html, "href=\"([^\"]+)\""))
            yield return "link: " + m.Groups[1].Value;
        // Unlike a web view, this does not load or run the page. The head is dropped and every tag
        // is stripped, so only the page's text and its href targets appear on the console screen.
        var text = Regex.Replace(Regex.Replace(html, "<head>.*?</head>", "", RegexOptions.Singleline), "<[^>]+>", " ");
        foreach (var l in text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0))
            yield return System.Net.WebUtility.HtmlDecode(l);
    }

    /// <summary>Carries out one typed command on the UI thread; returns what happened.</summary>
    public string Command(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        var verb = parts[0];
        var rest = parts.Length > 1 ? parts[1] : "";
        switch (verb)
        {
            case "": case "show": return Text;
            case "help": return Help;
            case "sleep": phone.Sleep(); return "slept";
            case "resume": phone.Resume(); return "resumed";
            case "password": return phone.Ui.Run(() => Phone.AnswerDialog(Phone.Dialog?.ButtonTexts.First(), rest)) ? "ok" : "no dialog";
            case "dialog":
                var d = rest.Split(' ', 2);
                return phone.Ui.Run(() => Phone.AnswerDialog(d[0], d.Length > 1 ? d[1] : null)) ? "ok" : "no such dialog button";
        }
        return phone.Ui.Run(() => Act(verb, rest));
    }

    string Act(string verb, string rest)
    {
        var page = phone.CurrentPage;
        switch (verb)
        {
            case "answer":
                if (phone.Alert is not { } alert)
                    return "no alert";
                if (rest != alert.Args.Accept && rest != alert.Args.Cancel)
                    return "no such button";
                phone.Alert = null;
                alert.Result.SetResult(rest == alert.Args.Accept);
                return "ok";
            case "tap":
                var button = Find<Button>(page, b => b.Text == rest || NameOf(page, b) == rest);
                if (button == null)
                    return "no such button";
                // A finger on a device also raises Pressed and Released. SendClicked raises only
                // the click, running the button's Command and Clicked.
                button.SendClicked();
                return "ok";
            case "row":
            case "label":
                var list = Find<ListView>(page, _ => true);
                var items = ((IEnumerable)list?.ItemsSource)?.Cast<object>().ToList();
                if (items == null || !int.TryParse(rest, out var n) || n < 1 || n > items.Count)
                    return "no such row";
                var cell = CellFor(list, items[n - 1]);
                if (verb == "row")
                {
                    list.NotifyRowTapped(n - 1, cell);
                    return "ok";
                }
                var tappable = All(((ViewCell)cell).View).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                if (tappable == null)
                    return "nothing to tap";
                SendTapped(tappable.GestureRecognizers.OfType<TapGestureRecognizer>().First(), tappable);
                return "ok";
            case "span":
                var label = Find<Label>(page, l => l.FormattedText?.Spans.Any(s => s.Text == rest) == true);
                var span = label?.FormattedText.Spans.First(s => s.Text == rest);
                var recognizer = span?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (recognizer == null)
                    return "no such link";
                SendTapped(recognizer, label);
                return "ok";
            case "type":
                var t = rest.Split(' ', 2);
                var entry = Find<Entry>(page, e => NameOf(page, e) == t[0]);
                if (entry == null)
                    return "no such entry";
                // A keyboard on a device changes the text one key at a time and raises TextChanged
                // for each key. Here the whole text is set at once, so TextChanged is raised once,
                // and Completed, Focused and Unfocused are not raised at all.
                entry.Text = t.Length > 1 ? t[1] : "";
                return "ok";
            case "toggle":
                var sw = Find<Switch>(page, s => NameOf(page, s) == rest);
                if (sw == null)
                    return "no such switch";
                sw.IsToggled = !sw.IsToggled;
                return "ok";
            case "pick":
                var p = rest.Split(' ', 2);
                var picker = Find<Picker>(page, x => NameOf(page, x) == p[0]);
                if (picker == null || p.Length < 2 || !picker.Items.Contains(p[1]))
                    return "no such picker item";
                picker.SelectedIndex = picker.Items.IndexOf(p[1]);
                return "ok";
            case "check":
                var box = Find<CheckBox>(page, c => NameOf(page, c) == rest);
                if (box == null)
                    return "no such check box";
                box.IsChecked = !box.IsChecked;
                return "ok";
            case "back":
                // On Android, a back press that no page handles leaves the app. Here the app keeps
                // running, and only the returned message says that it would close.
                if (!(phone.Window.Page?.SendBackButtonPressed() ?? false))
                    return "back: the app closes";
                return "ok";
            case "link":
                var web = Find<WebView>(page, _ => true);
                if (web == null)
                    return "no web view";
                // On a device, Navigating is raised when the user follows a link inside the loaded
                // page, and Source stays as it was. Here the command raises Navigating directly.
                // Unless a handler cancels it, the command then replaces Source itself, and
                // Navigated is never raised.
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, rest);
                ((IWebViewController)web).SendNavigating(args);
                if (!args.Cancel)
                    web.Source = new UrlWebViewSource { Url = rest };
                return args.Cancel ? "ok (left the web view)" : "ok";
        }
        return "unknown command; " + Help;
    }

    static IEnumerable<Element> All(Element root)
    {
        if (root == null)
            yield break;
        yield return root;
        foreach (var child in ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>())
            foreach (var e in All(child))
                yield return e;
    }

    static T Find<T>(Page page, Func<T, bool> match) where T : Element
        => All(page).OfType<T>().Where(e => e is not VisualElement v || v.IsVisible).FirstOrDefault(match);

    /// <summary>A tap gesture's own event (internal in MAUI, so reached by reflection).</summary>
    static void SendTapped(TapGestureRecognizer recognizer, View sender)
    {
        var method = typeof(TapGestureRecognizer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .First(m => m.Name == "SendTapped");
        var args = method.GetParameters().Select((p, i) => i == 0 ? (object)sender : null).ToArray();
        method.Invoke(recognizer, args);
    }
}
