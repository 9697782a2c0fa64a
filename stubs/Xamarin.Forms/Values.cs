// Stand-in for Xamarin.Forms: value types, enumerations, image sources, type converters and attributes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1,
        Italic = 2
    }

    [TypeConverter(typeof(TextAlignmentConverter))]
    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill
    }

    public enum WebNavigationEvent
    {
        Back = 1,
        Forward,
        NewPage,
        Refresh
    }

    public enum WebNavigationResult
    {
        Success = 1,
        Cancel,
        Timeout,
        Failure
    }

    /// <summary>
    /// Components are stored as given, while Xamarin.Forms clamps each one to the range 0 to 1, so
    /// FromRgb(2.0, 0, 0) keeps R = 2 here.
    /// </summary>
    public readonly record struct Color(double R, double G, double B, double A)
    {
        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color WhiteSmoke = FromHex("#F5F5F5");
        public static readonly Color LightGray = FromHex("#D3D3D3");
        public static readonly Color Orange = FromHex("#FFA500");
        public static readonly Color Teal = FromHex("#008080");

        public Color(double r, double g, double b) : this(r, g, b, 1)
        {
        }

        public bool IsDefault => this == Default;

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255d, g / 255d, b / 255d, a / 255d);

        /// <summary>
        /// A three- or four-digit string is widened by doubling each digit, so F5A becomes FF55AA.
        /// Other lengths are not rejected: five digits become ten and overflow uint.Parse.
        /// Xamarin.Forms returns Color.Default for any length other than 3, 4, 6 or 8.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length < 6)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6)
            {
                argb |= 0xFF000000;
            }
            return FromRgba((int)(argb >> 16) & 255, (int)(argb >> 8) & 255, (int)argb & 255, (int)(argb >> 24));
        }
    }

    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public readonly record struct Point(double X, double Y);

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    public readonly record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public sealed class Keyboard
    {
        Keyboard(string name)
        {
            Name = name;
        }

        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Email { get; } = new Keyboard(nameof(Email));
        public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));

        public string Name { get; }

        public override string ToString() => Name;
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }

        /// <summary>
        /// This always yields Phone, while Xamarin.Forms picks the member that matches the current
        /// Device.Idiom.
        /// </summary>
        public static implicit operator T(OnIdiom<T> onIdiom) => onIdiom.Phone;
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
        {
            sourceAssembly ??= Assembly.GetCallingAssembly();
            return new StreamImageSource(resource, token => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)));
        }

        /// <summary>
        /// Every string becomes a FileImageSource here, while Xamarin.Forms makes a UriImageSource
        /// for an absolute URI whose scheme is not file.
        /// </summary>
        public static implicit operator ImageSource(string source) => FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource));

        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }

        public override string ToString() => File;
    }

    public sealed class StreamImageSource : ImageSource
    {
        readonly string _name;

        internal StreamImageSource(string name, Func<CancellationToken, Task<Stream>> stream)
        {
            _name = name;
            Stream = stream;
        }

        public Func<CancellationToken, Task<Stream>> Stream { get; set; }

        public override string ToString() => _name;
    }

    public abstract class TypeConverter
    {
        public abstract object ConvertFromInvariantString(string value);
    }

    public sealed class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = value.Trim();
            if (value.Equals("auto", StringComparison.OrdinalIgnoreCase))
            {
                return GridLength.Auto;
            }
            if (value.EndsWith("*"))
            {
                var factor = value.TrimEnd('*');
                return new GridLength(factor.Length == 0 ? 1 : double.Parse(factor, CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }
    }

    public sealed class TextAlignmentConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            // Text that matches no case becomes TextAlignment.Start here, while Xamarin.Forms
            // throws InvalidOperationException for text it cannot match.
            switch (value.Trim().ToLowerInvariant())
            {
                case "center":
                case "middle":
                    return TextAlignment.Center;
                case "end":
                case "right":
                    return TextAlignment.End;
                default:
                    return TextAlignment.Start;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Property)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type)
        {
            ConverterType = type;
        }

        public Type ConverterType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
