// Stand-in for Silverlight's System.Windows.Browser: the host page's script functions, elements,
// query string and window events as the host sets them up (SilverlightHost.Plugin); what the
// browser would do is printed to Plugin.Browser.
namespace System.Windows.Browser
{
    using System.Collections.Generic;
    using SilverlightHost;

    public static class HtmlPage
    {
        public static HtmlWindow Window { get; internal set; } = new HtmlWindow();
        public static HtmlDocument Document { get; internal set; } = new HtmlDocument();
    }

    public class HtmlEventArgs : EventArgs
    {
    }

    public sealed class HtmlWindow
    {
        internal readonly Dictionary<string, Func<object[], object>> Functions = new Dictionary<string, Func<object[], object>>();
        internal readonly Dictionary<string, List<EventHandler<HtmlEventArgs>>> Events = new Dictionary<string, List<EventHandler<HtmlEventArgs>>>();

        /// <summary>Calls a script function that the page defines; throws where the page lacks it.</summary>
        public object Invoke(string name, params object[] args)
        {
            if (!this.Functions.TryGetValue(name, out Func<object[], object> function))
            {
                throw new InvalidOperationException("Failed to Invoke: " + name + ".");
            }

            return function(args);
        }

        public bool AttachEvent(string eventName, EventHandler<HtmlEventArgs> handler)
        {
            if (!this.Events.TryGetValue(eventName, out List<EventHandler<HtmlEventArgs>> handlers))
            {
                this.Events[eventName] = handlers = new List<EventHandler<HtmlEventArgs>>();
            }

            handlers.Add(handler);
            return true;
        }

        public void Navigate(Uri navigateToUri)
        {
            // Only prints the address, whereas Silverlight's HtmlWindow.Navigate sends the browser
            // to it.
            Plugin.Browser.WriteLine("navigate {0}", navigateToUri);
        }

        public object Eval(string code)
        {
            // Only prints the script and returns null, whereas Silverlight's Eval runs the script
            // in the page and returns its result.
            Plugin.Browser.WriteLine("eval {0}", code);
            return null;
        }
    }

    public sealed class HtmlDocument
    {
        internal readonly Dictionary<string, HtmlElement> Elements = new Dictionary<string, HtmlElement>();

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();

        public HtmlElement GetElementById(string id)
        {
            return this.Elements.TryGetValue(id, out HtmlElement element) ? element : null;
        }
    }

    public sealed class HtmlElement
    {
        internal HtmlElement(string id)
        {
            this.Id = id;
        }

        public string Id { get; }

        public void SetAttribute(string name, string value)
        {
            // Only printed, so no element on a page changes.
            Plugin.Browser.WriteLine("attribute {0} {1}={2}", this.Id, name, value);
        }
    }
}
