/*
 * Hosts the process diagram inside the browser page. It sizes its panels and the diagram to the
 * space reported by host-page JavaScript, checks the items for duplicate IDs and multiple parents,
 * and draws them with DiagramPainter only when no ID repeats. Browser resizes and SizeChanged
 * events re-run the sizing. When the layout root's size changes, the legend, the layout button and
 * the zoom slider are placed from its bottom-right corner, in that order. The date format,
 * right-to-left flag and tree flag are static, so the most recently constructed Page sets them for
 * every reader.
 */
namespace SelraNia.Web.Enhancements.ProcessExplorer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using SelraNia.Common.Types;
    using SelraNia.Web.Enhancements.ProcessExplorer.Controls;
    using SelraNia.Web.Enhancements.ProcessExplorer.Helpers;
    using SelraNia.Web.Enhancements.ProcessExplorer.Templates;
    using MindFusion.Diagramming.Silverlight;
    using SelraNia.Web.Enhancements.ProcessExplorer.Resources;

    public partial class Page : UserControl
    {
        private readonly ProcessItem[] items;
        private readonly CultureInfo culture;
        private static bool isTreeDataSource = true;
        private static bool rightToLeft = false;
        private static string userDateFormat = string.Empty;

        public event EventHandler ChangeLayout;

        /// <summary>
        /// A fixed top-left anchor for the first shape when the diagram flows left to right.
        /// </summary>
        public Point RootItemLeftToRightPosition
        {
            get
            {
                return new Point
                {
                    X = 10,
                    Y = 10
                };
            }
        }

        /// <summary>
        /// Centres a 180-wide shape horizontally; for example, a width of 1000 gives X = 410, so
        /// the shape spans 410 to 590 around the midpoint 500.
        /// </summary>
        public Point RootItemTopToBottomPosition
        {
            get
            {
                return new Point
                {
                    X = this.Width / 2 - 90,
                    Y = 10
                };
            }
        }

        public bool DebugMode
        {
            get
            {
                // Re-reads the browser query string on each access, and is true whenever a "debug"
                // key is present, whatever its value.
                return HtmlPage.Document.QueryString.ContainsKey("debug");
            }
        }

        public static string DateFormat
        {
            get
            {
                return userDateFormat;
            }
        }

        public static bool IsTreeDataSource
        {
            get
            {
                return isTreeDataSource;
            }
        }

        public static bool RightToLeft
        {
            get
            {
                return rightToLeft;
            }
        }

        /// <summary>
        /// Order matters here. ResizeControls runs before drawing so the diagram already has its
        /// size, and validation must pass before DiagramPainter runs. The static fields are
        /// overwritten on every construction.
        /// </summary>
        public Page(ProcessItem[] items, CultureInfo culture, bool isRightToLeft, string dateFormat)
        {
            DateTime startTime = DateTime.Now;

            this.InitializeComponent();
            this.items = items;
            this.culture = culture;
            rightToLeft = isRightToLeft;
            userDateFormat = dateFormat;

            this.ResizeControls();
            this.RegisterEvents();

            // An empty array skips both validation and drawing.
            if (items.Length > 0)
            {
                var res = this.ValidateErrorDataSource(items);

                this.ValidateWarningDataSource(items);

                // Duplicate IDs block drawing entirely; multiple parents only clear the tree flag,
                // and the diagram is still drawn.
                if (res)
                {
                    var painter = new DiagramPainter(this.diagram, items, this);
                    painter.Draw();
                }
            }

            if (rightToLeft)
            {
                this.SetRTLProperties();
            }

            if (DebugMode)
            {
                this.btnShowLog.Visibility = Visibility.Visible;

                DateTime finalTime = DateTime.Now;
                double dt = finalTime.Subtract(startTime).TotalSeconds;
                LogHelper.Write(
                    string.Format("Items count: {0}; time: {1} seconds.", items.Count(), dt),
                    LogLevel.Information);

                LogHelper.Write(
                    string.Format("Width={0} | Height={1} | Diagram.Width={2} | Diagram.Height={3} | Diagram.MinWidth={4} | Diagram.ActualWidth={5} | Diagram.ActualHeight={6}", this.Width, this.Height, this.diagram.Width, this.diagram.Height, this.diagram.MinWidth, this.diagram.ActualWidth, this.diagram.ActualHeight),
                    LogLevel.Information);
            }

            this.Loaded += (sender, e) =>
                {
                    // Signals the host page that the control has loaded; this requires an element
                    // with that ID to exist in the page.
                    HtmlPage.Document.GetElementById("SelraNiaFinishedLoading").SetAttribute("value", "1");
                };
        }

        void Window_Resize(object sender, HtmlEventArgs args)
        {
            this.ResizeControls();
        }

        void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // sliderText can still be null if the slider raises ValueChanged before that element
            // exists.
            if (this.sliderText == null)
                return;

            try
            {
                // The slider value is a percentage, and Convert.ToInt32 rounds it half to even, so
                // 87.6 shows "88%" and 100.5 shows "100%"; the diagram zoom takes the unrounded
                // value.
                this.sliderText.Text = Convert.ToInt32(e.NewValue).ToString() + "%";
                this.diagram.ZoomFactor = e.NewValue;
            }
            catch
            {
            }
        }

        void btnLayoutChange_Click(object sender, RoutedEventArgs e)
        {
            if (this.ChangeLayout != null)
            {
                this.ChangeLayout(this, EventArgs.Empty);
            }
        }

        void btnShowLog_Click(object sender, RoutedEventArgs e)
        {
            // Builds a 600 by 350 grey panel centred on the page; a Height of 800 gives a top of
            // 225. The 310-high text box and the 30-high Close button at (560, 315) share that
            // height.
            var frame = new Canvas();
            frame.Height = 350;
            frame.Width = 600;
            frame.Background = new SolidColorBrush(Colors.Gray);
            try
            {
                frame.SetValue(Canvas.TopProperty, this.Height / 2 - 175);
            }
            catch
            {
            }

            try
            {
                frame.SetValue(Canvas.LeftProperty, this.Width / 2 - 300);
            }
            catch
            {
            }

            var tbLog = new TextBox();
            tbLog.Height = 310;
            tbLog.Width = 600;
            tbLog.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            tbLog.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            tbLog.IsReadOnly = true;

            var btnClose = new Button();
            btnClose.Content = "Close";
            btnClose.Height = 30;
            btnClose.Width = 40;
            // Close only collapses the frame, and each click adds a new frame showing a fresh
            // snapshot of the log.
            btnClose.Click += (s, ex) => { frame.Visibility = Visibility.Collapsed; };

            frame.Children.Add(tbLog);
            frame.Children.Add(btnClose);

            btnClose.SetValue(Canvas.TopProperty, 315d);
            btnClose.SetValue(Canvas.LeftProperty, 560d);

            tbLog.Text = LogHelper.Read();
            this.LayoutRoot.Children.Add(frame);
        }

        void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.ResizeControls(e);
        }

        private void RegisterEvents()
        {
            // Browser resizes re-query the host page's size functions, while the control's own
            // SizeChanged uses the size carried by the event.
            HtmlPage.Window.AttachEvent("onresize", this.Window_Resize);
            this.SizeChanged += this.Page_SizeChanged;
        }

        private static double GetBrowserWidth()
        {
            // Calls a JavaScript function that the host page must define, and converts its return
            // value to a double.
            return Convert.ToDouble(HtmlPage.Window.Invoke("GetAvailableWidth"));
        }

        private static double GetBrowserHeight()
        {
            return Convert.ToDouble(HtmlPage.Window.Invoke("GetAvailableHeight"));
        }

        /// <summary>
        /// Sets the RTL properties in case of right to left culture.
        /// </summary>
        private void SetRTLProperties()
        {
            // The labels are converted from logical to visual character order for right-to-left
            // display; the legend rearranges its own layout.
            this.btnLayoutChange.Content = Helpers.BidiHelper.LogicalToVisual(Resource.LayoutButton);
            this.sliderHeader.Text = Helpers.BidiHelper.LogicalToVisual(Resource.SliderHeader);
            this.legend.ApplyRTLCultureLayout();
        }

        private bool ValidateErrorDataSource(ProcessItem[] dataSource)
        {
            bool result = true;

            // Groups the items by ID and keeps the groups with more than one member. For IDs 1, 2,
            // 2, 3, 3, 3 this yields ID 2 (count 2) and ID 3 (count 3), so two errors are logged
            // and the result is false. The query is deferred, so Count() and the loop below each
            // evaluate it again.
            var dups = from item in dataSource
                       group item by item.ID into g
                       select new { ID = g.Key, Count = g.Count() }
                        into dupItem
                       where dupItem.Count > 1
                       select dupItem;

            if (dups.Count() > 0)
            {
                result = false;
                foreach (var item in dups)
                {
                    LogHelper.Write(string.Format("Data error - duplicate item #{0}",
                                                  item.ID), LogLevel.Error);
                }
            }

            return result;
        }

        private void ValidateWarningDataSource(ProcessItem[] dataSource)
        {
            // Above 20 items the multiple-parent check is skipped and the data is treated as a
            // tree.
            if (dataSource != null && dataSource.Count() > 20)
            {
                isTreeDataSource = true;
                return;
            }

            // An item with more than one parent means the data is not a tree, so the tree layout
            // flag is cleared; it is set first, since an earlier page may have cleared it.
            isTreeDataSource = true;
            // An item whose Parents list holds 3 and 5 clears the flag; in debug mode it is logged
            // with "(parents: 3,5)".
            var warns = from item in dataSource where item.Parents.Count() > 1 select item;

            if (warns.Count() > 0)
            {
                isTreeDataSource = false;

                if (DebugMode)
                {
                    foreach (var item in warns)
                    {
                        LogHelper.Write(
                            string.Format(
                            "Data warning - multiple parents for item #{0}({1}) (parents: {2})",
                            item.ID,
                            item.Subject,
                            string.Join(",", this.ConvertAll<long, string>(item.Parents, Convert.ToString).ToArray())),
                            LogLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Maps every element in order into a new list, created with the source's count as its
        /// capacity.
        /// </summary>
        public List<TOutput> ConvertAll<T, TOutput>(List<T> source, Converter<T, TOutput> converter)
        {
            List<TOutput> result = new List<TOutput>(source.Count);
            for (int i = 0; i < source.Count; i++)
            {
                result.Add(converter(source[i]));
            }
            return result;
        }

        private void ResizeControls()
        {
            // The diagram gets 97% of the width as its minimum, with 10 pixels taken off the
            // height; a 1000 by 700 area gives a MinWidth of 970 and a Height of 690, before the
            // diagram is fitted to its items.
            var height = GetBrowserHeight();
            var width = GetBrowserWidth();

            this.ResizeControls(width, height);

            this.diagram.MinWidth = width * 0.97;
            this.diagram.Height = height - 10;

            this.diagram.ResizeToFitItems(diagram.Margin.Bottom);
        }

        private void ResizeControls(SizeChangedEventArgs e)
        {
            // An empty size carries no usable dimensions, so it is ignored.
            if (e.NewSize.IsEmpty)
                return;

            this.ResizeControls(e.NewSize.Width, e.NewSize.Height);
        }

        private void ResizeControls(double width, double height)
        {
            // Setting Width or Height raises SizeChanged, which calls back here with the same
            // size. This check ends that cycle.
            if (this.Width == width && this.Height == height)
            {
                return;
            }

            this.Width = this.scrollViewer.Width = this.LayoutRoot.Width = width;

            this.Height = this.scrollViewer.Height = this.LayoutRoot.Height = height;
        }

        private void RelocateLegend(double newHeight, double newWidth)
        {
            // Anchors the legend 35 pixels from the right edge and 15 from the bottom; for a 1000
            // by 700 area and a 200 by 100 legend, left is 765 and top is 585.
            double top = newHeight - 15 - this.legend.Height;
            double left = newWidth - 35 - this.legend.Width;

            this.legend.SetValue(Canvas.LeftProperty, left);
            this.legend.SetValue(Canvas.TopProperty, top);

            this.RelocateChangeLayoutButton(top, left);
        }

        private void RelocateChangeLayoutButton(double legendTop, double legendLeft)
        {
            // Puts the button 5 pixels above the legend and 25 pixels right of its left edge; with
            // the legend above and a 25-high button, the result is top 555 and left 790.
            double btnTop = legendTop - 5 - this.btnLayoutChange.Height;
            this.btnLayoutChange.SetValue(Canvas.TopProperty, btnTop);

            double btnLeft = legendLeft + 25;
            this.btnLayoutChange.SetValue(Canvas.LeftProperty, btnLeft);
        }

        private void ResizeZoomSlider(double newHeight, double newWidth)
        {
            this.slider.Height = 100;
            double left = newWidth - 90 - this.slider.Width;
            this.slider.SetValue(Canvas.LeftProperty, left);

            // This reads the button's top, so it must run after RelocateLegend. A button top of
            // 555 puts the 100-high slider at 430, its text at 530 and its header at 412.
            double top = Convert.ToDouble(this.btnLayoutChange.GetValue(Canvas.TopProperty))
                - this.slider.Height - 25;
            this.slider.SetValue(Canvas.TopProperty, top);

            left = newWidth - 113;
            this.sliderText.SetValue(Canvas.LeftProperty, left);

            top = Convert.ToDouble(this.slider.GetValue(Canvas.TopProperty))
                + this.slider.Height;
            this.sliderText.SetValue(Canvas.TopProperty, top);

            // The header moves 17 pixels further left in right-to-left mode.
            left = rightToLeft ? newWidth - 132 : newWidth - 115;
            this.sliderHeader.SetValue(Canvas.LeftProperty, left);
            top = Convert.ToDouble(this.slider.GetValue(Canvas.TopProperty)) - 18;
            this.sliderHeader.SetValue(Canvas.TopProperty, top);
        }

        private void diagram_NodeClicked(object sender, NodeEventArgs e)
        {
            // Only clicks inside the node's bounds count, and the node must be a ShapeControl
            // whose Tag holds its ProcessItem.
            if (e.Node.Bounds.Contains(e.MousePosition))
            {
                var item = (ProcessItem)(e.Node as ShapeControl).Tag;
                // An inaccessible item shows a permission message and never navigates, even when
                // it has a link.
                if (!item.Accessible)
                {
                    MessageBox.Show(Resource.PermissionMessegeBox, Resource.PermissionMessegeBoxCaption, MessageBoxButton.OK);
                    return;
                }

                if (!string.IsNullOrEmpty(item.Link))
                {
                    // The whole browser window navigates away, and the single-argument Uri
                    // constructor requires the link to be an absolute URI.
                    HtmlPage.Window.Navigate(new Uri(item.Link));
                }
            }
        }

        private void LayoutRoot_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The legend must be placed before the slider, because the slider's position is
            // computed from the layout button that RelocateLegend moves.
            this.RelocateLegend(e.NewSize.Height, e.NewSize.Width);
            this.ResizeZoomSlider(e.NewSize.Height, e.NewSize.Width);
        }

        private void Page_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.ResizeControls(e);
        }

        private void diagram_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }
    }
}
