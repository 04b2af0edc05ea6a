/*
 * Describes how one process item's shape looks in the diagram. The size, font size, text
 * alignment, rectangle pattern, hand cursor and text margin are fixed constants, exposed through
 * the IShapeTemplate members. Only the background colour and image, the border colour, the border
 * thickness and the dash style vary between instances. The constructor wraps the given colours in
 * new brushes, while the image brush it receives is stored as given.
 */
namespace SelraNia.Web.Enhancements.ProcessExplorer.Templates
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using MindFusion.Diagramming.Silverlight;

    public class ShapeTemplate : IShapeTemplate
    {
        /// <summary>
        /// Every shape is 180 by 60, which the 90 offset in Page.RootItemTopToBottomPosition relies
        /// on.
        /// </summary>
        public const double DefaultShapeHeight = 60.0;
        public const double DefaultShapeWidth = 180.0;
        public const double DefaultShapeFontSize = 10.0;
        public const double DefaultShapeTextMarginPercent = 10.0;

        public const bool DefaultUseShapeBackgroundImage = true;

        public static readonly StringFormat DefaultShapeStringFormat =
            new StringFormat(StringAlignment.Center, StringAlignment.Center);

        public static readonly Shape DefaultShapePattern = Shapes.Rectangle;

        public static readonly Cursor DefaultShapeCursorStyle = Cursors.Hand;

        private SolidColorBrush m_backColor;
        private ImageBrush m_backImage;
        private SolidColorBrush m_borderColor;
        private DashStyle m_borderDashStyle;
        private double m_borderThickness;

        public ShapeTemplate(Color backColor, ImageBrush backImage, Color borderColor, double borderThickness, DashStyle borderDashStyle)
        {
            // Each template creates its own colour brushes, so changing one template's brush
            // leaves the others unchanged.
            this.BackColor = new SolidColorBrush(backColor);
            this.BackImage = backImage;
            this.BorderColor = new SolidColorBrush(borderColor);
            this.BorderThickness = borderThickness;
            this.BorderDashStyle = borderDashStyle;
        }

        public SolidColorBrush BackColor
        {
            get { return this.m_backColor; }
            set { this.m_backColor = value; }
        }

        public ImageBrush BackImage
        {
            get { return this.m_backImage; }
            set { this.m_backImage = value; }
        }

        public SolidColorBrush BorderColor
        {
            get { return this.m_borderColor; }
            set { this.m_borderColor = value; }
        }

        public DashStyle BorderDashStyle
        {
            get { return this.m_borderDashStyle; }
            set { this.m_borderDashStyle = value; }
        }

        public double BorderThickness
        {
            get { return this.m_borderThickness; }
            set { this.m_borderThickness = value; }
        }

        #region IShapeTemplate Members

        public double ShapeHeight
        {
            get { return DefaultShapeHeight; }
        }

        public double ShapeWidth
        {
            get { return DefaultShapeWidth; }
        }

        public double ShapeFontSize
        {
            get { return DefaultShapeFontSize; }
        }

        public StringFormat ShapeStringFormat
        {
            get { return DefaultShapeStringFormat; }
        }

        public Shape ShapePattern
        {
            get { return DefaultShapePattern; }
        }

        /// <summary>
        /// Always true, so shapes built from this template use the background image whenever one is
        /// supplied.
        /// </summary>
        public bool UseBackgroundImage
        {
            get { return DefaultUseShapeBackgroundImage; }
        }

        public Cursor DefaultShapeCursor
        {
            get { return DefaultShapeCursorStyle; }
        }

        /// <summary>
        /// Returns the margin constant named as a percentage, not a pixel value.
        /// </summary>
        public double DefaultShapeTextMargin
        {
            get { return DefaultShapeTextMarginPercent; }
        }

        #endregion
    }
}
