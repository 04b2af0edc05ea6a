// The host web page and the browser, played by a console program, as a Silverlight host page does:
// it passes FILE (the XML of a ProcessItem array) Base64-encoded as the init parameter Data and each
// Name=Value as another, defines the script functions and the element the plug-in uses, starts the
// plug-in, then reads commands on standard input, one a line, and prints the page for `show`.
namespace HostPage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using MindFusion.Diagramming.Silverlight;
    using SelraNia.Web.Enhancements.ProcessExplorer;
    using SelraNia.Web.Enhancements.ProcessExplorer.Host.Shared;
    using SilverlightHost;

    public static class Program
    {
        /// <summary>
        /// The size the page reports stays at 1024 by 768 until a resize command changes it,
        /// whereas in a browser it follows the window.
        /// </summary>
        private static double windowWidth = 1024;
        private static double windowHeight = 768;

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: HostPage FILE [Name=Value ...] [?QUERY]");
                return 2;
            }

            var initParams = new Dictionary<string, string> { [Constants.ParameterNames.DataKey] = Convert.ToBase64String(File.ReadAllBytes(args[0])) };
            string query = string.Empty;
            foreach (string arg in args.Skip(1))
            {
                if (arg.StartsWith("?"))
                {
                    query = arg;
                }
                else
                {
                    string[] pair = arg.Split('=', 2);
                    initParams[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
                }
            }

            Plugin.Open(query);
            Plugin.DefineFunction("GetAvailableWidth", a => windowWidth);
            Plugin.DefineFunction("GetAvailableHeight", a => windowHeight);
            Plugin.AddElement("SelraNiaFinishedLoading");
            try
            {
                Plugin.Start(new App(), initParams);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 0)
                    {
                        Console.WriteLine("> " + line.Trim());
                        Command(words);
                    }
                }

                Plugin.Exit();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("unhandled error: " + ex);
                return 1;
            }
        }

        private static void Command(string[] words)
        {
            string argument = words.Length > 1 ? words[1] : string.Empty;
            Diagram diagram = Plugin.Elements(true).OfType<Diagram>().FirstOrDefault();
            DiagramNode node = diagram?.Nodes.FirstOrDefault(n => n.Name == argument);
            switch (words[0])
            {
                case "show":
                    Show(Application.Current?.RootVisual as FrameworkElement, string.Empty);
                    break;
                case "click" when node != null:
                    Plugin.Input(() => diagram.Click(new Point(node.Bounds.X + node.Bounds.Width / 2, node.Bounds.Y + node.Bounds.Height / 2)));
                    break;
                case "expand" when node != null:
                    Plugin.Input(() => diagram.ClickExpandButton(node));
                    break;
                case "press":
                    ButtonBase button = Plugin.Elements(true).OfType<ButtonBase>().FirstOrDefault(b => b.Name == argument || b.Content as string == argument);
                    if (button == null)
                    {
                        goto default;
                    }

                    Plugin.Click(button);
                    break;
                case "slide" when words.Length == 3:
                    Slider slider = Plugin.Elements(true).OfType<Slider>().FirstOrDefault(s => s.Name == argument);
                    if (slider == null)
                    {
                        goto default;
                    }

                    Plugin.Input(() => slider.Value = double.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "resize" when words.Length == 3:
                    windowWidth = double.Parse(words[1], CultureInfo.InvariantCulture);
                    windowHeight = double.Parse(words[2], CultureInfo.InvariantCulture);
                    Plugin.FireEvent("onresize");
                    break;
                default:
                    Console.WriteLine("not done: " + string.Join(" ", words) + " (show, click ID, press NAME, slide NAME VALUE, resize W H, expand ID)");
                    break;
            }
        }

        /// <summary>Prints each element with its type, name, position, size, visibility and text or content.</summary>
        private static void Show(FrameworkElement element, string indent)
        {
            if (element == null)
            {
                Console.WriteLine("(no page)");
                return;
            }

            string text = element is TextBlock block ? " text \"" + block.Text + "\""
                : element is TextBox box ? " text \"" + box.Text.Replace("\n", "\\n") + "\""
                : element is ContentControl control && control.Content is string content ? " content \"" + content + "\""
                : element is Rectangle rectangle ? " fill " + Fill(rectangle.Fill)
                : element is Slider slider ? Format(" value {0}", slider.Value)
                : string.Empty;
            Console.WriteLine(
                Format("{0}{1} {2} at {3},{4} size {5}x{6} {7}{8}", indent, element.GetType().Name, element.Name ?? "-", element.GetValue(Canvas.LeftProperty), element.GetValue(Canvas.TopProperty), element.ActualWidth, element.ActualHeight, element.Visibility, text));
            if (element is Diagram diagram)
            {
                ShowDiagram(diagram, indent + "  ");
            }

            foreach (FrameworkElement child in Plugin.Children(element))
            {
                Show(child, indent + "  ");
            }
        }

        private static void ShowDiagram(Diagram diagram, string indent)
        {
            Console.WriteLine(Format("{0}zoom {1}% bounds {2} expand buttons {3}", indent, diagram.ZoomFactor, diagram.Bounds, diagram.ExpandButtonPosition));
            foreach (ShapeNode node in diagram.Nodes.OfType<ShapeNode>())
            {
                Console.WriteLine(
                    Format("{0}node {1} bounds {2} {3} image {4} pen {5} {6}{7}", indent, node.Name, node.Bounds, node.Visible ? "shown" : "hidden", Fill(new ImageBrush { ImageSource = node.Image }), node.Pen.Thickness, (node.Pen.Brush as SolidColorBrush)?.Color, node.Expandable ? (node.Expanded ? " expanded" : " collapsed") : string.Empty));
                Console.WriteLine("{0}  text: {1}", indent, (node.Text ?? string.Empty).Replace("\n", " | "));
                Console.WriteLine("{0}  tooltip: {1}", indent, (node.ToolTip ?? string.Empty).Replace(Environment.NewLine, " | "));
            }

            foreach (DiagramLink link in diagram.Links)
            {
                Console.WriteLine(Format("{0}link {1} -> {2} {3} points {4}", indent, link.Origin.Name, link.Destination.Name, link.Visible ? "shown" : "hidden", string.Join(" ", link.ControlPoints)));
            }
        }

        /// <summary>A brush: its colour, or the image file it resolves to and whether that file is there.</summary>
        private static string Fill(Brush brush)
        {
            if (brush is ImageBrush image && image.ImageSource is BitmapImage bitmap)
            {
                string file = Plugin.Resolve(bitmap.UriSource);
                return Path.GetRelativePath(AppContext.BaseDirectory, file) + (File.Exists(file) ? " (there)" : " (missing)");
            }

            return (brush as SolidColorBrush)?.Color.ToString() ?? "none";
        }

        private static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args.Select(a => a is double d ? Math.Round(d, 2) : a).ToArray());
        }
    }
}
