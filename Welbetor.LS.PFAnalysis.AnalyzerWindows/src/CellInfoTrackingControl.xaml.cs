/*
 * Lists the tracked objects of the current analysis in a ListView whose columns are built at run
 * time from the feature database. Selection and deletion are reported through SelectedChanged and
 * RemovedChanged. ColumnInitialize finds the tracking table that shares the given table's source
 * and makes one GridView column per shown database column. Each column binds its cells to the
 * row's CellInfoTrackingItem through GetDataTemplate. The context-menu delete passes the selected
 * items' feature data to the view model before raising RemovedChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model.User;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CellInfoTrackingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellInfoTrackingControl : UserControl
    {
        #region プロパティ
        /// <summary>
        /// Each provider is read from AppProvider.Current on every access, so nothing is cached in
        /// the control.
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }
        public BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }
        public AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        public CellInfoTrackingViewModel ViewModel { get { return this.DataContext as CellInfoTrackingViewModel; } }
        #endregion

        #region イベント
        /// <summary>
        /// Both events start with empty handlers so they can be raised without a null check.
        /// </summary>
        public event Action<List<IFeatureData>> SelectedChanged = items => { };
        public event Action<List<IFeatureData>> RemovedChanged = items => { };
        #endregion

        #region コンストラクタ
        public CellInfoTrackingControl()
        {
            InitializeComponent();
        }
        #endregion

        #region メソッド

        public void ColumnInitialize(TableInfo tableInfo)
        {
            // A null tableInfo, a missing FeatureDB or no matching tracking table leaves
            // trackingData null. In that case the ListView gets an empty GridView, which drops any
            // earlier columns. SingleOrDefault throws if two tracking tables share the source
            // name.
            var dataBase = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;

            TableInfo trackingData = null;
            if (tableInfo != null && dataBase != null)
            {
                trackingData = dataBase.GetTableInfo().SingleOrDefault(
                    item => item.OriginalType == EOriginalTableType.ObjectTrackingData && item.SourceName == tableInfo.SourceName);

            }
            var gridView1 = new GridView();
            if (trackingData != null)
            {
                foreach (var column in dataBase.GetColumnInfo(trackingData.Name, false))
                {
                    // Only feature columns and the ID, well ID, field index and Z index columns
                    // are shown. Other columns of the tracking table are skipped.
                    if (column.IsFeature || column.Name == ObjectData.GetIDColumnName()|| column.Name == ObjectData.GetWellIDColumnName()|| column.Name == ObjectData.GetFieldIndexColumnName()|| column.Name == ObjectData.GetZIndexColumnName())
                    {
                        var columnHeader = new GridViewColumn();
                        // The header holds the column info object itself, which the
                        // CaptionTemplate resource renders.
                        columnHeader.Header = column;
                        if (column.Name == "ID")
                        {
                            columnHeader.Width = 50;
                        }
                        columnHeader.HeaderTemplate = (DataTemplate)Resources["CaptionTemplate"];
                        // The well ID column shows the item's well name with no number format.
                        // Every other column binds to its feature value and is formatted with the
                        // column's DecimalPlaces.
                        if (column.Name == ObjectData.GetWellIDColumnName())
                        {
                            columnHeader.CellTemplate = GetDataTemplate(CellInfoTrackingViewModel.CellInfoTrackingItem.GetWellName(), null);
                        }
                        else
                        {
                            columnHeader.CellTemplate = GetDataTemplate(CellInfoTrackingViewModel.CellInfoTrackingItem.GetFeatureName(column.Name), column.DecimalPlaces);
                        }
                        gridView1.Columns.Add(columnHeader);
                    }
                }
            }

            ListView1.View = gridView1;
        }

        /// <param name="bindingSource"></param>
        /// <param name="decimalPlaces">小数点以下の有効桁数</param>
        /// <returns></returns>
        static DataTemplate GetDataTemplate(string bindingSource, int? decimalPlaces)
        {
            // Builds a right-aligned TextBlock bound one way to bindingSource. With decimalPlaces
            // 2 the format is {0:f2}, so 3.14159 shows as 3.14. A null decimalPlaces leaves the
            // value's default text.
            var cellTemplate = new DataTemplate();
            var binding = new Binding(bindingSource)
            {
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            };
            if (decimalPlaces.HasValue)
            {
                binding.StringFormat = "{0:f" + decimalPlaces + "}";
            }
            var textBox = new FrameworkElementFactory(typeof(TextBlock));
            textBox.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            textBox.SetBinding(TextBlock.TextProperty, binding);
            cellTemplate.VisualTree = textBox;
            return cellTemplate;
        }
        #endregion

        private void MenuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            var removedItems = new List<IFeatureData>();
            foreach (var item in ListView1.SelectedItems)
            {
                // The direct cast expects each selected entry to be a CellInfoTrackingItem. Its
                // Featuredata is what the view model and listeners work with.
                var trackingItem = (CellInfoTrackingViewModel.CellInfoTrackingItem)item;
                var itemdata = trackingItem.Featuredata;
                removedItems.Add(itemdata);
            }
            // The view model's removal call returns before RemovedChanged fires, and listeners
            // receive the same list that was passed for removal.
            ViewModel.RemovoTrackingObjectData(removedItems);
            RemovedChanged(removedItems);
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is rebuilt from all current SelectedItems rather than from the event's
            // added and removed items, so listeners get the whole selection on each change.
            var selectedItems = new List<IFeatureData>();
            foreach (var item in ListView1.SelectedItems)
            {
                var trackingItem = item as CellInfoTrackingViewModel.CellInfoTrackingItem;
                var itemdata = trackingItem.Featuredata;
                selectedItems.Add(itemdata);
            }
            SelectedChanged(selectedItems);
        }
    }
}
