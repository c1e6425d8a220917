/*
 * Converts a bool to a Visibility for WPF bindings and back, where both the bool that means
 * visible and the hidden state can be configured.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Welbetor.LS.ICM.EngineeringTool.Converters
{
    /// <summary>
    /// true - visible ... false - collapsed
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// When this is false the mapping is inverted: false shows the element and true applies
        /// InvisibleState.
        /// </summary>
        private bool visibleStateIsTrue = true;
        /// <summary> Boolean of Visible </summary>
        public bool VisibleStateIsTrue
        {
            get { return visibleStateIsTrue; }
            set { visibleStateIsTrue = value; }
        }

        private Visibility invisibleState = Visibility.Collapsed;
        /// <summary> Property controlled by 'is not visible' </summary>
        public Visibility InvisibleState
        {
            get { return invisibleState; }
            set { invisibleState = value; }
        }

        #region IValueConverter ƒƒ“ƒo

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a bool, and the cast throws otherwise. Example with the defaults:
            // true gives Visible and false gives Collapsed.
            return ((bool)value) == VisibleStateIsTrue ? Visibility.Visible : InvisibleState;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every state other than Visible, Hidden and Collapsed alike, maps to the opposite of
            // VisibleStateIsTrue.
            return ((Visibility)value == Visibility.Visible) == VisibleStateIsTrue;
        }

        #endregion
    }
}
