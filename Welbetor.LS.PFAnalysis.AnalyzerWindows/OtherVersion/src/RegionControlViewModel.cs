/*
 * Builds and maintains the region outlines and tracking lines that a viewer draws over an image,
 * working from a region source and an analysis display setting. UpdateRegionSource and
 * UpdateRegionView both lead to UpdateRegionView_Main. That method either rebuilds view models
 * through the CreateRegionViewModelList family (plain objects, link trees or gated link trees) or
 * reuses the current Regions, then applies colours, visibility and z order through
 * SetRegionVMParameter. The last applied setting is kept in tempViewSetting, so a later call can
 * skip a rebuild when only styling changed, and the highlight step reads it to decide whether
 * links are selected. The highlight methods flag matching regions and their tracking-line
 * ancestors, and Reset or Dispose releases the current Regions and the source.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility.Messenger;
using Welbetor.LS.PF.Utility.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// リージョン表示用のビューモデルクラス
    /// </summary>
    public class RegionControlViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Outline brush used in track view mode for any ID of -1 or lower, so those IDs never
        /// index the colour table.
        /// </summary>
        private static readonly Brush lostTrackIDBrush = Brushes.DimGray;
        /// <summary>
        /// 追跡点線ダミー情報
        /// </summary>
        private static readonly RegionViewSetting dummyTrackLineSetting = new RegionViewSetting() { IsVisible = true, Color = Colors.Orange };
        /// <summary>
        /// ゲートダミー情報
        /// </summary>
        private static readonly GateViewSetting dummyGateSetting = new GateViewSetting() { IsVisible = true, Color = Colors.LightGray, Priority = 1 };

        /// <summary>
        /// 各リージョン表示タイプのブラシを割り当てる関数リスト
        /// </summary>
        private static readonly Dictionary<RegionViewModeType, Func<long, List<Brush>, Brush, Brush, Brush>> GetRegionBrushFuncDic =
            new Dictionary<RegionViewModeType, Func<long, List<Brush>, Brush, Brush, Brush>>()
        {
            {RegionViewModeType.AnalysisResultViewMode, (id, idColorTable, objectBrush, gateBrush) => objectBrush},
            {RegionViewModeType.TrackViewMode, (id, idColorTable, objectBrush, gateBrush) => id <= -1 ? lostTrackIDBrush : (idColorTable[(int)(id % idColorTable.Count)])},
            {RegionViewModeType.GateViewMode, (id, idColorTable, objectBrush, gateBrush) => gateBrush},
        };

        /// <summary>
        /// 各リージョン表示タイプの表示の可不可を割り当てる関数リスト
        /// </summary>
        private static readonly Dictionary<RegionViewModeType, Func<bool, bool, Visibility>> GetRegionVisibilityFuncDic =
            new Dictionary<RegionViewModeType, Func<bool, bool, Visibility>>()
        {
            {RegionViewModeType.AnalysisResultViewMode, (regionVisibility, gateVisibility) => regionVisibility ? Visibility.Visible : Visibility.Collapsed},
            {RegionViewModeType.TrackViewMode, (regionVisibility, gateVisibility) => regionVisibility ? Visibility.Visible : Visibility.Collapsed},
            {RegionViewModeType.GateViewMode, (regionVisibility, gateVisibility) => (regionVisibility && gateVisibility) ? Visibility.Visible : Visibility.Collapsed},
        };

        /// <summary>
        /// この Image3DViewer コントロールのViewerとして動作しているか
        /// </summary>
        private bool isImage3DActive;
        /// <summary>
        /// 前回適用した設定
        /// </summary>
        private AnalysisViewSetting tempViewSetting;
        /// <summary>
        /// 各ビューのリージョンソース
        /// </summary>
        private RegionSourceViewModel source;
        /// <summary>
        /// 表示リージョン
        /// </summary>
        private RegionsViewModel regions;
        /// <summary>
        /// 表示リージョンの横幅
        /// </summary>
        private int width;
        /// <summary>
        /// 表示リージョンの縦幅
        /// </summary>
        private int height;
        /// <summary>
        /// 画像元幅と表示リージョンの倍率
        /// </summary>
        private double widthScale;
        /// <summary>
        /// 画像元高さと表示リージョンの倍率
        /// </summary>
        private double heightScale;
        /// <summary>
        /// 表示倍率
        /// </summary>
        private double scale = 0.5;
        /// <summary>
        /// IDを表示するか
        /// </summary>
        private bool showObjectID = true;
        /// <summary>
        /// ハイライトされたIDを表示するか
        /// </summary>
        private bool showHighlightObjectID;
        /// <summary>
        /// ID表示の最大個数
        /// </summary>
        private int maxShowCount = 100;
        /// <summary>
        /// リージョンの色
        /// </summary>
        private Color regionBackgroundColor = Colors.Transparent;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="isFor3D">3D用か否か</param>
        public RegionControlViewModel(bool isFor3D = false)
        {
            // Assigned through the property rather than the field so the change notification is
            // raised; the flag later makes GetTargetList read Region3DViewTargetList instead of
            // RegionViewTargetList.
            this.IsImage3DActive = isFor3D;
        }

        /// <summary>
        /// 保存される前の解析結果の表示情報でリージョンの表示情報を作成する。
        /// </summary>
        /// <param name="analysisViewSetting">解析結果の表示情報</param>
        /// <param name="regionsArray">リージョンの情報</param>
        /// <param name="targetZIndex">z軸情報</param>
        /// <returns>リージョンの表示情報</returns>
        public static RegionsViewModel CreateRegionViewModelList(AnalysisViewSetting analysisViewSetting, List<YRegions> regionsArray, int targetZIndex)
        {
            // This static builder ignores the selected target and always styles by the target
            // named "Objects". With no region sets it returns null, while a null setting with
            // region data returns an empty collection instead.
            if (regionsArray == null || regionsArray.Count == 0)
            {
                return null;
            }

            var toReturn = new RegionsViewModel();

            if (analysisViewSetting != null)
            {
                // Single requires exactly one target named "Objects"; none or several make it
                // throw InvalidOperationException.
                var viewTarget = analysisViewSetting.RegionViewTargetList.Single(item => item.Name == "Objects");
                var objectSettingList = viewTarget.RegionViewSettingList;
                var gateSettingList = viewTarget.GateViewSettingList;
                var idColorTable = AnalysisViewSetting.RegionMultiColorTemplate;
                // Picks the outline colour rule for the target's mode. Analysis result mode uses
                // the object setting's brush, track mode colours by ID through the colour table,
                // and gate mode uses the gate brush, which is passed as null here.
                var getRrushFunc = GetRegionBrushFuncDic[viewTarget.ViewMode];

                foreach (var regions in regionsArray)
                {
                    //対象設定の取得
                    var objectSetting = objectSettingList.Where(setting => setting.Name == regions.ObjectName).SingleOrDefault();
                    // A region set whose ObjectName has no setting of its own falls back to the
                    // first setting in the list, so each set gets some style whenever the list is
                    // not empty.
                    if (objectSetting == null && objectSettingList.Count > 0)
                    {
                        objectSetting = objectSettingList.First();
                    }

                    foreach (var region in regions)
                    {
                        //要素作成
                        var vm = new RegionViewModel();

                        //表示情報設定
                        vm.IsFill = objectSetting.IsFill;
                        vm.Opacity = objectSetting.Opacity;
                        vm.StrokeThickness = objectSetting.StrokeThickness;
                        vm.VisibilityBase = objectSetting.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        // In track view mode, an ID of 23 with a ten-entry colour table picks
                        // entry 23 % 10 = 3, while an ID of -1 gets the dim grey brush.
                        vm.OutlineBrush = getRrushFunc(region.ObjectID, idColorTable, objectSetting.Brush, null);
                        vm.ZIndex = targetZIndex;

                        //描画対象情報セット
                        vm.ParentSource = regions;
                        // Each view model keeps both its YRegions set and its single region, so
                        // later styling and highlighting can read names and IDs from either.
                        vm.SourceObject = region;

                        //リスト追加
                        toReturn.Add(vm);
                    }
                }
            }

            return toReturn;
        }

        #region create


        /// <summary>
        /// リージョンの外形部分の情報を構築する
        /// </summary>
        /// <param name="viewSetting">解析結果の表示設定</param>
        /// <param name="source">リージョンの結果</param>
        /// <returns>リージョンの外形部分の情報</returns>
        RegionsViewModel CreateRegionViewModelList(AnalysisViewSetting viewSetting, RegionSourceViewModel source, int zIndex, int timepoint)
        {
            //nullは想定外
            if (source == null || source.YRegionsDic == null || source.YRegionsDic.Count == 0)
            {
                // With no region data there is no layer; UpdateRegionView_Main then skips the size
                // update and sets Regions to null.
                return null;
            }

            //リージョンの外形部分の情報
            var toReturn = this.CreateRegionViewModelList_Main(viewSetting, source);

            //表示のパラメータを設定する
            this.SetRegionVMParameter(toReturn, source, viewSetting, zIndex, timepoint);

            // Building and styling are separate steps, so UpdateRegionView_Main can reapply only
            // the styling to existing view models when the selected target and mode are unchanged.
            return toReturn;
        }
        /// <summary>
        /// リージョンの外形部分の情報を構築する
        /// </summary>
        /// <param name="viewSetting">解析結果の表示設定</param>
        /// <param name="source">リージョンの結果</param>
        /// <returns>リージョンの外形部分の情報</returns>
        RegionsViewModel CreateRegionViewModelList_Main(AnalysisViewSetting viewSetting, RegionSourceViewModel source)
        {
            //AnalysisViewSettingがない以上、解析結果を表示しない
            if (viewSetting == null)
            {
                // Returns an empty collection, not null, so the caller still sizes the layer and
                // replaces the previous regions with nothing.
                return new RegionsViewModel();
            }

            //表示対象を取得する
            var regionViewTarget = this.GetTargetList(viewSetting, source).SelectedTarget;

            //リンク情報の有無で表示を切り替える
            if (!regionViewTarget.IsLink)
            {
                // Targets without link information are drawn straight from the named region sets.
                return this.CreateRegionViewModelList_Objects(regionViewTarget, source);
            }
            // Both variables are read from the same SelectedTarget, so the link and gate builders
            // receive the selected target both as the tree filter and as the source of per-object
            // write indices.
            var regionViewObject = this.GetTargetList(viewSetting, source).SelectedTarget;
            // Gate view mode needs the gated copies built by CreateRegionViewModelList_Gate; every
            // other mode uses the plain link builder.
            if (regionViewTarget.ViewMode != RegionViewModeType.GateViewMode)
            {
                return CreateRegionViewModelList_Link(regionViewTarget, regionViewObject, viewSetting.CommonSetting, source);
            }
            else
            {
                return CreateRegionViewModelList_Gate(regionViewTarget, regionViewObject, viewSetting.CommonSetting, source);
            }
        }

        RegionViewTargetList GetTargetList(AnalysisViewSetting viewSetting, RegionSourceViewModel source)
        {
            // A viewer in 3D mode reads a separate target list from the same setting object, so
            // one setting can describe the 2D and 3D displays differently.
            if (IsImage3DActive)
            {
                return viewSetting.Region3DViewTargetList;
            }
            else
            {
                return viewSetting.RegionViewTargetList;
            }
        }

        /// <summary>
        /// オブジェクトを単独で表示する場合のリージョン矩形表示情報のリストを取得します
        /// </summary>
        /// <param name="targetViewSetting">リージョンの解析結果表示設定</param>
        /// <param name="source">リージョンアイテムのソース</param>
        /// <returns>リージョン矩形表示情報リスト</returns>
        static RegionsViewModel CreateRegionViewModelList_Objects(RegionViewTarget targetViewSetting, RegionSourceViewModel source)
        {

            // Creates one view model per region of every configured object, in setting order.
            var toReturn = new RegionsViewModel();
            for (var ruleIndex = 0; ruleIndex < targetViewSetting.RegionViewSettingList.Count; ruleIndex++)
            {
                // Each setting name must be a key of YRegionsDic, because the indexer below throws
                // KeyNotFoundException otherwise.
                var regionViewObject = targetViewSetting.RegionViewSettingList[ruleIndex];

                //当該リージョンの検出物体ごとに、矩形を引く
                var yRegions = source.YRegionsDic[regionViewObject.Name];
                foreach (var region in yRegions)
                {
                    var regionViewModel = new RegionViewModel();
                    regionViewModel.ParentSource = yRegions;
                    regionViewModel.SourceObject = region;

                    // WriteIndex records the setting's position in the list; for example, the
                    // third setting gives 2 to all of its regions.
                    regionViewModel.WriteIndex = ruleIndex;

                    toReturn.Add(regionViewModel);
                }

            }

            return toReturn;
        }

        /// <summary>
        /// リンク情報を単独表示する場合のリージョン矩形表示情報を取得します
        /// </summary>
        /// <param name="targetViewSetting">リージョンの解析結果表示設定</param>
        /// <param name="source">リージョンアイテムのソース</param>
        /// <returns>リージョン矩形表示情報リスト</returns>
        static RegionsViewModel CreateRegionViewModelList_Link(RegionViewTarget targetViewSetting, RegionViewTarget regionViewObject, RegionViewCommonSetting commonSetting, RegionSourceViewModel source)
        {
            var regionViewObjects = targetViewSetting.RegionViewSettingList;
            var gateSettingList = targetViewSetting.GateViewSettingList;

            //リンクツリー情報のリストの取得: 全件か、もしくは該当リンクツリーのみ
            List<LinkTrees> linkTreesList;
            // The target named "All Link" draws every link tree set in the source; any other name
            // must be a key of LinkTreesDic.
            if (targetViewSetting.Name == "All Link")
            {
                linkTreesList = source.LinkTreesDic.Values.ToList();
            }
            else
            {
                linkTreesList = new List<LinkTrees>();
                linkTreesList.Add(source.LinkTreesDic[targetViewSetting.Name]);
            }

            //リンクされた結果を作成
            var toReturn = new RegionsViewModel();
            foreach (LinkTrees item in linkTreesList)
            {
                // Region view models of all trees are flattened into one list, and each tree set's
                // tracking lines are appended to TrackLineList.
                foreach (var keyValue in GetTreeRegionViewModelDic(regionViewObject, item, source))
                {
                    toReturn.AddRange(keyValue.Value);
                }
                toReturn.TrackLineList.AddRange(GetTrackLineViewModelDic(item, source).Values);
            }
            return toReturn;
        }

        /// <summary>
        /// ゲート結果を単独表示する場合のリージョン矩形表示情報を取得します
        /// </summary>
        /// <param name="targetViewSetting">リージョンの解析結果表示設定</param>
        /// <param name="source">リージョンアイテムのソース</param>
        /// <returns>リージョン矩形表示情報リスト</returns>
        static RegionsViewModel CreateRegionViewModelList_Gate(RegionViewTarget targetViewSetting, RegionViewTarget regionViewObject, RegionViewCommonSetting commonSetting, RegionSourceViewModel source)
        {
            var regionViewObjects = targetViewSetting.RegionViewSettingList;
            var gateSettingList = targetViewSetting.GateViewSettingList;

            //リンクツリー情報のリストの取得: 全件か、もしくは該当リンクツリーのみ
            List<LinkTrees> linkTreesList;
            // Uses the same tree selection as the plain link builder: every tree set for "All
            // Link", otherwise only the set named by the target.
            if (targetViewSetting.Name == "All Link")
            {
                linkTreesList = source.LinkTreesDic.Values.ToList();
            }
            else
            {
                linkTreesList = new List<LinkTrees>();
                linkTreesList.Add(source.LinkTreesDic[targetViewSetting.Name]);
            }

            //リンクされた結果を作成
            //変換作業が必要な箇所
            //GateオブジェクトからGate内にあるオブジェクトを割り出す作業
            var toReturn = new RegionsViewModel();
            foreach (LinkTrees item in linkTreesList)
            {
                // Both dictionaries are kept per tree set, because the gate results below look up
                // regions by tree unique ID and tracking lines by track ID.
                var treeRegionViewModelDic = GetTreeRegionViewModelDic(regionViewObject, item, source);
                var treeTrackLineViewModelDic = GetTrackLineViewModelDic(item, source);

                // すべてのツリーの結果を格納
                foreach (var keyValue in treeRegionViewModelDic)
                {
                    // The ungated view models are added first. The result therefore holds every
                    // region once, plus one gated copy per region for each gate entry that names
                    // its tree.
                    toReturn.AddRange(keyValue.Value);
                }
                toReturn.TrackLineList.AddRange(treeTrackLineViewModelDic.Values);

                // 今結果を集めたツリーのゲート結果を取得
                var gate = source.GateTreeDic[item.TreeInfo.Name];
                // GateTreeDic must hold an entry under the tree set's name, since the lookup above
                // throws when it does not.
                foreach (var objectsInGate in gate.ObjectsInGateList)
                {
                    // Gate内に含まれるRegionObjectのパスを解いてRegionObjの表示を移し替える
                    foreach (var index in objectsInGate.Indices)
                    {
                        // Item1 of each index is used as a tree unique ID and must be one of the
                        // keys that GetTreeRegionViewModelDic created from TreeUIDDic.
                        var regionViewModels = treeRegionViewModelDic[index.Item1];
                        foreach (var regionViewModel in regionViewModels)
                        {
                            // The copy shares every source reference with the original and differs
                            // only by carrying GateResult, so gate brushes and gate visibility can
                            // be applied to it separately.
                            var newRegionViewModel = new RegionViewModel
                            {
                                ParentSource = regionViewModel.ParentSource,
                                SourceObject = regionViewModel.SourceObject,
                                LinkTreesSource = regionViewModel.LinkTreesSource,
                                LinkTreeSource = regionViewModel.LinkTreeSource,
                                LinkNodeInfo = regionViewModel.LinkNodeInfo,
                                LinkNode = regionViewModel.LinkNode,
                                LinkNodeIndex = regionViewModel.LinkNodeIndex,
                                WriteIndex = regionViewModel.WriteIndex,
                                GateResult = objectsInGate,
                            };
                            toReturn.Add(newRegionViewModel);
                        }

                        // The tracking line is found through the first region's tree TrackID. A
                        // tree with no regions, or a TrackID without a line, gets no gated
                        // tracking line.
                        if (regionViewModels.Count > 0)
                        {
                            var path = regionViewModels.First().LinkTreeSource.TrackID;
                            if (treeTrackLineViewModelDic.ContainsKey(path))
                            {
                                var trackLine = treeTrackLineViewModelDic[path];
                                var newTrackLineViewModel = new TrackLineViewModel
                                {
                                    TrackingObject = trackLine.TrackingObject,
                                    TrackingObjects = trackLine.TrackingObjects,
                                    LinkTreesSource = trackLine.LinkTreesSource,
                                    LinkTreeSource = trackLine.LinkTreeSource,
                                    ParentViewModel = trackLine.ParentViewModel,
                                    GateResult = objectsInGate,
                                };

                                // As with regions, the ungated line stays in the list and this
                                // gated copy is added beside it.
                                toReturn.TrackLineList.Add(newTrackLineViewModel);
                            }

                        }
                    }

                }
            }
            return toReturn;
        }

        /// <summary>
        /// リンクされたツリー単位でリージョン表示情報の辞書を取得
        /// </summary>
        /// <param name="regionViewObject"></param>
        /// <param name="linkTrees"></param>
        /// <param name="source"></param>
        /// <returns>リンクされたツリー単位で表示情報の辞書</returns>
        static Dictionary<long, List<RegionViewModel>> GetTreeRegionViewModelDic(RegionViewTarget regionViewObject, LinkTrees linkTrees, RegionSourceViewModel source)
        {
            // Every tree gets an entry up front, so a tree with no objects still maps to an empty
            // list and the gate builder's lookup by unique ID finds it.
            var dic = new Dictionary<long, List<RegionViewModel>>();
            foreach (var linkTree in linkTrees.TreeUIDDic.Values)
            {
                dic.Add(linkTree.UniqueID, new List<RegionViewModel>());
            }

            //Node全件を走査
            foreach (var nodeInfo in linkTrees.LinkNodeInfoOfInfoKey.Values)
            {
                // Each node info names its source object, which must be a key of YRegionsDic.
                var yRegions = source.YRegionsDic[nodeInfo.SourceObject];
                var regionViewObjectSetting = regionViewObject.RegionViewSettingList.SingleOrDefault(item => item.Name == nodeInfo.SourceObject);
                // A node whose object has no setting of its own draws with WriteIndex 0; otherwise
                // the setting's position in the list is used.
                var writeIndex = regionViewObjectSetting == null ? 0 : regionViewObject.RegionViewSettingList.IndexOf(regionViewObjectSetting);

                //ツリーについて走査
                foreach (var tree in linkTrees.TreeUIDDic.Values)
                {
                    //ノードの取得
                    var node = tree.GetNode(nodeInfo.NodePath);

                    //Nodeのオブジェクトインデックス全件を走査
                    for (int index = 0; index < node.ObjectIndices.Count; index++)
                    {
                        // Node object indices point into the YRegions list; for example, index 4
                        // selects the fifth region of that object.
                        var objectIndex = node.ObjectIndices[index];

                        var viewModel = new RegionViewModel();

                        viewModel.ParentSource = yRegions;
                        viewModel.SourceObject = yRegions[objectIndex];
                        viewModel.LinkTreesSource = linkTrees;
                        viewModel.LinkTreeSource = tree;
                        viewModel.LinkNodeInfo = nodeInfo;
                        viewModel.LinkNode = node;
                        // LinkNodeIndex is the position within ObjectIndices, which
                        // HighlightLinkObject later uses to read the matching entry of
                        // FeatureDataIndices.
                        viewModel.LinkNodeIndex = index;
                        viewModel.WriteIndex = writeIndex;

                        dic[tree.UniqueID].Add(viewModel);
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// リンクされたツリー単位で追跡ラインの辞書を取得
        /// </summary>
        /// <param name="linkTrees"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        static Dictionary<long, TrackLineViewModel> GetTrackLineViewModelDic(LinkTrees linkTrees, RegionSourceViewModel source)
        {
            var dic = new Dictionary<long, TrackLineViewModel>();

            // A tree set without tracking data yields an empty dictionary, so the link builders
            // add no tracking lines for it.
            if (!source.TrackingObjectsDic.ContainsKey(linkTrees.TreeInfo.Name))
            {
                return dic;
            }

            //リンクツリーに関連付いた追跡ライン
            var trackingObjects = source.TrackingObjectsDic[linkTrees.TreeInfo.Name];

            //追跡点とリンクツリー対応表作成
            foreach (var item in trackingObjects.TrackingObjectDic.OrderBy(item => item.Key))
            {
                // Tracks are visited in ascending ID order. A track whose ID has no tree in
                // TreeTrackIDDic still gets a line, but with no link tree references, which keeps
                // it out of link-based highlighting.
                var linkTree = linkTrees.TreeTrackIDDic.ContainsKey(item.Key) ? linkTrees.TreeTrackIDDic[item.Key] : null;

                var vm = new TrackLineViewModel();

                vm.TrackingObject = item.Value;
                vm.TrackingObjects = trackingObjects;

                vm.LinkTreesSource = linkTree != null ? linkTrees : null;
                vm.LinkTreeSource = linkTree;

                // The parent's line is read from the dictionary being filled, so the parent must
                // already have been added. Ascending order covers this when a parent's ID is lower
                // than its child's; a missing parent makes the indexer throw.
                vm.ParentViewModel = (item.Value.ParentID == null) ? null : dic[(long)item.Value.ParentID];

                //リストに登録
                dic.Add(vm.TrackID, vm);
            }
            // The dictionary is keyed by TrackID, which the gate builder matches against a tree's
            // TrackID.
            return dic;
        }

        #endregion

        #region SetVMParameter

        /// <summary>
        /// 作成後の結果に表示設定を適用する
        /// </summary>
        /// <param name="viewRegionList">リージョンの外形部分の情報</param>
        /// <param name="source">リージョンの結果</param>
        /// <param name="viewSetting">解析結果の表示情報</param>
        /// <param name="zIndex">z軸情報</param>
        /// <param name="timepoint">現在の時点</param>
        void SetRegionVMParameter(RegionsViewModel viewRegionList, RegionSourceViewModel source, AnalysisViewSetting viewSetting, int zIndex, int timepoint)
        {
            // Without a setting or a built list there is nothing to style, and the view models are
            // left as they are.
            if (viewSetting == null || viewRegionList == null)
            {
                return;
            }

            //リージョン表示と追跡ライン表示は別管理なので別々にセットする
            //表示対象を取得する
            var regionViewTarget = this.GetTargetList(viewSetting, source).SelectedTarget;
            // The settings are turned into string-keyed dictionaries once per call, so the
            // per-item lookups below are key tests rather than list scans.
            var regionSettingDic = regionViewTarget.RegionViewSettingList.ToDictionary();
            var gateSettingDic = regionViewTarget.GateViewSettingList.ToDictionary();
            // Region outlines and tracking lines live in separate lists of the same
            // RegionsViewModel and are styled by separate methods from the same two dictionaries.
            SetRegionVMParameter(viewRegionList, zIndex, regionViewTarget, regionSettingDic, gateSettingDic, source.IsFor3D);
            SetTrackLineVMParameter(viewRegionList, viewSetting, zIndex, timepoint, regionViewTarget, regionSettingDic, gateSettingDic);
        }

        private static RegionViewSetting GetRegionViewSetting(RegionViewModel viewModel, Dictionary<string, RegionViewSetting> regionSettingDic, RegionViewTarget regionViewTarget)
        {
            // Lookup order is: first the target name joined directly to the view model name; then,
            // for a linked region, any key containing the link name (or the plain name otherwise);
            // and finally the first setting in the dictionary.
            var name = viewModel.Name;
            if (regionSettingDic.Keys.Contains(regionViewTarget.Name + name))
            {
                return regionSettingDic[regionViewTarget.Name + name];
            }
            if (viewModel.LinkNodeInfo != null)
            {
                name = viewModel.LinkNodeInfo.LinkName;
            }
            // The contained name must match at most one key, because SingleOrDefault throws on
            // several matches; no match falls through to the fallback below.
            var settingName = regionSettingDic.Keys.SingleOrDefault(x => x.Contains(name));
            if (settingName == null)
            {
                // An empty dictionary makes First throw, so a target needs at least one region
                // setting.
                return regionSettingDic.Values.First();
            }
            return regionSettingDic[settingName];
        }

        /// <summary>
        /// 表示設定とリージョン結果の情報を元に表示情報を更新
        /// </summary>
        /// <param name="viewRegionList">リージョンの外形部分の情報</param>
        /// <param name="zIndex">z軸情報</param>
        /// <param name="regionViewTarget">表示対象に関する表示情報</param>
        /// <param name="regionSettingDic">リージョンの表示情報の辞書</param>
        /// <param name="gateSettingDic">ゲートの表示情報の辞書</param>
        void SetRegionVMParameter(RegionsViewModel viewRegionList, int zIndex, RegionViewTarget regionViewTarget, Dictionary<string, RegionViewSetting> regionSettingDic, Dictionary<string, GateViewSetting> gateSettingDic, bool isFor3D)
        {
            // Visibility rules by mode: analysis result and track modes show a region when its own
            // setting is visible, while gate mode also requires its gate setting to be visible.
            var idColorTable = AnalysisViewSetting.RegionMultiColorTemplate;
            var getRrushFunc = GetRegionBrushFuncDic[regionViewTarget.ViewMode];
            var getVisibilityFunc = GetRegionVisibilityFuncDic[regionViewTarget.ViewMode];
            //リストに入っている全てのviewModelに対して表示情報を設定していく
            foreach (var viewModel in viewRegionList)
            {
                //リージョンの表示情報を取得
                RegionViewSetting regionSettings = GetRegionViewSetting(viewModel, regionSettingDic, regionViewTarget);

                //Gateの表示情報を取得
                GateViewSetting gateSetting = gateSettingDic.ContainsKey(viewModel.GateName) ? gateSettingDic[viewModel.GateName] : dummyGateSetting;

                //表示情報を設定
                viewModel.IsFill = regionSettings.IsFill;
                viewModel.Opacity = regionSettings.Opacity;
                viewModel.StrokeThickness = regionSettings.StrokeThickness;
                // Priority comes from the gate setting. A region without a gate entry takes the
                // shared dummy gate setting, which is visible, light grey and priority 1.
                viewModel.Priority = gateSetting.Priority;
                viewModel.VisibilityBase = getVisibilityFunc(regionSettings.IsVisible, gateSetting.IsVisible);
                // Track mode colours by the region's ID, so all regions sharing an ID get the same
                // table colour; gate mode takes the gate brush and ignores the object brush.
                viewModel.OutlineBrush = getRrushFunc(viewModel.ID, idColorTable, regionSettings.Brush, gateSetting.Brush);
                viewModel.ZIndex = zIndex;
            }
        }

        /// <summary>
        /// 表示設定とリージョン結果の情報を元に表示情報を更新
        /// </summary>
        /// <param name="viewRegionList">リージョンの外形部分の情報</param>
        /// <param name="viewSetting">解析結果の表示情報</param>
        /// <param name="zIndex">z軸情報</param>
        /// <param name="timepoint">現在の時点</param>
        /// <param name="regionViewTarget">表示対象に関する表示情報</param>
        /// <param name="regionSettingDic">リージョンの表示情報の辞書</param>
        /// <param name="gateSettingDic">ゲートの表示情報の辞書</param>
        static void SetTrackLineVMParameter(
            RegionsViewModel viewRegionList, AnalysisViewSetting viewSetting, int zIndex, int timepoint, RegionViewTarget regionViewTarget,
            Dictionary<string, RegionViewSetting> regionSettingDic, Dictionary<string, GateViewSetting> gateSettingDic)
        {
            var idColorTable = AnalysisViewSetting.RegionMultiColorTemplate;
            var getRrushFunc = GetRegionBrushFuncDic[regionViewTarget.ViewMode];
            var getVisibilityFunc = GetRegionVisibilityFuncDic[regionViewTarget.ViewMode];

            // Tracking lines show the last NumberOfTimepointShowTrackLine time points. Timepoint
            // 10 with a count of 3 starts at 7, while timepoint 2 with a count of 3 starts at 1.
            var timePointStart = timepoint > viewSetting.CommonSetting.NumberOfTimepointShowTrackLine ? timepoint - viewSetting.CommonSetting.NumberOfTimepointShowTrackLine : 1;
            var isChangeColorWithZIndex = viewSetting.CommonSetting.ChangeTheColorOfTrackLineByZ;
            var pointRadius = viewSetting.CommonSetting.TrackingPointRadius;

            // Per-call cache of the default line style for each target tree, so the dummy is
            // cloned once per tree.
            var settingsDic = new Dictionary<string, RegionViewSetting>();
            // Holds visible lines without a gate setting; in gate mode these are hidden later
            // unless the ancestor search marks them.
            var hideList = new List<TrackLineViewModel>();
            // Track IDs that are ancestors of a visible gated line.
            var dispIDSet = new HashSet<long>();

            //まずはそれぞれの線だけを解決する
            foreach (var vm in viewRegionList.TrackLineList)
            {
                //追跡情報→リンク情報の順で設定を適用

                //デフォルトの追跡情報
                if (!settingsDic.ContainsKey(vm.TrackingObjects.TargetTree))
                {
                    // Cloned so that copying the tree's own TrackLine values into it does not
                    // change the shared static dummy used by later calls.
                    var setting = dummyTrackLineSetting.Clone() as RegionViewSetting;
                    // The default style key is the target tree name followed by "TrackLine";
                    // without that key, the line stays orange and visible.
                    var key = vm.TrackingObjects.TargetTree + "TrackLine";
                    if (regionSettingDic.ContainsKey(key))
                    {
                        setting.Opacity = regionSettingDic[key].Opacity;
                        setting.StrokeThickness = regionSettingDic[key].StrokeThickness;
                        setting.Color = regionSettingDic[key].Color;
                        setting.IsVisible = regionSettingDic[key].IsVisible;
                    }
                    settingsDic.Add(vm.TrackingObjects.TargetTree, setting);
                }
                var regionSetting = settingsDic[vm.TrackingObjects.TargetTree];

                //リンクに対応した追跡情報
                if (vm.LinkTreesSource != null)
                {
                    //リンク毎の設定ファイルからデータ取得
                    var fileSetKey = vm.LinkTreesSource.TreeInfo.Name + "TrackLine";
                    // A line bound to a link tree uses the link tree set's own TrackLine setting
                    // when present, replacing the default style as a whole rather than field by
                    // field.
                    if (regionSettingDic.ContainsKey(fileSetKey))
                    {
                        regionSetting = regionSettingDic[fileSetKey];
                    }
                }
                // A missing gate returns the same dummy instance every time, which is what the
                // reference comparison further down relies on.
                var gateSetting = gateSettingDic.ContainsKey(vm.GateName) ? gateSettingDic[vm.GateName] : dummyGateSetting;

                //表示情報を設定
                vm.Opacity = regionSetting.Opacity;
                vm.StrokeThickness = regionSetting.StrokeThickness;
                vm.Priority = gateSetting.Priority;
                vm.IsChangeColorWithZIndex = isChangeColorWithZIndex;
                vm.PointRadius = pointRadius;
                vm.VisibilityBase = getVisibilityFunc(regionSetting.IsVisible, gateSetting.IsVisible);
                vm.OutlineBrush = getRrushFunc(vm.TrackID, idColorTable, regionSetting.Brush, gateSetting.Brush);
                // The range runs from the start computed above to the current time point, for
                // example (7, 10).
                vm.TimePointRange = new Tuple<int, int>(timePointStart, timepoint);
                vm.ZIndex = zIndex;
                vm.Timepoint = timepoint;
                if (vm.VisibilityBase == Visibility.Visible)
                {
                    // In gate mode, an ungated line only stays visible if a gated line descends
                    // from it; gated lines record all their ancestors here for that check.
                    if (gateSetting == dummyGateSetting) hideList.Add(vm);
                    else
                    {
                        TrackingObject trackingObject = vm.TrackingObject;
                        // Walks up through ParentID to the root; each parent ID must be a key of
                        // TrackingObjectDic.
                        while (trackingObject.ParentID != null)
                        {
                            dispIDSet.Add((long)trackingObject.ParentID);
                            trackingObject = vm.TrackingObjects.TrackingObjectDic[(long)trackingObject.ParentID];
                        }
                    }
                }
            }

            // In the other modes, ungated lines keep the visibility computed above.
            if (regionViewTarget.ViewMode == RegionViewModeType.GateViewMode)
            {
                foreach (var trackLine in hideList)
                {
                    // An ungated line is shown only when it is the ancestor of a visible gated
                    // line, so gated tracks keep their lineage on screen.
                    trackLine.VisibilityBase = dispIDSet.Contains(trackLine.TrackID) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        #endregion SetVMParameter


        #region プロパティ

        /// <summary>
        /// 各ビューのリージョンソース
        /// </summary>
        public RegionSourceViewModel Source
        {
            get
            {
                return source;
            }
            internal set
            {
                // The setter is internal; UpdateRegionSource assigns it before rebuilding.
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 表示リージョン
        /// </summary>
        public RegionsViewModel Regions
        {
            get
            {
                return regions;
            }
            set
            {
                // Assigning the same instance does nothing, which is the case when
                // UpdateRegionView_Main reuses the current Regions. A different value disposes the
                // old collection before taking its place.
                if (this.regions != value)
                {
                    if (this.regions != null)
                    {
                        this.regions.Dispose();
                    }
                    this.regions = value;
                    RaisePropertyChanged("Regions");
                    // Besides the property change, a RegionsViewModelChangedEventArgs message goes
                    // out through the MVVM Light messenger, carrying the new collection (which may
                    // be null) and this view model as sender.
                    MessengerInstance.Send(new RegionsViewModelChangedEventArgs() { Model = value, Sender = this });
                }
            }
        }

        /// <summary>
        /// 表示リージョンの横幅
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                // Set from the region data size in UpdateViewParameter.
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// 表示リージョンの縦幅
        /// </summary>
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// 画像元幅と表示リージョンの倍率
        /// </summary>
        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                RaisePropertyChanged("Scale");
            }
        }

        /// <summary>
        /// 画像元幅と表示リージョンの倍率
        /// </summary>
        public double WidthScale
        {
            get
            {
                return widthScale;
            }
            set
            {
                // Computed in UpdateViewParameter as image width divided by region width.
                widthScale = value;
                RaisePropertyChanged("WidthScale");
            }
        }

        /// <summary>
        /// 画像元高さと表示リージョンの倍率
        /// </summary>
        public double HeightScale
        {
            get
            {
                return heightScale;
            }
            set
            {
                heightScale = value;
                RaisePropertyChanged("HeightScale");
            }
        }

        /// <summary>
        /// IDを表示するか
        /// </summary>
        public bool ShowObjectID
        {
            get
            {
                return showObjectID;
            }
            set
            {
                // Set from CommonSetting.ShowText on every UpdateCommonSettingOnly call.
                showObjectID = value;
                RaisePropertyChanged("ShowObjectID");
            }
        }


        /// <summary>
        /// ハイライトされたIDを表示するか
        /// </summary>
        public bool ShowHighlightObjectID
        {
            get
            {
                return showHighlightObjectID;
            }
            set
            {
                // Follows the same ShowText flag as ShowObjectID.
                showHighlightObjectID = value;
                RaisePropertyChanged("ShowHighlightObjectID");
            }
        }
        /// <summary>
        /// ID表示の最大個数
        /// </summary>
        public int MaxShowCount
        {
            get
            {
                return maxShowCount;
            }
            set
            {
                // Copied from CommonSetting.MaxShowTextCount.
                maxShowCount = value;
                RaisePropertyChanged("MaxShowCount");
            }
        }

        /// <summary>
        /// この Image3DViewer コントロールのViewerとして動作しているか
        /// </summary>
        public bool IsImage3DActive
        {
            get
            {
                return isImage3DActive;
            }
            set
            {
                // Changing this after construction changes which target list later calls read,
                // which also affects the rebuild check in UpdateRegionView.
                isImage3DActive = value;
                RaisePropertyChanged("IsImage3DActive");
            }
        }

        /// <summary>
        /// リージョンの色
        /// </summary>
        public Color RegionBackgroundColor
        {
            get
            {
                return this.regionBackgroundColor;
            }
            set
            {
                this.regionBackgroundColor = value;
                this.RaisePropertyChanged("RegionBackgroundColor");
            }
        }


        #endregion プロパティ

        #region Methods

        /// <summary>
        /// 共通設定のみを更新する
        /// </summary>
        /// <param name="viewSetting">viewSetting</param>
        /// <returns>更新を行った場合</returns>
        public bool UpdateCommonSettingOnly(AnalysisViewSetting viewSetting)
        {
            // Returns false for a null setting without touching anything.
            if (viewSetting == null)
            {
                return false;
            }
            // These three values are applied unconditionally and are not counted in the returned
            // flag, which only reports changes to tracking lines.
            this.MaxShowCount = viewSetting.CommonSetting.MaxShowTextCount;
            this.ShowObjectID = viewSetting.CommonSetting.ShowText;
            this.ShowHighlightObjectID = viewSetting.CommonSetting.ShowText;
            bool hasChanged = false;
            //共通設定で書き換わる箇所
            //Regionsのnull安全は数段先の処理まで大丈夫であるが、他のタイミングで処理に応答なしでもなく、処理終わりでのnullに安心できない
            if (this.regions != null)
            {
                foreach (var track in this.regions.TrackLineList)
                {
                    // Each line's own time point is reused, so the start is recomputed against the
                    // time point the line was styled with, not a new one.
                    int curTimepoint = track.Timepoint;       // 更新する可能性のある変数を事前に確保しておく
                    // Evaluated before the assignment below; otherwise the radius would always
                    // look unchanged.
                    hasChanged = hasChanged || track.PointRadius != viewSetting.CommonSetting.TrackingPointRadius;        // 更新前に変化できたかを判定する
                    track.PointRadius = viewSetting.CommonSetting.TrackingPointRadius;
                    // Uses the same window rule as SetTrackLineVMParameter: a line at time point 5
                    // with a count of 2 starts at 3.
                    var timepointStart = curTimepoint > viewSetting.CommonSetting.NumberOfTimepointShowTrackLine ? curTimepoint - viewSetting.CommonSetting.NumberOfTimepointShowTrackLine : 1;
                    // Only the start and the colour-by-Z flag are compared; the end of the range
                    // stays the line's own time point.
                    if (track.TimePointRange.Item1 != timepointStart || track.IsChangeColorWithZIndex != viewSetting.CommonSetting.ChangeTheColorOfTrackLineByZ)
                    {
                        track.TimePointRange = new Tuple<int, int>(timepointStart, curTimepoint);
                        track.IsChangeColorWithZIndex = viewSetting.CommonSetting.ChangeTheColorOfTrackLineByZ;
                        hasChanged = true;
                    }
                }

            }
            return hasChanged;


        }

        /// <summary>
        /// リージョン結果を置き換えて表示を更新する
        /// </summary>
        /// <param name="regionSource"></param>
        /// <param name="viewSetting"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeigth"></param>
        /// <param name="zIndex"></param>
        /// <param name="timepoint"></param>
        public void UpdateRegionSource(RegionSourceViewModel regionSource, AnalysisViewSetting viewSetting, int imageWidth, int imageHeigth, int zIndex, int timepoint)
        {
            // Source is set first because the rebuild below reads the source field. The rebuild is
            // forced, since new data cannot reuse the old view models.
            Source = regionSource;
            UpdateRegionView_Main(viewSetting, imageWidth, imageHeigth, zIndex, timepoint, true);
        }

        public void UpdateRegionView(AnalysisViewSetting viewSetting, int imageWidth, int imageHeigth, int zIndex, int timepoint)
        {
            // A rebuild is skipped only when both the new and the last applied setting exist and
            // name the same selected target with the same view mode. Switching from track mode to
            // gate mode on one target rebuilds, while a colour change alone restyles in place.
            var forceLoadRegions = true;
            // 全く異なるソースに切り替わるとき、もしくは設定Kt辞書あるいはソースの更新が挟まった場合にフルロードを行う
            if (viewSetting != null && tempViewSetting != null && GetTargetList(viewSetting, source).SelectedTargetName == GetTargetList(tempViewSetting, source).SelectedTargetName
                && GetTargetList(viewSetting, source).SelectedTarget.ViewMode == GetTargetList(tempViewSetting, source).SelectedTarget.ViewMode)
            {
                forceLoadRegions = false;
            }

            UpdateRegionView_Main(viewSetting, imageWidth, imageHeigth, zIndex, timepoint, forceLoadRegions);
        }

        private void UpdateRegionView_Main(AnalysisViewSetting viewSetting, int imageWidth, int imageHeigth, int zIndex, int timepoint, bool doCreateRegionsVM)
        {
            //ビューモデルへの変換とパラメータのセット
            if (viewSetting == null)
            {
                //クリアして終了
                tempViewSetting = null;
                // A null setting clears the remembered setting, which forces the next
                // UpdateRegionView to rebuild, and leaves Regions unchanged.
                return;
            }

            // 共通設定パラメータのみの書き換えが必要な場合の対応(#3356)
            UpdateCommonSettingOnly(viewSetting);

            // Common values have just been applied to the current Regions, which may still be
            // replaced below.
            RegionsViewModel vVm;
            if (doCreateRegionsVM)
            {
                // Rebuilding creates new view models that are already styled; the result is null
                // when the source has no regions.
                vVm = this.CreateRegionViewModelList(viewSetting, source, zIndex, timepoint);
            }
            else
            {
                // Reusing the current collection restyles its items in place. Because vVm is then
                // the same instance, the final Regions assignment neither disposes it nor sends
                // the change message; if Regions is null, the layer simply stays empty.
                vVm = this.Regions;
                //表示のパラメータを設定する
                this.SetRegionVMParameter(vVm, this.Source, viewSetting, zIndex, timepoint);
            }

            if (vVm != null)
            {
                // The first region set in the dictionary sets the size and scale of the whole
                // layer.
                var regionItems = source.YRegionsDic.Values.First();
                UpdateViewParameter(regionItems, imageWidth, imageHeigth);
            }

            //現在の表示設定を保持しておく
            tempViewSetting = viewSetting.Clone() as AnalysisViewSetting;

            //レイヤ情報の作成
            Regions = vVm;
        }

        /// <summary>
        /// 表示のパラメータを設定する
        /// </summary>
        /// <param name="regions"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeigth"></param>
        void UpdateViewParameter(YRegions regions, int imageWidth, int imageHeigth)
        {
            //エリアの設定
            Width = regions.Width;
            Height = regions.Height;

            //画像に合わせて倍率調整
            WidthScale = (double)imageWidth / regions.Width;
            // Image size is divided by region size: a 1024 by 768 image over 512 by 384 regions
            // gives 2.0 for both. A region size of zero gives infinity from the double division.
            HeightScale = (double)imageHeigth / regions.Height;
        }


        /// <summary>
        /// Zレイヤ情報の更新
        /// </summary>
        public void UpdateZIndex(int zIndex)
        {
            // Only the z order of existing items changes; no other styling is reapplied.
            if (Regions == null)
            {
                return;
            }

            foreach (var item in Regions)
            {
                item.ZIndex = zIndex;
            }

            foreach (var item in Regions.TrackLineList)
            {
                item.ZIndex = zIndex;
            }
        }

        /// <summary>
        /// 指定したジャンプ対象のオブジェクトをハイライトする
        /// </summary>
        /// <param name="jumpInfo">ハイライトの情報</param>
        public void UpdateJumpHighlight(JumpInfoItem jumpInfo)
        {
            // The remembered setting is required, because the highlight step reads its target list
            // to decide whether links are selected.
            if (jumpInfo == null || tempViewSetting == null)
            {
                return;
            }

            // Without a node name, whole tree entries are matched; with one, individual objects of
            // that node are matched.
            if(jumpInfo.NodeName == null)
            {
                this.HighlightLinkTree(jumpInfo.TreeName, jumpInfo.ObjectIDs);
            }
            else
            {
                this.HighlightLinkObject(jumpInfo.TreeName, jumpInfo.NodeName, jumpInfo.ObjectIDs);
            }
            
            // The view is refreshed after the flags change so the drawing picks them up.
            this.UpdateRegionView();
        }

        /// <summary>
        /// ツリーを指定して指定したオブジェクトをハイライトする
        /// </summary>
        /// <param name="treeName">ツリー名</param>
        /// <param name="indices">ハイライトの情報</param>
        private void HighlightLinkTree(string treeName, HashSet<long> indices)
        {
            // A region matches when it belongs to the named tree set, sits on a one-to-one node,
            // and its tree's FeatureDataID is among the given IDs; other relationship types never
            // match here.
            Func<RegionViewModel, bool> containFunc = region =>
            {
                bool ret = false;
                //Trackingモードだが、管理が煩雑なので例外として暫定対応
                if (region.LinkTreesSource != null && region.LinkTreesSource.TreeInfo.Name == treeName
                    && region.LinkNode.Relationship == RelationshipType.OneToOne)
                {
                    ret = indices.Contains(region.LinkTreeSource.FeatureDataID);
                }

                return ret;
            };
            this.HighlightLinkObject_Base(indices, containFunc);
        }

        /// <summary>
        /// 指定したノードのオブジェクトをハイライトする
        /// </summary>
        /// <param name="treeName">ツリー名</param>
        /// <param name="nodeObject">オブジェクトを持つノード名</param>
        /// <param name="indices">ハイライトの情報</param>
        private void HighlightLinkObject(string treeName, string nodeObject, HashSet<long> indices)
        {
            Func<RegionViewModel, bool> containFunc = region =>
            {
                bool ret = false;
                // Matches regions of the named tree set whose region set is the given node object.
                if (region.LinkTreesSource != null && region.LinkTreesSource.TreeInfo.Name == treeName
                    && region.ParentSource.ObjectName == nodeObject)
                {
                    // The node's feature data IDs are read at the region's position in
                    // ObjectIndices; for example, LinkNodeIndex 2 reads FeatureDataIndices[2].
                    long id = region.LinkNode.FeatureDataIndices[region.LinkNodeIndex];
                    ret = indices.Contains(id);
                }

                return ret;
            };
            this.HighlightLinkObject_Base(indices, containFunc);
        }

        /// <summary>
        /// 指定した条件でノードのオブジェクトをハイライトする
        /// </summary>
        /// <param name="indices">ハイライトの情報</param>
        /// <param name="func">ハイライトと判定する条件を含んだ関数</param>
        private void HighlightLinkObject_Base(HashSet<long> indices, Func<RegionViewModel, bool> func)
        {
            if (this.Regions == null)
            {
                return;
            }

            // Uses RegionViewTargetList of the remembered setting. When its selected target is
            // "Objects", no region matches and every region is set to false.
            bool isSelectedTargetLink = this.tempViewSetting.RegionViewTargetList.SelectedTargetName != "Objects";

            // Link情報のハイライト
            // ハイライトされたLink情報を記録するセットの作成
            var hitRegionIDs = new HashSet<long>();
            foreach (RegionViewModel region in this.Regions)
            {
                // False, unlike null, marks a region that was evaluated and did not match;
                // ResetHighlight treats it as a state to clear.
                region.IsHightlight = isSelectedTargetLink ? func(region) : false;

                if (region.LinkTreeSource != null && region.IsHightlight != null && (bool)region.IsHightlight)
                {
                    // The unique IDs of trees holding at least one highlighted region decide which
                    // tracking lines light up below.
                    hitRegionIDs.Add(region.LinkTreeSource.UniqueID);
                }
            }

            // 追跡線のハイライト
            if (this.regions.TrackLineList != null)
            {
                // ハイライトすべきParentIDを記録するセットの作成
                var hitTrackLineIDs = new HashSet<long>();
                // ToList, ToDicの使用は性能に重要な処理で値しないと考え、辞書検索のために使用
                var trackDic = new Dictionary<long, TrackLineViewModel>();
                foreach (TrackLineViewModel track in this.regions.TrackLineList)
                {
                    // それ自身がハイライトかどうか
                    track.IsHightlight = (track.LinkTreeSource != null) ? hitRegionIDs.Contains(track.LinkTreeSource.UniqueID) : false;

                    // それ自身がハイライトされていた場合、すべての親がハイライトすべきリストにIDを格納する
                    if ((bool)track.IsHightlight) {
                        // A highlighted line collects every ancestor ID up to the root, and each
                        // ancestor must be present in TrackingObjectDic.
                        if (track.TrackingObject.ParentID != null) {
                            var parentID = track.TrackingObject.ParentID;
                            while (parentID != null) {
                                hitTrackLineIDs.Add((long)parentID);
                                parentID = track.TrackingObjects.TrackingObjectDic[(long)parentID].ParentID;
                            }
                        }
                    }

                    // Only lines with a positive TrackID and at least one child are indexed as
                    // possible ancestors; for a repeated ID, the first line wins.
                    if (track.TrackID > 0 && track.TrackingObject.Children.Count > 0)
                    {
                        if (!trackDic.ContainsKey(track.TrackID))
                        {
                            trackDic.Add(track.TrackID, track);
                        }
                    }
                }

                // ハイライトすべきTrackLineは親関係のあるものすべてそうさせる
                foreach(long id in hitTrackLineIDs) {
                    // Ancestors marked here are highlighted even if their own tree had no hit,
                    // overwriting the false set earlier in the same pass.
                    if (trackDic.ContainsKey(id)) {
                        trackDic[id].IsHightlight = true;
                    }
                }
            }
        }

        /// <summary>
        /// ハイライトをリセットする
        /// </summary>
        public void ResetHighlight()
        {
            if (this.Regions == null)
            {
                return;
            }

            // Records whether any item carried true or false, so the view is only refreshed when a
            // highlight state actually existed.
            bool isChanged = false;
            foreach (RegionViewModel region in this.Regions)
            {
                //最終変更前にセットされていたか確認してる結果から、ハイライト以外バインド切れになることもあるため
                isChanged = isChanged || region.IsHightlight != null;
                // Null is the neutral state, distinct from the false that a highlight pass writes.
                region.IsHightlight = null;
            }

            if (this.regions.TrackLineList != null)
            {
                foreach (TrackLineViewModel track in this.regions.TrackLineList)
                {
                    isChanged = isChanged || track.IsHightlight != null;
                    track.IsHightlight = null;
                }
            }

            if(isChanged)
            {
                this.UpdateRegionView();
            }
        }

        /// <summary>
        /// ハイライトされた領域の矩形情報を取得する
        /// </summary>
        /// <returns>ハイライトされた領域の矩形情報</returns>
        public Rect GetRectOfHighlightedRegion()
        {
            // Where is deferred, so both Count and the loop below run the filter over Regions.
            var regions = this.Regions != null ? this.Regions.Where(r => r.IsHightlight != null && (bool)r.IsHightlight) : null;
            if(regions == null || regions.Count() == 0)
            {
                return Rect.Empty;
            }
            // Starts from extreme values so the first region sets all four bounds.
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            foreach (var r in regions)
            {
                var rectMinX = r.CanvasLeft;
                if (rectMinX < minX)
                {
                    minX = rectMinX;
                }

                var rectMinY = r.CanvasTop;
                if (rectMinY < minY)
                {
                    minY = rectMinY;
                }

                var rectMaxX = r.CanvasLeft + r.Width;
                if (rectMaxX > maxX)
                {
                    maxX = rectMaxX;
                }

                var rectMaxY = r.CanvasTop + r.Height;
                if (rectMaxY > maxY)
                {
                    maxY = rectMaxY;
                }
            }
            // Returns the bounding box of all highlighted regions in canvas units. Regions at
            // (10,20) sized 5 by 5 and at (30,10) sized 10 by 10 give a rect at (10,10) sized 30
            // by 15.
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
        #endregion Methods

        public void Reset()
        {
            // Clearing Regions through the property disposes the current collection and sends the
            // change message with null.
            Regions = null;
            if (source != null)
            {
                // The source is reset and dropped, so a later rebuild finds no source and yields
                // no regions until UpdateRegionSource supplies one.
                source.Reset();
                source = null;
            }
        }

        public void UpdateRegionView()
        {
            // Without a collection there is nothing to refresh; the highlight and reset methods
            // call this after changing flags.
            if (Regions != null)
            {
                ViewModelBase.ExecInSTAThread(new Action(this.Regions.UpdateRegionView));
                //Dispatcherは非管理のスレッドとか言っていて、ViewModelから使っていると止まることがあるので

            }
        }


        #region IDisposable メンバ

        /// <summary>
        /// 遅延ロードを重ね掛けすると、ハンドラーが増えてシビアに動作しないので、画像切り替わり時にリロードできるように
        /// </summary>
        public void Dispose()
        {
            // Disposing does the same as Reset: the current Regions are disposed, and the source
            // is reset and released.
            Reset();
        }

        #endregion
    }
}
