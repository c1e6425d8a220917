/*
 * Backs one channel row of an assemble view: it wraps a model Channel (Source), lets the user pick
 * a reference metadata channel and a projection, and writes each choice back into Source's
 * ReferenceChannel, ZProjection, Z projection parameter and AnalysisZStack. Initialize must run
 * first. It selects the reference channel, builds one projection item per defined projection with
 * InitProjection, applies the analysis dimension and refreshes projection visibility for that
 * channel. Choosing a reference channel re-evaluates which projections are visible and may switch
 * the selection. Every non-null projection selection is stored in projectionCache under the
 * current analysis dimension, so UpdateAnalysisDimension can restore it later. The selected
 * channel's ZScliceCount bounds the Z range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ターゲットデータViewModel(Ch単位)
    /// </summary>
    public class AssembleChannelItemViewModel : ViewModelBase
    {
        #region アクティベートオプションセッティングオブジェクト
        /// <summary>
        /// Read from the application-wide setting provider on every access; ValidProjectionList
        /// uses it to decide whether DPC stays a candidate.
        /// </summary>
        public ActivateOptionSetting ActivateOptionSetting => AppProvider.Current.SettingProvider.ActivateOptionSetting;
        #endregion

        #region IsSelected
        /// <summary> 選択状態 </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
        #endregion

        #region Channel(ソース)
        /// <summary> ソースデータ </summary>
        private Channel source;

        /// <summary>
        /// Number and Caption read through source, so their bindings are refreshed here as well.
        /// </summary>
        public Channel Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged(() => Source);

                // どっちを更新してもいいように両方Raisepropertyを飛ばしておく
                RaisePropertyChanged(() => Number);
                RaisePropertyChanged(() => Caption);
            }
        }
        #endregion

        #region ChList
        /// <summary> ターゲットデータ候補一覧 </summary>
        private List<PFData.MetaData.Channel> chList;

        public List<PFData.MetaData.Channel> ChList
        {
            get { return chList; }
            set
            {
                chList = value;
                RaisePropertyChanged(() => ChList);
            }
        }
        #endregion

        #region SelectedCh
        /// <summary> 選択ターゲットデータ </summary>
        private PFData.MetaData.Channel selectedCh;

        public PFData.MetaData.Channel SelectedCh
        {
            get { return selectedCh; }
            set
            {
                // A null selection keeps the previous channel, so the source's reference channel
                // index, projection and Z range stay as they were.
                selectedCh = value ?? selectedCh;
                RaisePropertyChanged(() => SelectedCh);

                // Until a channel is first selected, the reference channel index is left as it was.
                if (selectedCh != null)
                {
                    // 参照チャンネルも更新する
                    source.ReferenceChannel = selectedCh.Index;
                }

                // 更新前の射影を覚えておく
                var bkupProjection = this.selectedProjection;

                // Runs before the visibility check below so that the check sees each projection's
                // visibility for the new reference channel; it also rebuilds ValidProjectionList.
                UpdateProjectionListFromCh(selectedCh);

                // 直前の射影が非表示の場合は、表示中の先頭の射影を選択する
                if (ProjectionList != null && (bkupProjection == null || bkupProjection.IsVisible != Visibility.Visible))
                {
                    // When no projection was selected, or the previous one is hidden for the new
                    // reference channel, the first visible one is picked; it may be null if none
                    // is visible, which leaves the source projection unchanged.
                    SelectedProjection = ProjectionList.FirstOrDefault(item => item.IsVisible == Visibility.Visible);
                }
                else
                {
                    // Reassigning the same item still runs the SelectedProjection setter, which
                    // rewrites Source's ZProjection, parameter and Z range for the new channel and
                    // refreshes the cache entry.
                    SelectedProjection = bkupProjection;
                }

                // ZStackを有効にしている場合、Assembleのパラメータは現在のZ1～Zmax全てが選択されているので
                // Reference Ch側もZmaxに合わせる
                UpdateZRangeSource();
            }
        }
        #endregion

        #region Number
        public int Number
        {
            // Reports 0 while no source is set.
            get { return source != null ? source.Number : 0; }
            set
            {
                if (source != null)
                {
                    // Changing the number regenerates the channel name from the source through
                    // ProtocolProvider.
                    source.Number = value;
                    source.Name = ProtocolProvider.GetChName(source);// UI更新されないのでソースオブジェクトから取得する
                }
                RaisePropertyChanged(() => Number);
            }
        }
        #endregion

        #region Caption
        public string Caption
        {
            get { return source != null ? source.Caption : null; }
            set
            {
                // The value is stored as given, then overwritten with a copy whose leading
                // whitespace is removed. UpdateCaptionAction runs after that, so it sees the
                // trimmed caption.
                if (source != null)
                {
                    source.Caption = value;
                }

                // アナライザー側でトリムしておく
                // ※WellCaptionをIniにも保存してしまってたが、元のキャプチャをトリムする方向でやる
                source.Caption = value.TrimStart();

                // アダプティブのリストを再ソートしてもらう
                this.UpdateCaptionAction(this);

                RaisePropertyChanged(() => Caption);
            }
        }
        #endregion

        #region IsCaptionError
        private bool isCaptionError;

        public bool IsCaptionError
        {
            get { return isCaptionError; }
            set
            {
                isCaptionError = value;
                RaisePropertyChanged(() => IsCaptionError);
            }
        }
        #endregion

        #region CaptionErrorMessage
        /// <summary>
        /// Starts empty; ValidateCaption replaces it with whatever message the caption check
        /// returns.
        /// </summary>
        private string captionErrorMessage = "";

        public string CaptionErrorMessage
        {
            get { return this.captionErrorMessage; }
            set
            {
                this.captionErrorMessage = value;
                RaisePropertyChanged(() => CaptionErrorMessage);
            }
        }
        #endregion

        #region AnalysisDimension
        /// <summary>
        /// Has no setter; it changes only through UpdateAnalysisDimension and is the key under
        /// which projectionCache stores selections.
        /// </summary>
        private ZTargetEnum analysisDimension;

        /// <summary>
        /// ターゲットデータの解析次元を取得します
        /// </summary>
        public ZTargetEnum AnalysisDimension
        {
            get { return this.analysisDimension; }
        }
        #endregion

        #region MeasurementBlockType
        private MeasurementBlockType measurementBlockType;

        /// <summary>
        /// ターゲットデータの測定モードを取得します
        /// </summary>
        public MeasurementBlockType MeasurementBlockType
        {
            get { return this.measurementBlockType; }
            set
            {
                this.measurementBlockType = value;
                this.RaisePropertyChanged(() => this.MeasurementBlockType);
            }
        }
        #endregion

        #region ChSetting
        private ChannelSetting chSetting;
        public ChannelSetting ChSetting
        {
            get { return this.chSetting; }
            set
            {
                this.chSetting = value;
                RaisePropertyChanged(() => this.ChSetting);
            }
        }
        #endregion

        #region ProjectionList
        private List<AssembleProjectionItemViewModel> projectionList;
        public List<AssembleProjectionItemViewModel> ProjectionList
        {
            get { return this.projectionList; }
            set
            {
                this.projectionList = value;
                this.RaisePropertyChanged(() => this.ProjectionList);
            }
        }
        #endregion

        #region ValidProjectionList
        private List<AssembleProjectionItemViewModel> validProjectionList;
        /// <summary>
        /// 実際に使用可能な射影指定候補一覧
        /// </summary>
        public List<AssembleProjectionItemViewModel> ValidProjectionList {
            // When the CE bright-field option is off, the DPC item is removed from the backing
            // list itself rather than from a copy, so the stored list shrinks on the first read.
            get
            {
                // オプション状況から射影を候補から外す
                if (!ActivateOptionSetting.EnableCEBrightField)
                {
                    var dpc = this.validProjectionList.Find(x => x.ProjectionStr== "DPC");
                    if (dpc != null)
                    {
                        this.validProjectionList.Remove(dpc);
                    }
                }
                return this.validProjectionList;
            }
            set
            {
                validProjectionList = value;
                RaisePropertyChanged(() => ValidProjectionList);
            }
        }
        #endregion

        #region SelectedProjection
        private AssembleProjectionItemViewModel selectedProjection;

        public AssembleProjectionItemViewModel SelectedProjection
        {
            get { return this.selectedProjection; }
            set
            {
                selectedProjection = value;
                RaisePropertyChanged(() => this.SelectedProjection);
                // A null selection is still raised to the view, but Source and the cache are left
                // untouched.
                if (this.selectedProjection != null)
                {
                    this.source.ZProjection = this.selectedProjection.Source;
                    // Copies the item's Z parameter and Z range into Source, then clamps the range
                    // against the reference channel.
                    this.UpdateProjectionParam(this.selectedProjection);

                    // 解析次元ごとの射影をキャッシュする
                    this.projectionCache[this.analysisDimension] = this.selectedProjection;
                }
            }
        }
        #endregion

        #region UpdateCaptionAction
        /// <summary>
        /// キャプションを更新した時(IChannelSetting.IsWellMap==true)のアクション
        /// </summary>
        private Action<AssembleChannelItemViewModel> updateCaptionAction = (vm) => { };
        /// <summary>
        /// Defaults to a no-op so the Caption setter can call it before Initialize installs the
        /// validation callback.
        /// </summary>
        public Action<AssembleChannelItemViewModel> UpdateCaptionAction
        {
            get { return this.updateCaptionAction; }
            set
            {
                this.updateCaptionAction = value;
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// ViewModel初期化処理
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="chList"></param>
        public void Initialize(Channel ch, List<PFData.MetaData.Channel> chList, MeasurementBlockType type, ZTargetEnum analysisDimension, ChannelSetting chSetting, Action<AssembleChannelItemViewModel> validateCaption)
        {
            // 初期化
            this.Source = ch;
            this.ChList = chList;
            this.MeasurementBlockType = type;
            this.ChSetting = chSetting;

            // Without a channel list, no reference channel or projections are set up and
            // ProjectionList stays null; UpdateProjectionListFromCh checks for that.
            if (chList == null)
                return;

            // ReferenceChannelの指定がある場合は、チャンネル一覧の中から指定した物を割り当てる
            this.SelectedCh = chList.SingleOrDefault(item => item.Index == ch.ReferenceChannel);
            // chList must hold exactly one channel whose Index equals ch.ReferenceChannel. The
            // SelectedCh assignment above runs while ProjectionList is still null, so it only sets
            // source.ReferenceChannel. refCh's ZScliceCount provides the default Z range for the
            // projection candidates.
            var refCh = chList.Single(item => item.Index == ch.ReferenceChannel);

            // 射影候補を追加
            this.InitProjection(ch, refCh, type, analysisDimension);

            // 射影候補から射影指定のないZTargetを除外する
            this.UpdateAnalysisDimension(analysisDimension);

            // Visibility depends on both the analysis dimension and the reference channel, so it
            // is recomputed after the dimension has been applied.
            this.UpdateProjectionListFromCh(this.SelectedCh);

            // Installed last; until then the Caption setter calls the no-op default.
            this.UpdateCaptionAction = validateCaption;
        }

        /// <summary>
        /// ターゲット情報の次元を更新します
        /// </summary>
        public void UpdateAnalysisDimension(ZTargetEnum analysisDimension)
        {
            this.analysisDimension = analysisDimension;

            // Requires projectionList to exist, so this must follow InitProjection. Each item
            // recomputes its visibility for the dimension before ValidProjectionList is rebuilt
            // from the visible items.
            foreach (var projection in this.projectionList)
            {
                projection.UpdateAnalysisDimension(analysisDimension);
            }

            // ターゲットに射影指定のない射影方法を有効射影候補から除外する
            this.ValidProjectionList = this.projectionList.Where(item => item.IsVisible == Visibility.Visible).ToList();

            // 解析次元に射影がキャッシュされている場合はその射影を使用する
            if (this.projectionCache.ContainsKey(analysisDimension))
            {
                // A projection remembered for this dimension is restored, and its parameter and Z
                // range are written back into Source by the setter.
                this.SelectedProjection = projectionCache[analysisDimension];
                return;
            }

            // Selectionの更新を行い射影をキャッシュする
            if (this.selectedProjection.IsVisible != Visibility.Visible)
            {
                // Otherwise a hidden selection is replaced by the first item that is visible and
                // has file data. The result may be null, which leaves Source unchanged.
                this.SelectedProjection = this.projectionList.FirstOrDefault(item => item.IsVisible == Visibility.Visible && item.ExistsFileData);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// 射影候補の初期化
        /// </summary>
        private void InitProjection(Channel ch, PFData.MetaData.Channel metaCh, MeasurementBlockType type, ZTargetEnum analysisDimension)
        {
            // 解析Z指定を1～nにしておく
            var analysisZStack = new AnalysisZStack
            {
                ZStackTarget = ZStackTargetType.All,
                ZStackRange = new MinMax<int>()
                {
                    Min = 1,
                    Max = metaCh.ZScliceCount
                }
            };

            // One item is made per entry of the static projection definitions. Each starts with
            // the whole stack as its Z range; for example, a reference channel with ZScliceCount
            // 10 gives 1..10.
            var projectionList = new List<AssembleProjectionItemViewModel>();
            foreach (var projectionDefine in AssembleProjectionItemViewModel.projectionList)
            {
                var item = new AssembleProjectionItemViewModel();
                item.Initialize(projectionDefine, metaCh, type, analysisZStack);
                projectionList.Add(item);
            }

            this.ProjectionList = projectionList;

            // 解析次元Waveごとの射影をキャッシュする(userの射影候補は解析次元を問わない)
            this.SetDefaultProjectionCache(ZTargetEnum.TwoD);
            // Each of the three dimensions gets a default entry: the first item whose
            // GetEffectiveProjection is true for it. Afterwards the entry for the current
            // analysisDimension is replaced by the item matching ch.ZProjection, or by null when
            // none matches.
            this.SetDefaultProjectionCache(ZTargetEnum.ThreeD);
            this.SetDefaultProjectionCache(ZTargetEnum.Slice);

            // 指定の射影方法をSelectedProjectionにする
            var selectedProjection = projectionList.SingleOrDefault(item => item.Source == ch.ZProjection);
            // The channel's stored Z parameter is carried over, or null if it has none. Its saved
            // Z range is applied only to items that expose a ZRange.
            if (selectedProjection != null)
            {
                selectedProjection.Parameter = ch.ProjectionParameterDic.ContainsKey(ParameterTarget.Z) ?
                                   ch.ProjectionParameterDic[ParameterTarget.Z] :
                                   null;

                // Z指定の更新
                if (selectedProjection.ZRange != null)
                {
                    selectedProjection.UpdateZStackRange(ch.AnalysisZStack);
                }
            }

            // キャッシュに登録しておく
            this.projectionCache[analysisDimension] = selectedProjection;
        }

        /// <summary>
        /// 射影方法候補一覧をRefCHから更新する
        /// </summary>
        /// <param name="metaCh"></param>
        private void UpdateProjectionListFromCh(PFData.MetaData.Channel metaCh)
        {
            // Null before InitProjection has run, for example during the first SelectedCh
            // assignment in Initialize.
            if (this.ProjectionList == null)
            {
                return;
            }

            foreach (var projection in this.ProjectionList)
            {
                projection.UpdateRefCh(this.analysisDimension, metaCh);
            }

            this.ValidProjectionList = this.projectionList.Where(item => item.IsVisible == Visibility.Visible).ToList();
        }

        /// <summary>
        /// 解析次元ごとの射影方法のキャッシュを作成する
        /// </summary>
        private void SetDefaultProjectionCache(ZTargetEnum zTarget)
        {
            // The first item that reports itself effective for zTarget wins. When no item does, no
            // cache entry is made for that dimension.
            var projection = this.projectionList.FirstOrDefault(item => item.GetEffectiveProjection(zTarget));

            if (projection != null)
            {
                // キャッシュに射影方法を追加
                this.projectionCache[zTarget] = projection;
            }
        }

        /// <summary>
        /// 射影指定と射影パラメータの更新を行いViewModelを更新します
        /// </summary>
        /// <param name="changeType"></param>
        /// <param name="parameter"></param>
        /// <param name="zRange"></param>
        public void UpdateProjectionAndSelectionChange(ProjectionType changeType, IProjectionParameter parameter, AnalysisZStack zRange)
        {
            // At most one item may have the given projection type. With no match, the parameters,
            // Z range and selection all stay as they were.
            var resetProjection = this.ProjectionList.SingleOrDefault(item => item.Source == changeType);

            if (resetProjection != null)
            {
                // ParameterとZ指定の設定
                resetProjection.Parameter = parameter;
                resetProjection.UpdateZStackRange(zRange);

                // SelectedProjectionをResetが必要な射影方法にする
                this.SelectedProjection = resetProjection;
            }
        }

        /// <summary>
        /// UIの指定射影からChに射影パラメータを反映する
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateProjectionParam(AssembleProjectionItemViewModel obj)
        {
            // Parameter
            if (obj.Parameter != null)
            {
                // Source's Z parameter mirrors the item: it is set when the item has one and
                // removed otherwise, so no parameter from a previous projection remains.
                this.source.ProjectionParameterDic[ParameterTarget.Z] = obj.Parameter;
            }
            else if (this.source.ProjectionParameterDic.ContainsKey(ParameterTarget.Z))
            {
                this.source.ProjectionParameterDic.Remove(ParameterTarget.Z);
            }

            // Z Range
            this.source.AnalysisZStack = obj.ZRange;

            // The Z range assigned just above is clamped against the reference channel, and the
            // projection's ZValue is refreshed.
            this.UpdateZRangeSource();
        }

        /// <summary>
        /// ソースのZ選択範囲情報の補正
        /// </summary>
        private void UpdateZRangeSource()
        {
            // With ZStackTarget All, the range is forced to the full stack; otherwise only
            // out-of-range bounds are clamped. With ZScliceCount 8: All gives 1..8, a partial
            // 0..12 becomes 1..8, and a partial 3..5 stays 3..5.
            if (this.SelectedProjection != null && this.source.AnalysisZStack != null)
            {
                var isWave = this.source.AnalysisZStack.ZStackTarget == ZStackTargetType.All;

                if (isWave || this.source.AnalysisZStack.ZStackRange.Min < 1)
                {
                    this.source.AnalysisZStack.ZStackRange.Min = 1;
                }

                if (isWave || this.source.AnalysisZStack.ZStackRange.Max > selectedCh.ZScliceCount)
                {
                    this.source.AnalysisZStack.ZStackRange.Max = selectedCh.ZScliceCount;
                }

                // The projection receives the final bounds as a two-element list [Min, Max].
                this.SelectedProjection.ZValue = new List<int>() { this.source.AnalysisZStack.ZStackRange.Min, this.source.AnalysisZStack.ZStackRange.Max };
            }
        }

        /// <summary>
        /// 指定の射影方法に合わせてソースのZ指定範囲情報の補正
        /// </summary>
        public void ValidateSource()
        {
            // Z選択可否状態と現在の選択状態を確認
            if (this.source.AnalysisZStack != null)
            {
                // 現在のZ範囲選択が範囲外の場合は補正する
                if (this.source.AnalysisZStack.ZStackRange.Min < 1)
                {
                    this.source.AnalysisZStack.ZStackRange.Min = 1;
                }

                // Uses the same upper bound as UpdateZRangeSource, but ignores ZStackTarget and
                // leaves SelectedProjection.ZValue unchanged.
                if (this.source.AnalysisZStack.ZStackRange.Max > selectedCh.ZScliceCount)
                {
                    this.source.AnalysisZStack.ZStackRange.Max = selectedCh.ZScliceCount;
                }
            }
        }

        /// <summary>
        /// キャプションの検証処理
        /// </summary>
        public void ValidateCaption()
        {
            // タブなどの不正文字列を除去
            string errorMsg = null;
            // The caption is checked with whitespace trimmed from both ends. The result sets
            // IsCaptionError, and the returned message, which may be null, becomes
            // CaptionErrorMessage.
            var ret = ProtocolProvider.CheckCaptionOfChannel(this.Caption.Trim(), out errorMsg, 25);
            this.IsCaptionError = !ret;
            this.CaptionErrorMessage = errorMsg;
        }

        /// <summary>
        /// キャプションのソースの更新
        /// </summary>
        public void UpdateSource()
        {
            // ４交互照射画像でViewModelに格納された値と表示値が異なるので強制的に反映
            this.Caption = this.Caption.Trim();
        }
        #endregion

        #region Private Field
        /// <summary>
        /// 射影一覧キャッシュ
        /// </summary>
        Dictionary<ZTargetEnum, AssembleProjectionItemViewModel> projectionCache = new Dictionary<ZTargetEnum, AssembleProjectionItemViewModel>();

        #endregion
    }
}
