/*
 * Describes how ShapeControl renders a node: size, font size, text format, shape, cursor and
 * margin, plus either BackImage or BackColor depending on UseBackgroundImage, and border settings
 * that apply only when the thickness is positive.
 */
using MindFusion.Diagramming.Silverlight;
using System.Windows.Media;
using System.Windows.Input;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Templates
{
	public interface IShapeTemplate
	{
		SolidColorBrush BackColor { get; set;}
		ImageBrush BackImage { get; set; }

		SolidColorBrush BorderColor { get; set; }
		double BorderThickness { get; set; }
		DashStyle BorderDashStyle { get; set; }

		double ShapeHeight { get; }
		double ShapeWidth { get; }
		double ShapeFontSize { get; }
		StringFormat ShapeStringFormat { get; }
		Shape ShapePattern { get; }
		bool UseBackgroundImage { get; }
		Cursor DefaultShapeCursor { get; }
		double DefaultShapeTextMargin { get; }
	}
}
