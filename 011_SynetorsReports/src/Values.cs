namespace Synetors.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Synetors.Models.Data;

    /// <summary>
    /// A colour as the report definition writes it: a colour name ("Black") or #AARRGGBB / #RRGGBB
    /// text. Utilities.ParseColor reads it.
    /// </summary>
    internal struct Color
    {
        private readonly string _value;

        public Color(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }

        public override string ToString()
        {
            return _value;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            return _value == null ? 0 : _value.GetHashCode();
        }

        public static bool operator ==(Color first, Color second)
        {
            return string.Equals(first._value, second._value, StringComparison.Ordinal);
        }

        public static bool operator !=(Color first, Color second)
        {
            return !(first == second);
        }
    }

    internal static class ColorDataType
    {
        public static readonly DataPrimitiveType<Color> Instance = new StringValueDataType<Color>(s => new Color(s), c => c.Value);
    }

    /// <summary>
    /// Accepts a colour that Utilities.ParseColor can read.
    /// </summary>
    internal class ColorValidator : IModelPropertyValidator
    {
        public bool Validate(string propertyName, object value, Report report, out string errorMessage)
        {
            errorMessage = String.Empty;
            try
            {
                Utilities.ParseColor(((Color)value).Value);
                return true;
            }
            catch (FormatException)
            {
                errorMessage = SR.ColorIsInvalidErrorMsg(propertyName);
                return false;
            }
        }
    }

    /// <summary>
    /// The widths of the four sides of a border or padding. Its text is the four measures
    /// "left, top, right, bottom", or one measure for all four.
    /// </summary>
    internal struct Thickness
    {
        private readonly Measure _left;
        private readonly Measure _top;
        private readonly Measure _right;
        private readonly Measure _bottom;

        /// <summary>
        /// The same width in points on all four sides.
        /// </summary>
        public Thickness(double uniformWidth)
            : this(new Measure(uniformWidth, Unit.Points))
        {
        }

        public Thickness(Measure uniformWidth)
            : this(uniformWidth, uniformWidth, uniformWidth, uniformWidth)
        {
        }

        public Thickness(Measure left, Measure top, Measure right, Measure bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        public Thickness(string value)
        {
            DataContract.NotNull(value, "value");
            var sides = value.Split(',').Select(s => new Measure(s.Trim())).ToArray();
            if (sides.Length == 1)
                sides = new[] { sides[0], sides[0], sides[0], sides[0] };
            else if (sides.Length != 4)
                throw new ArgumentException(SR.InvalidMeasureValueErrorMsg(value));

            _left = sides[0];
            _top = sides[1];
            _right = sides[2];
            _bottom = sides[3];
        }

        public Measure Left { get { return _left; } }

        public Measure Top { get { return _top; } }

        public Measure Right { get { return _right; } }

        public Measure Bottom { get { return _bottom; } }

        /// <summary>
        /// Whether all four sides have the same width.
        /// </summary>
        public bool IsUniformWidth
        {
            get
            {
                return Measure.EqualsTolerance(_left, _top) && Measure.EqualsTolerance(_left, _right) && Measure.EqualsTolerance(_left, _bottom);
            }
        }

        public override string ToString()
        {
            return string.Join(", ", new[] { _left, _top, _right, _bottom }.Select(m => m.ToString()));
        }
    }

    internal static class ThicknessDataType
    {
        public static readonly DataPrimitiveType<Thickness> Instance = new StringValueDataType<Thickness>(s => new Thickness(s), t => t.ToString());
    }

    /// <summary>
    /// A culture of the report, by its name ("en-US"); the empty name is the default culture.
    /// </summary>
    internal class Language
    {
        private readonly string _value;

        public Language(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value ?? string.Empty; }
        }

        /// <summary>
        /// The culture's display name, as the property grid shows it.
        /// </summary>
        public string DisplayValue
        {
            get { return this.Value.Length == 0 ? string.Empty : CultureInfo.GetCultureInfo(this.Value).DisplayName; }
        }

        public override string ToString()
        {
            return this.Value;
        }
    }

    /// <summary>
    /// A value kept as the text the definition gives; its type is known only to its owner (a
    /// parameter's data type).
    /// </summary>
    internal struct UntypedValue
    {
        private readonly string _value;

        public UntypedValue(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            return obj is UntypedValue && this == (UntypedValue)obj;
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public static bool operator ==(UntypedValue first, UntypedValue second)
        {
            return first.ToString() == second.ToString();
        }

        public static bool operator !=(UntypedValue first, UntypedValue second)
        {
            return !(first == second);
        }
    }

    internal static class UntypedValueDataType
    {
        public static readonly DataPrimitiveType<UntypedValue> Instance = new StringValueDataType<UntypedValue>(s => new UntypedValue(s), v => v.ToString());
    }

    /// <summary>
    /// A primitive data type whose values are written as the text given by two conversions.
    /// </summary>
    internal sealed class StringValueDataType<T> : DataPrimitiveType<T>
    {
        private readonly Func<string, T> _fromString;
        private readonly Func<T, string> _toString;

        public StringValueDataType(Func<string, T> fromString, Func<T, string> toString)
        {
            _fromString = fromString;
            _toString = toString;
        }

        protected override T ValueFromString(string str)
        {
            DataContract.NotNull(str, "str");
            return _fromString(str);
        }

        protected override string ValueToString(T value)
        {
            return _toString(value);
        }
    }

    /// <summary>
    /// Two values taken together, equal when both are equal.
    /// </summary>
    internal class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            this.First = first;
            this.Second = second;
        }

        public TFirst First { get; private set; }

        public TSecond Second { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Pair<TFirst, TSecond>;
            return other != null
                && EqualityComparer<TFirst>.Default.Equals(this.First, other.First)
                && EqualityComparer<TSecond>.Default.Equals(this.Second, other.Second);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TFirst>.Default.GetHashCode(this.First) ^ EqualityComparer<TSecond>.Default.GetHashCode(this.Second);
        }

        public static bool operator ==(Pair<TFirst, TSecond> first, Pair<TFirst, TSecond> second)
        {
            return ReferenceEquals(first, null) ? ReferenceEquals(second, null) : first.Equals(second);
        }

        public static bool operator !=(Pair<TFirst, TSecond> first, Pair<TFirst, TSecond> second)
        {
            return !(first == second);
        }
    }

    /// <summary>
    /// A report parameter's name and value, as handed to a data source provider or an exporter.
    /// </summary>
    public class ParameterValue
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// A data source's name and the data given for it.
    /// </summary>
    public class DataSourceValue
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// The resolution that pixel measures are taken at. Layout is in device-independent pixels of
    /// 1/96 inch, whatever the screen.
    /// </summary>
    internal sealed class DpiProvider
    {
        public static readonly DpiProvider Instance = new DpiProvider();

        private DpiProvider()
        {
        }

        public double SystemDpi
        {
            get { return 96d; }
        }
    }

    /// <summary>
    /// Tells a converter whether the region measures in metric units (cm) or in inches.
    /// </summary>
    internal interface IRegionInfo
    {
        bool IsMetric { get; }
    }
}
