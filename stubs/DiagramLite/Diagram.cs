// A small working replacement of DiagramLite's Diagram control, written from the plug-in's use of
// it: nodes, links, zoom, node clicks, expand buttons and fitting the diagram to its items. It
// holds what a diagram holds; nothing is drawn (the host prints it).
namespace MindFusion.Diagramming.Silverlight
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public enum ExpandButtonPosition
    {
        BottomLeft,
        BottomRight
    }

    public enum Behavior
    {
        AddChildren
    }

    public sealed class DiagramNodeCollection : List<DiagramNode>
    {
    }

    public sealed class DiagramLinkCollection : List<DiagramLink>
    {
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(DiagramNode node, Point mousePosition)
        {
            this.Node = node;
            this.MousePosition = mousePosition;
        }

        public DiagramNode Node { get; }
        public Point MousePosition { get; }
    }

    public sealed class Factory
    {
        private readonly Diagram diagram;

        internal Factory(Diagram diagram)
        {
            this.diagram = diagram;
        }

        /// <summary>Makes a link from origin to destination and adds it to the diagram.</summary>
        public DiagramLink CreateDiagramLink(DiagramNode origin, DiagramNode destination)
        {
            var link = new DiagramLink(origin, destination);
            this.diagram.Links.Add(link);
            return link;
        }
    }

    public class Diagram : Control
    {
        public Diagram()
        {
            this.Factory = new Factory(this);
        }

        public DiagramNodeCollection Nodes { get; } = new DiagramNodeCollection();
        public DiagramLinkCollection Links { get; } = new DiagramLinkCollection();
        public Factory Factory { get; }
        public bool NodesExpandable { get; set; }
        public ExpandButtonPosition ExpandButtonPosition { get; set; }
        public Brush ExpandButtonBrush { get; set; }
        public Behavior Behavior { get; set; }

        /// <summary>In percent: 100 shows the diagram at its size.</summary>
        public double ZoomFactor { get; set; } = 100;

        /// <summary>The diagram's logical area.</summary>
        public Rect Bounds { get; set; }

        public event EventHandler<NodeEventArgs> NodeClicked;

        /// <summary>Sets each link to one straight segment from its origin to its destination.</summary>
        public void RouteAllLinks()
        {
            foreach (DiagramLink link in this.Links)
            {
                link.Straighten();
            }
        }

        /// <summary>Sets Bounds to the box around all visible nodes and links, plus the margin.</summary>
        public void ResizeToFitItems(double margin)
        {
            var points = this.Nodes.Where(n => n.Visible).SelectMany(n => new[] { new Point(n.Bounds.Left, n.Bounds.Top), new Point(n.Bounds.Right, n.Bounds.Bottom) })
                .Concat(this.Links.Where(l => l.Visible).SelectMany(l => l.ControlPoints)).ToList();
            if (points.Count > 0)
            {
                double left = points.Min(p => p.X) - margin;
                double top = points.Min(p => p.Y) - margin;
                this.Bounds = new Rect(left, top, points.Max(p => p.X) + margin - left, points.Max(p => p.Y) + margin - top);
            }
        }

        /// <summary>The host's click at a point of the diagram: raises NodeClicked for the visible node under it.</summary>
        public void Click(Point position)
        {
            DiagramNode node = this.Nodes.LastOrDefault(n => n.Visible && n.Bounds.Contains(position));
            if (node != null)
            {
                this.NodeClicked?.Invoke(this, new NodeEventArgs(node, position));
            }
        }

        /// <summary>The host's click on a node's expand button.</summary>
        public void ClickExpandButton(DiagramNode node)
        {
            if (this.NodesExpandable && node.Expandable)
            {
                node.Expanded = !node.Expanded;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(this.Bounds.Width * this.ZoomFactor / 100, this.Bounds.Height * this.ZoomFactor / 100);
        }
    }
}
