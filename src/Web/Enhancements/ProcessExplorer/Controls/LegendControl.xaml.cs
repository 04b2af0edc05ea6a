using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SelraNia.Web.Enhancements.ProcessExplorer.Helpers;
using SelraNia.Web.Enhancements.ProcessExplorer.Resources;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Controls
{
	/// <summary>
	/// Represents legend section.
	/// </summary>
	public partial class LegendControl : UserControl
	{
		/// <summary>
		/// Every legend swatch is placed at this one X value in the right-to-left layout, and each
		/// label gets its own X because the label widths differ. All of these values only take
		/// effect once ApplyRTLCultureLayout is called.
		/// </summary>
		static readonly double firstItemX = 20; //Canvas.Left value for first legend item for RTL UI layout.
		static readonly double draftLabelRtlX = 120; //Canvas.Left value for draft legend item label for RTL UI layout.
		static readonly double newInprocessLabelRtlX = 94; //Canvas.Left value for new/background legend item label for RTL UI layout.
		static readonly double completedLabelRtlX = 125; //Canvas.Left value for completed legend item label for RTL UI layout.
		static readonly double overdueLabelRtlX = 120; //Canvas.Left value for overdue legend item label for RTL UI layout.
		static readonly double suppressedLabelRtlX = 114; //Canvas.Left value for suppressed legend item label for RTL UI layout.
		static readonly double itemSentLabelRtlX = 120; //Canvas.Left value for item sent legend item label for RTL UI layout.
		/// <summary>
		/// This size is given to every legend label except ItemSentLabel, which keeps the size it
		/// gets from the XAML.
		/// </summary>
		static readonly double labelFontSize = 10; //Legend label font size

		#region Initialization

		/// <summary>
		/// Creates new instance of the <see cref="SelraNia.Web.Enhancements.ProcessExplorer.Controls.LegendControl"/> class.
		/// </summary>
		public LegendControl()
		{
			InitializeComponent();

			// This must run after InitializeComponent, because that call is what creates the named
			// rectangles and labels assigned here.
			InitLegendProperties();

		}

		/// <summary>
		/// Initializes legend properties.
		/// </summary>
		private void InitLegendProperties()
		{
			DraftRect.Fill = Consts.DraftImage;
			NewInprocessRect.Fill = Consts.NewInprocessImage;
			CompletedRect.Fill = Consts.CompletedImage;
			OverDueRect.Fill = Consts.OverDueImage;
			SuppressedRect.Fill = Consts.SuppressedImage;
			ItemSentRect.Fill = Consts.ItemSentImage;

			// The chained assignment sets the font size on five of the six labels. ItemSentLabel
			// is not part of this chain.
			this.DraftLabel.FontSize = this.NewInprocessLabel.FontSize = this.CompletedLabel.FontSize = this.OverDueLabel.FontSize = this.SuppressedLabel.FontSize = labelFontSize;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Applyes Right to Left culture layout.
		/// </summary>
		public void ApplyRTLCultureLayout()
		{
			// Only the Canvas.Left values and the label texts change here. The Canvas.Top rows
			// from the XAML are left as they are, so the item order stays the same.
			this.DraftRect.SetValue(Canvas.LeftProperty, firstItemX);
			this.DraftLabel.SetValue(Canvas.LeftProperty, draftLabelRtlX);
			this.NewInprocessRect.SetValue(Canvas.LeftProperty, firstItemX);
			this.NewInprocessLabel.SetValue(Canvas.LeftProperty, newInprocessLabelRtlX);
			this.CompletedRect.SetValue(Canvas.LeftProperty, firstItemX);
			this.CompletedLabel.SetValue(Canvas.LeftProperty, completedLabelRtlX);
			this.OverDueRect.SetValue(Canvas.LeftProperty, firstItemX);
			this.OverDueLabel.SetValue(Canvas.LeftProperty, overdueLabelRtlX);
            this.SuppressedRect.SetValue(Canvas.LeftProperty, firstItemX);
			this.SuppressedLabel.SetValue(Canvas.LeftProperty, suppressedLabelRtlX);
			this.ItemSentRect.SetValue(Canvas.LeftProperty, firstItemX);
			this.ItemSentLabel.SetValue(Canvas.LeftProperty, itemSentLabelRtlX);

			// Each resource string is passed through BidiHelper.LogicalToVisual before being
			// shown. The XAML binds the label texts to the same strings; here they are set again.
			this.DraftLabel.Text = BidiHelper.LogicalToVisual(Resource.LegendDraft);
			this.NewInprocessLabel.Text = BidiHelper.LogicalToVisual(Resource.LegendNewInProgress);
			this.CompletedLabel.Text = BidiHelper.LogicalToVisual(Resource.LegendCompleted);
			this.OverDueLabel.Text = BidiHelper.LogicalToVisual(Resource.LegendOverDue);
			this.SuppressedLabel.Text = BidiHelper.LogicalToVisual(Resource.LegendSuppressed);
			this.ItemSentLabel.Text = BidiHelper.LogicalToVisual(Resource.LegendItemSent);
		}
		#endregion
	}
}
