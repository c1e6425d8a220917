/*
 * Wraps the output feature lists shown in the preview as notifying view-model rows, one set of
 * rows per table. PreviewFeatureTableViewModel.Initialize stores the table, then
 * InitializeFeatureList rebuilds the rows. For each IFeatureInfo it makes one
 * PreviewFeatureRowViewModel, whose link caption is looked up from the name-to-caption dictionary
 * by the feature's TargetObjectName. CheckError then turns HasError on when the row count passes a
 * fixed limit. ExpressionFeatureInfoViewModel is a separate holder of selection, table index,
 * table and expression source for binding.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 特徴量保持型
    /// </summary>
    public class PreviewFeatureRowViewModel : ViewModelBase
    {
        TableInfo table;
        /// <summary>
        /// 出力対象テーブル情報
        /// </summary>
        public TableInfo Table
        {
            // TableCaption is derived from this field, so the setter also raises a change for
            // TableCaption to keep bound captions in step.
            get { return table; }
            set
            {
                this.table = value;
                this.RaisePropertyChanged("Table");
                this.RaisePropertyChanged("TableCaption");               
            }
        }

        /// <summary>
        /// 出力対象テーブル名
        /// </summary>
        public string TableCaption
        {
            // Shows the placeholder "----" while no table is assigned, so the binding never gets
            // null from a missing table.
            get { return table == null ? "----" : table.Caption; }           
        }

        string linkNodeCaption;
        /// <summary>
        /// 結合ノード名(テーブル名)
        /// </summary>
        public string LinkNodeCaption
        {
            get { return this.linkNodeCaption; }
            set
            {
                this.linkNodeCaption = value;
                RaisePropertyChanged("LinkNodeCaption");
            }
        }
       
        IFeatureInfo info;
        /// <summary>
        /// 出力対象特徴量情報
        /// </summary>
        public IFeatureInfo Info
        {
            get { return info; }
            set
            {
                this.info = value;
                RaisePropertyChanged("Info");
            }
        }

        string caption;
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set
            {
                this.caption = value;
                this.RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="table">出力対象テーブル情報</param>
        /// <param name="feature">出力対象特徴量情報</param>
        /// <param name="linkName">結合ノード名(テーブル名)</param>
        public void Initialize(TableInfo table, IFeatureInfo feature, string linkName)
        {
            // Caption is computed from linkName rather than read back from LinkNodeCaption, so a
            // null linkName (a name missing from the dictionary) goes straight into ToCaption;
            // feature must be non-null here.
            this.table = table;
            this.Info = feature;
            this.LinkNodeCaption = linkName;

            this.Caption = feature.ToCaption(linkName);
        }
    }

    /// <summary>
    /// 出力特徴量選択 テーブル管理ViewModel
    /// </summary>
    public class PreviewFeatureTableViewModel : ViewModelBase
    {
        /// <summary>
        /// 出力対象特徴量一覧
        /// </summary>
        ObservableCollection<PreviewFeatureRowViewModel> featureList = new ObservableCollection<PreviewFeatureRowViewModel>();

        /// <summary>
        /// 出力対象特徴量一覧
        /// </summary>
        public ObservableCollection<PreviewFeatureRowViewModel> FeatureList
        {
            get { return featureList; }
            set
            {
                featureList = value;
                RaisePropertyChanged("FeatureList");
            }
        }
               
        /// <summary>
        /// Table that every row of FeatureList is built against; rows keep their own reference to
        /// it.
        /// </summary>
        TableInfo table;
        /// <summary>
        /// 出力対象テーブル情報
        /// </summary>
        public TableInfo Table
        {
            get { return this.table; }
            set
            {
                this.table = value;
                RaisePropertyChanged("Table");
            }
        }

        /// <summary>
        /// True when the row count is over the limit checked in CheckError.
        /// </summary>
        bool hasError;
        public bool HasError
        {
            get { return hasError; }
            set
            {
                this.hasError = value;
                this.RaisePropertyChanged("HasError");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="table">出力対象テーブル情報</param>
        /// <param name="featureList">出力対象特徴量情報リスト</param>
        /// <param name="nameToCatptionDic">テーブル名・キャプション変換辞書</param>
        public void Initialize(TableInfo table, List<IFeatureInfo> featureList, Dictionary<string, string> nameToCatptionDic)
        {           
            // The table is set before the rows are built; InitializeFeatureList receives the same
            // table and passes it to each row.
            this.Table = table;
            this.InitializeFeatureList(table, featureList, nameToCatptionDic);
            this.CheckError();
        }

        /// <summary>
        /// 特徴量リストを更新
        /// </summary>
        /// <param name="table">出力対象テーブル情報</param>
        /// <param name="featureList">出力対象特徴量情報リスト</param>
        /// <param name="nameToCatptionDic">テーブル名・キャプション変換辞書</param>
        public void InitializeFeatureList(TableInfo table, List<IFeatureInfo> featureList, Dictionary<string, string> nameToCatptionDic)
        {
            // Existing rows are dropped first, so calling this again replaces the list rather than
            // appending to it.
            this.FeatureList.Clear();
            foreach (var feature in featureList)
            {
                PreviewFeatureRowViewModel model = new PreviewFeatureRowViewModel();

                // A feature whose TargetObjectName has no entry gets a null link caption instead
                // of an exception. TargetObjectName must be non-null, since Dictionary.ContainsKey
                // throws on a null key.
                string linkNodeCaption = nameToCatptionDic.ContainsKey(feature.TargetObjectName) ? nameToCatptionDic[feature.TargetObjectName] : null;
                model.Initialize(table, feature, linkNodeCaption);

                this.FeatureList.Add(model);
            }            

            this.CheckError();
        }

        /// <summary>
        /// 出力特徴量リストから演算以外の特徴量情報のリストを返す
        /// </summary>
        public IEnumerable<PreviewFeatureRowViewModel> GetFeatureInfoListWithoutExpression()
        {
            // The iterator is lazy: it reads the current rows only when enumerated. Changing
            // FeatureList while a caller is still enumerating it makes the collection's enumerator
            // throw.
            foreach (var feature in featureList)
            {
                // Rows whose Info is any other IFeatureInfo type, or null, fail the type test and
                // are skipped.
                if (feature.Info is FeatureInfo) yield return feature;
            }
        }

        private void CheckError()
        {
            if (featureList == null) return;

            bool hasError = false;
            // The limit is strict: 1000 rows leave HasError false and 1001 rows set it true. The
            // flag is recomputed from scratch, so dropping back under the limit clears it.
            if (this.FeatureList.Count > 1000)
            {
                hasError = true;
            }

            this.HasError = hasError;
        }
    }

    /// <summary>
    /// 演算特徴量情報 ViewModel
    /// </summary>
    public class ExpressionFeatureInfoViewModel : ViewModelBase
    {
        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                this.isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        int tableIndex;
        public int TableIndex
        {
            get { return tableIndex; }
            set
            {
                this.tableIndex = value;
                this.RaisePropertyChanged("TableIndex");
            }
        }

        TableInfo table;
        public TableInfo Table
        {
            get { return table; }
            set
            {
                this.table = value;
                this.RaisePropertyChanged("Table");
            }
        }

        ExpressionFeatureInfo source;
        public ExpressionFeatureInfo Source
        {
            get { return source; }
            set
            {
                this.source = value;
                this.RaisePropertyChanged("Source");
            }
        }
    }
}
