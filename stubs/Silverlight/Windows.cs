// Stand-in for the Silverlight runtime's System.Windows namespace: the members the plug-in uses,
// with no rendering. The host drives it through SilverlightHost.Plugin.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Input;
    using System.Windows.Threading;

    public sealed class DependencyProperty
    {
        internal DependencyProperty(object defaultValue)
        {
            this.DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// Stores any value for any property. Silverlight's SetValue throws an ArgumentException
        /// when the value's type does not fit the property and runs the property's changed
        /// callback, and this stub does neither.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            this.values[dp] = value;
        }

        public object GetValue(DependencyProperty dp)
        {
            return this.values.TryGetValue(dp, out object value) ? value : dp.DefaultValue;
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        internal Size LaidOut;
        internal bool IsLoaded;
        internal Dictionary<string, object> NameScope;

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double MinWidth { get; set; }
        public virtual double ActualWidth => this.LaidOut.Width;
        public virtual double ActualHeight => this.LaidOut.Height;
        public Thickness Margin { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public Cursor Cursor { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event SizeChangedEventHandler SizeChanged;
        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Finds names only in a scope that XamlLoader set on this element as its component, and
        /// gives null on every other element, while Silverlight's FindName also works from elements
        /// inside that XAML's name scope.
        /// </summary>
        public object FindName(string name)
        {
            return this.NameScope != null && this.NameScope.TryGetValue(name, out object found) ? found : null;
        }

        /// <summary>The size the element takes where Width or Height is not set.</summary>
        protected virtual Size MeasureOverride(Size availableSize)
        {
            return new Size(0, 0);
        }

        /// <summary>
        /// MeasureOverride always gets infinite space here, and only MinWidth bounds the result.
        /// Silverlight's Measure passes on the parent's available size and also applies MinHeight,
        /// MaxWidth and MaxHeight.
        /// </summary>
        internal Size Measure()
        {
            Size desired = this.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(
                Math.Max(double.IsNaN(this.Width) ? desired.Width : this.Width, this.MinWidth),
                double.IsNaN(this.Height) ? desired.Height : this.Height);
        }

        internal virtual IEnumerable<FrameworkElement> VisualChildren => new FrameworkElement[0];

        internal void OnSizeChanged(Size previous)
        {
            this.SizeChanged?.Invoke(this, new SizeChangedEventArgs(previous, this.LaidOut));
        }

        internal void OnLoaded()
        {
            this.Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.X, this.Y);
        }
    }

    public struct Size
    {
        /// <summary>
        /// Keeps negative sides as given, while Silverlight's Size throws an ArgumentException for
        /// a negative width or height.
        /// </summary>
        public Size(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>Silverlight's Size.Empty has negative infinite sides; no size built from two values is empty.</summary>
        public bool IsEmpty => double.IsNegativeInfinity(this.Width);

        public static bool operator ==(Size a, Size b) => a.Width.Equals(b.Width) && a.Height.Equals(b.Height);
        public static bool operator !=(Size a, Size b) => !(a == b);
        public override bool Equals(object obj) => obj is Size other && this == other;
        public override int GetHashCode() => this.Width.GetHashCode() ^ this.Height.GetHashCode();
    }

    public struct Rect
    {
        /// <summary>
        /// Keeps a negative width or height as given, which Silverlight's Rect rejects with an
        /// ArgumentException.
        /// </summary>
        public Rect(double x, double y, double width, double height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public Rect(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left => this.X;
        public double Top => this.Y;
        public double Right => this.X + this.Width;
        public double Bottom => this.Y + this.Height;

        public bool Contains(Point point)
        {
            return point.X >= this.Left && point.X <= this.Right && point.Y >= this.Top && point.Y <= this.Bottom;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}x{3}", this.X, this.Y, this.Width, this.Height);
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
            : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            this.PreviousSize = previousSize;
            this.NewSize = newSize;
        }

        public Size PreviousSize { get; }
        public Size NewSize { get; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(IDictionary<string, string> initParams)
        {
            this.InitParams = initParams;
        }

        public IDictionary<string, string> InitParams { get; }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            this.ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void OnStartup(IDictionary<string, string> initParams)
        {
            this.Startup?.Invoke(this, new StartupEventArgs(initParams));
        }

        internal void OnExit()
        {
            this.Exit?.Invoke(this, EventArgs.Empty);
        }

        internal bool OnUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex);
            this.UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public sealed class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxResult
    {
        OK
    }

    public static class MessageBox
    {
        /// <summary>The host prints the box; its only button answers at once.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            SilverlightHost.Plugin.Browser.WriteLine("message box [{0}] {1}", caption, messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Threading
{
    using System.Collections.Generic;

    public sealed class Dispatcher
    {
        internal readonly Queue<Action> Queued = new Queue<Action>();

        /// <summary>Queues the work; the runtime runs it after the current handler returns.</summary>
        public void BeginInvoke(Action a)
        {
            this.Queued.Enqueue(a);
        }
    }
}

namespace System.Windows.Input
{
    public sealed class Cursor
    {
        internal Cursor(string name)
        {
            this.Name = name;
        }

        internal string Name { get; }

        public override string ToString() => this.Name;
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor("Hand");
    }
}

// Namespaces the plug-in imports and uses nothing from.
namespace System.Windows.Ink
{
    internal static class Unused
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal static class Unused
    {
    }
}

namespace System.Windows.Documents
{
    internal static class Unused
    {
    }
}
