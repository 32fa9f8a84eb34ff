/*
 * Looks up the XAML-supplied Text as a key in the app's resource strings, returning an empty
 * string for an empty key or a missing entry.
 */
using MagicalFinder.Resources;

namespace MagicalFinder;
/// <summary>
/// MarkupExtension for XAML
/// </summary>
[ContentProperty(nameof(Text))]
internal class TranslateExtension : IMarkupExtension
{
    public string Text { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(Text)) return "";
        return AppResources.ResourceManager.GetString(Text) ?? "";
    }
}
