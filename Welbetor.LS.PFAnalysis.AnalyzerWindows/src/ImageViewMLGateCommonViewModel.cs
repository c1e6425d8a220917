/*
 * Abstract image view model that shows the objects reaching one parent node through a chain of
 * gates, for the selected well, field, timepoint and Z plane. Initialize stores node names, region
 * settings and gate infos and gives every region an orange link brush. InitializedPreview,
 * UpdateImageAndPreviewParentGate and ChangeLocation_Main each call UpdateImage, then ResetResult,
 * then PreviewBeforeGate. PreviewBeforeGate reads the target node's objects and applies the gates
 * in GateInfos order, each gate filtering its parent's objects. It then takes the objects of
 * ParentNode, adds their IDs to parentFeatureDataIDs for CheckRegionVisibility, and collapses
 * regions whose IDs are absent. isFirstUpdateImage decides whether a Z change repeats the whole
 * gating or only redraws regions.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using GateInfo = Welbetor.LS.PFAnalysis.Model.GateInfo;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// [抽象クラス] ビューア画面 - マシンレジストレーション解析モードビューモデル基底クラス。
    /// </summary>
    public abstract class ImageViewMLGateCommonViewModel : ImageViewMLCommonRegionViewModel
    {
        /// <summary>
        /// Set once a full preview has run; until then even a Z-only change triggers the full
        /// gating pass.
        /// </summary>
        private bool isFirstUpdateImage = false;

        /// <summary>
        /// 表示ノード名。
        /// </summary>
        private string targetNode;

        /// <summary>
        /// 親のノード名。
        /// </summary>
        private string parentNode;

        /// <summary>
        /// ゲート情報リスト。
        /// </summary>
        private List<GateInfo> gateInfos;

        /// <summary>
        /// ゲート名毎のBrushDic
        /// </summary>
        private Dictionary<string, Brush> brushGateNameDic;

        /// <summary>
        /// ラベル毎のBrushDic
        /// </summary>
        private Dictionary<int, Brush> brushLabelDic;

        /// <summary>
        /// IDs of the objects reaching ParentNode; PreviewBeforeGate adds to it and
        /// CheckRegionVisibility reads it.
        /// </summary>
        protected HashSet<long> parentFeatureDataIDs = new HashSet<long>();

        protected List<IFeatureData> parentFeatureDataList = new List<IFeatureData>();

        /// <summary>
        /// Called immediately before each PreviewBeforeGate in this class.
        /// </summary>
        public abstract void ResetResult();

        public abstract void PreviewGate(int count, IGateParameter paramter, Dictionary<int, Brush> brushLabelDic, Dictionary<string, Brush> brushGateNmaeDic);

        /// <summary>
        /// 表示ノード名のGetterとSetter。
        /// </summary>
        public string TargetNode
        {
            get { return targetNode; }
            set { targetNode = value; RaisePropertyChanged("TargetNode"); }
        }

        /// <summary>
        /// 親の表示ノード名のGetterとSetter。
        /// </summary>
        public string ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; RaisePropertyChanged("ParentNode"); }
        }

        /// <summary>
        /// ゲート情報リストのGetterとSetter。
        /// </summary>
        public List<GateInfo> GateInfos
        {
            get { return gateInfos; }
            set { gateInfos = value; }
        }

        /// <summary>
        /// ゲート名毎のBrushDicのGetterとSetter。
        /// </summary>
        public Dictionary<string, Brush> BrushGateNameDic
        {
            get { return brushGateNameDic; }
            set { brushGateNameDic = value; }
        }

        /// <summary>
        /// ラベル毎のBrushDicのGetterとSetter。
        /// </summary>
        public Dictionary<int, Brush> BrushLabelDic
        {
            get { return brushLabelDic; }
            set { brushLabelDic = value; }
        }

        /// <summary>
        /// リージョン非表示処理
        /// </summary>
        /// <param name="id">ID列の値</param>
        /// <returns></returns>
        public override bool CheckRegionVisibility(long id)
        {
            // A region is shown only if its ID is among the parent node's object IDs.
            return parentFeatureDataIDs.Contains(id);
        }

        /// <summary>
        /// メイン撮影画像タブのViewerImageViewタイプ毎のLocationChangedイベントで表示する事項。
        /// </summary>
        /// <param name="well">物理ウェル</param>
        /// <param name="timepoint">時点番号</param>
        /// <param name="field">フィールド番号</param>
        /// <param name="z">Z番号</param>
        /// <param name="type">モード</param>
        public override void ChangeLocation_Main(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // The default operation type and a well change both refresh the field map for the
            // current well.
            if (default(ImageLocationControl.OperationType) == type || ImageLocationControl.OperationType.Well == type) {
                // Passes the ignored fields of the selected well when range data exists for it,
                // otherwise null.
                HashSet<int> IgnoreList = (SelectWell != null && fieldIndexOfAnalysisRange != null && fieldIndexOfAnalysisRange.ContainsKey(SelectWell)) ? fieldIndexOfAnalysisRange[SelectWell].IgnoreList : null;
                FieldMapViewModel.UpdateSelectWell(well, IgnoreList, FIndex);
            }
            if (ImageLocationControl.OperationType.Field == type) { //FieldMapViewModelのほうで選択されたので選択状態にする
                FieldMapViewModel.SelectField(FIndex, true);
            }

            // The default operation type and a Z change both update the Z selector.
            if (default(ImageLocationControl.OperationType) == type || ImageLocationControl.OperationType.Z == type)
            {
                ZIndexSelecterViewModel.SelectZ(ZIndex, true);
            }

            // The default operation type only updates the selectors; every other type reloads the
            // image.
            if (default(ImageLocationControl.OperationType) != type)
            {
                UpdateImage();
                // Full re-gating on well, field or other changes, and on a Z change before the
                // first preview.
                if (type != ImageLocationControl.OperationType.Z || !this.isFirstUpdateImage)
                {
                    this.ResetResult();
                    this.PreviewBeforeGate();
                    this.On_ImageViewPreview_Completed(this);
                    this.isFirstUpdateImage = true;
                }
                else
                {
                    if (this.Regions != null)
                    {
                        // In slice mode the objects are read per Z plane, so a Z change must redo
                        // the gating; otherwise only the region view is redrawn.
                        if (WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.Slice)
                        {
                            this.ResetResult();
                            this.PreviewBeforeGate();
                            this.On_ImageViewPreview_Completed(this);
                        }
                        // Dispatcher.Invoke runs the region redraw synchronously on the UI thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(this.Regions.UpdateRegionView), null);

                    }                   
                }
            }
        }

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="targetNode">表示ノード名</param>
        /// <param name="parentNode">親の表示ノード名</param>
        /// <param name="objectLinkSettingList">客体(オブジェクト)連結に関する設定情報</param>
        /// <param name="regionSettingVMs">線引き定義の設定情報のビューモデルリスト</param>
        /// <param name="gateInfos">ゲート情報</param>
        /// <param name="channelImagePresentationParams">チャネル別画像表現属性情報</param>
        /// <param name="viewSettingList">特徴量データ項目名一覧表示に関する設定</param>
        public void Initialize(string targetNode, string parentNode, ObjectLinkSettingList objectLinkSettingList,
            List<RegionViewMLSettingViewModel> regionSettingVMs, List<GateInfo> gateInfos, List<ChannelImagePresentationParamViewModel> channelImagePresentationParams,
            List<ChannelViewSetting> viewSettingList)
        {
            this.TargetNode = targetNode;
            this.ParentNode = parentNode;
            this.RegionSettingVMs = regionSettingVMs;
            this.GateInfos = gateInfos;
            this.ChannelImagePresentationParams = channelImagePresentationParams;
            this.ViewSettingList = viewSettingList;

            this.TargetObjectLinkSettingList = objectLinkSettingList;
            this.TargetObjectLinkColorDic = new Dictionary<string, Brush>();
            // Every region gets the same orange brush; Add throws if two region settings share a
            // Name.
            foreach (RegionViewMLSettingViewModel settingVM in this.RegionSettingVMs)
            {
                this.TargetObjectLinkColorDic.Add(settingVM.Name, Brushes.Orange);
                this.TargetObjectLinkColorDic[settingVM.Name].Freeze();
            }

            // Container items are initialized before the field and Z selectors.
            this.InitializeContainerItems();
            this.InitializeFieldZ();
        }

        /// <summary>
        /// 初期化プレビュー処理
        /// </summary>
        public void InitializedPreview()
        {
            //初回画像更新
            this.UpdateImage();
            // Same sequence as a location change: reload image, clear results, re-gate, then raise
            // the completion callback.
            this.ResetResult();
            this.PreviewBeforeGate();
            this.On_ImageViewPreview_Completed(this);
            this.isFirstUpdateImage = true;
        }

        /// <summary>
        /// 画像更新とゲートのプレビュー処理
        /// </summary>
        public void UpdateImageAndPreviewParentGate()
        {
            //画像更新
            this.UpdateImage();
            // Same as InitializedPreview except that no completion callback is raised.
            this.ResetResult();
            this.PreviewBeforeGate();
            this.isFirstUpdateImage = true;
        }

        /// <summary>
        /// 前提リージョン表示処理とゲートプレビュー処理
        /// </summary>
        public void PreviewBeforeGate()
        {
            #region 新しいゲートのGateFDListとFeatureDataListとParentNodeにあるFeatureDataListを作る

            List<ObjectData> objectList = null;
            // 3D objects span the stack, so they are read without a Z index; otherwise only the
            // current Z plane is read.
            if (WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.ThreeD)
            {
                objectList = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.SelectObjectInField(TargetNode, 1, SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex);
            }
            else
            {
                objectList = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.SelectObjectInField(TargetNode, 1, SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex, ZIndex);
            }

            // Copies the objects into a list typed as IFeatureData so it can seed the gate map.
            List<IFeatureData> features = new List<IFeatureData>();
            foreach (var item in objectList)
            {
                features.Add(item);
            }
            // Maps each node or gate name to the objects that pass it, starting with the
            // unfiltered target-node objects; each gate looks up its parent here, so a parent must
            // appear earlier in GateInfos or the lookup throws KeyNotFoundException.
            Dictionary<string, List<IFeatureData>> gateFDList = new Dictionary<string, List<IFeatureData>>();
            gateFDList.Add(TargetNode, features);

            foreach (var gate in this.GateInfos)
            {
                if (gate.GateAnalysis == GateAnalysisType.MLFeature)
                {
                    // The previewer returns one label per parent object, in order; object i is
                    // kept when its label equals that of the class whose Name matches the gate.
                    // Example: labels [0, 2, 2] with target label 2 keep objects 1 and 2.
                    var labels = WindowItemProvider.GatePreviewer.GetGatedMLFeatureData(gateFDList[gate.ParentNode], gate.MLFeatureParameter);
                    List<IFeatureData> sourceFD = new List<IFeatureData>();
                    // Single throws unless exactly one class in the parameter has the gate's name.
                    int targetLabel = gate.MLFeatureParameter.MLFeatureClassList.Single(c => c.Name == gate.Name).Label;
                    for (int i = 0; i < labels.Count; i++)
                    {
                        if (labels[i] == targetLabel)
                        {
                            sourceFD.Add(gateFDList[gate.ParentNode][i]);
                        }
                    }
                    gateFDList.Add(gate.Name, sourceFD);
                }
                else if (gate.GateAnalysis != GateAnalysisType.Linear)
                {
                    if (gate.GateAnalysis == GateAnalysisType.LogicGate)
                    {
                        // A logic gate combines the parent's objects with those already computed
                        // for its CalcNode.
                        var sourceFD = WindowItemProvider.GatePreviewer.GetGatedLogictData(gateFDList[gate.ParentNode], gateFDList[gate.LogicGateParameter.CalcNode], gate.LogicGateParameter);
                        gateFDList.Add(gate.Name, sourceFD);
                    }
                    else if (gate.GateAnalysis == GateAnalysisType.Linear)
                    {
                        var sourceFD = WindowItemProvider.GatePreviewer.GetGatedChartDataLinear(gateFDList[gate.ParentNode], gate.LinearParameter);
                        gateFDList.Add(gate.Name, sourceFD);
                    }
                    else
                    {
                        // Any other gate type is filtered by its chart gate parameter.
                        var sourceFD = WindowItemProvider.GatePreviewer.GetGatedChartData(gateFDList[gate.ParentNode], gate.GateParamter);
                        gateFDList.Add(gate.Name, sourceFD);
                    }
                }
            }
            //親データのプレビュー
            this.parentFeatureDataList = gateFDList[ParentNode];

            //親データのFeatureDataIDの取得
            foreach (IFeatureData itemData in this.parentFeatureDataList)
            {
                // The ID column value is converted to long; the same conversion gives the region
                // IDs compared below.
                long id = Convert.ToInt64(itemData.DataDic[ObjectData.GetIDColumnName()]);
                this.parentFeatureDataIDs.Add(id);
            }

            #endregion

            #region 新しいゲートのGateFDListからIDのリストを作る処理

            // Builds a separate set of the same parent object IDs, used only to decide which
            // regions to collapse.
            HashSet<long> featureDataIdList = new HashSet<long>();
            foreach (IFeatureData itemData in this.parentFeatureDataList)
            {
                long id = Convert.ToInt64(itemData.DataDic[ObjectData.GetIDColumnName()]);
                featureDataIdList.Add(id);
            }

            #endregion

            //リージョンの表示非表示
            if(this.Regions != null)
            {
                foreach (RegionViewModel rVm in this.Regions)
                {
                    // Regions whose object is missing from the parent set are collapsed; regions
                    // that are present are not changed here.
                    long id = rVm.LinkTreeSource.FeatureDataID;
                    if(!featureDataIdList.Contains(id))
                    {
                        rVm.VisibilityBase = System.Windows.Visibility.Collapsed;
                    }
                }
                // Redraws the regions synchronously on the UI thread after their visibility
                // changed.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(this.Regions.UpdateRegionView), null);
            }
       
            //初回画像更新
            this.ImageWidth = this.ImageWidth;
            this.ImageHeight = this.ImageHeight;
        }

        #region 処理

        /// <summary>
        /// 解析区域設定情報を生成し、返します。
        /// </summary>
        /// <returns>解析区域設定情報(AnalysisRangeSetting)</returns>
        private AnalysisRangeSetting GetAnalysisRangeSetting()
        {
            // Builds a range setting narrowed to the selected well, field and timepoint, working
            // on the object returned by Clone.
            MeasurementBlock measurementBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;

            AnalysisRangeSetting analysisRangeSetting = this.WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;

            foreach (AnalysisWell analysisWell in analysisRangeSetting.AnalysisWells)
            {
                // Only the well whose Number equals the selected WellID stays marked for analysis.
                analysisWell.IsAnalysis = (analysisWell.Number == this.selectWell.WellID);
            }

            analysisRangeSetting.AnalysisFields.FieldTarget = FieldTargetType.IsInclude;
            analysisRangeSetting.AnalysisFields.Clear();
            // Adds every field number from FMin to FMax except the selected one: with FMin 1, FMax
            // 4 and fIndex 2 it adds 1, 3 and 4.
            for (int i = measurementBlock.FMin; i <= measurementBlock.FMax; i++)
            {
                if (i != this.fIndex)
                {
                    analysisRangeSetting.AnalysisFields.Add(new IgnoreField() { Number = i });
                }
            }

            analysisRangeSetting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Selection;
            analysisRangeSetting.AnalysisTimePoints.Step = 1;
            // A single timepoint: Min and Max both equal the selected index, with step 1.
            analysisRangeSetting.AnalysisTimePoints.TimePointRange = new MinMax<int>() { Min = this.tIndex, Max = this.tIndex };

            return analysisRangeSetting;
        }

        /// <summary>
        /// MethodPreviewCallbackInfoを解放します（画像を除く）
        /// </summary>
        /// <param name="info"></param>
        /// <param name="excludeImage">画像の解放を行うかどうか（解放しない場合、画像のメモリリークが起こりうるので、AnalysisControllerに確実に渡すこと）</param>
        private void ReleaseMethodPreviewCallbackInfo(MethodPreviewCallbackInfo info, bool excludeImage)
        {
            // A null info is ignored.
            if (info == null) { return; }

            // With excludeImage set, the input and output images are left undisposed; the binary
            // images below are disposed in either case.
            if (!excludeImage)
            {
                if (info.InputImage != null)
                {
                    foreach (var item in info.InputImage)
                    {
                        if (item.Value != null) { item.Value.Dispose(); }
                    }
                }
                if (info.OutputImage != null)
                {
                    foreach (var item in info.OutputImage)
                    {
                        if (item.Value != null) { item.Value.Dispose(); }
                    }
                }
            }
            if (info.InputBinary != null)
            {
                foreach (var item in info.InputBinary)
                {
                    if (item.Value != null) { item.Value.Dispose(); }
                }
            }
            if (info.OutputBinary != null)
            {
                foreach (var item in info.OutputBinary)
                {
                    if (item.Value != null) { item.Value.Dispose(); }
                }
            }

        }
        #endregion
    }
}
