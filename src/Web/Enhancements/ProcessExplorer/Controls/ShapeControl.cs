/*
 * Draws one ProcessItem as a diagram node. Each constructor stores the item in Tag, applies an
 * IShapeTemplate for size, font, shape, cursor and fill, and then builds the node's text and
 * tooltip from the item. Display strings pass through BidiHelper, and the tooltip's label order
 * flips when Page.RightToLeft is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Text;
using MindFusion.Diagramming.Silverlight;
using SelraNia.Common.Types;
using SelraNia.Web.Enhancements.ProcessExplorer.Resources;
using SelraNia.Web.Enhancements.ProcessExplorer.Helpers;
using SelraNia.Web.Enhancements.ProcessExplorer.Templates;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Controls
{
	public class ShapeControl : ShapeNode
	{
		private static readonly string ShapeTextFormat = "{0}\n{1}\n{2}\n{3}"; // owner\nto\ndate\nsubject

		IShapeTemplate m_template;
		public IShapeTemplate ShapeTemplate
		{
			get
			{
				return m_template;
			}
			set
			{
				m_template = value;
			}
		}

		/// <summary>
		/// Width available for text: the template's margin is a percentage of Width, so a shape 200
		/// wide with a margin of 10 gives 200 - 20 = 180.
		/// </summary>
		public double TextBlockWidth
		{
			get
			{
				return Width - Width * this.ShapeTemplate.DefaultShapeTextMargin / 100;
			}
		}

		public static string ShapeDateFormat
		{
			get
			{
				return Page.DateFormat;
			}
		}

		public ShapeControl(Diagram parent, IShapeTemplate template, ProcessItem item)
			: base(parent)
		{
			// Tag must be set first, because ApplyShapeTemplate reads it as a ProcessItem to
			// decide whether the node is expandable.
			this.Tag = item;
			this.ShapeTemplate = template;
			// The template is applied before the text is built, because GetShapeText measures with
			// the font size and width that the template sets.
			this.ApplyShapeTemplate(this.ShapeTemplate);
			this.Name = item.ID.ToString();
			this.Text = GetShapeText(item);
			this.ToolTip = GetShapeToolTip(item);
		}

		#region Methods
		public ShapeControl(ShapeNode pattern, IShapeTemplate template, ProcessItem item) : base(pattern) 
		{
			this.Tag = item;
			this.ShapeTemplate = template;
			this.ApplyShapeTemplate(this.ShapeTemplate);
			this.Name = item.ID.ToString();
			// This constructor puts the tooltip text in Text and only the subject in ToolTip.
			this.Text = GetShapeToolTip(item);
			this.ToolTip = item.Subject;
		}

		public void ApplyShapeTemplate(IShapeTemplate template)
		{
			Bounds = new Rect(0, 0, template.ShapeWidth, template.ShapeHeight);
			FontSize = template.ShapeFontSize;
			TextFormat = template.ShapeStringFormat;
			Shape = template.ShapePattern;
			Cursor = template.DefaultShapeCursor;
			// The node is expandable only when the item has at least one child ID.
			Expandable = ((this.Tag as ProcessItem).Children.Count > 0);

			if (template.UseBackgroundImage)
				Image = template.BackImage.ImageSource;
			else
				Brush = template.BackColor;

			// When the thickness is zero or negative, the pen is left unchanged.
			if (template.BorderThickness > 0)
			{
				Pen.Brush = template.BorderColor;
				Pen.Thickness = template.BorderThickness;
			}
		}
		string GetShapeText(ProcessItem item)
		{
			string userName = TextHelper.NormalizeText(item.OwnerName, this.FontFamily, this.FontSize, this.TextBlockWidth, 1);
			string subject = TextHelper.NormalizeText(item.Subject, this.FontFamily, this.FontSize, this.TextBlockWidth, 1);
			// DateTime.MinValue marks a missing due date and is shown as the localized no-due-date
			// text instead.
			string date = item.DueDate.Equals(DateTime.MinValue)? BidiHelper.LogicalToVisual(Resource.ShapeNoDueDateText):item.DueDate.ToString(ShapeDateFormat);
			string recipients = TextHelper.NormalizeText(item.Recipients, this.FontFamily, this.FontSize, this.TextBlockWidth, 1);
			return String.Format(ShapeTextFormat, userName, recipients, date, subject);
		}

		string GetShapeToolTip(ProcessItem item)
		{
			StringBuilder sb = new StringBuilder();
			// In left-to-right layout each label comes before its value; in right-to-left it comes
			// after, as value, space, label.
			if(Page.RightToLeft == false)
			{
				sb.Append(BidiHelper.LogicalToVisual(Resource.ToolTipFrom));
				sb.Append(" ");
			}
			sb.Append(BidiHelper.LogicalToVisual(item.OwnerName));
			if(Page.RightToLeft == true)
			{
				sb.Append(" ");
				sb.Append(BidiHelper.LogicalToVisual(Resource.ToolTipFrom));
			}
			sb.Append(Environment.NewLine);
			if(Page.RightToLeft == false)
			{
				sb.Append(BidiHelper.LogicalToVisual(Resource.ToolTipRecipients));
				sb.Append(" ");
			}
			sb.Append(BidiHelper.LogicalToVisual(item.Recipients));
			if(Page.RightToLeft == true)
			{
				sb.Append(" ");
				sb.Append(BidiHelper.LogicalToVisual(Resource.ToolTipRecipients));
			}
			sb.Append(Environment.NewLine);
			sb.Append(BidiHelper.LogicalToVisual(item.Subject));
			return sb.ToString();
		}
		#endregion
	}
}
