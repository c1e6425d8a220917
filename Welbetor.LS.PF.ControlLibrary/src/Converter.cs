/*
 * WPF binding converters, each independent and configured only through its own properties, which
 * are read on every call. They cover gamma curves between a Min..Max range and 0..1, bool to
 * Visibility, decimal to text, a mirrored and clamped range, enum to bool for single-choice
 * controls, scaling by a ratio, and slider mapping through caller-supplied functions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welbetor.LS.PF.ControlLibrary
{

    [ValueConversion(typeof(decimal), typeof(Double))]
    public class GammaValueConverter : IValueConverter
    {
        private decimal gamma = 1.0m;
        public decimal Gamma { get { return gamma; } set { gamma = value; } }
        decimal min = 0;
        public decimal Min { get { return min; } set { min = value; } }
        decimal max = 100;
        public decimal Max { get { return max; } set { max = value; } }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Normalises the value to 0..1 with (v - Min) / (Max - Min), then raises it to
            // 1/Gamma. For example, Min 0, Max 100, Gamma 2 and value 25 give 0.25^0.5 = 0.5. Max
            // equal to Min, or Gamma 0, is a decimal division by zero and throws.
            return Math.Pow(Decimal.ToDouble(((decimal)value - Min) / (Max - Min)), Decimal.ToDouble(decimal.One / Gamma));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverse of Convert: with the same settings, 0.5^2 = 0.25, times 100 plus 0 gives 25.
            return (decimal)Math.Pow((double)value, Decimal.ToDouble(Gamma)) * (Max - Min) + Min;
        }
    }
    [ValueConversion(typeof(int), typeof(Double))]
    public class GammaValueConverterInt : IValueConverter
    {
        private decimal gamma = 1.0m;
        public decimal Gamma { get { return gamma; } set { gamma = value; } }
        int min = 0;
        public int Min { get { return min; } set { min = value; } }
        int max = 100;
        public int Max { get { return max; } set { max = value; } }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The difference is cast to double before dividing so the fraction survives integer
            // arithmetic. Max equal to Min gives Infinity or NaN here instead of an exception.
            return Math.Pow((double)((int)value - Min) / (Max - Min), Decimal.ToDouble(decimal.One / Gamma));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast to int truncates toward zero, so a result of 33.3 becomes 33 and a value
            // may not round-trip exactly.
            return (int)((decimal)Math.Pow((double)value, Decimal.ToDouble(Gamma)) * (Max - Min) + (decimal)Min);
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        private bool visibleStateIsTrue = true;
        public bool VisibleStateIsTrue
        {
            get { return visibleStateIsTrue; }
            set { visibleStateIsTrue = value; }
        }
        private Visibility invisibleState = Visibility.Hidden;
        public Visibility InvisibleState
        {
            get { return invisibleState; }
            set { invisibleState = value; }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With VisibleStateIsTrue false the mapping inverts: false becomes Visible, and true
            // becomes InvisibleState (Hidden by default, or Collapsed if set).
            return (bool)value == VisibleStateIsTrue ? Visibility.Visible : InvisibleState;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both map to the invisible bool, whatever InvisibleState is.
            return ((Visibility)value == Visibility.Visible) == VisibleStateIsTrue;
        }
    }

    [ValueConversion(typeof(decimal), typeof(string))]
    public class DecimalToStringValueConverter : IValueConverter
    {
        public int DecimalPlaces { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A positive DecimalPlaces gives fixed-point, so 3.456 with 2 places becomes "3.46".
            // Zero or negative uses the custom format "0", which rounds to a whole number.
            // Formatting uses the current thread culture, not the culture argument.
            string format = (this.DecimalPlaces > 0) ?
                "f" + this.DecimalPlaces : "0";

            return ((decimal)value).ToString(format);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal result = 0;
            // The TryParse result is ignored; text that fails to parse yields 0 because TryParse
            // sets result to 0 on failure.
            decimal.TryParse((string)value, out result);
            return result;
        }
        /// <summary>
        /// Nested inside DecimalToStringValueConverter and runs in the opposite direction to its
        /// attribute. Convert parses a string into a decimal, and ConvertBack formats one.
        /// </summary>
        [ValueConversion(typeof(decimal), typeof(string))]
        public class DecimalToTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                decimal result = 0;
                decimal.TryParse((string)value, out result);
                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ((decimal)value).ToString();
            }
        }
    }

    [ValueConversion(typeof(decimal), typeof(double))]
    public class DecimalToDoubleValueConverter : IValueConverter
    {
        public decimal Max { get; set; }
        public decimal Min { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dvalue = (decimal)value;
            // Clamps to [Min, Max] and then mirrors within the range. With Min 0 and Max 10, 3
            // becomes 7 and 12 becomes 0. Both bounds default to 0, so every value yields 0 until
            // they are set.
            dvalue = dvalue > this.Max ? this.Max : dvalue;
            dvalue = dvalue < this.Min ? this.Min : dvalue;
            return Decimal.ToDouble(this.Max - dvalue + this.Min);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mirrors back without clamping.
            var dvalue = (decimal)(double)value;
            return this.Max - dvalue + this.Min;
        }
    }

    /// <summary>
    /// bool <-> enum converter
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        private bool valueStateIsTrue = true;
        public bool ValueStateIsTrue
        {
            get { return valueStateIsTrue; }
            set { valueStateIsTrue = value; }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be the name of an enum member. Without it the binding gets
            // UnsetValue.
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // check if value is defined in the enum
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;
            // Enum.Parse throws if the parameter names no member of the value's enum type.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);
            // With ValueStateIsTrue false, every member except the named one reads as true.
            return ValueStateIsTrue == (parameterValue.Equals(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            bool result;
            // The value is parsed from its text. A bool equal to ValueStateIsTrue, or any text
            // that is not a bool, writes the named member. A mismatching bool returns UnsetValue,
            // so unchecking leaves the source unchanged.
            var success = bool.TryParse(value.ToString(), out result);
            if ((success == true && result == ValueStateIsTrue) || !success)
                return Enum.Parse(targetType, parameterString);

            return DependencyProperty.UnsetValue;
        }

    }

    [ValueConversion(typeof(double), typeof(double))]
    public class RatioValueConverter : IValueConverter
    {
        /// <summary>
        /// The default -0.5 halves and negates, so 200 becomes -100. ConvertBack divides, so a
        /// Ratio of 0 gives infinity or NaN.
        /// </summary>
        private double ratio = -0.5;
        public double Ratio { get { return ratio; } set { ratio = value; } }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value * ratio;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value / ratio;
        }
    }

    /// <summary>
    /// slider value <-> implicit double value convert
    /// specified convert function & convert inverse
    /// </summary>
    /// <remarks>
    /// ex.)CubeRoot
    /// [Resource]
    /// <local:SliderToValueConverter 
    ///               x:Key="cubeRootSliderToValueConverter"
    ///               ConvertFunction="{x:Static Math:LargeVdbViewModel.CubeRootFunction}"
    ///               ConvertInverse="{x:Static Math:LargeVdbViewModel.CubeRootInverse}"/>
    /// [xaml]
    /// <Slider Value="{Binding
    ///             Path=Ler.VoxelDensity,
    ///             Converter={StaticResource cubeRootSliderToValueConverter}}"/>
    /// [ViewModel]
    ///  public static Func<double, double> CubeRootFunction = new Func<double, double>(x => { return Math.Pow(x, 3); });
    ///  public static Func<double, double> CubeRootInverse = new Func<double, double>(x => { return Math.Pow(x, 1.0 / 3.0); });
    /// </remarks>
    [ValueConversion(typeof(double), typeof(double))]
    public class SliderToValueConverter : IValueConverter
    {
        /// <summary>
        /// Both functions default to identity, so the converter passes values through until they
        /// are replaced.
        /// </summary>
        private Func<double, double> convertFunction = x => x;
        public Func<double, double> ConvertFunction
        {
            get { return convertFunction; }
            set { convertFunction = value; }
        }
        private Func<double, double> convertInverse = x => x;
        public Func<double, double> ConvertInverse
        {
            get { return convertInverse; }
            set { convertInverse = value; }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Source to slider applies ConvertInverse, and slider to source applies
            // ConvertFunction. In the cube-root example a density of 27 shows as 3, and moving to
            // 3 writes back 27. ChangeType also accepts ints or decimals from the source.
            return ConvertInverse((double)System.Convert.ChangeType(value, typeof(double)));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertFunction((double)System.Convert.ChangeType(value, typeof(double)));
        }
    }

}
