// A small working replacement of DiagramLite's nodes, links and their looks, written from the
// plug-in's use of them.
namespace MindFusion.Diagramming.Silverlight
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    public sealed class DashStyle
    {
    }

    public static class DashStyles
    {
        public static DashStyle Solid { get; } = new DashStyle();
    }

    public enum ArrowHead
    {
        EquilateralArrow
    }

    public enum StringAlignment
    {
        Center
    }

    public sealed class StringFormat
    {
        public StringFormat(StringAlignment alignment, StringAlignment lineAlignment)
        {
            this.Alignment = alignment;
            this.LineAlignment = lineAlignment;
        }

        public StringAlignment Alignment { get; }
        public StringAlignment LineAlignment { get; }
    }

    public sealed class Shape
    {
        internal Shape(string id)
        {
            this.Id = id;
        }

        public string Id { get; }
    }

    public static class Shapes
    {
        /// <summary>
        /// Only a rectangle is defined here, whereas the library offers many predefined shapes.
        /// </summary>
        public static Shape Rectangle { get; } = new Shape("Rectangle");
    }

    public sealed class Pen
    {
        public Pen(Brush brush, double thickness, DashStyle dashStyle)
        {
            this.Brush = brush;
            this.Thickness = thickness;
            this.DashStyle = dashStyle;
        }

        public Brush Brush { get; set; }
        public double Thickness { get; set; }
        public DashStyle DashStyle { get; set; }
    }

    /// <summary>
    /// The pen, brush, font, text and image are only stored so the host can print them, whereas the
    /// library's nodes draw them.
    /// </summary>
    public class DiagramNode
    {
        private bool expanded = true;

        public DiagramNode(Diagram parent)
        {
            this.Parent = parent;
            this.Pen = new Pen(new SolidColorBrush(Colors.Black), 1, DashStyles.Solid);
        }

        /// <summary>A copy of the prototype, with a pen of its own.</summary>
        public DiagramNode(DiagramNode prototype)
        {
            this.Parent = prototype.Parent;
            this.Bounds = prototype.Bounds;
            this.Pen = new Pen(prototype.Pen.Brush, prototype.Pen.Thickness, prototype.Pen.DashStyle);
            this.Brush = prototype.Brush;
            this.ToolTip = prototype.ToolTip;
            this.Cursor = prototype.Cursor;
            this.Expandable = prototype.Expandable;
        }

        public Diagram Parent { get; }
        public Rect Bounds { get; set; }
        public double Width => this.Bounds.Width;
        public double Height => this.Bounds.Height;
        public Pen Pen { get; set; }
        public Brush Brush { get; set; }
        public string ToolTip { get; set; }
        public Cursor Cursor { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Expandable { get; set; }
        public bool Visible { get; set; } = true;

        internal IEnumerable<DiagramLink> OutgoingLinks => this.Parent.Links.Where(l => l.Origin == this);

        /// <summary>Collapsing hides the nodes and links that hang below through outgoing links; expanding shows them again.</summary>
        public bool Expanded
        {
            get
            {
                return this.expanded;
            }

            set
            {
                if (this.expanded != value)
                {
                    this.expanded = value;
                    ShowBranch(this, value, new HashSet<DiagramNode> { this });
                }
            }
        }

        private static void ShowBranch(DiagramNode node, bool show, HashSet<DiagramNode> seen)
        {
            foreach (DiagramLink link in node.OutgoingLinks)
            {
                link.Visible = show;
                if (seen.Add(link.Destination))
                {
                    link.Destination.Visible = show;
                    if (link.Destination.Expanded)
                    {
                        ShowBranch(link.Destination, show, seen);
                    }
                }
            }
        }
    }

    public class ShapeNode : DiagramNode
    {
        public ShapeNode(Diagram parent)
            : base(parent)
        {
        }

        public ShapeNode(ShapeNode prototype)
            : base(prototype)
        {
            this.Text = prototype.Text;
            this.FontSize = prototype.FontSize;
            this.FontFamily = prototype.FontFamily;
            this.TextFormat = prototype.TextFormat;
            this.Shape = prototype.Shape;
            this.Image = prototype.Image;
        }

        public string Text { get; set; }
        public double FontSize { get; set; } = 12;
        public FontFamily FontFamily { get; set; } = new FontFamily("Arial");
        public StringFormat TextFormat { get; set; }
        public Shape Shape { get; set; } = Shapes.Rectangle;
        public ImageSource Image { get; set; }
    }

    public class DiagramLink
    {
        internal DiagramLink(DiagramNode origin, DiagramNode destination)
        {
            this.Origin = origin;
            this.Destination = destination;
            this.Straighten();
        }

        public DiagramNode Origin { get; }
        public DiagramNode Destination { get; }
        public ArrowHead HeadShape { get; set; }
        public Brush Brush { get; set; }
        public bool Visible { get; set; } = true;

        /// <summary>The link's points, from origin to destination.</summary>
        public List<Point> ControlPoints { get; set; }

        /// <summary>One straight segment from the origin's centre to the destination's.</summary>
        internal void Straighten()
        {
            this.ControlPoints = new List<Point> { Center(this.Origin.Bounds), Center(this.Destination.Bounds) };
        }

        internal static Point Center(Rect bounds)
        {
            return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }
    }
}
