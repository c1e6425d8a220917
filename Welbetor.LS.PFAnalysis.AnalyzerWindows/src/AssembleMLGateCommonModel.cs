/*
 * Abstract view-model base for machine-learning gate windows that ties a classifier edit view
 * model to a set of image view models. InitializeBase reads the protocol's gate settings and the
 * ObjectLinkSetting for the target node. It then creates region display settings for the root and
 * sub regions, loads contrast parameters and collects the ancestor gates of ParentNode, and gives
 * all of this to each image VM it creates. Preview hands off to the subclass's PreviewGate, which
 * can colour classes with CreateBrushDic. EditClassViewModel is an as-cast of
 * EditMLCommonClassViewModel, so a subclass must assign a compatible edit VM before
 * InitializeBase, PreProcessOKCommand or Dispose run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeepLearningTool;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ModelCommon;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFAnalysis.Region;
using System.Windows.Media;
using MeasurementMetaDataManager;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using CellPathfinderMetadataCreator;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 機械学習判別Gate共通部のビューモデルクラス
    /// </summary>
    public abstract class AssembleMLGateCommonModel : AssembleMLCommonRegionViewModel, IDisposable
    {
        /// <summary>
        /// 編集用機械学習判別Gate共通部のビューモデルクラスを取得する
        /// </summary>
        public EditMLGateCommonClassViewModel EditClassViewModel
        {
            get
            {
                // Uses an as-cast, so this is null unless a subclass has assigned an
                // EditMLGateCommonClassViewModel or derived type to EditMLCommonClassViewModel.
                return EditMLCommonClassViewModel as EditMLGateCommonClassViewModel;
            }
        }

        /// <summary>
        /// Set from the protocol in InitializeBase; unlike the node and graph properties, its
        /// setter raises no change notification.
        /// </summary>
        private GateSettingList gateSettingList;
        /// <summary>
        /// ゲート親子をアセンブル中の設定を取得する
        /// </summary>
        public GateSettingList GateSettingList
        {
            get { return gateSettingList; }
            set { gateSettingList = value; }
        }

        private string targetNode;
        /// <summary>
        /// cellイメージのノードを取得する
        /// </summary>
        public string TargetNode
        {
            get { return targetNode; }
            set 
            { 
                targetNode = value;
                RaisePropertyChanged("Source");
            }

        }

        private string parentNode;
        /// <summary>
        /// 親ゲートのノードを取得する
        /// </summary>
        public string ParentNode
        {
            get { return parentNode; }
            set 
            { 
                parentNode = value;
                RaisePropertyChanged("ParentNode");
            }

        }

        private string graphName;
        /// <summary>
        /// ノードに対応するグラフ名を取得する
        /// </summary>
        public string GraphName
        {
            get { return graphName; }
            set 
            { 
                graphName = value;
                RaisePropertyChanged("GraphName");
            }

        }

        /// <summary>
        /// Chosen in InitializeBase as the ObjectLinkSetting whose Name equals TargetNode; it
        /// supplies the root and sub regions shown and the single-entry region list given to every
        /// image VM.
        /// </summary>
        private ObjectLinkSetting linkSetting;
        /// <summary>
        /// Intensityに対応したObjectLinkSetting
        /// </summary>
        public ObjectLinkSetting LinkSetting
        {
            get { return linkSetting; }
            set { linkSetting = value; }
        }

        /// <summary>
        /// RegionViewModel作成時にオーバーライドされるプレビュー
        /// 分類器で指定されるプレビュー
        /// 出力を表示する画像VMは引数として渡される
        /// </summary>
        /// <param name="target">プレビュー出力先の画像VM</param>
        public abstract void PreviewGate(ImageViewMLGateCommonViewModel target);

        /// <summary>
        /// 画像VMを機械学習判別Gateの画像VMとしてプレビューする
        /// </summary>
        /// <param name="vm">プレビュー出力先のVM</param>
        public override void Preview(ImageViewMLCommonRegionViewModel vm)
        {
            // The as-cast passes null to PreviewGate when vm is not an
            // ImageViewMLGateCommonViewModel.
            PreviewGate(vm as ImageViewMLGateCommonViewModel);
        }

        /// <summary>
        /// 編集機械学習VMの設定を更新する
        /// </summary>
        public override void PreProcessOKCommand()
        {
            // Pushes the edited class settings back to their source before the OK action
            // continues.
            EditClassViewModel.UpdateSource();
        }

        /// <summary>
        /// 画層と編集機械学習VMを初期化する
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <param name="targetNode">対象のノード名</param>
        /// <param name="parentNode">親のノード名</param>
        /// <param name="graphName">ノードに対応するグラフ名</param>
        /// <param name="gateList">ついせきByGateViewModel</param>
        /// <param name="contrastSettingViewModel">コンテントラスト設定VM</param>
        /// <param name="getGateSettingList">引数からGateSettingListを取得</param>
        /// <param name="createImageViewViewModel">ImageViewのViewModelを生成</param>
        public void InitializeBase(
            AnalysisProtocol protocol, 
            string targetNode, 
            string parentNode, 
            string graphName,
            List<AssembleGateInfoViewModelBase> gateList, 
            ContrastSettingViewModel contrastSettingViewModel,
            Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList, 
            Func<ImageViewMLGateCommonViewModel> createImageViewViewModel)
        {
            // 変数の初期化
            GateSettingList = protocol.ImagingAnalysisProtocol.GateSettingList;
            // The names are stored before the lookups below, which match against TargetNode and
            // ParentNode.
            TargetNode = targetNode;
            ParentNode = parentNode;
            GraphName = graphName;
            SetHasAnalysisData(true);

            // 検査対象ノードに対応したObjectLinkSettingを取得する
            linkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.
                SingleOrDefault(item => item.Name == TargetNode);

            // 分類器画面用ImageViewを初期化
            GateInfo parentGate = protocol.ImagingAnalysisProtocol.GateSettingList
                .Single(item => item.TargetNode == targetNode).GateInfoList.SingleOrDefault(item => item.Name == ParentNode);
            // The gate-setting lookup above uses Single, so exactly one GateSetting must have this
            // TargetNode or it throws; a missing parent gate only yields null.
            if (parentGate != null)
            {
                string store = parentGate.Caption;
            }

            // 対象ノードのObjectLinkSettingのみのリストを作る
            ObjectLinkSettingList objectRegionList = new ObjectLinkSettingList();
            // linkSetting must be non-null here, because SingleOrDefault returns null when no
            // ObjectLinkSetting is named TargetNode and the root and sub lookups below dereference
            // it.
            objectRegionList.Add(linkSetting);

            // ルート領域表示の初期化処理
            CreateRegionViewMLSettingViewModel(linkSetting.RootLinkSetting.Name, linkSetting.RootLinkSetting.Caption, false, new System.Windows.Media.Color());

            // サブ領域表示の初期化処理
            foreach (var subLinkSetting in linkSetting.SubLinkSettingList)
            {
                // Each sub region gets its own display setting after the root, with the same false
                // flag and default Color struct.
                CreateRegionViewMLSettingViewModel(subLinkSetting.Name, subLinkSetting.Caption, false, new System.Windows.Media.Color());
            }

            // 画像パラメータ設定値を取得
            List<ChannelViewSetting> ChannelImages = InitializeContrast();

            // 画像VMの初期化時に使用
            EditClassViewModel.ChannelImagePresentationParams = ChannelImagePresentationParams;

            // 分類器に対応した親ゲートのゲート情報リスト
            List<GateInfo> parentPreviewGates
                = MakeParentPreviewGateInofs(protocol, gateList);

            // InitializeContrast runs and ChannelImagePresentationParams reaches the edit VM
            // before the image VMs are created; every image VM then gets the same node names,
            // region list, region settings, ancestor gates and channel data.
            CreateImageViewModels();

            // 画像描画系の初期化処理
            for (int i = 0; i < ImageVMs.Count; i++)
            {
                // 各画像VMの関係するメンバを宣言
                (ImageVMs[i] as ImageViewMLGateCommonViewModel).Initialize(
                    TargetNode,
                    ParentNode,
                    objectRegionList,
                    RegionSettingVMs,
                    parentPreviewGates,
                    ChannelImagePresentationParams,
                    ChannelImages);
            }
        }

        /// <summary>
        /// 分類器画面表示で必要な親ゲートのゲート情報リストを初期化する
        /// </summary>
        /// <param name="protocol">表示中のプロトコル</param>
        /// <param name="gateList">ついせきByGateViewModel</param>
        /// <returns>分類器のプレビューに必要な親子ゲートのゲート情報リスト</returns>
        private List<GateInfo> MakeParentPreviewGateInofs(AnalysisProtocol protocol, List<AssembleGateInfoViewModelBase> gateList)
        {
            // Linkするゲートのゲート名リスト
            List<string> gateNames = new List<string>();

            // ゲート名リストを作る
            MakeParentPreviewGateInofsBase(gateNames, ParentNode, gateList);

            // Single throws unless exactly one GateSetting targets TargetNode.
            var targetGateSetting = protocol.ImagingAnalysisProtocol.GateSettingList
                .Single(g => g.TargetNode == TargetNode);

            // target:親ゲートを含む親のゲート情報リスト
            // 各画像VMでプレビューに必要な情報
            List<GateInfo> target = new List<GateInfo>();
            // Walking the protocol's list instead of gateNames keeps the result in GateInfoList
            // order; only names collected by the recursive walk are kept.
            foreach (var item in targetGateSetting.GateInfoList)
            {
                if (gateNames.Contains(item.Name))
                {
                    // The parameter assignments below are made on these returned clones, not on
                    // the protocol's list items.
                    target.Add(item.Clone() as GateInfo);
                }
            }

            // 分類グラフ用のGate情報で初期化
            foreach (var info in target.Where(
                info => info.GateAnalysis == GateAnalysisType.MLImage && info.MLFeatureParameter == null))
            {
                // For ML image gates with no stored MLFeatureParameter, the parameter comes from
                // the gate VM with the same GraphName and a non-null Source; Single throws unless
                // there is exactly one such VM.
                info.GateParamter = gateList.Single(item => item.GraphName == info.GraphName && item.Source != null).GetGateInfo().MLFeatureParameter;
            }


            return target;
        }

        /// <summary>
        /// ゲート名リストを作る
        /// 再帰処理により親子Gateを辿り、ゲート名リストを作る
        /// </summary>
        /// <param name="gateNames">作成中のゲート名リスト</param>
        /// <param name="parentNode">親ゲートのノード名</param>
        /// <param name="gateList">ついせきByGateViewModel</param>
        private void MakeParentPreviewGateInofsBase(
            List<string> gateNames,
            string parentNode,
            List<AssembleGateInfoViewModelBase> gateList)
        {
            // 対象ノードのゲートVMリスト
            var linkGateVMs = gateList.Where(item => item.TargetNode == TargetNode);

            // 変数の初期化
            AssembleGateInfoViewModelBase parentGate = linkGateVMs.SingleOrDefault(item => item.Name == parentNode);
            // Recursion stops when parentNode names no gate VM of TargetNode.
            if (parentGate != null)
            {
                // Names already collected are skipped, so a shared ancestor is added once and the
                // walk ends instead of repeating.
                if (gateNames.SingleOrDefault(gateName => gateName == parentGate.Name) == null)
                {
                    // <演算Gateの対応
                    if (parentGate.Source is LogicGateParameter)
                    {
                        // For a logic gate, the gate named by its CalcNode and that gate's
                        // ancestors are collected as well.
                        AssembleGateInfoViewModelBase CalcGate = linkGateVMs.SingleOrDefault(
                            item => item.Name == (parentGate.Source as LogicGateParameter).CalcNode);

                        // 演算Gateが親子なのでGate情報に追加する
                        if (gateNames.SingleOrDefault(gateName => gateName == CalcGate.Name) == null)
                        {
                            // 再帰処理で親子Gateを辿る
                            gateNames.Insert(0, CalcGate.Name);
                            // The calc gate's own ancestor chain is walked with the same duplicate
                            // check.
                            MakeParentPreviewGateInofsBase(gateNames, CalcGate.ParentNode, gateList);
                        }
                    }

                    // 再帰処理で親子Gateを辿る
                    gateNames.Insert(0, parentGate.Name);
                    // Inserting at index 0 before recursing puts ancestors ahead of descendants;
                    // for a chain R -> A -> P starting at P, the list grows as [P], [A, P], [R, A,
                    // P].
                    MakeParentPreviewGateInofsBase(gateNames, parentGate.ParentNode, gateList);
                }
            }
        }

        /// <summary>
        /// 機械学習判別Gateの色、ブラシデータの辞書を作る
        /// </summary>
        /// <returns>機械学習判別Gateの色、ブラシデータの辞書
        /// itemの1に各クラスを表すラベルと色辞書 itemの2にクラス名といろデータの辞書</returns>
        public Tuple<Dictionary<int, Brush>, Dictionary<string, Brush>> CreateBrushDic()
        {
            // Keyed by class label and by class name; Add throws if two classes share a label or a
            // name.
            Dictionary<int, Brush> labelBrushs = new Dictionary<int, Brush>();
            Dictionary<string, Brush> valueBrushs = new Dictionary<string, Brush>();

            // Every class gets an entry in both dictionaries, so lookups by label or name find a
            // brush even for invalid classes.
            foreach (var cls in EditClassViewModel.ClassesVM)
            {
                // 有効な判定クラスの場合、クラスの色をつける
                if ((cls as MLGateCommonClassViewModel).IsValid)
                {
                    SolidColorBrush color = new SolidColorBrush(cls.Color);
                    // A frozen brush is read-only and can be used from threads other than the one
                    // that created it.
                    color.Freeze();
                    labelBrushs.Add(cls.Label, color);
                    valueBrushs.Add(cls.Name, color);
                }
                // 無効な判定クラスの場合、透過色をつける
                else
                {
                    // Transparent hides invalid classes in the preview while their lookups still
                    // succeed.
                    SolidColorBrush transColor = new SolidColorBrush(Colors.Transparent);
                    transColor.Freeze();
                    labelBrushs.Add(cls.Label, transColor);
                    valueBrushs.Add(cls.Name, transColor);
                }
            }

            return new Tuple<Dictionary<int, Brush>, Dictionary<string, Brush>>(labelBrushs, valueBrushs);
        }

        /// <summary>
        /// 関連オブジェクトを破棄する
        /// </summary>
        public override void Dispose()
        {
            // Base resources are released first, then the edit VM exposed by this class.
            base.Dispose();
            // 編集中のGate分類ビューモデルを破棄する
            EditClassViewModel.Dispose();
        }
    }
}
