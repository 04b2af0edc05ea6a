/*
 * Tests the process explorer page through the static helpers of HostPart: each test builds process
 * items, passes them to Start as encoded data and optional init parameters, then checks the
 * shapes, links, controls, log and browser calls that result. Tree() gives four items where 1
 * holds 2 and 3, and 2 holds 4. Clicks and value changes go through Plugin.Click or Plugin.Input.
 * Errors surface as a script call recorded in Browser or as a log line read with WaitForLog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using MindFusion.Diagramming.Silverlight;
using SelraNia.Common.Types;
using SelraNia.Web.Enhancements.ProcessExplorer;
using SelraNia.Web.Enhancements.ProcessExplorer.Controls;
using SilverlightHost;
using Xunit;
using static ProcessExplorer.Tests.HostPart;

namespace ProcessExplorer.Tests
{
    public class PageTests
    {
        /// <summary>
        /// Returns the image URI string exactly as the node was given it. A cast fails if the node
        /// is not a ShapeNode or its image is not a BitmapImage.
        /// </summary>
        private static string ImageOf(DiagramNode node)
        {
            return ((BitmapImage)((ShapeNode)node).Image).UriSource.OriginalString;
        }

        [Fact]
        public void StartDrawsAShapePerItemWithItsStatusLinksAndTheRoot()
        {
            // Each status maps to an image, and the due date can override it. Item 1 is Active and
            // due today, so it stays Active. Item 3 is Active but due yesterday, so it shows
            // Overdue. Suppressed item 6 shows the Finalized image.
            var items = new[]
            {
                Item(1, ProcessItemStatus.Active, 2, 2, 3, 4, 5, 6, 7),
                Item(2, ProcessItemStatus.Draft, 1),
                Item(3, ProcessItemStatus.Active, 1),
                Item(4, ProcessItemStatus.Active, 1),
                Item(5, ProcessItemStatus.Completed, 1),
                Item(6, ProcessItemStatus.Suppressed, 1, 99),
                Item(7, ProcessItemStatus.Sent, 1),
            };
            items[0].DueDate = DateTime.Today;
            items[2].DueDate = DateTime.Today.AddDays(-1);
            items[3].DueDate = new DateTime(2099, 12, 31);
            items[3].Subject = "A subject far too long to stand on one line of the shape";
            // Item 5 is the selected item and should be drawn with the highlight pen checked at
            // the end.
            items[4].Selected = true;
            SetParents(items);

            Page page = Start("", Data(items), "DateFormat=yyyy-MM-dd");
            var diagram = page.Find<Diagram>("diagram");

            Assert.Equal(
                new[] { "Active", "Draft", "Overdue", "Active", "Completed", "Finalized", "Sent" },
                diagram.Nodes.Select(n => System.IO.Path.GetFileNameWithoutExtension(ImageOf(n))));
            // Every status image must resolve to a real file, so a renamed image fails here rather
            // than silently drawing blank shapes.
            Assert.All(diagram.Nodes, n => Assert.True(System.IO.File.Exists(Plugin.Resolve(new Uri(ImageOf(n), UriKind.Relative)))));

            // A shape's text has owner, recipient, due date and subject on separate lines. A long
            // subject is cut and ends with "...", and the cut part must still be a prefix of the
            // real subject.
            string[] text = page.Node(4).Text.Split('\n');
            Assert.Equal(new[] { "Owner 4", "to4@example.com", "2099-12-31" }, text.Take(3));
            Assert.EndsWith("...", text[3]);
            Assert.StartsWith(text[3].Substring(0, text[3].Length - 3), items[3].Subject);
            // Item 2 has no due date, so its date line reads "N/A".
            Assert.Equal("N/A", page.Node(2).Text.Split('\n')[2]);
            Assert.Equal("Sent by Owner 2" + Environment.NewLine + "Action sent to to2@example.com" + Environment.NewLine + "Subject 2", page.Node(2).ToolTip);

            // The root sits at the 10,10 margin and is 180 wide. Every other shape must therefore
            // start right of x = 190 in the default left-to-right tree.
            Assert.Equal(new Rect(10, 10, 180, 60), page.Node(1).Bounds);
            Assert.All(diagram.Nodes.Where(n => n.Name != "1"), n => Assert.True(n.Bounds.X > 190));
            Assert.Equal(6, diagram.Links.Count);
            Assert.All(diagram.Links, l => Assert.Same(page.Node(1), l.Origin));
            // Only the root and item 6 report an expand button. The other five have no drawn
            // children.
            Assert.Equal(new[] { true, false, false, false, false, true, false }, diagram.Nodes.Select(n => n.Expandable));

            // Only the selected item gets the 6-thick yellow pen, and the rest keep thickness 1.
            Assert.Equal(6, page.Node(5).Pen.Thickness);
            Assert.Equal(Colors.Yellow, ((SolidColorBrush)page.Node(5).Pen.Brush).Color);
            Assert.Equal(1, page.Node(1).Pen.Thickness);
        }

        [Fact]
        public void WithoutDataThePageLoadsEmptyAndTheDefaultsHold()
        {
            // Without data the diagram stays empty and the page keeps its default width of 1024.
            Page page = Start("");
            Assert.Empty(page.Find<Diagram>("diagram").Nodes);
            Assert.Equal(1024, page.Width);

            ProcessItem[] items = Tree();
            items[0].DueDate = new DateTime(2099, 12, 31);
            page = Start("", Data(items));
            // With no init parameters, dates use month/day/year, the layout is left to right, and
            // the legend labels start at 25.
            Assert.Equal("12/31/2099", page.Node(1).Text.Split('\n')[2]);
            Assert.False(Page.RightToLeft);
            Assert.Equal("MM/dd/yyyy", Page.DateFormat);
            Assert.StartsWith("Sent by Owner 1", page.Node(1).ToolTip);
            Assert.Equal(25, page.Find<LegendControl>("legend").Find<TextBlock>("DraftLabel").Left());
        }

        [Fact]
        public void DuplicateIdsDrawNothingAndAMissingChildIsLeftOut()
        {
            ProcessItem[] items = Tree();
            // Giving item 3 the ID 2 makes two items with one ID. The whole diagram is dropped
            // rather than drawn in part, and an error line is logged.
            items[2].ID = 2;
            Page page = Start("", Data(items));
            Assert.Empty(page.Find<Diagram>("diagram").Nodes);
            Assert.Contains("[E] - Data error - duplicate item #2", WaitForLog("duplicate item #2"));

            items = Tree();
            // A child ID with no matching item is skipped. Only Tree's three links remain, and the
            // miss is logged.
            items[2].Children.Add(99);
            page = Start("", Data(items));
            Assert.Equal(3, page.Find<Diagram>("diagram").Links.Count);
            Assert.Contains("Data error - ziro or more than one item #99", WaitForLog("#99"));
        }

        [Fact]
        public void AnItemWithTwoParentsSwitchesToTheLayeredLayout()
        {
            ProcessItem[] items = Tree();
            // Item 3 now also holds 4, so item 4 has parents 2 and 3. The page switches to the
            // layered layout: 2 and 3 share a row, and 4 sits below them.
            items[2].Children.Add(4);
            SetParents(items);
            Page page = Start("?debug", Data(items));

            Assert.False(Page.IsTreeDataSource);
            Assert.Equal(new Rect(10, 10, 180, 60), page.Node(1).Bounds);
            Assert.True(page.Node(2).Bounds.Y > page.Node(1).Bounds.Bottom);
            Assert.Equal(page.Node(2).Bounds.Y, page.Node(3).Bounds.Y);
            Assert.True(page.Node(4).Bounds.Y > page.Node(3).Bounds.Bottom);
            Assert.Contains("[W] - Data warning - multiple parents for item #4(Subject 4) (parents: 2,3)", WaitForLog("multiple parents"));
        }

        [Fact]
        public void MoreThanTwentyItemsStayATreeWhateverTheirParents()
        {
            // Twenty-one items, all children of the root.
            ProcessItem[] items = Enumerable.Range(1, 21).Select(i => Item(i, ProcessItemStatus.Active, i == 1 ? 1 : 0)).ToArray();
            items[0].Children = Enumerable.Range(2, 20).Select(i => (long)i).ToList();
            items[0].Selected = true;
            SetParents(items);
            // Gives item 21 a second parent, 2. With more than twenty items the page still keeps
            // the tree layout.
            items[20].Parents.Add(2);
            Start("", Data(items));
            Assert.True(Page.IsTreeDataSource);
        }

        [Fact]
        public void TheLayoutButtonSwitchesTheDirection()
        {
            Page page = Start("", Data(Tree()));
            var diagram = page.Find<Diagram>("diagram");
            var button = page.Find<Button>("btnLayoutChange");

            // The first click turns the tree top-down with the root centred: 1024 / 2 − 90 = 422,
            // half the 180 shape width left of the middle. Expand buttons move to the bottom
            // right.
            Plugin.Click(button);
            Assert.Equal(new Rect(1024 / 2 - 90, 10, 180, 60), page.Node(1).Bounds);
            Assert.True(page.Node(2).Bounds.Y > page.Node(1).Bounds.Bottom);
            Assert.Equal(ExpandButtonPosition.BottomRight, diagram.ExpandButtonPosition);
            Assert.Equal(page.Node(2).Bounds.X - 4, diagram.Bounds.X);

            // A second click restores the left-to-right tree and its bottom-left expand buttons.
            Plugin.Click(button);
            Assert.Equal(new Rect(10, 10, 180, 60), page.Node(1).Bounds);
            Assert.True(page.Node(2).Bounds.X > page.Node(1).Bounds.Right);
            Assert.Equal(ExpandButtonPosition.BottomLeft, diagram.ExpandButtonPosition);

            // In the layered layout the button works the other way round: the click turns a
            // top-down graph into a left-to-right one.
            ProcessItem[] items = Tree();
            items[2].Children.Add(4);
            SetParents(items);
            page = Start("", Data(items));
            Plugin.Click(page.Find<Button>("btnLayoutChange"));
            Assert.True(page.Node(2).Bounds.X > page.Node(1).Bounds.Right);
            Assert.True(page.Node(4).Bounds.X > page.Node(3).Bounds.Right);
            Assert.Equal(ExpandButtonPosition.BottomRight, page.Find<Diagram>("diagram").ExpandButtonPosition);
        }

        [Fact]
        public void TheSliderZooms()
        {
            Page page = Start("", Data(Tree()));
            // A slider value of 150 sets both the percent caption and the diagram's zoom factor to
            // 150.
            Plugin.Input(() => page.Find<Slider>("slider").Value = 150);
            Assert.Equal("150%", page.Find<TextBlock>("sliderText").Text);
            Assert.Equal(150, page.Find<Diagram>("diagram").ZoomFactor);
        }

        [Fact]
        public void ANodeClickOpensTheLinkOrRefusesAccess()
        {
            ProcessItem[] items = Tree();
            items[1].Accessible = false;
            items[2].Link = null;
            items[3].Link = "Tasks/4";
            Page page = Start("", Data(items));
            var diagram = page.Find<Diagram>("diagram");
            // Clicks one pixel inside the node's top-left corner so the hit lands on that shape.
            void Click(long id) => Plugin.Input(() => diagram.Click(new Point(page.Node(id).Bounds.X + 1, page.Node(id).Bounds.Y + 1)));

            // Item 1 navigates to its link. Item 2 is not accessible and gets the permission
            // message box. Item 3 has no link and gets the same message. Item 4's relative link
            // "Tasks/4" fails as an invalid URI, and that error is passed on to the page script.
            Click(1);
            Assert.EndsWith("navigate http://localhost/Tasks/1" + Environment.NewLine, Browser.ToString());
            Click(2);
            Assert.EndsWith("message box [Access permission] You have no permission to access" + Environment.NewLine, Browser.ToString());
            Click(3);
            Assert.EndsWith("You have no permission to access" + Environment.NewLine, Browser.ToString());
            Click(4);
            Assert.Contains("eval throw new Error(\"Unhandled Error in Silverlight 2 Application Invalid URI", Browser.ToString());
        }

        [Fact]
        public void TheLegendShowsSixSwatchesWithTheirLabels()
        {
            // Each legend entry is a Rect and Label pair, named from one shared prefix. The
            // swatch's fill reuses the matching status image, so legend and shapes cannot drift
            // apart.
            var legend = Start("").Find<LegendControl>("legend");
            string[] labels = { "Draft", "NewInprocess", "Completed", "OverDue", "Suppressed", "ItemSent" };
            Assert.Equal(
                new[] { "DRAFT", "NEW/IN PROGRESS", "COMPLETED", "OVER DUE", "SUPPRESSED", "ITEM SENT" },
                labels.Select(l => legend.Find<TextBlock>(l + "Label").Text));
            Assert.Equal(
                new[] { "Draft", "Active", "Completed", "Overdue", "Finalized", "Sent" },
                labels.Select(l => System.IO.Path.GetFileNameWithoutExtension(((BitmapImage)((ImageBrush)legend.Find<Rectangle>(l + "Rect").Fill).ImageSource).UriSource.OriginalString)));
            // Each label sits level with its swatch and at least 20 to its right.
            Assert.All(labels, l => Assert.Equal(legend.Find<Rectangle>(l + "Rect").Top(), legend.Find<TextBlock>(l + "Label").Top()));
            Assert.All(labels, l => Assert.True(legend.Find<TextBlock>(l + "Label").Left() >= legend.Find<Rectangle>(l + "Rect").Left() + 20));
        }

        [Fact]
        public void RightToLeftMovesCaptionsZoomHeaderAndLegend()
        {
            // With RightToLeft and Hebrew, the button caption, slider header, tooltip word order
            // and legend all change. The swatches move to 20, and each label's left edge differs
            // with its text.
            Page page = Start("", Data(Tree()), "RightToLeft=true", "Language=he-IL");
            Assert.Equal("Select position", page.Find<Button>("btnLayoutChange").Content);
            Assert.Equal(1024 - 132, page.Find<TextBlock>("sliderHeader").Left());
            Assert.Equal("Owner 1 Sent by" + Environment.NewLine + "to1@example.com Action sent to" + Environment.NewLine + "Subject 1", page.Node(1).ToolTip);

            var legend = page.Find<LegendControl>("legend");
            Assert.Equal(20, legend.Find<Rectangle>("DraftRect").Left());
            Assert.Equal(new[] { 120d, 94, 125, 120, 114, 120 }, new[] { "Draft", "NewInprocess", "Completed", "OverDue", "Suppressed", "ItemSent" }.Select(l => legend.Find<TextBlock>(l + "Label").Left()));
            Assert.Equal("DRAFT", legend.Find<TextBlock>("DraftLabel").Text);

            // "yes" is not read as true. The header stays at 1024 − 115, the same right offset as
            // the 800 − 115 = 685 seen after a resize.
            Assert.Equal(1024 - 115, Start("", Data(Tree()), "RightToLeft=yes").Find<TextBlock>("sliderHeader").Left());
        }

        [Fact]
        public void AWindowResizeResizesThePageAndPinsTheControls()
        {
            Page page = Start("", Data(Tree()));
            // The fake browser window is shrunk before the resize event fires, so the page must
            // read the new size from it.
            WindowWidth = 800;
            WindowHeight = 600;
            Plugin.FireEvent("onresize");

            Assert.Equal((800d, 600d), (page.Width, page.Height));
            Assert.Equal((800d, 600d), (page.Find<Canvas>("LayoutRoot").ActualWidth, page.Find<Canvas>("LayoutRoot").ActualHeight));
            Assert.Equal((800d, 600d), (page.Find<ScrollViewer>("scrollViewer").Width, page.Find<ScrollViewer>("scrollViewer").Height));
            var diagram = page.Find<Diagram>("diagram");
            // The diagram keeps 24 less width and 10 less height than the page, 800 − 24 and 600 −
            // 10. The 768-high page in the debug log gives 758 the same way.
            Assert.Equal((776d, 590d), (diagram.MinWidth, diagram.Height));

            var legend = page.Find<LegendControl>("legend");
            // Every control keeps a fixed offset from the right and bottom edges. For example, the
            // slider header lands at 800 − 115.
            Assert.Equal((615d, 455d), (legend.Left(), legend.Top()));
            Assert.Equal((640d, 428d), (page.Find<Button>("btnLayoutChange").Left(), page.Find<Button>("btnLayoutChange").Top()));
            Assert.Equal((690d, 303d), (page.Find<Slider>("slider").Left(), page.Find<Slider>("slider").Top()));
            Assert.Equal((687d, 403d), (page.Find<TextBlock>("sliderText").Left(), page.Find<TextBlock>("sliderText").Top()));
            Assert.Equal((685d, 285d), (page.Find<TextBlock>("sliderHeader").Left(), page.Find<TextBlock>("sliderHeader").Top()));
        }

        [Fact]
        public void DebugShowsTheLogAndANewSessionStartsEmpty()
        {
            // The "?debug" query makes the log link visible, and the log records the item count
            // and the layout sizes.
            Page page = Start("?debug", Data(Tree()));
            var showLog = page.Find<HyperlinkButton>("btnShowLog");
            Assert.Equal(Visibility.Visible, showLog.Visibility);
            WaitForLog("Items count: 4;");
            string log = WaitForLog("Width=1024 | Height=768 | Diagram.Width=NaN | Diagram.Height=758 | Diagram.MinWidth=993.28");

            Plugin.Click(showLog);
            // The log frame is the last child added to LayoutRoot. Its first child shows the log
            // text, and its second child is the close button.
            var frame = (Canvas)page.Find<Canvas>("LayoutRoot").Children.Last();
            Assert.Equal(log, ((TextBox)frame.Children[0]).Text);
            Plugin.Click((Button)frame.Children[1]);
            Assert.Equal(Visibility.Collapsed, frame.Visibility);
            // Without "?debug" the log link stays collapsed.
            Assert.Equal(Visibility.Collapsed, Start("", Data(Tree())).Find<HyperlinkButton>("btnShowLog").Visibility);
        }

        [Fact]
        public void ANewSessionsLogStartsEmpty()
        {
            // Runs the host page in its own process and feeds it commands on standard input.
            // Closing the input marks the end of the commands. Output is read to the end before
            // waiting, so a full output pipe cannot block the child's exit.
            string RunHostPage()
            {
                var start = new System.Diagnostics.ProcessStartInfo("dotnet", "HostPage.dll process.xml ?debug")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    WorkingDirectory = AppContext.BaseDirectory,
                };
                using var host = System.Diagnostics.Process.Start(start);
                host.StandardInput.Write("press btnShowLog\nshow\n");
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Equal(0, host.ExitCode);
                return output;
            }

            // The first run only fills a log. The second run must show one TextBox holding its own
            // item count exactly once, so nothing carries over between sessions.
            RunHostPage();
            string[] shown = RunHostPage().Split('\n').Where(l => l.Contains("TextBox - ")).ToArray();
            Assert.Single(shown);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(shown[0], "Items count: 8;"));
        }

        [Fact]
        public void ErrorsOfTheStartReachThePageScript()
        {
            ProcessItem[] items = Tree();
            items[3].Selected = false;
            Start("", Data(items));
            // Start throws when no item is selected. The exception text must reach the page script
            // as a thrown script error.
            Assert.Contains("eval throw new Error(\"Unhandled Error in Silverlight 2 Application Sequence contains no matching element", Browser.ToString());

            // Data that is not Base64 fails the same way.
            Start("", "Data=not Base64!");
            Assert.Contains("eval throw new Error(\"Unhandled Error in Silverlight 2 Application The input is not a valid Base-64 string", Browser.ToString());
        }

        [Fact]
        public void TheHostPageLearnsThatLoadingFinished()
        {
            Start("", Data(Tree()));
            // A finished start sets the host page attribute to 1.
            Assert.Contains("attribute SelraNiaFinishedLoading value=1", Browser.ToString());

            // With the flag turned off, the start ends in a null reference error reported to the
            // script.
            Start("", false, Data(Tree()));
            Assert.Contains("eval throw new Error(\"Unhandled Error in Silverlight 2 Application Object reference not set", Browser.ToString());
        }

        [Fact]
        public void TheExpandButtonHidesAndShowsABranch()
        {
            Page page = Start("", Data(Tree()));
            var diagram = page.Find<Diagram>("diagram");
            // Collapsing the root hides every other shape and all links.
            Plugin.Input(() => diagram.ClickExpandButton(page.Node(1)));
            Assert.Equal(new[] { true, false, false, false }, diagram.Nodes.Select(n => n.Visible));
            Assert.All(diagram.Links, l => Assert.False(l.Visible));

            // Item 4 hangs under item 2. Collapsing 2 before expanding the root keeps 4 hidden,
            // and expanding 2 afterwards shows it again.
            Plugin.Input(() => diagram.ClickExpandButton(page.Node(2)));
            Plugin.Input(() => diagram.ClickExpandButton(page.Node(1)));
            Assert.Equal(new[] { true, true, true, false }, diagram.Nodes.Select(n => n.Visible));
            Plugin.Input(() => diagram.ClickExpandButton(page.Node(2)));
            Assert.All(diagram.Nodes, n => Assert.True(n.Visible));
        }
    }
}
