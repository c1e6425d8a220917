using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// The charts of the thumbnail chart (ChartThumbnail's DataContext): one ChartConponentViewModel per well, laid out
    /// in as many columns and rows as the wells span, and the objects picked on them (SelectedObjectData).
    /// </summary>
    public class ChartThumbnailVM : ViewModelBase
    {
        private Size chartSize;
        private List<ObjectData> selectedObjectData;

        public ObservableCollection<ChartConponentViewModel> ChartConponentVMs { get; } = new ObservableCollection<ChartConponentViewModel>();

        public List<ObjectData> SelectedObjectData
        {
            get { return this.selectedObjectData; }
            set { this.selectedObjectData = value; RaisePropertyChanged("SelectedObjectData"); }
        }

        /// <summary>Replaces the charts; the picked objects go with the old ones.</summary>
        public void SetChartConponents(IEnumerable<ChartConponentViewModel> chartConponentVMs)
        {
            this.ChartConponentVMs.Clear();
            foreach (var vm in chartConponentVMs)
            {
                this.ChartConponentVMs.Add(vm);
            }
            this.SelectedObjectData = null;
            this.Resize(this.chartSize);
        }

        /// <summary>Shares the size of the chart area among the charts: one column per well column, one row per well row.</summary>
        public void Resize(Size size)
        {
            this.chartSize = size;
            int columns = System.Math.Max(1, this.ChartConponentVMs.Select(vm => vm.RealCol).Distinct().Count());
            int rows = System.Math.Max(1, this.ChartConponentVMs.Select(vm => vm.RealRow).Distinct().Count());
            foreach (var vm in this.ChartConponentVMs)
            {
                vm.Width = size.Width / columns;
                vm.Height = size.Height / rows;
            }
        }
    }
}
