// A small working replacement of DiagramLite's tree and layered layouts, written from the
// plug-in's use of them.
namespace MindFusion.Diagramming.Silverlight.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public enum TreeLayoutDirection
    {
        LeftToRight,
        TopToBottom
    }

    public enum TreeLayoutLinkType
    {
        Straight,
        Cascading
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public enum LayeredLayoutLinkType
    {
        Straight
    }

    public class TreeLayout
    {
        public DiagramNode Root { get; set; }
        public bool KeepRootPosition { get; set; }
        public TreeLayoutDirection Direction { get; set; }
        public double LevelDistance { get; set; }
        public double NodeDistance { get; set; }
        public TreeLayoutLinkType LinkStyle { get; set; }
        public bool IgnoreLinkDirection { get; set; }

        private bool LeftToRight => this.Direction == TreeLayoutDirection.LeftToRight;

        /// <summary>
        /// From the root, each node's children (the nodes linked from it) go one level further;
        /// levels lie LevelDistance apart along the direction, siblings NodeDistance apart across
        /// it, and each parent is centred on its children's block.
        /// </summary>
        public void Arrange(Diagram diagram)
        {
            DiagramNode root = this.Root ?? diagram.Nodes.FirstOrDefault(n => !diagram.Links.Any(l => l.Destination == n));
            if (root == null)
            {
                return;
            }

            var children = new Dictionary<DiagramNode, List<DiagramNode>>();
            var depth = new Dictionary<DiagramNode, int> { [root] = 0 };
            var pending = new Queue<DiagramNode>(new[] { root });
            while (pending.Count > 0)
            {
                DiagramNode node = pending.Dequeue();
                children[node] = diagram.Links
                    .Select(l => l.Origin == node ? l.Destination : this.IgnoreLinkDirection && l.Destination == node ? l.Origin : null)
                    .Where(n => n != null && !depth.ContainsKey(n)).Distinct().ToList();
                foreach (DiagramNode child in children[node])
                {
                    depth[child] = depth[node] + 1;
                    pending.Enqueue(child);
                }
            }

            Func<Rect, double> along = b => this.LeftToRight ? b.Width : b.Height;
            Func<Rect, double> across = b => this.LeftToRight ? b.Height : b.Width;
            var levels = new double[depth.Values.Max() + 1];
            for (int i = 1; i < levels.Length; i++)
            {
                levels[i] = levels[i - 1] + depth.Where(p => p.Value == i - 1).Max(p => along(p.Key.Bounds)) + this.LevelDistance;
            }

            var extents = new Dictionary<DiagramNode, double>();
            double Block(DiagramNode node) => children[node].Sum(Extent) + this.NodeDistance * Math.Max(children[node].Count - 1, 0);
            double Extent(DiagramNode node) => extents.TryGetValue(node, out double e) ? e : extents[node] = Math.Max(across(node.Bounds), Block(node));
            void Place(DiagramNode node, double start)
            {
                double level = levels[depth[node]];
                double position = start + (Extent(node) - across(node.Bounds)) / 2;
                node.Bounds = this.LeftToRight
                    ? new Rect(level, position, node.Bounds.Width, node.Bounds.Height)
                    : new Rect(position, level, node.Bounds.Width, node.Bounds.Height);
                double next = start + (Extent(node) - Block(node)) / 2;
                foreach (DiagramNode child in children[node])
                {
                    Place(child, next);
                    next += Extent(child) + this.NodeDistance;
                }
            }

            Rect kept = root.Bounds;
            Place(root, 0);
            if (this.KeepRootPosition)
            {
                Shift(depth.Keys, kept.X - root.Bounds.X, kept.Y - root.Bounds.Y);
            }

            foreach (DiagramLink link in diagram.Links.Where(l => depth.ContainsKey(l.Origin) && depth.ContainsKey(l.Destination)))
            {
                this.UpdateLink(link, false);
            }
        }

        /// <summary>
        /// Sets the link's points: one straight segment, or for the Cascading style orthogonal
        /// segments that leave and enter the nodes along the direction. A reversed link is routed
        /// from its destination, and its points still run from origin to destination.
        /// </summary>
        public void UpdateLink(DiagramLink link, bool reversed)
        {
            if (this.LinkStyle != TreeLayoutLinkType.Cascading)
            {
                link.Straighten();
                return;
            }

            Rect from = (reversed ? link.Destination : link.Origin).Bounds;
            Rect to = (reversed ? link.Origin : link.Destination).Bounds;
            Point At(double along, double across) => this.LeftToRight ? new Point(along, across) : new Point(across, along);
            double fromMiddle = this.LeftToRight ? from.Y + from.Height / 2 : from.X + from.Width / 2;
            double toMiddle = this.LeftToRight ? to.Y + to.Height / 2 : to.X + to.Width / 2;
            bool forward = this.LeftToRight ? to.Left >= from.Right : to.Top >= from.Bottom;
            double start = this.LeftToRight ? (forward ? from.Right : from.Left) : (forward ? from.Bottom : from.Top);
            double end = this.LeftToRight ? (forward ? to.Left : to.Right) : (forward ? to.Top : to.Bottom);
            double middle = (start + end) / 2;
            var points = new List<Point> { At(start, fromMiddle), At(middle, fromMiddle), At(middle, toMiddle), At(end, toMiddle) };
            if (reversed)
            {
                points.Reverse();
            }

            link.ControlPoints = points;
        }

        internal static void Shift(IEnumerable<DiagramNode> nodes, double dx, double dy)
        {
            foreach (DiagramNode node in nodes)
            {
                node.Bounds = new Rect(node.Bounds.X + dx, node.Bounds.Y + dy, node.Bounds.Width, node.Bounds.Height);
            }
        }
    }

    public class LayeredLayout
    {
        public DiagramNode Root { get; set; }
        public bool KeepRootPosition { get; set; }
        public Orientation Orientation { get; set; }
        public double LayerDistance { get; set; }
        public double NodeDistance { get; set; }
        public LayeredLayoutLinkType LinkType { get; set; }

        /// <summary>
        /// Each node goes in the layer after the last of its parents (the nodes linked to it);
        /// layers lie LayerDistance apart (Vertical: from top to bottom; Horizontal: from left to
        /// right), the nodes of a layer NodeDistance apart across them.
        /// </summary>
        public void Arrange(Diagram diagram)
        {
            var layers = new Dictionary<DiagramNode, int>();
            int LayerOf(DiagramNode node, HashSet<DiagramNode> path)
            {
                if (layers.TryGetValue(node, out int known))
                {
                    return known;
                }

                if (!path.Add(node))
                {
                    return -1;
                }

                int layer = diagram.Links.Where(l => l.Destination == node).Select(l => LayerOf(l.Origin, path) + 1).DefaultIfEmpty(0).Max();
                path.Remove(node);
                return layers[node] = layer;
            }

            bool vertical = this.Orientation == Orientation.Vertical;
            Func<Rect, double> along = b => vertical ? b.Height : b.Width;
            Func<Rect, double> across = b => vertical ? b.Width : b.Height;
            Rect kept = this.Root?.Bounds ?? default(Rect);
            double position = 0;
            foreach (var layer in diagram.Nodes.GroupBy(n => LayerOf(n, new HashSet<DiagramNode>())).OrderBy(g => g.Key).ToList())
            {
                double next = -(layer.Sum(n => across(n.Bounds)) + this.NodeDistance * (layer.Count() - 1)) / 2;
                // Nodes keep their order from the diagram's node list within a layer, and nothing
                // reorders them to cut link crossings, which the library's layered layout does.
                foreach (DiagramNode node in layer)
                {
                    node.Bounds = vertical
                        ? new Rect(next, position, node.Bounds.Width, node.Bounds.Height)
                        : new Rect(position, next, node.Bounds.Width, node.Bounds.Height);
                    next += across(node.Bounds) + this.NodeDistance;
                }

                position += layer.Max(n => along(n.Bounds)) + this.LayerDistance;
            }

            if (this.KeepRootPosition && this.Root != null)
            {
                TreeLayout.Shift(diagram.Nodes, kept.X - this.Root.Bounds.X, kept.Y - this.Root.Bounds.Y);
            }

            diagram.Links.ForEach(l => l.Straighten());
        }
    }
}
