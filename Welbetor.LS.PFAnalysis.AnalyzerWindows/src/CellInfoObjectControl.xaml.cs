/*
 * Code-behind for a list of object feature rows whose columns are built at run time from a table's
 * column info in the feature database. It reaches that database through the app-wide provider.
 * Each ColumnInitialize call replaces the ListView's GridView with one column per feature column,
 * plus the ID, well ID, field index, Z index and time point columns. Well IDs show a well name,
 * and other columns show right-aligned text. Selection changes and the Delete menu collect the
 * selected rows' feature data. Delete removes the rows through the view model and then raises
 * RemovedChanged, while a selection change raises SelectedChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CellInfoObjectControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellInfoObjectControl : UserControl
    {
        #region プロパティ

        /// <summary>
        /// These properties read AppProvider.Current on every access, so nothing is cached in the
        /// control.
        /// </summary>
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;

        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

        public LogProvider Logger => AppProvider.Current.Logger;
        public SingleAnalysisProvider Analyzer => AppProvider.Current.Analyzer;

        public BatchJobProvider BatchJobProvider => AppProvider.Current.BatchJobProvider;
        public AutoAnalysisProvider AutoAnalysisProvider => AppProvider.Current.AutoAnalysisProvider;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;
        #endregion
        public CellInfoObjectViewModel ViewModel { get { return this.DataContext as CellInfoObjectViewModel; } }

        public event Action<List<IFeatureData>> SelectedChanged = items => { };

        public event Action<List<IFeatureData>> RemovedChanged = items => { };

        public CellInfoObjectControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A null tableInfo yields a GridView with no columns, which empties the list's columns.
        /// </summary>
        public void ColumnInitialize(TableInfo tableInfo)
        {
            var view = new GridView();
            if (tableInfo != null)
            {
                var columninfodata = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetColumnInfo(tableInfo.Name, false);
                foreach (var columninfo in columninfodata)
                {
                    // Non-feature columns appear only when they are one of the five key columns,
                    // and columns keep the order the database returns.
                    if (columninfo.IsFeature || columninfo.Name == ObjectData.GetIDColumnName()
                                             || columninfo.Name == ObjectData.GetWellIDColumnName() || columninfo.Name == ObjectData.GetFieldIndexColumnName() || columninfo.Name == ObjectData.GetZIndexColumnName() || columninfo.Name == ObjectData.GetTimePointColumnName())
                    {
                        var gridViewColumn = new GridViewColumn();
                        // The header object is the column info itself, which CaptionTemplate in
                        // the control's resources renders.
                        gridViewColumn.Header = columninfo;
                        // Only a column named exactly "ID" gets a fixed 50-unit width; the others
                        // keep the default automatic width.
                        if(columninfo.Name == "ID")
                        {
                            gridViewColumn.Width = 50;
                        }
                        gridViewColumn.HeaderTemplate = (DataTemplate)this.Resources["CaptionTemplate"];
                        if (columninfo.Name == ObjectData.GetWellIDColumnName())
                        {
                            // The well column binds to the well name path without number
                            // formatting.
                            gridViewColumn.CellTemplate = GetDataTemplate(CellInfoObjectViewModel.CellInfoObjectItem.GetWellName(), null);
                        }
                        else
                        {
                            // A null DecimalPlaces leaves the value unformatted.
                            gridViewColumn.CellTemplate = GetDataTemplate(CellInfoObjectViewModel.CellInfoObjectItem.GetFeatureName(columninfo.Name), columninfo.DecimalPlaces);
                        }
                            view.Columns.Add(gridViewColumn);
                    }
                }
            }
            // Assigning a new view drops all earlier columns rather than merging with them.
            ListView1.View = view;
        }

        /// <summary>
        /// ListViewのセルテンプレート生成
        /// </summary>
        /// <param name="bindingSource">バインドパス</param>
        /// <param name="decimalPlaces">小数点以下の桁数</param>
        /// <returns>セルテンプレート</returns>
        private static DataTemplate GetDataTemplate(string bindingSource, int? decimalPlaces)
        {
            DataTemplate cellTemplate = new DataTemplate();
            Binding binding = new Binding(bindingSource);
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            if (decimalPlaces != null)
            {
                // Doubled braces become literal braces in the string, so 3 places gives "{0:f3}"
                // and 1.23456 shows as "1.235".
                binding.StringFormat = $"{{0:f{decimalPlaces.ToString()}}}";
            }
            // The factory creates one right-aligned TextBlock per cell, bound one-way so edits
            // never flow back.
            FrameworkElementFactory factory =
                new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            factory.SetBinding(TextBlock.TextProperty, binding);
            cellTemplate.VisualTree = factory;
            return cellTemplate;
        }

        private void MenuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            var items = new List<IFeatureData>();
            // The foreach cast needs every selected item to be a CellInfoObjectItem.
            foreach (CellInfoObjectViewModel.CellInfoObjectItem item in ListView1.SelectedItems)
            {
                IFeatureData delete = item.Featuredata;
                items.Add(delete);
            }
            // This control's view model drops the rows before the host is notified.
            ViewModel.RemovoObjectData(items);
            RemovedChanged(items);
        }

        private void ListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var items = new List<IFeatureData>();
            foreach(CellInfoObjectViewModel.CellInfoObjectItem item in ListView1.SelectedItems)
            {
                IFeatureData featuredata = item.Featuredata;
                items.Add(featuredata);
            }
            // Raised even when the selection becomes empty, with an empty list.
            SelectedChanged(items);
        }
    }
}
