// Stand-in: what the phone shows outside the app's pages (dialogs, loading overlays, analytics
// state, opened URLs). The host's console screen reads it; the stand-in classes write it.
namespace AndroidStandIn;

public static class Phone
{
    public static readonly object Sync = new();
    /// <summary>Raised whenever something the screen shows has changed.</summary>
    public static event Action Changed;
    public static Android.App.AlertDialog Dialog { get; internal set; }
    public static readonly List<string> Loading = new();
    public static bool? AnalyticsEnabled { get; internal set; }
    public static readonly List<string> OpenedUrls = new();
    /// <summary>Folder holding the app's Android resources (Platforms/Android/Resources).</summary>
    public static string ResourceFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Platforms", "Android", "Resources");

    public static void Notify() => Changed?.Invoke();

    /// <summary>Types into the open dialog's text field and presses the button with this label.</summary>
    public static bool AnswerDialog(string button, string text)
    {
        var dialog = Dialog;
        if (dialog == null)
            return false;
        return dialog.Press(button, text);
    }
}
