// Stand-in for the Silverlight plug-in host: what the browser does for a plug-in on a page. The
// host page program (and a test) opens a page, defines its script functions and elements, starts
// the application with its init parameters and sends input; after each, the layout pass raises
// SizeChanged and Loaded and runs the queued Dispatcher work, as Silverlight does.
namespace SilverlightHost
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;

    public static class Plugin
    {
        /// <summary>Where what the browser does (navigation, message box, Eval, attributes) is printed.</summary>
        public static TextWriter Browser { get; set; } = Console.Out;

        /// <summary>
        /// The web root is the build output; the package is served from its ClientBin/, so relative
        /// URIs resolve against that folder.
        /// </summary>
        public static Uri PackageLocation { get; } = new Uri(new Uri(AppContext.BaseDirectory), "ClientBin/");

        /// <summary>Opens a new page with the given query string ("?debug"): no functions, elements or events yet.</summary>
        public static void Open(string query)
        {
            HtmlPage.Window = new HtmlWindow();
            HtmlPage.Document = new HtmlDocument();
            foreach (string pair in (query ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                HtmlPage.Document.QueryString[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }

            Application.Current = null;
            Deployment.Current.Dispatcher.Queued.Clear();
        }

        public static void DefineFunction(string name, Func<object[], object> function)
        {
            HtmlPage.Window.Functions[name] = function;
        }

        public static void AddElement(string id)
        {
            HtmlPage.Document.Elements[id] = new HtmlElement(id);
        }

        /// <summary>Raises Startup with the init parameters, then runs the layout pass.</summary>
        public static void Start(Application application, IDictionary<string, string> initParams)
        {
            Input(() => application.OnStartup(initParams));
        }

        /// <summary>Runs one input from the host, then the layout pass.</summary>
        public static void Input(Action input)
        {
            Run(input);
            Layout();
        }

        public static void Click(ButtonBase button)
        {
            Input(button.OnClick);
        }

        /// <summary>Fires a window event, such as onresize, on each handler attached to it.</summary>
        public static void FireEvent(string eventName)
        {
            Input(() =>
            {
                if (HtmlPage.Window.Events.TryGetValue(eventName, out var handlers))
                {
                    handlers.ToList().ForEach(h => h(HtmlPage.Window, new HtmlEventArgs()));
                }
            });
        }

        /// <summary>The page is left: raises Exit.</summary>
        public static void Exit()
        {
            Run(() => Application.Current?.OnExit());
        }

        public static IEnumerable<FrameworkElement> Children(FrameworkElement element)
        {
            return element.VisualChildren;
        }

        /// <summary>The visual tree from the root visual, without collapsed branches where visibleOnly.</summary>
        public static IEnumerable<FrameworkElement> Elements(bool visibleOnly)
        {
            var pending = new Stack<FrameworkElement>();
            if (Application.Current?.RootVisual is FrameworkElement root)
            {
                pending.Push(root);
            }

            while (pending.Count > 0)
            {
                FrameworkElement element = pending.Pop();
                if (visibleOnly && element.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                yield return element;
                foreach (FrameworkElement child in element.VisualChildren.Reverse())
                {
                    pending.Push(child);
                }
            }
        }

        /// <summary>The file that a (package-relative) URI stands for.</summary>
        public static string Resolve(Uri uri)
        {
            return (uri.IsAbsoluteUri ? uri : new Uri(PackageLocation, uri)).LocalPath;
        }

        /// <summary>
        /// Raises SizeChanged on each element whose actual size changed (again while handlers change
        /// sizes), then Loaded on elements new in the tree, then runs the queued Dispatcher work.
        /// </summary>
        public static void Layout()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool changed = false;
                foreach (FrameworkElement element in Elements(false).ToList())
                {
                    Size previous = element.LaidOut;
                    element.LaidOut = element.Measure();
                    if (previous != element.LaidOut)
                    {
                        changed = true;
                        Run(() => element.OnSizeChanged(previous));
                    }
                }

                if (!changed)
                {
                    break;
                }
            }

            foreach (FrameworkElement element in Elements(false).Where(e => !e.IsLoaded).ToList())
            {
                element.IsLoaded = true;
                Run(element.OnLoaded);
            }

            Queue<Action> queued = Deployment.Current.Dispatcher.Queued;
            while (queued.Count > 0)
            {
                Run(queued.Dequeue());
            }
        }

        /// <summary>
        /// An exception that escapes a handler goes to Application.UnhandledException; left
        /// unhandled there, it goes on to the host.
        /// </summary>
        private static void Run(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                if (Application.Current == null || !Application.Current.OnUnhandledException(ex))
                {
                    throw;
                }
            }
        }
    }
}
