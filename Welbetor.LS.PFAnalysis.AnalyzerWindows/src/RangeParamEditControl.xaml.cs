/*
 * Edits a begin/end range parameter. Binding a RangeValueDataViewModel sets the gamma converter to
 * span from the lowest begin value to the highest end value. Each value change from the textBox is
 * raised again as ValueChanged, carrying both current values, unless the view model suspends
 * notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class RangeParamEditControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RangeParamEditControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// DataContext変更時のハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is RangeValueDataViewModel)
            {
                var vm = e.NewValue as RangeValueDataViewModel;
                var converter =
                    Resources["gammaValueConv"]
                    as PF.ControlLibrary.GammaValueConverter;

                // The converter covers both ends of the range: BeginMinimum is its low bound and
                // EndMaximum its high bound.
                converter.Min = vm.BeginMinimum;
                converter.Max = vm.EndMaximum;
                converter.Gamma = vm.Gamma;
            }
        }

        private void textBox_ValueChanged(object sender, EventArgs e)
        {
            // IsSuspendValueChanged lets the view model set its values without this control
            // raising ValueChanged for each change.
            if (RangeValueDataViewModel != null && !RangeValueDataViewModel.IsSuspendValueChanged)
            {
                // ValueChanged starts with an empty handler, so raising it needs no null check
                // even when nothing has subscribed.
                ValueChanged(RangeValueDataViewModel.BeginValue, RangeValueDataViewModel.EndValue);
            }
        }
        #endregion

        #region Property Accessor
        /// <summary>
        /// DataContextはViewModel
        /// </summary>
        public RangeValueDataViewModel RangeValueDataViewModel
        {
            get { return this.DataContext as RangeValueDataViewModel; }
        }
        #endregion

        #region Public Event
        /// <summary>
        /// ValueChanged時のイベント
        /// </summary>
        public event Action<decimal, decimal> ValueChanged = (arg1, arg2) =>
        {
            return;
        };
        #endregion
    }
}
