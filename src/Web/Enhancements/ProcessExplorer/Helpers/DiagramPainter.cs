/*
 * Turns an array of ProcessItem records into a MindFusion diagram, with one ShapeControl node per
 * item and one arrow link for each ID in an item's Children. Each node is styled by a template
 * picked from the item's status and due date. Draw runs the steps in a fixed order: diagram
 * defaults, then nodes (which also pick the layout root and highlight the selected item), then
 * links (which find nodes through the name-to-index map), then routing, layout and resizing.
 * Page.IsTreeDataSource decides whether TreeLayOut or LayeredLayOut arranges the diagram. Each
 * Page.ChangeLayout event flips that layout's direction and arranges the diagram again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SelraNia.Common.Types;
using SelraNia.Web.Enhancements.ProcessExplorer.Controls;
using SelraNia.Web.Enhancements.ProcessExplorer.Templates;
using MindFusion.Diagramming.Silverlight;
using MindFusion.Diagramming.Silverlight.Layout;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Helpers
{
    public class DiagramPainter
    {
        #region fields

        /// <summary>
        /// Spacing between levels: TreeLayout.LevelDistance and LayeredLayout.LayerDistance both
        /// take this value.
        /// </summary>
        private const double LevelDistance = 50.0;
        /// <summary>
        /// Only the tree layout reads this; the layered layout uses its own 80 or 180 depending on
        /// orientation.
        /// </summary>
        private const double NodeDistance = 40.0;

        /// <summary>
        /// These pen settings mark the one node whose item is Selected; see
        /// ApplySelectedShapeProperties.
        /// </summary>
        private const double SelectedShapeBorderThickness = 6.0;
        private readonly DashStyle SelectedShapeBorderDashStyle = DashStyles.Solid;
        private readonly SolidColorBrush SelectedShapeBorderBrush = new SolidColorBrush(Colors.Yellow);
        private readonly ArrowHead DefaultArrowHeadStyle = ArrowHead.EquilateralArrow;
        /// <summary>
        /// Expand-button corner for left-to-right trees and vertical layered layouts; the
        /// top-to-bottom position below serves the other two directions.
        /// </summary>
        private readonly ExpandButtonPosition ExpandPositionLeftToRight = ExpandButtonPosition.BottomLeft;
        private readonly ExpandButtonPosition ExpandPositionTopToBottom = ExpandButtonPosition.BottomRight;
        private const double DiagramMargin = 4.0;


        /// <summary>
        /// Both layouts exist from construction, but only the one matching Page.IsTreeDataSource
        /// gets a Root and is arranged.
        /// </summary>
        private TreeLayout m_treeLayOut = new TreeLayout();

        private LayeredLayout m_layeredLayOut = new LayeredLayout();

        /// <summary>
        /// Maps each node's Name to its index in Diagram.Nodes; BuildNodeDictionary rebuilds it at
        /// the start of CreateLinks, so it reflects the nodes created by the last Draw.
        /// </summary>
        private Dictionary<string, int> shapeMap;

        private MindFusion.Diagramming.Silverlight.Diagram m_diagram;
        private ProcessItem[] m_dataSource;
        private Page m_page;
        private Dictionary<TemplateEnum, IShapeTemplate> m_shapeTemplates;
        #endregion


        // ShapeTemplates as public property (used by ShapeControl)
        public MindFusion.Diagramming.Silverlight.Diagram Diagram { get { return m_diagram; } }
        public ProcessItem[] DataSource { get { return m_dataSource; } set { m_dataSource = value; } }
        public Page Page { get { return m_page; } }
        public Dictionary<TemplateEnum, IShapeTemplate> ShapeTemplates { get { return m_shapeTemplates; } }
        public TreeLayout TreeLayOut { get { return m_treeLayOut; } }
        public LayeredLayout LayeredLayOut { get { return m_layeredLayOut; } }
        
        /// <summary>
        /// Construction only wires up the page event and the templates; nothing is placed on the
        /// diagram until Draw is called.
        /// </summary>
        public DiagramPainter(MindFusion.Diagramming.Silverlight.Diagram diagram, ProcessItem[] data, Page page)
        {
            m_diagram = diagram;
            m_dataSource = data;
            m_page = page;
            // The handler writes Root.Bounds on a layout, so a ChangeLayout event is expected only
            // after Draw has assigned the root.
            m_page.ChangeLayout += m_page_ChangeLayout;
            InitShapeTemplates();
        }

        //Draw the diagram, arrange nodes in tree layout, set custom Shapecontrol shapes
        public void Draw()
        {
            // Order matters: CreateNodes must come before CreateLinks, because links join existing
            // nodes found by name. CreateNodes also sets the layout Root that
            // ApplyDiagramProperties reads.
            InitDiagramProperties();
            CreateNodes();
            CreateLinks();
            ApplyDiagramProperties();
        }


        private void ApplySelectedShapeProperties()
        {
            // Single throws InvalidOperationException unless exactly one node's item has Selected
            // set, so the data must mark one and only one item.
            var selectedShape = Diagram.Nodes.Single(a => ((a as ShapeControl).Tag as ProcessItem).Selected);
            selectedShape.Pen.Thickness = SelectedShapeBorderThickness;
            selectedShape.Pen.DashStyle = SelectedShapeBorderDashStyle;
            selectedShape.Pen.Brush = SelectedShapeBorderBrush;
        }

        private void ApplyRootShapeProperties()
        {
            // The root is the node whose item has the highest Level. Max throws on an empty
            // DataSource, and indexing [0] throws when no node carries that level, for example
            // when that item's status matched no case in CreateNodes. With ties, the first node in
            // Nodes order wins.
            var max = DataSource.Max(a => a.Level);
            var shape = (Diagram.Nodes.Where(node => (node.Tag as ProcessItem).Level == max)).Select<DiagramNode, ShapeControl>(node => node as ShapeControl).ToArray()[0];

            // The initial bounds use the left-to-right position, which matches the starting
            // direction of both layouts: LeftToRight for the tree, and Vertical for the layered
            // layout, which maps to the same position.
            shape.Bounds = GetRootNodeBounds(TreeLayoutDirection.LeftToRight);

                if (Page.IsTreeDataSource)
                {
                    // The root is handed to the active layout with KeepRootPosition, so arranging
                    // builds around the bounds just set rather than moving the root.
                    TreeLayOut.KeepRootPosition = true;
                    TreeLayOut.Root = shape;
                }
                else
                {
                    LayeredLayOut.KeepRootPosition = true;
                    LayeredLayOut.Root = shape;
                }
        }


        /// <summary>
        /// Convert the ProcessItem[] to dictionary<ParentID,List<ChildsIDs>
        /// </summary>
        /// <returns>Relations Dictionary</returns>
        private Dictionary<string, List<long>> GetShapesRelation()
        {
            // Keys are item IDs turned into strings, the same form CreateLinks uses when it looks
            // up children by childID.ToString(); duplicate IDs make ToDictionary throw
            // ArgumentException.
            return DataSource.Select(item => new {ParentID = item.ID.ToString(), ChildsIDs = item.Children})
                .ToDictionary(a => a.ParentID, a => a.ChildsIDs);

        }

        private void InitDiagramProperties()
        {
            // diagram properties
            // nodes properties
            Diagram.NodesExpandable = true;
            // Start with the left-to-right corner to match the initial layout direction chosen in
            // ApplyDiagramProperties.
            Diagram.ExpandButtonPosition = ExpandPositionLeftToRight;
            Diagram.ExpandButtonBrush = new SolidColorBrush(Colors.Transparent);
        }

        private void ApplyDiagramProperties()
        {
            Diagram.Behavior = Behavior.AddChildren;
            Diagram.RouteAllLinks();


            if (Page.IsTreeDataSource)
            {
                ApplyTreeLayoutProperties(TreeLayoutDirection.LeftToRight);
            }
            else
            {
                ApplyLayeredLayoutProperties(Orientation.Vertical);
            }
            // Fits the diagram size around all items with a margin of 4.0 once the layout has
            // placed them.
            Diagram.ResizeToFitItems(DiagramMargin);

        }

        private void ApplyTreeLayoutProperties(TreeLayoutDirection layoutDirection)
        {
            TreeLayOut.Direction = layoutDirection;
            // The root is moved to the preset position for the new direction before Arrange, so
            // toggling direction also relocates the root, and the rest of the tree is built from
            // there.
            TreeLayOut.Root.Bounds = GetRootNodeBounds(layoutDirection);

            Diagram.ExpandButtonPosition = (layoutDirection == TreeLayoutDirection.LeftToRight ? ExpandPositionLeftToRight : ExpandPositionTopToBottom);

            TreeLayOut.LinkStyle = TreeLayoutLinkType.Cascading;
            TreeLayOut.LevelDistance = LevelDistance;
            TreeLayOut.NodeDistance = NodeDistance;
            TreeLayOut.IgnoreLinkDirection = true;

            TreeLayOut.Arrange(Diagram);
        }

        private void ApplyLayeredLayoutProperties(Orientation layoutDirection)
        {
            LayeredLayOut.Orientation = layoutDirection;
            LayeredLayOut.Root.Bounds = GetRootNodeBounds(layoutDirection);

            // Vertical orientation reuses the left-to-right button corner and root position;
            // Horizontal uses the top-to-bottom ones.
            Diagram.ExpandButtonPosition = (layoutDirection == Orientation.Vertical ? ExpandPositionLeftToRight : ExpandPositionTopToBottom);
            LayeredLayOut.LinkType=LayeredLayoutLinkType.Straight;
            LayeredLayOut.LayerDistance = LevelDistance;
            // Sibling spacing depends on orientation: 80.0 when vertical, 180.0 when horizontal.
            LayeredLayOut.NodeDistance = (layoutDirection == Orientation.Vertical ? 80.0 : 180.0);

            LayeredLayOut.Arrange(Diagram);
        }

        private void ArrangeLinks()
        {
            foreach (DiagramLink link in Diagram.Links)
                TreeLayOut.UpdateLink(link, false);
        }



        /// <summary>
        /// Get the Root Rectangle boundaries by layout direction
        /// </summary>
        /// <param name="layoutDirection"></param>
        /// <returns></returns>
        private Rect GetRootNodeBounds(TreeLayoutDirection layoutDirection)
        {
            // Every root gets the default template size; only the position changes, taken from
            // Page by direction.
            var size = new Size(ShapeTemplate.DefaultShapeWidth, ShapeTemplate.DefaultShapeHeight);
            if (layoutDirection == TreeLayoutDirection.LeftToRight)
                return (new Rect(Page.RootItemLeftToRightPosition, size));
            return (new Rect(Page.RootItemTopToBottomPosition, size));

        }

        private Rect GetRootNodeBounds(Orientation layoutDirection)
        {
            var size = new Size(ShapeTemplate.DefaultShapeWidth, ShapeTemplate.DefaultShapeHeight);
            // Orientation.Vertical is paired with the left-to-right position, so switching a
            // layered layout to Horizontal moves the root to the top-to-bottom position.
            if (layoutDirection == Orientation.Vertical)
                return (new Rect(Page.RootItemLeftToRightPosition, size));
            return (new Rect(Page.RootItemTopToBottomPosition, size));

        }

        /// <summary>
        /// Add a new DiagramNode to diagram
        /// </summary>
        /// <param name="item"></param>
        private void AddShapeNode(ProcessItem item, IShapeTemplate shapeTemplate)
        {
            var shape = new ShapeControl(Diagram, shapeTemplate, item);
            Diagram.Nodes.Add(shape);
        }



        // create and map the different templates
        private void InitShapeTemplates()
        {
            // Holds one template per TemplateEnum value, six in all. CreateNodes indexes this
            // dictionary directly, so a status mapped to a missing key would throw
            // KeyNotFoundException.
            m_shapeTemplates = new Dictionary<TemplateEnum, IShapeTemplate>();

            m_shapeTemplates.Add(TemplateEnum.Draft, new ShapeTemplate(Consts.DraftColor, Consts.DraftImage, Colors.Transparent, 1.0, DashStyles.Solid));
            m_shapeTemplates.Add(TemplateEnum.Active, new ShapeTemplate(Consts.NewInprocessColor, Consts.NewInprocessImage, Colors.Transparent, 1.0, DashStyles.Solid));
            m_shapeTemplates.Add(TemplateEnum.Completed, new ShapeTemplate(Consts.CompletedColor, Consts.CompletedImage, Colors.Transparent, 1.0, DashStyles.Solid));
            m_shapeTemplates.Add(TemplateEnum.Suppressed, new ShapeTemplate(Consts.SuppressedColor, Consts.SuppressedImage, Colors.Transparent, 1.0, DashStyles.Solid));
            m_shapeTemplates.Add(TemplateEnum.OverDue, new ShapeTemplate(Consts.OverDueColor, Consts.OverDueImage, Colors.Transparent, 1.0, DashStyles.Solid));
            m_shapeTemplates.Add(TemplateEnum.Sent, new ShapeTemplate(Consts.ItemSentColor, Consts.ItemSentImage, Colors.Transparent, 1.0, DashStyles.Solid));
        }

        /// <summary>
        /// Build nodes dictionary
        /// </summary>
        private void BuildNodeDictionary()
        {
            // Index i is the node's position in Diagram.Nodes; two nodes with the same Name make
            // Add throw ArgumentException and abort CreateLinks.
            shapeMap = new Dictionary<string, int>();
            for (var i = 0; i < Diagram.Nodes.Count; i++)
                shapeMap.Add(Diagram.Nodes[i].Name, i);
        }


        private ShapeControl GetShapeByName(string name)
        {
            var indx = -1;
            try
            {
                // An unknown name throws KeyNotFoundException, which the catch turns into a logged
                // error and a null result; CreateLinks then skips that link.
                indx = shapeMap[name];
                return ((Diagram.Nodes[indx]) as ShapeControl);
            }
            catch
            {
                LogHelper.Write(string.Format("Data error - ziro or more than one item #{0}", name), LogLevel.Error);
                return null;
            }
        }

        private void CreateNodes()
        {

            foreach (ProcessItem item in DataSource)
            {
                // Statuses not listed here get no node, so any link to or from such an item is
                // skipped later.
                switch (item.Status)
                {
                    case ProcessItemStatus.Draft:
                        AddShapeNode(item, ShapeTemplates[TemplateEnum.Draft]);
                        break;
                    case ProcessItemStatus.Active:
                        // An active item is OverDue only when it has a real due date strictly
                        // before today. Example: on day 10, a due date of day 9 gives OverDue,
                        // while day 10 or later gives Active, and DateTime.MinValue (no date) also
                        // gives Active.
                        if ((item.DueDate.Date.Equals(DateTime.MinValue.Date)) || (item.DueDate.Date >= DateTime.Today.Date))
                            AddShapeNode(item, ShapeTemplates[TemplateEnum.Active]);
                        else
                            AddShapeNode(item, ShapeTemplates[TemplateEnum.OverDue]);
                        break;
                    case ProcessItemStatus.Completed:
                        AddShapeNode(item, ShapeTemplates[TemplateEnum.Completed]);
                        break;
                    case ProcessItemStatus.Suppressed:
                        AddShapeNode(item, ShapeTemplates[TemplateEnum.Suppressed]);
                        break;
                    case ProcessItemStatus.Sent:
                        AddShapeNode(item, ShapeTemplates[TemplateEnum.Sent]);
                        break;
                }
            }

            // Both calls run after every node exists, because the root search and the Single
            // selected-node check scan the whole node list.
            ApplyRootShapeProperties();
            ApplySelectedShapeProperties();
        }

        private void CreateLinks()
        {
            BuildNodeDictionary();
            foreach (var shape in GetShapesRelation())
            {
                foreach (var childID in shape.Value)
                {
                    // Both lookups log and return null when an ID has no node, and the link is
                    // then left out rather than failing the whole drawing.
                    var parentShape = GetShapeByName(shape.Key);
                    var childShape = GetShapeByName(childID.ToString());
                    if (parentShape != null && childShape != null)
                    {
                       // Links run from parent to child; each gets the equilateral arrow head and
                       // a black brush.
                       DiagramLink link= Diagram.Factory.CreateDiagramLink(parentShape, childShape);
                       link.HeadShape = DefaultArrowHeadStyle;
                       link.Brush = new SolidColorBrush(Colors.Black);
                    }
                }
            }
        }

        //Collapse all last degree shapes
        private void CollapseShapes()
        {
            foreach (var shape in (from DiagramNode shape in Diagram.Nodes where (shape.Tag as ProcessItem).Level == 0 let uinode = shape as ShapeControl where (shape.Tag as ProcessItem).Selected == false select uinode))
            {
                shape.Expanded = false;
            }
        }

        /// <summary>
        /// Each event flips the active layout: a tree switches between LeftToRight and TopToBottom,
        /// and a layered layout switches between Vertical and Horizontal. Example: the first event
        /// after Draw on a tree source arranges top-to-bottom with the root at
        /// RootItemTopToBottomPosition.
        /// </summary>
        private void m_page_ChangeLayout(object sender, System.EventArgs e)
        {
            if (Page.IsTreeDataSource)
            {
                ApplyTreeLayoutProperties(TreeLayOut.Direction == TreeLayoutDirection.LeftToRight ? TreeLayoutDirection.TopToBottom : TreeLayoutDirection.LeftToRight);
            }
            else
            {
                ApplyLayeredLayoutProperties(LayeredLayOut.Orientation == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical);
            }
            Diagram.ResizeToFitItems(DiagramMargin);
        }

  
    }
}
