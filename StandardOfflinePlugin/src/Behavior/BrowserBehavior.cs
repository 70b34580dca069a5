/*
 * Attached Html property that lets a WPF WebBrowser show an HTML string set from XAML or a
 * binding. Each time the value changes, the callback renders the new string with NavigateToString.
 */
using System.Windows;
using System.Windows.Controls;

namespace StandardOfflinePlugin.Behavior
{
    public static class BrowserBehavior
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached(
            "Html", typeof(string),
            typeof(BrowserBehavior),
            new FrameworkPropertyMetadata(OnHtmlChanged));
        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]

        public static string GetHtml(WebBrowser d)
        {
            return (string)d.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser d, string value)
        {
            d.SetValue(HtmlProperty, value);
        }

        static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = d as WebBrowser;
            // Null or empty values are ignored, so clearing the property leaves the page already
            // rendered in place.
            if (webBrowser != null && e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                webBrowser.NavigateToString(e.NewValue as string);
            }
        }
    }
}
