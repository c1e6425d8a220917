/*
 * Keeps the image-location range (field and Z bounds, field mode, Z target) for the viewed
 * measurement block. When analysis data is present and the measurement is not a preview, it also
 * exposes the protocol's analysis range and derives from it the wells, per-well field ranges,
 * timepoints and Z indices. Those derived lists are built lazily in their getters and cached, and
 * the setters of Block, ContainerInfo, the F and Z bounds and ProtocolRangeSetting set the
 * matching caches back to null so the next read rebuilds them. The constructor subscribes to the
 * measurement's analysis-data change event and Dispose unsubscribes. Initialize loads the block,
 * and ChangeAutoPlayMode and ChangeDefaultMode adjust the bounds and field mode when autoplay
 * changes.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
#endregion

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 画像位置のViewModelです。
    /// </summary>
    public class ImageLocationParameterViewModel : ViewModelBase, IDisposable
    {
        #region フィールド

        /// <summary>
        /// ウェルプレート情報のフィールド
        /// </summary>
        private MeasurementBlock block;
        /// <summary>
        /// 容器情報のフィールド
        /// </summary>
        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo;
        /// <summary>
        /// ZTarget指定のフィールド
        /// </summary>
        private ZTargetEnum zTarget;
        /// <summary>
        /// Field 3値のフィールド
        /// </summary>
        private ImageLocationControl.FieldModeType fieldMode;
        /// <summary>
        /// 解析画像で画像解析レンジ設定を使用するかのフィールド
        /// </summary>
        private bool isEnableAnalyzedLocation;
        /// <summary>
        /// 解析画像のFieldの最小値のフィールド
        /// </summary>
        private int f_Min = 1;
        /// <summary>
        /// 解析画像のFieldの最大値のフィールド
        /// </summary>
        private int f_Max = 1;
        /// <summary>
        /// 解析画像のZの最小値のフィールド
        /// </summary>
        private int z_Min = 1;
        /// <summary>
        /// 解析画像のZの最大値のフィールド
        /// </summary>
        private int z_Max = 1;
        /// <summary>
        /// 解析画像を表示しているかどうかのフィールド
        /// </summary>
        private bool isAnalyzedLocation = true;
        /// <summary>
        /// 画像タブプロトコルの範囲設定のフィールド
        /// </summary>
        private AnalysisRangeSetting protocolRangeSetting;
        /// <summary>
        /// 解析レンジのウェルリストのフィールド
        /// </summary>
        private List<MeasurementWell> wellOFAnalysisRange;
        /// <summary>
        /// 解析レンジのフィールドインデックスリストのフィールド
        /// </summary>
        private Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexOfAnalysisRange;
        /// <summary>
        /// 測定結果の画像の自動再生レンジのフィールド番号リストのフィールド
        /// </summary>
        private List<int> autoPlayFieldIndexListOFAnalysisRange;
        /// <summary>
        /// 解析レンジのタイムポイントリストのフィールド
        /// </summary>
        private List<int> timepointListOFAnalysisRange;
        /// <summary>
        /// 解析レンジのZリストのフィールド
        /// </summary>
        private List<int> zIndexListOFAnalysisRange;
        /// <summary>
        /// 解析レンジを表示しているかどうかが変わるイベントのフィールド
        /// </summary>
        public event Action ChangeAnalyzedLocation_RangeSetting = () => { };
        /// <summary>
        /// 画像解析ウィンドウで画像表示対象のウェルを返す関数
        /// </summary>
        private Func<HashSet<MeasurementWell>> getShowWellFunc = () => null;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageLocationParameterViewModel()
        {
            // The provider's event holds a reference to this instance through the handler until
            // Dispose removes it.
            this.WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += this.AnalysisData_ChangeAnalysisData;
        }
        #endregion

        #region プロパティ

        #region Provider

        /// <summary>
        /// WindowItemProviderのプロパティ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            // Each read goes through AppProvider.Current, so the value is whatever provider is
            // current at that moment, not one captured at construction.
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// AccountProviderのプロパティ
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>
        /// StatusProviderのプロパティ
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }
        #endregion

        #region Model

        /// <summary>
        /// ウェルプレート情報のプロパティ
        /// </summary>
        public MeasurementBlock Block
        {
            get { return this.block; }
            set
            {
                this.block = value;
                this.RaisePropertyChanged("Block");
                // The timepoint list is computed from this block's TMin and TMax, so a new block
                // discards the cached list and the next read rebuilds it.
                this.TimepointListOFAnalysisRange = null;
            }
        }

        /// <summary>
        /// 容器情報のプロパティ
        /// </summary>
        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return this.containerInfo; }
            set
            {
                this.containerInfo = value;
                this.RaisePropertyChanged("ContainerInfo");
                // Clearing the cached well list makes the next read of WellOFAnalysisRange rebuild
                // it against the new container.
                this.WellOFAnalysisRange = null;
            }
        }

        /// <summary>
        /// ZTarget指定のプロパティ
        /// </summary>
        public ZTargetEnum ZTarget
        {
            get { return this.zTarget; }
            set
            {
                this.zTarget = value;
                this.RaisePropertyChanged("ZTarget");
            }
        }
        #endregion

        #region View

        /// <summary>
        /// Field 3値のプロパティ
        /// </summary>
        public ImageLocationControl.FieldModeType FieldMode
        {
            get { return this.fieldMode; }
            set
            {
                this.fieldMode = value;
                this.RaisePropertyChanged("FieldMode");
            }
        }

        /// <summary>
        /// 解析画像のFieldの最小値のプロパティ
        /// </summary>
        public int F_Min
        {
            get { return this.f_Min; }
            set
            {
                this.f_Min = value;
                this.RaisePropertyChanged("F_Min");
                // Any change to a field bound discards the per-well field dictionary; F_Max below
                // does the same.
                this.FieldIndexOfAnalysisRange = null;
            }
        }

        /// <summary>
        /// 解析画像のFieldの最大値のプロパティ
        /// </summary>
        public int F_Max
        {
            get { return this.f_Max; }
            set
            {
                this.f_Max = value;
                this.RaisePropertyChanged("F_Max");
                this.FieldIndexOfAnalysisRange = null;
            }
        }

        /// <summary>
        /// 解析画像のZの最小値のプロパティ
        /// </summary>
        public int Z_Min
        {
            get { return this.z_Min; }
            set
            {
                this.z_Min = value;
                this.RaisePropertyChanged("Z_Min");
                // Z_Min and Z_Max are the arguments passed to GetZList, so changing either one
                // discards the cached Z list.
                this.ZIndexListOFAnalysisRange = null;
            }
        }

        /// <summary>
        /// 解析画像のZの最大値のプロパティ
        /// </summary>
        public int Z_Max
        {
            get { return this.z_Max; }
            set
            {
                this.z_Max = value;
                this.RaisePropertyChanged("Z_Max");
                this.ZIndexListOFAnalysisRange = null;
            }
        }

        /// <summary>
        /// 解析画像を表示しているかどうかのプロパティ
        /// </summary>
        public bool IsAnalyzedLocation
        {
            get { return this.isAnalyzedLocation; }
            set
            {
                this.isAnalyzedLocation = value;
                this.RaisePropertyChanged("IsAnalyzedLocation");
                // RangeSetting and UsingRangeSetting are both derived from this flag and
                // IsEnableAnalyzedLocation, so their change notifications are raised here too, as
                // in IsEnableAnalyzedLocation.
                this.RaisePropertyChanged("RangeSetting");
                this.RaisePropertyChanged("UsingRangeSetting");
            }
        }

        /// <summary>
        /// 解析画像で画像解析レンジ設定を使用するかのプロパティ
        /// </summary>
        public bool IsEnableAnalyzedLocation
        {
            get { return this.isEnableAnalyzedLocation; }
            set
            {
                this.isEnableAnalyzedLocation = value;
                this.RaisePropertyChanged("IsEnableAnalyzedLocation");
                this.RaisePropertyChanged("RangeSetting");
                this.RaisePropertyChanged("UsingRangeSetting");
            }
        }

        /// <summary>
        /// 解析画像で画像解析レンジ設定を使用するかどうかのプロパティ
        /// </summary>
        public bool UsingRangeSetting
        {
            // Both flags must hold; for example, analysis data available (IsEnableAnalyzedLocation
            // true) but IsAnalyzedLocation false gives false.
            get { return this.IsEnableAnalyzedLocation && this.IsAnalyzedLocation; }
        }

        /// <summary>
        /// 解析画像で画像解析レンジ設定を使用するときの設定値のプロパティ
        /// </summary>
        public AnalysisRangeSetting RangeSetting
        {
            get
            {
                // While the range is not in use this returns null instead of the protocol setting,
                // and each lazy getter below builds nothing while it is null.
                if (!this.UsingRangeSetting)
                {
                    return null;
                }

                return this.protocolRangeSetting;
            }
        }

        /// <summary>
        /// 画像タブプロトコルの範囲設定のプロパティ
        /// </summary>
        public AnalysisRangeSetting ProtocolRangeSetting
        {
            get
            {
                return this.protocolRangeSetting;
            }
            set
            {
                // All four derived caches are cleared before the notifications go out, so bindings
                // that re-read the lists after the change get them rebuilt from the new setting.
                this.protocolRangeSetting = value;
                this.WellOFAnalysisRange = null;
                this.FieldIndexOfAnalysisRange = null;
                this.TimepointListOFAnalysisRange = null;
                this.ZIndexListOFAnalysisRange = null;
                this.RaisePropertyChanged("ProtocolRangeSetting");
                this.RaisePropertyChanged("RangeSetting");
            }
        }

        /// <summary>
        /// 画像解析ウィンドウで画像表示対象のウェルを返すデリゲートのプロパティ
        /// </summary>
        public Func<HashSet<MeasurementWell>> GetShowWellFunc
        {
            get { return this.getShowWellFunc; }
            set
            {
                this.getShowWellFunc = value;
                this.RaisePropertyChanged("GetShowWellFunc");
            }
        }

        /// <summary>
        /// 解析レンジのウェルリストのプロパティ
        /// </summary>
        public List<MeasurementWell> WellOFAnalysisRange
        {
            get
            {
                // The list is built only once after each reset and only while RangeSetting is
                // non-null. It is filled through the ref argument, and because
                // FieldIndexOfAnalysisRange is passed in, reading this property can build the
                // field dictionary first.
                if (this.wellOFAnalysisRange == null && this.RangeSetting != null)
                {
                    this.wellOFAnalysisRange = new List<MeasurementWell>();
                    ImageLocationControl.UpdateCanSelectWell(setting: this.RangeSetting.AnalysisWells,
                                                             containerInfo: this.containerInfo,
                                                             fieldIndexItemDic: this.FieldIndexOfAnalysisRange,
                                                             canSelecteMeasurementWell: ref this.wellOFAnalysisRange);
                }

                return this.wellOFAnalysisRange;
            }

            set
            {
                this.wellOFAnalysisRange = value;
                this.RaisePropertyChanged("WellOFAnalysisRange");
            }
        }

        /// <summary>
        /// 解析レンジのフィールドインデックスリストのプロパティ
        /// </summary>
        public Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get
            {
                // Unlike the other lazy getters, this one also needs containerInfo; with no
                // container it stays null and GetIgnoreFieldList returns null.
                if (this.containerInfo != null && this.fieldIndexOfAnalysisRange == null && this.RangeSetting != null)
                {
                    this.fieldIndexOfAnalysisRange = new Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem>();
                    ImageLocationControl.UpdateCanSelectFieldEachWell(setting: this.RangeSetting.AnalysisFields,
                                                                      containerInfo: this.containerInfo,
                                                                      fieldIndexItemDic: ref this.fieldIndexOfAnalysisRange);
                }

                return this.fieldIndexOfAnalysisRange;
            }

            set
            {
                this.fieldIndexOfAnalysisRange = value;
                this.RaisePropertyChanged("FieldIndexOfAnalysisRange");
            }
        }

        /// <summary>
        /// 測定結果の画像の自動再生レンジのフィールド番号リストのプロパティ
        /// </summary>
        public List<int> AutoPlayFieldIndexListOFAnalysisRange
        {
            get
            {
                // This list is not built lazily: only the F branch of
                // SetAutoPlayLocationRangeOfAnalyzed fills it, and ChangeDefaultMode sets it to
                // null.
                return this.autoPlayFieldIndexListOFAnalysisRange;
            }

            set
            {
                this.autoPlayFieldIndexListOFAnalysisRange = value;
                this.RaisePropertyChanged("AutoPlayFieldIndexListOFAnalysisRange");
            }
        }

        /// <summary>
        /// 解析レンジのタイムポイントリストのプロパティ
        /// </summary>
        public List<int> TimepointListOFAnalysisRange
        {
            get
            {
                // The timepoints are taken between Block.TMin and Block.TMax, so this read needs
                // Block to be non-null whenever RangeSetting is non-null.
                if (this.timepointListOFAnalysisRange == null && this.RangeSetting != null)
                {
                    this.timepointListOFAnalysisRange = new List<int>();
                    this.timepointListOFAnalysisRange.AddRange(this.RangeSetting.AnalysisTimePoints.GetTimePointList(min: this.Block.TMin,
                                                                                                                     max: this.Block.TMax));
                }

                return this.timepointListOFAnalysisRange;
            }

            set
            {
                this.timepointListOFAnalysisRange = value;
                this.RaisePropertyChanged("TimepointList");
            }
        }

        /// <summary>
        /// 解析レンジのZリストのプロパティ
        /// </summary>
        public List<int> ZIndexListOFAnalysisRange
        {
            get
            {
                if (this.zIndexListOFAnalysisRange == null && this.RangeSetting != null)
                {
                    this.zIndexListOFAnalysisRange = new List<int>();
                    // The current Z_Min and Z_Max are the bounds given to the range setting's Z
                    // stack, which is why their setters clear this cache.
                    this.zIndexListOFAnalysisRange.AddRange(collection: this.RangeSetting.AnalysisZStack.GetZList(this.Z_Min, this.Z_Max));
                }

                return this.zIndexListOFAnalysisRange;
            }

            set
            {
                this.zIndexListOFAnalysisRange = value;
                this.RaisePropertyChanged("ZIndexListOFAnalysisRange");
            }
        }
        #endregion
        #endregion

        #region メソッド

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public void Initialize()
        {
            // Setting Block first clears the timepoint cache; each later setter then clears its
            // own dependent cache.
            this.Block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            if (this.Block != null)
            {
                this.ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(item1: this.WindowItemProvider.ViewMeasurement.Source.SampleContainer,
                                                                                       item2: this.Block.WellList);
                this.F_Min = this.Block.FMin;
                this.F_Max = this.Block.FMax;

                // Without a protocol source, ZTarget and the Z bounds keep whatever values they
                // had before.
                if (this.WindowItemProvider.ViewMeasurement.Protocol.Source != null)
                {
                    this.ZTarget = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget;
                    // With the 2D target only one plane is shown, so both Z bounds are fixed
                    // at 1, for example Z_Min = Z_Max = 1 whatever the block's ZMin and ZMax are.
                    this.Z_Min = this.ZTarget != ZTargetEnum.TwoD ? this.Block.ZMin : 1;
                    this.Z_Max = this.ZTarget != ZTargetEnum.TwoD ? this.Block.ZMax : 1;
                }
            }
            else
            {
                // With no block, the container becomes null, which also clears the well cache, and
                // all bounds fall back to 1.
                this.ContainerInfo = null;
                this.F_Min = 1;
                this.F_Max = 1;
                this.Z_Min = 1;
                this.Z_Max = 1;
            }
        }

        /// <summary>
        /// 画像解析結果が変更されたときのイベントハンドラー
        /// </summary>
        /// <param name="obj">出力先情報</param>
        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider obj)
        {
            // IsPreview is nullable and null counts as not a preview; for example, HasAnalysisData
            // true with IsPreview null enables the range, while IsPreview true disables it
            // whatever the data.
            MeasurementDataProvider data = this.WindowItemProvider.ViewMeasurement;

            // プレビューじゃない場合に解析データがあれば使用できる
            this.IsEnableAnalyzedLocation = data.AnalysisData.HasAnalysisData && (!data.Folders.IsPreview.HasValue || !data.Folders.IsPreview.Value);

            if (this.IsEnableAnalyzedLocation)
            {
                // IsEnableAnalyzedLocation is already set at this point, so RangeSetting can
                // return the new value when the ProtocolRangeSetting setter clears the caches and
                // notifies.
                this.ProtocolRangeSetting = this.WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            }
            else
            {
                // A null setting makes RangeSetting null, so the lazy lists stay null until
                // analysis data becomes usable again.
                this.ProtocolRangeSetting = null;
            }
        }

        /// <summary>
        /// それぞれの設定の関連を更新します。
        /// </summary>
        public void RaiseRangeSettingPropertyChanged()
        {
            // No state changes here; the notifications only make bindings read
            // IsEnableAnalyzedLocation and RangeSetting again.
            this.RaisePropertyChanged("IsEnableAnalyzedLocation");
            this.RaisePropertyChanged("RangeSetting");
        }

        /// <summary>
        /// フィールド無効化リストを取得します。
        /// </summary>
        /// <param name="well">ウェル</param>
        /// <returns>フィールド無効化リスト</returns>
        public HashSet<int> GetIgnoreFieldList(MeasurementWell well)
        {
            // Null comes back when the range is not in use, the well is null, or the well has no
            // entry in the dictionary; reading the dictionary here may build it first.
            if (this.UsingRangeSetting && well != null)
            {
                if (this.FieldIndexOfAnalysisRange == null || !this.FieldIndexOfAnalysisRange.ContainsKey(well))
                {
                    return null;
                }

                return this.FieldIndexOfAnalysisRange[well].IgnoreList;
            }

            return null;
        }

        /// <summary>
        /// 自動再生の設定を設定通りに適応します。
        /// </summary>
        /// <param name="mode">自動再生設定</param>
        /// <returns>time軸で使用可能ならtrue</returns>
        public bool ChangeAutoPlayMode(AutoPlayViewModel.EAutoPlayIndex mode)
        {
            // Without a block nothing is changed, FieldMode included, and false is returned.
            if (this.Block == null)
            {
                return false;
            }

            // Without the analysis range the result stays true; only the analyzed branch can
            // report that the chosen axis has nothing to play.
            bool result = true;

            if (this.UsingRangeSetting)
            {
                result = this.SetAutoPlayLocationRangeOfAnalyzed(mode);
            }
            else
            {
                this.SetAutoPlayLocationRange(mode);
            }

            // Both branches end in Manual mode, so the bounds just set are the ones in use.
            this.FieldMode = ImageLocationControl.FieldModeType.Manual;
            return result;
        }

        /// <summary>
        /// 範囲が装置の設定に戻します。
        /// </summary>
        public void ChangeDefaultMode()
        {
            if (this.Block != null)
            {
                // Restores Auto mode, the block's F_Max and the 2D-aware Z_Max and drops the
                // autoplay field list; F_Min and Z_Min are left as they are.
                this.FieldMode = ImageLocationControl.FieldModeType.Auto;
                this.F_Max = this.Block.FMax;
                // Z_Max follows the same 2D rule as Initialize: 1 for 2D, otherwise the
                // block's ZMax.
                this.Z_Max = this.ZTarget != ZTargetEnum.TwoD ? this.Block.ZMax : 1;
                this.AutoPlayFieldIndexListOFAnalysisRange = null;
            }
        }

        /// <summary>
        /// 解析レンジを使用しない場合の自動再生変更時の設定の処理です。
        /// </summary>
        /// <param name="mode">自動再生の種類</param>
        private void SetAutoPlayLocationRange(AutoPlayViewModel.EAutoPlayIndex mode)
        {
            // For W the block's FMax is used. Otherwise F_Max becomes the largest FieldCount among
            // the shown wells; for example, wells with 4 and 9 fields give 9, and no shown wells
            // give 1. GetShowWellFunc must return a non-null set here, and its default returns
            // null.
            if (mode == AutoPlayViewModel.EAutoPlayIndex.W)
            {
                this.F_Max = this.Block.FMax;
            }
            else
            {
                HashSet<MeasurementWell> wells = this.GetShowWellFunc();

                this.F_Max = wells.Count != 0 ? wells.Max(item => item.FieldCount) : 1;
            }
        }

        /// <summary>
        /// 解析レンジを使用する場合の自動再生変更時の設定の処理です。
        /// </summary>
        /// <param name="mode">自動再生の種類</param>
        /// <returns>time軸で使用可能ならtrue</returns>
        private bool SetAutoPlayLocationRangeOfAnalyzed(AutoPlayViewModel.EAutoPlayIndex mode)
        {
            // Setting F_Max also clears the field dictionary, so the F branch below reads a
            // freshly built one.
            this.F_Max = this.Block.FMax;

            if (mode == AutoPlayViewModel.EAutoPlayIndex.W)
            {
                // Each axis reports true only when its analysis-range list has at least one entry.
                return this.WellOFAnalysisRange.Count > 0;
            }

            if (mode == AutoPlayViewModel.EAutoPlayIndex.T)
            {
                return this.TimepointListOFAnalysisRange.Count > 0;
            }

            if (mode == AutoPlayViewModel.EAutoPlayIndex.F)
            {
                // Builds the union of field numbers allowed for all shown wells, sorted ascending;
                // for example, {1,3} and {2,3} give [1,2,3]. Every shown well has to be a key of
                // FieldIndexOfAnalysisRange, or the indexer throws.
                HashSet<int> fieldList = new HashSet<int>();
                foreach (MeasurementWell well in this.GetShowWellFunc())
                {
                    foreach (int field in this.FieldIndexOfAnalysisRange[well].RangeItem.GetValueList())
                    {
                        fieldList.Add(field);
                    }
                }

                var fields = fieldList.OrderBy(field => field);
                this.AutoPlayFieldIndexListOFAnalysisRange = fields.ToList();
                return this.AutoPlayFieldIndexListOFAnalysisRange.Count > 0;
            }

            // Any other mode is checked against the Z list.
            return this.ZIndexListOFAnalysisRange.Count > 0;
        }
        #endregion

        #region IDisposableメンバ
        /// <summary>
        /// 終了処理を行います。
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes from the provider event and drops the well delegate; setting it to null
            // also raises a property change.
            this.WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= this.AnalysisData_ChangeAnalysisData;
            this.GetShowWellFunc = null;
        }
        #endregion
    }
}
