/*
 * Turns the user's well selection into one bar per well, staging each as a BarFeature in
 * TmpBarFeatures. SetBarViewModel clears both lists, then takes one of three sources: the single
 * well of CellChartKey, every entry of wellInfos, or the checked wells or row and column boxes.
 * The chart only sees the result after UpdateBar copies the staged features into the bound
 * BarFeatures collection. Clone copies the settings but gives the copy its own empty feature and
 * data collections.
 */
using GalaSoft.MvvmLight;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Infragistics.Controls.Charts;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class BarChartViewModel : ChartAxiesViewModelBase, System.ICloneable
    {
        bool add_more_categoryAxis = false;

        public bool Add_more_categoryAxis
        {
            get { return add_more_categoryAxis; }
            set { add_more_categoryAxis = value; }
        }
        /// <summary>
        /// Starts as LineChart; the setter raises no change notification, so a bound view is not
        /// told when it changes.
        /// </summary>
        ECellChartCategory selectedCellChartCategory = ECellChartCategory.LineChart;

        public ECellChartCategory SelectedCellChartCategory
        {
            get { return selectedCellChartCategory; }
            set { selectedCellChartCategory = value; }
        }

        double lineThickness;

        public double LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                RaisePropertyChanged("LineThickness");
            }
        }

        /// <summary>
        /// When true, SetBarViewModelBase ignores every check box and makes a bar for each entry of
        /// wellInfos.
        /// </summary>
        bool isShowAllWell;

        public bool IsShowAllWell
        {
            get { return isShowAllWell; }
            set
            {
                isShowAllWell = value;
                RaisePropertyChanged("IsShowAllWell");
            }
        }

        bool isShowAverage;

        public bool IsShowAverage
        {
            get { return isShowAverage; }
            set
            {
                isShowAverage = value;
                RaisePropertyChanged("IsShowAverage");
            }
        }

        /// <summary>
        /// Staging list that SetBarViewModel fills; it is a plain List, so adding to it never
        /// notifies the view.
        /// </summary>
        List<BarFeature> tmpBarFeatures = new List<BarFeature>();

        public List<BarFeature> TmpBarFeatures
        {
            get { return tmpBarFeatures; }
            set { tmpBarFeatures = value; }
        }
        
        /// <summary>
        /// Bound collection; replacing it raises BarFeatures, and each item UpdateBar adds raises a
        /// collection change.
        /// </summary>
        ObservableCollection<BarFeature> barFeatures = new ObservableCollection<BarFeature>();
        public ObservableCollection<BarFeature> BarFeatures
        {
            get { return barFeatures; }
            set
            {
                barFeatures = value;
                RaisePropertyChanged("BarFeatures");
            }
        }

        public BarChartViewModel()
        {
            // Bar charts put their axis labels outside, below the plot area.
            AxisLabelSettingsS.Location = AxisLabelsLocation.OutsideBottom;
        }

        /// <summary>
        /// Ties the model to one table cell through the key and reads shared chart settings through
        /// settingBase.
        /// </summary>
        public BarChartViewModel(CellChartKey key, ChartSettingViewModelBase settingBase)
        {
            AxisLabelSettingsS.Location = AxisLabelsLocation.OutsideBottom;
            this.CellChartKey = key;
            SettingBase = settingBase;
        }

        /// <summary>
        /// Rebuilds the staged bar list from the current selection; isTableBase together with
        /// CellChartKey chooses between a single cell's well and a full selection.
        /// </summary>
        public void SetBarViewModel(bool isTableBase,
            bool isWellsBase,
            List<CheckViewModel> chvWells,
            List<CheckViewModel> chvRows,
            List<CheckViewModel> chvCols,
            List<WellInfo> wellInfos)
        {
            // Both lists are cleared so a rebuild never adds to old bars; BarFeatures then stays
            // empty until UpdateBar is called.
            TmpBarFeatures.Clear();
            BarFeatures.Clear();
            if (isTableBase)
            {
                //From Table
                if (CellChartKey != null)
                {
                    //Singleクリック時
                    WellInfo wi = CellChartKey.WellInfos.Single();
                    // Every feature takes this model's current XCaptionName and YDecimalPlace, so
                    // set those before calling.
                    BarFeature barFeature = new BarFeature() { WellID = wi.ID, CategoryName = wi.Caption, XCaptionName = XCaptionName, YDecimalPlace = YDecimalPlace };
                    TmpBarFeatures.Add(barFeature);
                }
                else
                {
                    //Allクリック時
                    SetBarViewModelBase(isTableBase, isWellsBase, chvWells, chvRows, chvCols, wellInfos);
                }
            }
            else
            {
                //From All
                SetBarViewModelBase(isTableBase, isWellsBase, chvWells, chvRows, chvCols, wellInfos);
            }
        }

        /// <summary>
        /// Adds bars in order: all wells, or checked wells in list order, or checked row and column
        /// pairs in row-major order.
        /// </summary>
        void SetBarViewModelBase(bool isTableBase,
            bool isWellsBase,
            List<CheckViewModel> chvWells,
            List<CheckViewModel> chvRows,
            List<CheckViewModel> chvCols,
            List<WellInfo> wellInfos)
        {
            if (IsShowAllWell)
            {
                foreach (WellInfo wellInfo in wellInfos)
                {
                    BarFeature barFeature = new BarFeature() { WellID = wellInfo.ID, CategoryName = wellInfo.Caption, XCaptionName = XCaptionName, YDecimalPlace = YDecimalPlace };
                    TmpBarFeatures.Add(barFeature);
                } 
            }
            else
            {
                if (isWellsBase)
                {
                    for (int i = 0; i < chvWells.Count; i++)
                    {
                        if (chvWells[i].IsChecked)
                        {
                            // Value is unboxed straight to int, so it must hold a boxed int.
                            BarFeature barFeature = new BarFeature() { WellID = (int)chvWells[i].Value, CategoryName = chvWells[i].Caption, XCaptionName = XCaptionName, YDecimalPlace = YDecimalPlace };
                            TmpBarFeatures.Add(barFeature);
                        }
                    }
                }
                else
                {
                    // Each checked row is paired with each checked column; with rows 1 and 2 and
                    // column 3 checked, wells (1,3) and then (2,3) are added.
                    for (int row = 0; row < chvRows.Count; row++)
                    {
                        for (int col = 0; col < chvCols.Count; col++)
                        {
                            if (chvCols[col].IsChecked && chvRows[row].IsChecked)
                            {
                                int c = (int)chvCols[col].Value;
                                int r = (int)chvRows[row].Value;
                                // Single throws unless exactly one well in wellInfos has this row
                                // and column.
                                WellInfo wellInfo = wellInfos.Single(w => w.Row == r && w.Column == c);
                                BarFeature barFeature = new BarFeature() { WellID = wellInfo.ID, CategoryName = wellInfo.Caption, XCaptionName = XCaptionName, YDecimalPlace = YDecimalPlace };
                                TmpBarFeatures.Add(barFeature);
                            }
                        }
                    }        
                }
            }
        }

        /// <summary>
        /// Appends without clearing, so BarFeatures is only emptied by the clear in
        /// SetBarViewModel; a second call with no rebuild in between adds each bar twice.
        /// </summary>
        public void UpdateBar()
        {
            foreach (BarFeature barFeature in TmpBarFeatures)
            {
                BarFeatures.Add(barFeature);
            }
        }

        public object Clone()
        {
            // MemberwiseClone shares every reference field with the original; the three lines
            // after it give the copy its own empty collections.
            BarChartViewModel clone = MemberwiseClone() as BarChartViewModel;
            clone.TmpBarFeatures = new List<BarFeature>();
            clone.BarFeatures = new ObservableCollection<BarFeature>();
            clone.Data = new ObservableCollection<List<IFeatureData>>();
            return clone;
        }
    }
}
