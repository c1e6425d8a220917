/*
 * Edits per-well experiment properties of a well plate, building one WellplateGrid inside a
 * Viewbox on its own tab for each entry of the view model's FIX_PROPERTY list. Save and Load use
 * the measurement's experiment folder, while Export and Import use the user or shared folder
 * picked in the combo box. Every rebuild, and the Closed event, first detach the grids' handlers
 * through removeEventHandler. Successful saves close the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class InformationExperimentWindow : Window
    {
        #region "Member Variable"
        internal const string TYPE_STRINGVALUE = "StringValue";
        internal const string TYPE_INTVALUE = "IntValue";
        internal const string TYPE_DOUBLEVALUE = "DoubleValue";
        internal const string INIT_STRINGVALUE = "";
        internal const string INIT_INTVALUE = "0";
        internal const string INIT_DOUBLEVALUE = "0.0";

        /// <summary>
        /// Plate layout across all holders, plus the total well count that picks the window size.
        /// </summary>
        private int wellRow;
        private int wellCol;
        private int wellNum;
        /// <summary>
        /// Experiment folder of the measurement, used by Save and Load; it stays empty without
        /// measurement data, which makes those buttons return at once.
        /// </summary>
        private string mesurementExperimentFolder = "";
        private string experimentFolder = "";
        private ExperimentInfo info = new ExperimentInfo();
        private WellplateGrid wellplateGrid = new WellplateGrid();
        private List<WellplateGrid> wellplateGridList = new List<WellplateGrid>();
        #endregion

        #region Constructor
        public InformationExperimentWindow(int wellRow,int wellCol)
        {
            InitializeComponent();
            Closed += Window_Closed;

            this.wellRow = wellRow;
            this.wellCol = wellCol;
            // E.g. 8 rows by 12 columns gives 96 wells, under 384, so the window shrinks to 780 by
            // 480; 384 or more keeps the XAML size.
            wellNum = wellRow * wellCol;

            if (wellNum < 384)
            {
                Height = 480;
                Width = 780;
            }
            initializeView();
        }

        public InformationExperimentWindow(MeasurementDataProvider mdp)
        {
            InitializeComponent();
            Closed += Window_Closed;

            // 計測データがあるなら計測時のExperimentFolderパスを取得
            if (mdp.Source != null)
            {
                // Plate rows are container rows times holder rows, e.g. 8 by 2 gives 16; wellNum
                // instead comes straight from the container's Well count.
                wellRow = mdp.Source.SampleContainer.Row * mdp.Source.SampleContainer.HolderRow;
                wellCol = mdp.Source.SampleContainer.Column * mdp.Source.SampleContainer.HolderColumn;
                wellNum = mdp.Source.SampleContainer.Well;
                mesurementExperimentFolder = mdp.Folders.ExperimentInfo;
            }
            // ウェル数が384未満ならサイズを既定値に戻す
            if (wellNum < 384)
            {
                Height = 480;
                Width = 780;
            }

            // 測定データと取得元モデルが無い
            if (wellRow == 0 && wellCol == 0)
            {
                // 選択不可とする
                cbFolderSelection.IsEnabled = false;
                // No view model is created on this path, so ViewModel stays null.
                btnLoad.IsEnabled = false;
                btnSave.IsEnabled = false;
                btnExport.IsEnabled = false;
                btnImport.IsEnabled = false;
            }
            else
            {
                // Reached only with measurement data: the view is built first, then the
                // measurement's own experiment info is loaded, which rebuilds every tab.
                initializeView();
                load(mesurementExperimentFolder);
            }

        }
        #endregion

        public InformationExperimentViewModel ViewModel
        {
            get { return DataContext as InformationExperimentViewModel; }
            set { DataContext = value; }
        }

        #region Initialize controle
        private void initializeView()
        {
            removeEventHandler();
            // A fresh view model replaces any earlier one; MakeKeyProperty runs before Initialize
            // and again before every load and save.
            ViewModel = new InformationExperimentViewModel
            {
                ExperimentFolderPath = experimentFolder,
                WellRow = wellRow,
                WellCol = wellCol,
                WellNum = wellNum
            };
            ViewModel.MakeKeyProperty();
            ViewModel.Initialize();
            info = ViewModel.Info;
            // Each entry is an object array read as name at index 0 and default value at index 2.
            foreach (object[] item in ViewModel.FIX_PROPERTY)
            {
                PropertyWellGridControl(item);
            }

            ((TabItem)(tabProperty.Items[0])).Focus(); //Image欄を表示
        }

        private void PropertyWellGridControl(object[] key)
        {
            // Each call overwrites the wellplateGrid field, so after a build it points at the last
            // property's grid.
            wellplateGrid = new WellplateGrid();
            wellplateGrid.WellplateGridErrorNotice += ErrorNotice;
            wellplateGrid.PropertyName = (string)key[0];
            wellplateGrid.Rows = ViewModel.WellRow;
            wellplateGrid.Columns = ViewModel.WellCol;
            wellplateGrid.DefaultValue = key[2];
            wellplateGrid.DataSet = ViewModel.DataSet;
            wellplateGrid.DensityUnit = ViewModel.Info.WellDataList.DensityUnit;
            wellplateGrid.InitGridElement();
            wellplateGridList.Add(wellplateGrid);
            // The Viewbox scales the grid to the tab; item_MouseLeftButtonUp relies on this
            // Viewbox-then-grid nesting when casting.
            var viewBox = new Viewbox
            {
                Child = wellplateGrid
            };
            var item = new TabItem
            {
                Header = key[0],
                Content = viewBox
            };
            item.MouseLeftButtonUp += item_MouseLeftButtonUp;
            tabProperty.Items.Add(item);
            item.Focus();
        }

        /// <summary>
        /// Updates the grid inside the clicked tab, passing the clicked tab's header as the
        /// property to show.
        /// </summary>
        private void item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TabItem item = (TabItem)sender;
            ((WellplateGrid)((Viewbox)item.Content).Child).UpdateGridElement(item.Header.ToString());
        }
        #endregion

        #region Button event
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Without a measurement folder Save does nothing; the window closes only when save
            // succeeds.
            if (string.IsNullOrEmpty(mesurementExperimentFolder))
            {
                return;
            }
            if (save(mesurementExperimentFolder))
            {
                Close();
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(mesurementExperimentFolder))
            {
                return;
            }
            load(mesurementExperimentFolder);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            removeEventHandler();
            this.Closed -= Window_Closed;
        }

        private void removeEventHandler()
        {
            // Each grid gets RemoveEvent and loses its ErrorNotice subscription before the list is
            // emptied.
            for (int i = 0; i < wellplateGridList.Count; i++)
            {
                if (wellplateGridList[i] != null)
                {
                    wellplateGridList[i].RemoveEvent();
                    wellplateGridList[i].WellplateGridErrorNotice -= ErrorNotice;
                    wellplateGridList[i] = null;
                }
            }
            wellplateGridList.Clear();
        }

        private void cbFolderSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The item text User selects the user experiment folder; any other item selects
                // the shared one.
                experimentFolder = ((ComboBoxItem)e.AddedItems[0]).Content.ToString() == "User" ? FolderUtil.UserExperimentInfo : FolderUtil.ShareExperimentInfo;
            }
        }
        #endregion

        #region ErrorNotice
        private void ErrorNotice(ILogObject logObj)
        {
            ViewModel.WriteErrorLog(logObj);
        }
        #endregion

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            load(experimentFolder);
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (save(experimentFolder))
            {
                Close();
            }
        }

        private bool save(string path)
        {
            ViewModel.MakeKeyProperty();
            // The DataSet comes from the last-built grid and the density unit from the second grid
            // in the list, so at least two grids must exist.
            ViewModel.DataSet = wellplateGrid.DataSet;
            ViewModel.ExperimentFolderPath = path;
            info.WellDataList.DensityUnit = wellplateGridList[1].DensityUnit;
            ViewModel.Info = info;
            ViewModel.WellCol = wellCol;
            ViewModel.WellRow = wellRow;

            bool result = ViewModel.Save();
            if (!result)
            {
                // False from Save is reported as a compound clash, and the third tab is shown; the
                // window then stays open.
                MessageBox.Show("You can't allocate multiple compounds to one series number.", AppProvider.Current.SoftwareName, MessageBoxButton.OK);
                tabProperty.SelectedIndex = 2; //Compoundタブ
            }
            return result;
        }

        private void load(string path)
        {
            // Old grids are detached first; loaded data goes into the previous last grid before
            // the tabs are cleared and rebuilt.
            removeEventHandler();
            ViewModel.WellCol = wellCol;
            ViewModel.WellRow = wellRow;
            ViewModel.ExperimentFolderPath = path;
            ViewModel.MakeKeyProperty();
            ViewModel.Load();
            info = ViewModel.Info;
            wellplateGrid.DensityUnit = ViewModel.Info.WellDataList.DensityUnit;
            wellplateGrid.DataSet = ViewModel.DataSet;
            wellplateGrid.UpdateDataSet();
            // Clearing the tabs first makes Items[0] the first property tab when focus is set
            // below.
            tabProperty.Items.Clear();
            foreach (object[] item in ViewModel.FIX_PROPERTY)
            {
                PropertyWellGridControl(item);
            }

            ((TabItem)(tabProperty.Items[0])).Focus(); //Image欄を表示
        }

     }
}
