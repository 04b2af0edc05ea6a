// Stand-in for Silverlight's System.Windows.Controls and System.Windows.Shapes: the members the
// plug-in and its XAML use, with no rendering or templates.
namespace System.Windows.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    public enum ScrollBarVisibility
    {
        Auto,
        Visible
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class Control : FrameworkElement
    {
        public Thickness BorderThickness { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren => this.Content is FrameworkElement child ? new[] { child } : base.VisualChildren;
    }

    public class UserControl : Control
    {
        protected internal UIElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren => this.Content is FrameworkElement child ? new[] { child } : base.VisualChildren;
    }

    public sealed class UIElementCollection : List<UIElement>
    {
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        /// <summary>
        /// This is a plain list, so adding an element sets no parent and does not check for one,
        /// unlike Silverlight, which throws when the element already has a parent.
        /// </summary>
        public UIElementCollection Children { get; } = new UIElementCollection();

        internal override IEnumerable<FrameworkElement> VisualChildren => this.Children.OfType<FrameworkElement>();
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = new DependencyProperty(0d);
        public static readonly DependencyProperty TopProperty = new DependencyProperty(0d);
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = string.Empty;
        public bool IsReadOnly { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>An approximate width of one character, as a share of the font size.</summary>
        private const double CharacterWidth = 0.55;

        public string Text { get; set; } = string.Empty;
        public double FontSize { get; set; } = 11;
        public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");

        /// <summary>Measured from Text and FontSize as soon as Text is set.</summary>
        public override double ActualWidth => this.MeasureOverride(default).Width;

        public override double ActualHeight => this.MeasureOverride(default).Height;

        /// <summary>
        /// Does nothing here, whereas Silverlight runs a layout pass; this stub measures again on
        /// each read of ActualWidth or ActualHeight.
        /// </summary>
        public void UpdateLayout()
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            string[] lines = (this.Text ?? string.Empty).Split('\n');
            return new Size(lines.Max(l => l.Length) * this.FontSize * CharacterWidth, lines.Length * this.FontSize * 4 / 3);
        }
    }

    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void OnClick()
        {
            this.Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class Slider : Control
    {
        private double value;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 10;
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get
            {
                return this.value;
            }

            set
            {
                double old = this.value;
                this.value = Math.Min(Math.Max(value, this.Minimum), this.Maximum);
                if (old != this.value)
                {
                    this.ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, this.value));
                }
            }
        }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    /// <summary>
    /// Derives from FrameworkElement, so it lacks the stroke members that Silverlight's Rectangle
    /// gets from its Shape base class.
    /// </summary>
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}
