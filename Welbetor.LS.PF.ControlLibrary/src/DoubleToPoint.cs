/*
 * Binding converter that turns a double into a Point with that value as X and Y set to 0, and
 * converts back by taking X, so any Y is lost.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Welbetor.LS.PF.ControlLibrary
{
    [ValueConversion(typeof(double), typeof(Point))]
    public class DoubleToPoint : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Point((double)value, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Point)value).X;
        }
    }
}   
