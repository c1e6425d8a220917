using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Range setting of one dimension (fields, time points or Z): all values, a first/last/step range, or a
    /// selection moved between the unselected and the selected list. The lists hold values in ascending order.
    /// </summary>
    public partial class RangeSettingControl : UserControl
    {
        /// <summary>
        /// How the values are chosen.
        /// </summary>
        public enum ModeType
        {
            All,
            Range,
            Selection,
            // The modes the range view models also name (RangeTimeViewModel, ReportMultiItemViewModel); this view offers the three above.
            Select,
            Clipping
        }

        /// <summary>
        /// Raised after the lists changed, with the selected and the unselected count.
        /// </summary>
        public event Action<int, int> ChangeSelectedList = (selectedCount, unselectedCount) => { };

        /// <summary>
        /// Raised when the view model's mode changes.
        /// </summary>
        public event Action<ModeType> ChangeSelectedMode = mode => { };

        public RangeSettingControl()
        {
            InitializeComponent();
        }

        public RangeSettingControlViewModel ViewModel
        {
            get { return this.DataContext as RangeSettingControlViewModel; }
        }

        /// <summary>
        /// Moves the given values from one list to the other, keeping both in ascending order. A value is
        /// moved only while the list it leaves keeps more than minimumCount values.
        /// </summary>
        public static void ExcahngeIndex(IEnumerable<int> indexes, ObservableCollection<int> from, ObservableCollection<int> to, int minimumCount)
        {
            foreach (var index in indexes.ToList())
            {
                if (from.Count <= minimumCount) break;
                if (!from.Remove(index)) continue;
                if (to.Contains(index)) continue;

                var position = 0;
                while (position < to.Count && to[position] < index) position++;
                to.Insert(position, index);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as RangeSettingControlViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.ChangeMode -= ViewModel_ChangeMode;
                oldViewModel.OnChangeSelectedListEventAct = () => { };
            }

            var newViewModel = e.NewValue as RangeSettingControlViewModel;
            if (newViewModel != null)
            {
                newViewModel.ChangeMode += ViewModel_ChangeMode;
                newViewModel.OnChangeSelectedListEventAct = RaiseChangeSelectedList;
            }
        }

        private void ViewModel_ChangeMode(ModeType mode)
        {
            ChangeSelectedMode(mode);
        }

        private void RaiseChangeSelectedList()
        {
            var viewModel = this.ViewModel;
            if (viewModel == null || viewModel.SelectedValueList == null || viewModel.UnselectedValueList == null) return;
            ChangeSelectedList(viewModel.SelectedValueList.Count, viewModel.UnselectedValueList.Count);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null) return;
            ExcahngeIndex(listBoxUnselected.SelectedItems.Cast<int>(), viewModel.UnselectedValueList, viewModel.SelectedValueList, 0);
            viewModel.OnChangeSelectedListEventAct();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null) return;
            ExcahngeIndex(listBoxSelected.SelectedItems.Cast<int>(), viewModel.SelectedValueList, viewModel.UnselectedValueList, viewModel.MinimunSelectCount);
            viewModel.OnChangeSelectedListEventAct();
        }
    }
}
