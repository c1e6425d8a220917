/*
 * Coordinates one cell-information panel. The panel has an object or tracking list, a chart, and
 * an object or tracking image, all driven by the table picked in SelectedTableInfo. Choosing a
 * table re-initializes every child view model and sets tracking mode when the feature database
 * holds a tracking table with the same source name. Tracking mode then decides which list and
 * which image view model receive data and highlights. Each Select method gathers object IDs and
 * jump items from the selected features, and HighLight forwards them to every component except the
 * one that started the selection. The chart's JumpInfoItems_Changed event is subscribed in the
 * constructor and removed in Dispose.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// CellInfoのViewModel
    /// </summary>
    public class CellInfoBaseViewModel : ViewModelBase , IDisposable
    {
        #region Provider
        /// <summary>
        /// Reads AppProvider.Current on every access, so it always reflects the current application
        /// provider rather than one cached at construction.
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }
        #endregion

        #region property
        /// <summary>
        /// Backing field; SetIsCurrentFalse writes it directly, bypassing the setter and its
        /// callback.
        /// </summary>
        private bool isCurrent;

        /// <summary>
        /// Viewのフォーカスに合わせてカレントかどうかを判断するためのプロパティ
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return this.isCurrent;
            }
            set
            {
                // The InitializeIsCurrent callback runs before the new value is stored. If the
                // callback also clears this instance's flag, the value assigned here still wins.
                this.InitializeIsCurrent();
                this.isCurrent = value;
                this.RaisePropertyChanged("IsCurrent");
            }
        }

        private int number;

        /// <summary>
        /// ウィンドウの何番目のまどかを表す
        /// </summary>
        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
                this.RaisePropertyChanged("Number");
            }
        }

        private bool isEnabled = true;
        /// <summary>
        /// コントロールが有効かどうか。
        /// </summary>
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                this.isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Assigning a list also selects a table, which re-initializes all child view models.
        /// </summary>
        private List<TableInfo> tableInfos;
        /// <summary>
        /// テーブル一覧
        /// </summary>
        public List<TableInfo> TableInfos
        {
            get
            {
                return this.tableInfos;
            }
            set
            {
                this.tableInfos = value;
                // The first table is selected automatically; a null or empty list selects null,
                // and the chart and list reset goes through Initialize(null). The
                // SelectedTableInfo change notification is raised before the TableInfos one.
                this.SelectedTableInfo = value != null && value.Count > 0 ? value.First() : null;
                this.RaisePropertyChanged("TableInfos");
            }
        }

        private TableInfo selectedTableInfo;
        /// <summary>
        /// 選択中のテーブル
        /// </summary>
        public TableInfo SelectedTableInfo
        {
            get
            {
                return this.selectedTableInfo;
            }
            set
            {
                this.selectedTableInfo = value;
                // Re-initializes even when the same table is assigned again, so reassigning acts
                // as a full refresh of the lists, chart and images.
                this.Initialize(value);
                this.RaisePropertyChanged("SelectedTableInfo");
            }
        }

        /// <summary>
        /// The constructor wires callbacks and events onto the instances created by these
        /// initializers. An instance assigned later through a setter does not receive them, and
        /// most of these setters raise no change notification.
        /// </summary>
        private CellInfoObjectViewModel cellInfoObjectViewModel = new CellInfoObjectViewModel();
        /// <summary>
        /// Objectリスト用ViewModel
        /// </summary>
        public CellInfoObjectViewModel CellInfoObjectViewModel
        {
            get
            {
                return this.cellInfoObjectViewModel;
            }
            set
            {
                this.cellInfoObjectViewModel = value;
            }
        }

        private CellInfoTrackingViewModel cellInfoTrackingViewModel = new CellInfoTrackingViewModel();
        /// <summary>
        /// Trackingリスト用ViewModel
        /// </summary>
        public CellInfoTrackingViewModel CellInfoTrackingViewModel
        {
            get
            {
                return this.cellInfoTrackingViewModel;
            }
            set
            {
                this.cellInfoTrackingViewModel = value;
            }
        }

        /// <summary>
        /// Chart view model built in cell-info context-menu mode; JumpInfoItems_Changed is
        /// subscribed in the constructor.
        /// </summary>
        private CellChartViewModel cellChartViewModel = new CellChartViewModel( null , EChartContextMenuMode.CellInfo );
        /// <summary>
        /// 選択項目解析結果用ビューモデル
        /// </summary>
        public CellChartViewModel CellChartViewModel
        {
            get { return this.cellChartViewModel; }
            set { this.cellChartViewModel = value; this.RaisePropertyChanged("CellChartViewModel"); }
        }

        private CellInfoImgObjectViewModel cellInfoImgObjectViewModel = new CellInfoImgObjectViewModel();
        /// <summary>
        /// Objectイメージ用ViewModel
        /// </summary>
        public CellInfoImgObjectViewModel CellInfoImgObjectViewModel
        {
            get
            {
                return this.cellInfoImgObjectViewModel;
            }
            set
            {
                this.cellInfoImgObjectViewModel = value;
            }
        }

        private CellInfoImgTrackingViewModel cellInfoImgTrackingViewModel = new CellInfoImgTrackingViewModel();
        /// <summary>
        /// Trackingイメージ用ViewModel
        /// </summary>
        public CellInfoImgTrackingViewModel CellInfoImgTrackingViewModel
        {
            get
            {
                return this.cellInfoImgTrackingViewModel;
            }
            set
            {
                this.cellInfoImgTrackingViewModel = value;
            }
        }

        /// <summary>
        /// Backing field also read directly by SaveCSVCommand's CanExecute.
        /// </summary>
        private bool isTrakingMode = false;
        /// <summary>
        /// トラッキング表示中かどうか
        /// </summary>
        public bool IsTrackingMode
        {
            get
            {
                return this.isTrakingMode;
            }
            set
            {
                this.isTrakingMode = value;
                this.RaisePropertyChanged("IsTrackingMode");
                // IsNotTrackingMode is derived from this flag, so its change notification must be
                // raised here too.
                this.RaisePropertyChanged("IsNotTrackingMode");
            }
        }

        public bool IsNotTrackingMode
        {
            get
            {
                return !IsTrackingMode;
            }
        }

        private Visibility barVisibility;

        public Visibility BarVisibility
        {
            get
            {
                return this.barVisibility;
            }
            set
            {
                this.barVisibility = value;
                this.RaisePropertyChanged("BarVisibility");
            }
        }

        /// <summary>
        /// viewのフォーカス状態を初期化する処理
        /// </summary>
        public Action InitializeIsCurrent { get; set; }

        #endregion property

        /// <summary>
        /// Wiring must happen before any table is assigned. The image view models pull their rows
        /// from the list view models through these delegates, and chart highlights flow back
        /// through the event.
        /// </summary>
        public CellInfoBaseViewModel():base()
        {
            this.CellInfoImgObjectViewModel.GetObjectDatas = this.GetObjectDatas;
            this.CellInfoImgTrackingViewModel.GetTrackingObjectDatas = this.GetTrackingDatas;
            this.CellChartViewModel.JumpInfoItems_Changed += new Action<List<JumpInfoItem>>( CellChartViewModel_JumpInfoItems_Changed );
        }

        #region methods
        /// <summary>
        /// テーブル情報から表示を初期化する。
        /// </summary>
        public void Initialize( TableInfo tableInfo )
        {
            // Lists are cleared first, then the chart is set up, which also sets IsTrackingMode.
            // Only then are the images initialized, so they see the new table and mode.
            this.CellInfoObjectViewModel.Initialize();
            this.CellInfoTrackingViewModel.Initialize();
            this.InitializeChartAndVisibility( tableInfo );
            this.CellInfoImgObjectViewModel.Initialize( tableInfo );
            this.CellInfoImgTrackingViewModel.Initialize( tableInfo );
        }

        /// <summary>
        /// グラフの初期化とPanelの表示のみやる。
        /// </summary>
        public void InitializeChartAndVisibility( TableInfo tableInfo )
        {
            AnalysisProtocol protocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
            FeatureDB database = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;

            // The chart is re-initialized and its selection filters emptied even when the table or
            // database is missing, leaving an empty chart.
            this.CellChartViewModel.Intialize( protocol , database );
            this.CellChartViewModel.SelectedObjectIDs = new HashSet<long>();
            this.CellChartViewModel.SelectedTrackingIDs = new HashSet<long>();
            if ( database == null || tableInfo == null )
            {
                // On early return IsTrackingMode keeps its previous value.
                return;
            }

            // Tracking mode exists only when the database has an ObjectTrackingData table sharing
            // this table's SourceName. SingleOrDefault throws if two such tables exist.
            TableInfo trackingTableInfo = database.GetTableInfo().SingleOrDefault( table => table.OriginalType == EOriginalTableType.ObjectTrackingData && table.SourceName == tableInfo.SourceName );
            this.IsTrackingMode = trackingTableInfo != null;

            // Single throws unless the chart's TableList holds exactly one table with this name.
            this.CellChartViewModel.SelectedTableInfo = this.CellChartViewModel.TableList.Single( table => table.Name == tableInfo.Name );
            if ( this.IsTrackingMode )
            {
                // Tracking mode filters by both object and tracking IDs and switches to the
                // time-line chart.
                this.CellChartViewModel.IsShowOnlySelectedObjectIDs = true;
                this.CellChartViewModel.IsShowOnlySelectedTrackingIDs = true;
                this.CellChartViewModel.ChangeTimeLineCommand.Execute( (int)ECellChartMode.Time );
            }
            else
            {
                // Non-tracking mode filters only by object IDs and shows a scatter chart.
                this.CellChartViewModel.IsShowOnlySelectedObjectIDs = true;
                this.CellChartViewModel.IsShowOnlySelectedTrackingIDs = false;
                this.CellChartViewModel.ChangeScatterCommand.Execute( (int)ECellChartMode.Scatter );
            }


            // These settings apply in both modes; only the tracking line follows the current mode.
            this.CellChartViewModel.IsChangeableTableCenter = false;        // トラッキング対象で解析を実施している場合は、中心座標がおかしいので操作不可にする。
            this.CellChartViewModel.IsOnMouseObjectGrid = false;            // グリッドはOFF
            this.CellChartViewModel.IsOutMouseObjectGrid = true;            // 選択時へ移動はON
            this.CellChartViewModel.SettingBase.IsCellTrackingLine = this.IsTrackingMode; // トラッキング時は、トラッキングライン引く。
        }

        /// <summary>
        /// Viewのフォーカス状態を初期化する
        /// 使用目的 : ShowMessageBoxの後に、Viewのフォーカスが維持できないため、Viewのフォーカスに応じて、
        /// ResultDifferenceChartViewModelが保持するTrackingChartViewModelで実行する関数を呼び出すかどうかを選択する。
        /// </summary>
        public void SetIsCurrentFalse()
        {
            // Sets the field directly instead of using the IsCurrent setter, so the
            // InitializeIsCurrent callback is not invoked. This lets the callback itself call this
            // method without recursion.
            this.isCurrent = false;
            this.RaisePropertyChanged("IsCurrent");
        }

        /// <summary>
        /// Receives jump items from outside, keeps those that belong to the selected table, and
        /// feeds them to the list for the current mode. The chart and image are then rebuilt from
        /// what that list holds.
        /// </summary>
        public void UpdateCellInfo( List<JumpInfoItem> items )
        {
            List<JumpInfoItem> appendItems = new List<JumpInfoItem>();

            // 該当のテーブルに含むJumpInfoItemだけ表示する。
            foreach(JumpInfoItem item in items)
            {
                // An item matches when it comes from this table as a tree root (TreeName equals
                // the source and NodeName is null) or as a node (NodeName equals the source). For
                // example, TreeName "A" with NodeName null matches source "A", and TreeName "P"
                // with NodeName "A" matches too. This mirrors the names set in
                // SetTreeNameAndNodeNameForJumpInfoItems. It requires SelectedTableInfo to be
                // non-null.
                if(( item.TreeName == SelectedTableInfo.SourceName && item.NodeName == null ) || item.NodeName == SelectedTableInfo.SourceName)
                {
                    appendItems.Add(item);
                }
            }

            // ListView
            if(this.IsNotTrackingMode)
            {
                this.CellInfoObjectViewModel.Update( appendItems );
            }
            else
            {
                this.CellInfoTrackingViewModel.Update( appendItems );
            }

            // Chart
            this.UpdateChart();

            // Img
            this.UpdateCellImage();
        }

        /// <summary>
        /// Called when rows are selected in the object list. It highlights the chart and image but
        /// not the list itself.
        /// </summary>
        public void SelectObjects( List<IFeatureData> features )
        {
            // The list view model can suppress this, so a selection it made in response to a
            // highlight does not bounce back.
            if(!this.CellInfoObjectViewModel.CanHightLightFromListView){return;}

            HashSet<long> objectIDs = new HashSet<long>();
            List<JumpInfoItem> jumpInfoItems = null;

            // 選択された要素を含むこちら側オリジナルの対象データを見つける。
            foreach(IFeatureData feature in features)
            {
                // Each feature must carry the object ID column as a boxed long, or the cast
                // throws.
                objectIDs.Add( (long)feature.DataDic[ObjectData.GetIDColumnName()] );
            }
            jumpInfoItems = this.MakeJumpItems( features );

            // 他コンポーネントのハイライト
            this.HighLight( objectIDs, jumpInfoItems, false , true , true ); // LitViewに対してはハイライトしなくて良い。
        }

        /// <summary>
        /// Called when rows are selected in the tracking list. Each tracking row is mapped back to
        /// the original per-frame object rows of the same track and well, and the chart and image
        /// are highlighted from those.
        /// </summary>
        public void SelectTrackingObjects( List<IFeatureData> features )
        {
            if(!this.CellInfoTrackingViewModel.CanHightLightFromListView){return;}

            // ハイライト用変数
            HashSet<long> objectIDsFromObject = new HashSet<long>();
            List<IFeatureData> trackingFeatures = new List<IFeatureData>();
            List<JumpInfoItem> jumpInfoItems = null;

            // 選択された要素を含むこちら側オリジナルの対象データを見つける。
            foreach(IFeatureData feature in features)
            {
                long trackingID = (long)feature.DataDic[ObjectTrackingData.GetIDColumnName()];
                // The well of the selected row is passed, as in the chart update, because the same
                // track number can occur in several wells.
                int wellID = ( int )feature.DataDic[ObjectTrackingData.GetWellIDColumnName()];
                // The lookup is keyed by source name, track ID and well ID. A track with no
                // original objects contributes nothing.
                List<IFeatureData> originalObjects = ChartViewModelBase.featureDBChartManager.GetObjectDataInTrackingNumber( this.SelectedTableInfo.SourceName , trackingID , wellID );
                if(originalObjects != null && originalObjects.Count > 0)
                {
                    trackingFeatures.AddRange( originalObjects );
                    foreach(IFeatureData originalObject in originalObjects)
                    {
                        objectIDsFromObject.Add( (long)originalObject.DataDic[ObjectData.GetIDColumnName()] );
                    }
                }
            }
            // Jump items are built from the original object rows, not the tracking rows, because
            // MakeJumpItems reads object columns such as time point and field.
            jumpInfoItems = this.MakeJumpItems( trackingFeatures );

            // 他コンポーネントのハイライト
            this.HighLight(objectIDsFromObject,jumpInfoItems, false , true , true); // LitViewに対してはハイライトしなくて良い。
        }

        /// <summary>
        /// The features argument is not read; chart and image are rebuilt from whatever the object
        /// list now holds.
        /// </summary>
        public void RemoveObjects( List<IFeatureData> features )
        {
            this.UpdateChart();
            this.UpdateCellImage();
        }

        public void OutputFeatureCSV()
        {
            List<long> idList = new List<long>();
            // The lambda appends to the captured idList and skips IDs already present, keeping
            // first-seen order. Its return value is that same list and is not used by the callers.
            Func<List<IFeatureData>, List<long>> getIdList = ( datas ) =>
            {
                foreach ( IFeatureData data in datas )
                {
                    // Single throws if a row has no "ID" key; the SaveCSVCommand handler catches
                    // and logs that.
                    long Id = ( long )data.DataDic.Single( ( item ) => item.Key == "ID" ).Value;

                    if( !idList.Contains( Id ) )
                    {
                        idList.Add( Id );

                    }
                }

                return idList;
            };



            if( this.IsTrackingMode )
            {
                List<IFeatureData> features = this.GetTrackingDatas();
                // With no rows no CSV is written, but the report folder update below still runs.
                if( features.Count != 0 )
                {
                    getIdList( features );
                    // Exports from the selectedTableInfo field; "CellInfo" is passed through as a
                    // label to the export routine.
                    this.WindowItemProvider.ViewMeasurement.AnalysisData.OutputCSVforTrackingInfo( idList, this.selectedTableInfo, "CellInfo" );
                }
            }
            else
            {
                List<IFeatureData> features = this.GetObjectDatas();
                if( features.Count != 0 )
                {
                    getIdList( features );
                    this.WindowItemProvider.ViewMeasurement.AnalysisData.OutputCSVforObjectInfo( idList, this.selectedTableInfo, "CellInfo" );
                }
            }
            // Runs in both modes after any export, so the report folder view is notified of new
            // files.
            this.WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
        }

        /// <summary>
        /// Like RemoveObjects, the argument is ignored and the display is rebuilt from the tracking
        /// list's contents.
        /// </summary>
        public void RemoveTrackingObjects( List<IFeatureData> features )
        {
            this.UpdateChart();
            this.UpdateCellImage();
        }


        /// <summary>
        /// 取扱基板情報取得
        /// </summary>
        private List<IFeatureData> GetObjectDatas()
        {
            // Also handed to the object image view model in the constructor, so the image reads
            // the same rows as the list.
            return this.CellInfoObjectViewModel.GetObjectData();
        }
        private List<IFeatureData> GetTrackingDatas()
        {
            // Handed to the tracking image view model in the constructor, the tracking counterpart
            // of GetObjectDatas.
            return this.CellInfoTrackingViewModel.GetTrackingObjectData();
        }

        /// <summary>
        /// グラフに表示するデータを更新する。
        /// </summary>
        private void UpdateChart()
        {
            // 非トラッキング表示中の場合
            if(this.IsNotTrackingMode)
            {
                // Non-tracking: the chart shows exactly the object IDs keyed in the list view
                // model's ObjectDataDic.
                HashSet<long> objectIDs = new HashSet<long>();
                foreach(long id in this.CellInfoObjectViewModel.ObjectDataDic.Keys)
                {
                    objectIDs.Add( id );
                }
                this.CellChartViewModel.SelectedObjectIDs = objectIDs;
                this.CellChartViewModel.CreateChart();
            }
            // トラッキング表示中の場合
            else
            {
                // Maps each displayed track ID to its well, because the same track number can
                // occur in several wells and the original objects are looked up by both.
                Dictionary<long, int> trackingAndWellids = new Dictionary<long, int>();

                // 表示しているトラッキングデータに含まれるオリジナル基板を特定
                HashSet<long> trackingObjectIDs = new HashSet<long>();
                foreach(KeyValuePair<long , CellInfoTrackingViewModel.CellInfoTrackingItem> trackingData in this.CellInfoTrackingViewModel.TrackingObjectDataDic)
                {
                    trackingObjectIDs.Add( trackingData.Key );
                    if(!trackingAndWellids.ContainsKey( trackingData.Key ))
                    {
                        // The well is read from the tracking row's own feature data, which must
                        // hold an int in the well ID column.
                        int wellID = ( int )trackingData.Value.Featuredata.DataDic[ObjectTrackingData.GetWellIDColumnName()];
                        trackingAndWellids.Add( trackingData.Key , wellID );
                    }
                }

                // トラッキング番号からオリジナルを取得(トラッキング番号とウェル番号が一致しているもの)
                HashSet<long> objectIDs = new HashSet<long>();
                foreach(KeyValuePair<long , int> data in trackingAndWellids)
                {
                    // For example, track 5 in well 2 returns every per-frame object of track 5 in
                    // well 2, and each of their IDs is added to the chart's object filter.
                    List<IFeatureData> objects = ChartViewModelBase.featureDBChartManager.GetObjectDataInTrackingNumber(this.SelectedTableInfo.SourceName, data.Key, data.Value);
                    if(objects != null && objects.Count > 0)
                    {
                        // The foreach casts each returned row to ObjectData to read its ID
                        // property.
                        foreach(ObjectData data2 in objects)
                        {
                            objectIDs.Add( data2.ID );
                        }
                    }
                }
                // Both filters are set before CreateChart, because the chart was set up in
                // InitializeChartAndVisibility to show only selected object and tracking IDs.
                this.CellChartViewModel.SelectedObjectIDs = objectIDs;
                this.CellChartViewModel.SelectedTrackingIDs = trackingObjectIDs;
                this.CellChartViewModel.CreateChart();
            }

        }

        /// <summary>
        /// グラフ上からハイライトしてきたときに呼ばれる。
        /// </summary>
        private void CellChartViewModel_JumpInfoItems_Changed( List<JumpInfoItem> obj )
        {
            // Handles selections made on the chart. It collects the object IDs and highlights the
            // list and image, skipping the chart itself.
            HashSet<long> objectIDs = new HashSet<long>();

            // 非トラッキング表示中の場合
            if(this.IsNotTrackingMode)
            {
                // Non-tracking: the object IDs are taken straight from the jump items.
                foreach(JumpInfoItem item in obj)
                {
                    foreach(long id in item.ObjectIDs)
                    {
                        objectIDs.Add(id);
                    }
                }

            }
            // トラッキング表示中の場合はトラッキンググラフ
            else
            {
                // Tracking: the IDs are obtained by resolving the jump items through the chart
                // manager's database lookup rather than read from the items.
                foreach(IFeatureData data in ChartViewModelBase.featureDBChartManager.GetObjectDataInID(obj))
                {
                    objectIDs.Add( (long)data.DataDic[ObjectData.GetIDColumnName()] );
                }
            }

            this.HighLight( objectIDs , obj , true , false , true ); // グラフに対してはハイライトしなくて良い
        }

        /// <summary>
        /// イメージ画像を更新する
        /// </summary>
        private void UpdateCellImage()
        {
            // Only the image view model for the current mode is refreshed; the other keeps its
            // previous state.
            if(this.IsNotTrackingMode)
            {
                this.CellInfoImgObjectViewModel.Update();
            }
            else
            {
                this.CellInfoImgTrackingViewModel.Update();
            }
        }

        /// <summary>
        /// 他のコンポーネントからハイライトの要求が来たとき
        /// </summary>
        public void SelectImgObjects( List<IFeatureData> features )
        {
            // ハイライト用変数
            HashSet<long> objectIDs = new HashSet<long>();
            List<JumpInfoItem> jumpInfoItems = null;

            // 選択された要素を含むこちら側オリジナルの対象データを見つける。
            foreach(IFeatureData feature in features)
            {
                objectIDs.Add( (long)feature.DataDic[ObjectData.GetIDColumnName()] );
            }
            jumpInfoItems = this.MakeJumpItems( features );

            // 他コンポーネントのハイライト
            this.HighLight( objectIDs , jumpInfoItems , true , true , false); // 自分に対してはハイライトしなくて良い。

        }

        /// <summary>
        /// The three flags choose which components to highlight; each caller turns off the
        /// component the selection came from. In tracking mode the objectIDs argument is used only
        /// for its count, and the list and image receive track IDs resolved from the jump items.
        /// </summary>
        public void HighLight( HashSet<long> objectIDs , List<JumpInfoItem> JumpInfoItems , bool isList , bool isChart , bool isImg)
        {
            if( this.IsNotTrackingMode)
            {
                // ハイライト 他コンポーネント
                if(isList)
                {
                    this.CellInfoObjectViewModel.SetIsSelected( objectIDs );
                }
                if(isChart)
                {
                    this.CellChartViewModel.JumpFromImageView( JumpInfoItems );
                }
                if(isImg)
                {
                    this.CellInfoImgObjectViewModel.SetIsSelected( objectIDs );
                }
            }
            else
            {
                // Track IDs are read from the resolved object rows' track ID column, so the
                // tracking list and image can select whole tracks.
                HashSet<long> objectIDsFromTracking = new HashSet<long>();
                foreach(IFeatureData data in ChartViewModelBase.featureDBChartManager.GetObjectDataInID(JumpInfoItems))
                {
                    objectIDsFromTracking.Add( (long)data.DataDic[ObjectData.GetTrackIDColumnName()] );
                }

                if(isList)
                {
                    this.CellInfoTrackingViewModel.SetIsSelected( objectIDsFromTracking );
                }
                if(isChart)
                {
                    // The chart receives the same jump items in both modes.
                    this.CellChartViewModel.JumpFromImageView( JumpInfoItems );
                }
                if(isImg)
                {
                    // ハイライトされている対象がハイライトされていない対象を含むのが普通なので、ハイライトされていないものでなく、１対象のみの場合ハイライト
                    this.CellInfoImgTrackingViewModel.SetIsSelected( objectIDsFromTracking , objectIDs.Count == 1);
                }
            }
        }

        /// <summary>
        /// 指定した特徴量データからJumpInfoItemsを作成する
        /// </summary>
        private List<JumpInfoItem> MakeJumpItems( List<IFeatureData> features )
        {
            // Groups features by well, time point, field and Z, with a null Z treated as 0. Two
            // objects in well 1, time 0, field 2 with Z null and a third in well 1, time 1, field
            // 2 give two jump items: one holding two IDs with Z 0, and one holding a single ID.
            var grouping =
            features.GroupBy( feature => new { Well = (int)feature.DataDic[ObjectData.GetWellIDColumnName()] , Time = (int)feature.DataDic[ObjectData.GetTimePointColumnName()] , Field = (int)feature.DataDic[ObjectData.GetFieldIndexColumnName()] , Z = feature.DataDic[ObjectData.GetZIndexColumnName()] == null ? 0 : (int)feature.DataDic[ObjectData.GetZIndexColumnName()] } )
                                    .Select( grouping => grouping );
            // 値を作る
            List<JumpInfoItem> JumpInfoItems = new List<JumpInfoItem>();
            foreach(var group in grouping)
            {
                JumpInfoItem jumpInfoItem = new JumpInfoItem()
                {
                    F = group.Key.Field,
                    T = group.Key.Time,
                    Z = group.Key.Z,
                    WellID = group.Key.Well ,
                };

                // ハイライト用のセルのIDのみ保持
                IEnumerable<long> ids = group.Select( f => (long)f.DataDic[ObjectData.GetIDColumnName()] );
                if(ids != null && ids.Count() > 0)
                {
                    foreach(long id in ids)
                    {
                        // Only object IDs are kept on the item, as the highlight targets within
                        // that image position.
                        jumpInfoItem.ObjectIDs.Add( id );
                    }
                }

                JumpInfoItems.Add( jumpInfoItem );
            }

            // ツリーノードの情報を使って、ツリー名とノード名を設定
            SetTreeNameAndNodeNameForJumpInfoItems( JumpInfoItems );

            return JumpInfoItems;
        }

        /// <summary>
        /// JumpInfoItemのツリー名とノード名を、現在のテーブルを元に設定する
        /// </summary>
        public void SetTreeNameAndNodeNameForJumpInfoItems( List<JumpInfoItem> jumpInfoItems )
        {
            // Without a database the items keep whatever names they already had.
            FeatureDB database = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            if(database == null)
            {
                return;
            }

            List<TableInfo> tableInfos = database.GetTableInfo();
            List<LinkInfo> linkInfos = database.GetLinkInfo();
            // Looks for the object-link table that shares the selected table's source name;
            // SingleOrDefault throws if more than one exists.
            TableInfo targetTableInfo = tableInfos.SingleOrDefault( item => item.OriginalType == EOriginalTableType.ObectLinkData && item.SourceName == this.SelectedTableInfo.SourceName );

            if(targetTableInfo == null)
            {
                // 親が存在しない場合は、ノード名しか存在しない
                foreach(JumpInfoItem item in jumpInfoItems)
                {
                    // A table without a link table is its own tree root; NodeName stays null.
                    item.SourceName = this.SelectedTableInfo.SourceName;
                    item.TreeName = this.SelectedTableInfo.SourceName;
                    item.NodeName = null;
                }
            }
            else
            {
                // 親が存在する場合
                string parentObjectTableName = linkInfos.Where( item => item.ObjectLinkTableName == targetTableInfo.Name ).First().TargetObjectTableName;
                string treeName = tableInfos.Single( item => item.Name == parentObjectTableName ).SourceName;
                string nodeName = this.SelectedTableInfo.SourceName;
                foreach(JumpInfoItem item in jumpInfoItems)
                {
                    item.SourceName = nodeName;
                    item.TreeName = treeName;
                    item.NodeName = nodeName;
                }
            }
        }

        /// <summary>
        /// 表示設定から、グラフのゲート色を更新する
        /// </summary>
        /// <param name="viewSetting">適用する表示設定</param>
        public void UpdateGateColor( AnalysisViewSetting viewSetting)
        {
            // Only the chart uses gate colors, so the call is forwarded unchanged.
            this.CellChartViewModel.UpdateGateColor(viewSetting);
        }
        #endregion methods

        #region command

        #region SaveCSVCommand
        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        ICommand saveCSVCommand;
        public ICommand SaveCSVCommand
        {
            get
            {
                if(this.saveCSVCommand == null)
                {
                    this.saveCSVCommand = new RelayCommand(
                                 () =>
                                 {
                                     // The status in effect before the export is saved, shown as
                                     // Busy during the export, and restored afterwards. Because
                                     // the catch block does not rethrow, the restore runs after a
                                     // failed export as well.
                                     SoftwareStatus currentStatus = this.StatusProvider.Status;
                                     this.StatusProvider.Status = SoftwareStatus.Busy;

                                     try
                                     {
                                         OutputFeatureCSV();

                                     }catch(Exception exception)
                                     {
                                         // The cast assumes the log object for CSV_OUTPUT_ERROR is
                                         // a HandledException. The analysis folder is appended to
                                         // its information before logging.
                                         ILogObject logObject = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CSV_OUTPUT_ERROR, exception);
                                         ( (HandledException)logObject ).Information += this.WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder;

                                         AppProvider.Current.Logger.Write( this , logObject );
                                     }
                                     this.StatusProvider.Status = currentStatus;
                                 } ,
                                 () => isTrakingMode ? CellInfoTrackingViewModel.TrackingObjectDatas.Count > 0 : CellInfoObjectViewModel.ObjectDatas.Count > 0
                                );
                }

                return this.saveCSVCommand;
            }
        }
        #endregion

        #endregion command

        /// <summary>
        /// Disposes both image view models and detaches from the chart event.
        /// </summary>
        public void Dispose()
        {
            this.CellInfoImgObjectViewModel.Dispose();
            this.CellInfoImgTrackingViewModel.Dispose();
            if(this.CellChartViewModel != null)
            {
                // A new delegate built from the same instance and method compares equal to the one
                // added in the constructor, so this removes that subscription.
                this.CellChartViewModel.JumpInfoItems_Changed -= new Action<List<JumpInfoItem>>( CellChartViewModel_JumpInfoItems_Changed );
            }
        }
    }
}
