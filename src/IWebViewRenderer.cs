/*
 * Declares a single parameterless hook for customizing a web view.
 */
namespace MagicalFinder
{
    public interface IWebViewRenderer
    {
        void CustomizeWebView();
    }
}
