/*
 * Turns two bound values into one Visibility: values[0] must be a Visibility and values[1] a bool.
 * The result is Visible only when the first is Visible and the bool is true. A wrong count, wrong
 * types or any other combination gives Hidden, not Collapsed. ConvertBack returns an empty array.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class CombinedVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility returnVisibility = Visibility.Hidden;

            if (values == null || values.Count() != 2)
            {
                return returnVisibility;
            }
            
            if (!(values[0] is Visibility) || !(values[1] is bool))
            {
                return returnVisibility;
            }

            Visibility visibleMVisibility = (Visibility)values[0];
            bool IsLoadCompleted = (bool)values[1];

            var vc = new BooleanToVisibilityConverter();
            // BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so only a
            // true flag passes the check below.
            Visibility isLoadCompletedVisibility = (Visibility)(vc.Convert(IsLoadCompleted, typeof(Visibility), null, System.Threading.Thread.CurrentThread.CurrentCulture));

            if (visibleMVisibility == Visibility.Visible && isLoadCompletedVisibility == Visibility.Visible)
            {
                returnVisibility = visibleMVisibility;
            }

            return returnVisibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[0];
        }
    }
}
