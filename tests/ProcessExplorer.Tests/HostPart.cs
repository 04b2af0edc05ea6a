/*
 * Builds a fresh plug-in on a host page for each test, and gives tests helpers to read what it
 * did. Start resets Page's private statics by reflection, swaps in a new browser output and a 1024
 * by 768 window, and opens the page. It then defines the two size functions over the settable
 * WindowWidth and WindowHeight fields, adds the finished-loading element unless told not to, and
 * starts App with the init parameters. It returns the root visual as a Page. Data, Item, Tree and
 * SetParents build the serialized item list passed as the Data init parameter, and the remaining
 * helpers find controls, read Canvas positions and poll the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using MindFusion.Diagramming.Silverlight;
using SelraNia.Common.Types;
using SelraNia.Web.Enhancements.ProcessExplorer;
using SelraNia.Web.Enhancements.ProcessExplorer.Controls;
using SelraNia.Web.Enhancements.ProcessExplorer.Helpers;
using SilverlightHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProcessExplorer.Tests
{
    /// <summary>
    /// Does the host page's part for a test: a fresh plug-in on a page with the script functions
    /// and the element the plug-in uses, started with init parameters.
    /// </summary>
    internal static class HostPart
    {
        /// <summary>
        /// The page's browser output, replaced by Start, so it holds only the current test's
        /// navigation, message boxes and other printed browser actions.
        /// </summary>
        public static StringWriter Browser;
        /// <summary>
        /// The size functions read these fields at each call, so a test can change them after
        /// Start, and the page gets the new values the next time it asks. Start sets 1024 by 768.
        /// </summary>
        public static double WindowWidth;
        public static double WindowHeight;

        public static Page Start(string query, params string[] initParams)
        {
            return Start(query, true, initParams);
        }

        public static Page Start(string query, bool finishedLoadingElement, params string[] initParams)
        {
            // A fresh plug-in: Page's static settings as a new one has them.
            SetStatic(typeof(Page), "isTreeDataSource", true);
            SetStatic(typeof(Page), "rightToLeft", false);
            SetStatic(typeof(Page), "userDateFormat", string.Empty);

            Plugin.Browser = Browser = new StringWriter();
            WindowWidth = 1024;
            WindowHeight = 768;
            // Open must come first, because it replaces the window and document, and any functions
            // or elements defined before it would be lost.
            Plugin.Open(query);
            Plugin.DefineFunction("GetAvailableWidth", a => WindowWidth);
            Plugin.DefineFunction("GetAvailableHeight", a => WindowHeight);
            if (finishedLoadingElement)
            {
                Plugin.AddElement("SelraNiaFinishedLoading");
            }

            // Each parameter is split at its first '=', so "Data=QUJD=" keeps "QUJD=" with its
            // padding. A parameter without '=' throws IndexOutOfRangeException, and a repeated key
            // throws ArgumentException from ToDictionary.
            Plugin.Start(new App(), initParams.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]));
            return Application.Current.RootVisual as Page;
        }

        /// <summary>
        /// The XML is base64-encoded so that the whole array fits in one init parameter value.
        /// </summary>
        public static string Data(params ProcessItem[] items)
        {
            var xml = new MemoryStream();
            new XmlSerializer(typeof(ProcessItem[])).Serialize(xml, items);
            return "Data=" + Convert.ToBase64String(xml.ToArray());
        }

        /// <summary>
        /// Parents is left unset, so call SetParents on the full array afterwards. For example,
        /// Item(1, Active, 2, 2, 3) has Children [2, 3].
        /// </summary>
        public static ProcessItem Item(long id, ProcessItemStatus status, int level, params long[] children)
        {
            return new ProcessItem
            {
                ID = id,
                Status = status,
                Level = level,
                Children = children.ToList(),
                Subject = "Subject " + id,
                OwnerName = "Owner " + id,
                Recipients = "to" + id + "@example.com",
                Accessible = true,
                Link = "http://localhost/Tasks/" + id,
            };
        }

        /// <summary>A tree: 1 over 2 and 3, 2 over 4; 4 is the Selected item; Parents follow Children.</summary>
        public static ProcessItem[] Tree()
        {
            var items = new[]
            {
                Item(1, ProcessItemStatus.Active, 2, 2, 3),
                Item(2, ProcessItemStatus.Completed, 1, 4),
                Item(3, ProcessItemStatus.Draft, 1),
                Item(4, ProcessItemStatus.Sent, 0),
            };
            items[3].Selected = true;
            SetParents(items);
            return items;
        }

        /// <summary>
        /// Each item's Parents are the IDs of items that list it as a child, in array order. In
        /// Tree, item 4 gets [2] and item 1 gets an empty list.
        /// </summary>
        public static void SetParents(ProcessItem[] items)
        {
            foreach (ProcessItem item in items)
            {
                item.Parents = items.Where(p => p.Children.Contains(item.ID)).Select(p => p.ID).ToList();
            }
        }

        public static T Find<T>(this FrameworkElement page, string name)
        {
            return (T)page.FindName(name);
        }

        public static ShapeControl Node(this Page page, long id)
        {
            // Nodes are named by their ID as text, and Single throws unless exactly one node has
            // that name.
            return (ShapeControl)page.Find<Diagram>("diagram").Nodes.Single(n => n.Name == id.ToString());
        }

        public static double Left(this UIElement element)
        {
            return (double)element.GetValue(System.Windows.Controls.Canvas.LeftProperty);
        }

        public static double Top(this UIElement element)
        {
            return (double)element.GetValue(System.Windows.Controls.Canvas.TopProperty);
        }

        /// <summary>LogHelper writes on the thread pool: waits for the text to reach the log.</summary>
        public static string WaitForLog(string text)
        {
            // Polls up to 50 times at 100 ms each, so about five seconds. It returns the last text
            // read even if the wanted text never came, so callers must check. An empty text skips
            // the loop and returns an empty string.
            string log = string.Empty;
            for (int i = 0; i < 50 && !log.Contains(text); i++)
            {
                Thread.Sleep(100);
                log = LogHelper.Read();
            }

            return log;
        }

        private static void SetStatic(Type type, string field, object value)
        {
            // Throws NullReferenceException if Page has no such private static field.
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }
    }
}
