// Stand-in for Silverlight's System.Windows.Media and System.Windows.Media.Imaging: colours,
// brushes and image sources as plain values; nothing is drawn or decoded.
namespace System.Windows.Media
{
    using System.Globalization;

    /// <summary>
    /// Equals compares the four bytes by value, but unlike Silverlight's Color, which defines ==
    /// and !=, this stub has no equality operators.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", this.A, this.R, this.G, this.B);
        }
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Gray => Color.FromArgb(255, 128, 128, 128);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color Orange => Color.FromArgb(255, 255, 165, 0);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
    }

    public abstract class Brush
    {
    }

    /// <summary>
    /// Has only this constructor, while Silverlight's SolidColorBrush also has a parameterless one.
    /// </summary>
    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class ImageSource
    {
    }

    public sealed class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            this.Source = familyName;
        }

        public string Source { get; }
    }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        /// <summary>As given; a relative one resolves against the package's location (SilverlightHost.Plugin.Resolve).</summary>
        public Uri UriSource { get; set; }
    }
}
