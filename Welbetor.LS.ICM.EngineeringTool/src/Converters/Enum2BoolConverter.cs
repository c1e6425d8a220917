using System;
using System.Windows.Data;
using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.Converters
{
    /// <summary> 
    /// Convert between Enum and bool 
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class Enum2BoolConverter : IValueConverter
    {
        #region IValueConverter member

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // if the parameter is null, unset 
            string enumString = parameter as string;
            // With no parameter there is nothing to compare against, so the binding is left unset.
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            // Check if the enum can be defined. 
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // Compare the parameter of the string with the enum 
            return Enum.Parse(value.GetType(), enumString).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Set if enumString is null 
            string enumString = parameter as string;
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            // If True, convert bool to enum (the enum value in the RadioButton parameter) 
            // If not True, it means its own RadioButton has not been checked yet. 
        if (true.Equals(value))
            return Enum.Parse(targetType, enumString);
        // An unchecked button returns UnsetValue, so the source keeps the value written by the
        // button that was just checked.
        return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
