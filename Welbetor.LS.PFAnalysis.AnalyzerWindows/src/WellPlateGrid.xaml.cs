/*
 * User control that hosts a BioInfoDataGrid in winHost. Callers set PropertyName, Rows, Columns,
 * DefaultValue, DensityUnit and DataSet, then call InitGridElement, which builds the grid.
 * UpdateGridElement, UpdateDataSet and RemoveEvent all use that grid, so they must be called after
 * it. Grid error notices are forwarded through WellplateGridErrorNotice, and density unit notices
 * update DensityUnit, which the update methods push back into the grid.
 */
using Welbetor.LS.PFAnalysis.AnalyzerSubWindows;
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Data;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class WellplateGrid : UserControl
    {
        /// <summary>
        /// Starts as an empty DataSet; replacing it through the DataSet property reaches the grid
        /// only when UpdateDataSet runs.
        /// </summary>
        private DataSet dataSet = new DataSet();

        BioInfoDataGrid biDataGrid;

        #region メンバプロパティ
        internal String PropertyName { get; set; }
        internal int Columns { get; set; }
        internal int Rows { get; set; }
        internal String DensityUnit { get; set; }
        internal Object DefaultValue { get; set; }

        internal DataSet DataSet
        {
            set { dataSet = value; }
            get { return dataSet; }
        }
        #endregion

        #region conctructor
        internal WellplateGrid()
        {
            InitializeComponent();
        }

        internal void InitGridElement()
        {
            // Rows, Columns, DefaultValue and the data set are read only here, so changing them
            // later does not rebuild the grid.
            biDataGrid = new BioInfoDataGrid(Rows, Columns, DefaultValue, dataSet);

            biDataGrid.DensityUnit = DensityUnit;

            biDataGrid.BioInfoDataGridErrorNotice += new BioInfoDataGrid.BioInfoDataGridErrorNoticeHandler(this.ErrorNotice);
            biDataGrid.BioInfoDataGridDensityUnitNotice += new BioInfoDataGrid.BioInfoDataGridDensityUnitNoticeHandler(this.DensityUnitNotice);

            biDataGrid.UpdateBioInfoDataGrid(PropertyName);
            biDataGrid.SetDataGridViewProperty();  //このコントロールを非表示にしても行列数のセルプロパティの変更が反映されないので追加する。

            this.winHost.Child = biDataGrid;
        }

        #endregion

        internal void UpdateGridElement(String selectedTab)
        {
            biDataGrid.DensityUnit = DensityUnit;
            biDataGrid.UpdateBioInfoDataGrid(selectedTab);
        }

        internal void UpdateDataSet()
        {
            biDataGrid.DensityUnit = DensityUnit;
            biDataGrid.DataSet = dataSet;
        }

        #region イベント

        internal delegate void WellplateGridErrorNoticeHandler(Model.ILogObject logObj);
        internal event WellplateGridErrorNoticeHandler WellplateGridErrorNotice;

        internal void ErrorNotice(Model.ILogObject logObj)
        {
            // The event is null when it has no subscribers, so it is raised only when something
            // listens.
            if (WellplateGridErrorNotice != null) { WellplateGridErrorNotice(logObj); }
        }

        internal void DensityUnitNotice(String densityUnit)
        {
            DensityUnit = densityUnit;
        }
        #endregion

        #region データグリッドイベント取り消し

        internal void RemoveEvent()
        {
            // Removing with new delegate instances works because delegates compare equal by their
            // target and method.
            biDataGrid.BioInfoDataGridErrorNotice -= new BioInfoDataGrid.BioInfoDataGridErrorNoticeHandler(this.ErrorNotice);
            biDataGrid.BioInfoDataGridDensityUnitNotice -= new BioInfoDataGrid.BioInfoDataGridDensityUnitNoticeHandler(this.DensityUnitNotice);
        }
        #endregion
    }
}
