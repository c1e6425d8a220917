/*
 * Builds and updates the view models that draw segmented regions and tracking lines over an image,
 * and sets their highlight state. The static builders turn a RegionSourceViewModel into a
 * RegionsViewModel. The selected target in AnalysisViewSetting decides whether plain object
 * regions, link-tree regions with their track lines, or gate copies of both are produced, and
 * SetRegionVMParameter then styles every item from settings looked up by name. Each instance holds
 * the current source, the built Regions and a cloned copy of the last applied setting, and
 * UpdateRegionView compares against that copy to choose between rebuilding and only restyling.
 * Highlighting needs that stored copy, so it does nothing until a view update has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using RelationshipType = Welbetor.LS.PFAnalysis.Region.RelationshipType;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Property changes go through RaisePropertyChanged from ViewModelBase so bound views refresh.
    /// Dispose only calls Reset, which disposes the current Regions and resets the source.
    /// </summary>
    public class RegionControlViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Clone of the setting used by the last successful view update. While it is null,
        /// UpdateRegionView always rebuilds and UpdateJumpHighlight returns at once.
        /// </summary>
        private AnalysisViewSetting tempViewSetting;
        private RegionSourceViewModel source;
        private RegionsViewModel regions;
        /// <summary>
        /// Width and height of the region grid, taken from the first YRegions of the source in
        /// UpdateViewParameter.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Ratio of image size to region grid size on each axis, used to scale region coordinates
        /// onto the image.
        /// </summary>
        private double widthScale;
        private double heightScale;
        private bool showHighlightObjectID;

        #region Create RegionView List

        /// <summary>
        /// Chooses an outline brush per view mode from (id, colour table, object brush, gate
        /// brush). ID mode cycles the table by id modulo its count: with 10 colours, id 23 takes
        /// entry 3. Any id of -1 or less gets lostTrackIDBrush. The lambda reads that static field
        /// when it is called, so the field being declared further down makes no difference.
        /// </summary>
        private static Dictionary<RegionViewModeType, Func<long, List<Brush>, Brush, Brush, Brush>> GetRegionBrushFuncDic =
            new Dictionary<RegionViewModeType, Func<long, List<Brush>, Brush, Brush, Brush>>()
            {
                { RegionViewModeType.Object, (id, idColorTable, objectBrush, gateBrush) => objectBrush },
                { RegionViewModeType.ID, (id, idColorTable, objectBrush, gateBrush) => id <= -1 ? lostTrackIDBrush : idColorTable[(int)(id % idColorTable.Count)] },
                { RegionViewModeType.Gate, (id, idColorTable, objectBrush, gateBrush) => gateBrush },
            };

        /// <summary>
        /// Object and ID modes show an item only when its region setting is visible. Gate mode also
        /// needs the gate setting to be visible; the non-short-circuit &amp; gives the same result
        /// as &amp;&amp; here.
        /// </summary>
        private static Dictionary<RegionViewModeType, Func<bool, bool, Visibility>> GetRegionVisibilityFuncDic =
            new Dictionary<RegionViewModeType, Func<bool, bool, Visibility>>()
            {
                { RegionViewModeType.Object, (regionVisibility, gateVisibility) => regionVisibility ? Visibility.Visible : Visibility.Collapsed },
                { RegionViewModeType.ID, (regionVisibility, gateVisibility) => regionVisibility ? Visibility.Visible : Visibility.Collapsed },
                { RegionViewModeType.Gate, (regionVisibility, gateVisibility) => regionVisibility & gateVisibility ? Visibility.Visible : Visibility.Collapsed },
            };

        /// <summary>
        /// Builds styled region view models for a plain list of YRegions using the target named
        /// "Objects", without the link or gate handling. Returns null for a null or empty list, and
        /// an empty RegionsViewModel when no setting is supplied. Unlike the other overload,
        /// styling is done inline here rather than through SetRegionVMParameter.
        /// </summary>
        public static RegionsViewModel CreateRegionViewModelList(AnalysisViewSetting analysisViewSetting, List<YRegions> regionsArray, int targetZIndex)
        {
            if (regionsArray == null || regionsArray.Count == 0) return null;

            var viewRegionList = new RegionsViewModel();
            if (analysisViewSetting != null)
            {
                // Single throws unless exactly one target is named "Objects".
                var targetSetting = analysisViewSetting.RegionViewTargetList.Single(item => item.Name == "Objects");
                var settingLis = targetSetting.RegionViewSettingList;
                var _______ = targetSetting.GateViewSettingList; //this is not use now
                var brushTable = AnalysisViewSetting.RegionMultiColorTemplate;
                var getBrushFunc = GetRegionBrushFuncDic[targetSetting.ViewMode];
                foreach (YRegions regions in regionsArray)
                {
                    // Picks the setting whose name matches the object name of this YRegions.
                    // SingleOrDefault throws if two settings share that name.
                    var setting = settingLis.Where(item => item.Name == regions.ObjectName).SingleOrDefault();
                    // When no setting matches, the first setting in the list serves as the
                    // fallback style.
                    if (setting == null && settingLis.Count > 0) setting = settingLis.First();

                    foreach (YRegion region in regions)
                    {
                        var regionVM = new RegionViewModel();
                        regionVM.IsFill = setting.IsFill;
                        regionVM.Opacity = setting.Opacity;
                        regionVM.StrokeThickness = setting.StrokeThickness;
                        regionVM.VisibilityBase = setting.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        // No gate brush is passed, so in Gate view mode the outline brush comes
                        // out null.
                        regionVM.OutlineBrush = getBrushFunc.Invoke(region.ObjectID, brushTable, setting.Brush, null);
                        regionVM.ZIndex = targetZIndex;
                        // ParentSource and SourceObject let later code, such as the highlight
                        // predicates, reach the YRegions group and the single region behind this
                        // view model.
                        regionVM.ParentSource = regions;
                        regionVM.SourceObject = region;
                        viewRegionList.Add(regionVM);
                    };
                }
            }

            return viewRegionList;
        }

        /// <summary>
        /// Builds the item structure first and styles it second. Because the two steps are
        /// separate, UpdateRegionView_Main can skip the first step and restyle an existing list
        /// when only appearance settings changed. Returns null when the source or its region
        /// dictionary is missing or empty.
        /// </summary>
        public static RegionsViewModel CreateRegionViewModelList(AnalysisViewSetting viewSetting, RegionSourceViewModel source, int zIndex, int timepoint)
        {
            if (source == null || source.YRegionsDic == null || source.YRegionsDic.Count == 0) return null;

            var viewRegionList = CreateRegionViewModelList_Main(viewSetting, source);
            SetRegionVMParameter(viewRegionList, viewSetting, zIndex, timepoint);
            return viewRegionList;
        }

        /// <summary>
        /// Sends the selected target to one of three builders. A non-link target gives plain object
        /// regions. A link target gives tree regions with track lines, plus gate copies when its
        /// view mode is Gate. A null setting yields an empty list, not null.
        /// </summary>
        private static RegionsViewModel CreateRegionViewModelList_Main(AnalysisViewSetting viewSetting, RegionSourceViewModel source)
        {
            if (viewSetting == null) return new RegionsViewModel();

            var viewRegionTarget = viewSetting.RegionViewTargetList.SelectedTarget;

            //Show Region
            if (viewRegionTarget.IsLink == false)
            {
                return CreateRegionViewModelList_Objects(viewRegionTarget, source);
            }

            // The "Objects" target is passed on only so link and gate regions can take their
            // WriteIndex from the position of their object's setting in its list.
            var viewRegionObject = viewSetting.RegionViewTargetList.FirstOrDefault(item => item.Name == "Objects"); //this is setting for show region. not need for show the Link tree.

            //Show Link
            if (viewRegionTarget.ViewMode != RegionViewModeType.Gate)
            {
                return CreateRegionViewModelList_Link(viewRegionTarget, viewRegionObject, viewSetting.CommonSetting, source);
            }

            //Gate
            return CreateRegionViewModelList_Gate(viewRegionTarget, viewRegionObject, viewSetting.CommonSetting, source);
        }

        /// <summary>
        /// Each setting of the target names a YRegions key in the source, and every name must be
        /// present or the dictionary lookup throws. WriteIndex records the setting's position: with
        /// settings A then B, the regions of B get WriteIndex 1.
        /// </summary>
        private static RegionsViewModel CreateRegionViewModelList_Objects(RegionViewTarget targetViewSetting, RegionSourceViewModel source)
        {
            var viewRegionList = new RegionsViewModel();

            var settingLis = targetViewSetting.RegionViewSettingList;
            for (int index = 0; index < settingLis.Count; index++)
            {
                RegionViewSetting setting = settingLis[index];
                YRegions regions = source.YRegionsDic[setting.Name];
                foreach (YRegion region in regions)
                {
                    var regionVM = new RegionViewModel();
                    regionVM.ParentSource = regions;
                    regionVM.SourceObject = region;
                    regionVM.WriteIndex = index;
                    viewRegionList.Add(regionVM);
                };
            }

            return viewRegionList;
        }

        /// <summary>
        /// A target named "All Link" collects every LinkTrees in the source; any other name must be
        /// a key of LinkTreesDic. For each LinkTrees, the region view models of all its trees are
        /// flattened into the result and its track lines are appended to TrackLineList.
        /// </summary>
        private static RegionsViewModel CreateRegionViewModelList_Link(RegionViewTarget targetViewSetting, RegionViewTarget regionViewObject, RegionViewCommonSetting commonSetting, RegionSourceViewModel source)
        {
            var settingLis = targetViewSetting.RegionViewSettingList;
            var _______ = targetViewSetting.GateViewSettingList; //this is not use now

            var linkTreesList = (List<LinkTrees>)null;
            if (targetViewSetting.Name == "All Link")
            {
                linkTreesList = source.LinkTreesDic.Values.ToList();
            }
            else
            {
                linkTreesList = new List<LinkTrees>();
                linkTreesList.Add(source.LinkTreesDic[targetViewSetting.Name]);
            }

            var viewRegionList = new RegionsViewModel();
            foreach (LinkTrees linkTrees in linkTreesList)
            {
                var treeRegionVM_Dic = GetTreeRegionViewModelDic(regionViewObject, linkTrees, source);
                foreach(var pair in treeRegionVM_Dic)
                {    // KeyAdd is treeUID
                    viewRegionList.AddRange(pair.Value);
                }

                var trackLineVM_Dic = GetTrackLineViewModelDic(linkTrees, source);
                viewRegionList.TrackLineList.AddRange(trackLineVM_Dic.Values);
            }

            return viewRegionList;
        }

        /// <summary>
        /// Starts like the link builder, adding every tree region and track line once. Then, for
        /// each gate result of the tree, it adds one copy of each listed tree's regions and of that
        /// tree's track line with GateResult set. A tree named in two gate results therefore
        /// appears three times: once as the base item and once per gate. Styling then treats the
        /// base items and the gated copies as separate items.
        /// </summary>
        private static RegionsViewModel CreateRegionViewModelList_Gate(RegionViewTarget targetViewSetting, RegionViewTarget regionViewObject, RegionViewCommonSetting commonSetting, RegionSourceViewModel source)
        {
            var settingLis = targetViewSetting.RegionViewSettingList; //this is not use for gate mode
            var _______ = targetViewSetting.GateViewSettingList; //this is not use directary. we use DummyGateSetting instead

            // Same target-to-trees selection as the link builder: all LinkTrees for "All Link",
            // otherwise the one keyed by the target name.
            var linkTreesList = targetViewSetting.Name == "All Link" ? source.LinkTreesDic.Values.ToList() : new List<LinkTrees> { source.LinkTreesDic[targetViewSetting.Name] };
            var viewRegionList = new RegionsViewModel();

            var brushTable = AnalysisViewSetting.RegionMultiColorTemplate;
            foreach (LinkTrees linkTrees in linkTreesList)
            {
                var treeRegionVM_Dic = GetTreeRegionViewModelDic(regionViewObject, linkTrees, source);
                var trackLineVM_Dic = GetTrackLineViewModelDic(linkTrees, source);

                foreach (var pair in treeRegionVM_Dic)
                {
                    viewRegionList.AddRange(pair.Value);
                }

                viewRegionList.TrackLineList.AddRange(trackLineVM_Dic.Values);

                // The gate tree is looked up by the LinkTrees' tree name and must exist in
                // GateTreeDic.
                var gameTree = source.GateTreeDic[linkTrees.TreeInfo.Name];
                foreach (ObjectsInGate gateResult in gameTree.ObjectsInGateList)
                {
                    foreach (var pair in gateResult.Indices)
                    {
                        // Item1 is used as the key into treeRegionVM_Dic, which is keyed by
                        // LinkTree.UniqueID, so it must be a tree unique ID of this LinkTrees.
                        var variableObjIndex = pair.Item1;
                        var linkTreeIndex = pair.Item2;
                        var regionVM_Lis = treeRegionVM_Dic[variableObjIndex];
                        foreach (RegionViewModel oldRegionVM in regionVM_Lis)
                        {
                            // A new view model is built rather than the old one being marked, so
                            // the ungated item stays in the list next to each gated copy.
                            var newRegionVM = new RegionViewModel()
                            {
                                ParentSource = oldRegionVM.ParentSource,
                                SourceObject = oldRegionVM.SourceObject,
                                LinkTreesSource = oldRegionVM.LinkTreesSource,
                                LinkTreeSource = oldRegionVM.LinkTreeSource,
                                LinkNodeInfo = oldRegionVM.LinkNodeInfo,
                                LinkNode = oldRegionVM.LinkNode,
                                LinkNodeIndex = oldRegionVM.LinkNodeIndex,
                                WriteIndex = oldRegionVM.WriteIndex,
                                GateResult = gateResult,
                            };
                            viewRegionList.Add(newRegionVM);
                        }
                        // The tree's track ID is read from its first region. A tree with no
                        // regions therefore gets no gated track line.
                        if (regionVM_Lis.Count > 0)
                        {
                            var trackId = regionVM_Lis.First().LinkTreeSource.TrackID;
                            // Trees whose track has no line skip this step; for example,
                            // GetTrackLineViewModelDic returns nothing for a tree name without
                            // tracking objects.
                            if (trackLineVM_Dic.ContainsKey(trackId))
                            {
                                var lineViewModel = trackLineVM_Dic[trackId];
                                var newLineViewModel = new TrackLineViewModel()
                                {
                                    TrackingObject = lineViewModel.TrackingObject,
                                    TrackingObjects = lineViewModel.TrackingObjects,
                                    LinkTreesSource = lineViewModel.LinkTreesSource,
                                    LinkTreeSource = lineViewModel.LinkTreeSource,
                                    ParentViewModel = lineViewModel.ParentViewModel,
                                    GateResult = gateResult,
                                };

                                viewRegionList.TrackLineList.Add (newLineViewModel);
                            }
                        }
                    }
                }
            }

            return viewRegionList;
        }

        /// <summary>
        /// Returns region view models grouped by LinkTree.UniqueID. Every tree gets an entry up
        /// front, even with no objects, so the gate builder's lookup by ID finds an empty list
        /// instead of throwing. For each node description and each tree, one view model is made per
        /// object index in that tree's node. With 2 node descriptions, 3 trees and 2 objects per
        /// node, that is 12 view models in 3 lists.
        /// </summary>
        private static Dictionary<long, List<RegionViewModel>> GetTreeRegionViewModelDic(
                    RegionViewTarget regionViewObject, LinkTrees linkTrees, RegionSourceViewModel source)
        {
            var treeUIDDic = new Dictionary<long, List<RegionViewModel>>();
            foreach (LinkTree linkTree in linkTrees.TreeUIDDic.Values)
            {
                // Add throws if two trees share a UniqueID.
                treeUIDDic.Add(linkTree.UniqueID, new List<RegionViewModel>());
            }

            foreach (LinkNodeInfo nodeInfo in linkTrees.LinkNodeInfoOfInfoKey.Values)
            {
                YRegions regions = source.YRegionsDic[nodeInfo.SourceObject];
                var regionObjetSetting = regionViewObject.RegionViewSettingList.SingleOrDefault(item => item.Name == nodeInfo.SourceObject);
                // Regions whose source object has no setting under the "Objects" target fall back
                // to WriteIndex 0.
                var writeIndex = (regionObjetSetting == null) ? 0 : regionViewObject.RegionViewSettingList.IndexOf(regionObjetSetting);

                foreach (LinkTree linkTree in linkTrees.TreeUIDDic.Values)
                {
                    // NodePath picks the same node position in every tree of this LinkTrees.
                    INode linkNode = linkTree.GetNode(nodeInfo.NodePath);
                    // nodeIndex is the position inside ObjectIndices. It is stored as
                    // LinkNodeIndex so HighlightLinkObject can read FeatureDataIndices at the same
                    // position.
                    for (int nodeIndex = 0; nodeIndex < linkNode.ObjectIndices.Count; nodeIndex++)
                    {
                        var objectIndex = linkNode.ObjectIndices[nodeIndex];
                        var regionVM = new RegionViewModel()
                        {
                            ParentSource = regions,
                            SourceObject = regions[objectIndex],
                            LinkTreesSource = linkTrees,
                            LinkTreeSource = linkTree,
                            LinkNodeInfo = nodeInfo,
                            LinkNode = linkNode,
                            LinkNodeIndex = nodeIndex,
                            WriteIndex = writeIndex,
                        };
                        treeUIDDic[linkTree.UniqueID].Add(regionVM);
                    };
                }
            };

            return treeUIDDic;
        }


        /// <summary>
        /// Creates one track line per tracking object of the tree, keyed by track ID. Returns an
        /// empty dictionary when the tree name has no tracking objects.
        /// </summary>
        private static Dictionary<long, TrackLineViewModel> GetTrackLineViewModelDic(LinkTrees linkTrees, RegionSourceViewModel source)
        {
            var trackLineDic = new Dictionary<long, TrackLineViewModel>();
            if (!source.TrackingObjectsDic.ContainsKey(linkTrees.TreeInfo.Name)) return trackLineDic;

            TrackingObjects trackingObjects = source.TrackingObjectsDic[linkTrees.TreeInfo.Name];
            foreach (var trackingObjectPaar in trackingObjects.TrackingObjectDic.OrderBy(item => item.Key))
            {
                // A track with no matching tree gets null LinkTreesSource and LinkTreeSource.
                // Tree-specific line settings and tree highlighting then pass it by.
                var linkTree = linkTrees.TreeTrackIDDic.ContainsKey(trackingObjectPaar.Key) ? linkTrees.TreeTrackIDDic[trackingObjectPaar.Key] : null;
                var viewModel = new TrackLineViewModel()
                {
                    TrackingObject = trackingObjectPaar.Value,
                    TrackingObjects = trackingObjects,
                    LinkTreesSource = (linkTree != null) ? linkTrees : null,
                    LinkTreeSource = linkTree,
                    ParentViewModel = trackingObjectPaar.Value.ParentID != null ? trackLineDic[trackingObjectPaar.Value.ParentID.Value] : null,
                };

                // Add throws if two lines report the same TrackID.
                trackLineDic.Add(viewModel.TrackID, viewModel);
            }

            return trackLineDic;
        }

        /// <summary>
        /// Restyles an existing list for the selected target without rebuilding it, and does
        /// nothing if either argument is null. Regions are styled first, then track lines, both
        /// from dictionaries built once from the target's region and gate setting lists.
        /// </summary>
        public static void SetRegionVMParameter(RegionsViewModel viewRegionList, AnalysisViewSetting viewSetting, int zIndex, int timepoint)
        {
            if (viewSetting == null || viewRegionList == null) return;

            var viewRegionTarget = viewSetting.RegionViewTargetList.SelectedTarget;
            var regionSettingDic = viewRegionTarget.RegionViewSettingList.ToDictionary();
            var gateSettingDic = viewRegionTarget.GateViewSettingList.ToDictionary();

            SetRegionVMParameter(viewRegionList, zIndex, viewRegionTarget, regionSettingDic, gateSettingDic);
            SetTrackLineVMParameter(viewRegionList, viewSetting, zIndex, timepoint, viewRegionTarget, regionSettingDic, gateSettingDic);
        }

        /// <summary>
        /// The region setting key joins the tree name, or "Objects" for plain regions, with the
        /// view model's Name, and that key must exist or the lookup throws. A missing gate name
        /// falls back to dummyGateSetting (visible, priority 1), so in Gate mode a region with no
        /// configured gate still shows when its region setting is visible.
        /// </summary>
        private static void SetRegionVMParameter(RegionsViewModel viewRegionList, int zIndex, RegionViewTarget regionViewTarget,
                                    Dictionary<string, RegionViewSetting> regionSettingDic, Dictionary<string, GateViewSetting> gateSettingDic)
        {
            var brushTable = AnalysisViewSetting.RegionMultiColorTemplate;
            var getBrushFunc = GetRegionBrushFuncDic[regionViewTarget.ViewMode];
            var getVisibilityFunc = GetRegionVisibilityFuncDic[regionViewTarget.ViewMode];

            foreach (RegionViewModel regionVM in viewRegionList)
            {
                var targetTree = regionVM.LinkTreesSource != null ? regionVM.LinkTreesSource.TreeInfo.Name : "Objects";
                var regionSetting = regionSettingDic[targetTree + regionVM.Name];
                var gateSetting = gateSettingDic.ContainsKey(regionVM.GateName) ? gateSettingDic[regionVM.GateName] : dummyGateSetting;
                regionVM.IsFill = regionSetting.IsFill;
                regionVM.Opacity = regionSetting.Opacity;
                regionVM.StrokeThickness = regionSetting.StrokeThickness;
                regionVM.Priority = gateSetting.Priority;
                regionVM.VisibilityBase = getVisibilityFunc.Invoke(regionSetting.IsVisible, gateSetting.IsVisible);
                // In ID mode the colour follows regionVM.ID, so a region keeps its colour across
                // restyles.
                regionVM.OutlineBrush = getBrushFunc.Invoke(regionVM.ID, brushTable, regionSetting.Brush, gateSetting.Brush);
                regionVM.ZIndex = zIndex;
            };
        }
        #region TrackLine method

        /// <summary>
        /// Outline brush for IDs of -1 or less in ID view mode.
        /// </summary>
        private static Brush lostTrackIDBrush = Brushes.DimGray;
        //TrackLine dummySetting is used when setting value is not exist.
        private static RegionViewSetting dummyTrackLineSetting = new RegionViewSetting() { IsVisible = true, Color = Colors.Orange };
        /// <summary>
        /// Fallback used for any region or line whose gate name has no setting. For track lines it
        /// also marks the line as a candidate for the Gate-mode visibility pass below.
        /// </summary>
        private static GateViewSetting dummyGateSetting = new GateViewSetting() { IsVisible = true, Color = Colors.LightGray, Priority = 1 };

        /// <summary>
        /// Styles every track line and sets its time window. The setting comes from the line's
        /// tree-specific "&lt;tree&gt;TrackLine" entry if present. Otherwise it is a
        /// per-target-tree copy of the orange dummy, with opacity, thickness, colour and visibility
        /// taken from "&lt;target tree&gt;TrackLine" when that entry exists. In Gate mode, visible
        /// lines without a configured gate are then shown only if they are ancestors of a visible
        /// gated line.
        /// </summary>
        private static void SetTrackLineVMParameter(RegionsViewModel viewRegionList, AnalysisViewSetting viewSetting, int zIndex, int timepoint, RegionViewTarget regionViewTarget,
                            Dictionary<string, RegionViewSetting> regionSettingDic, Dictionary<string, GateViewSetting> gateSettingDic)
        {
            var brushTable = AnalysisViewSetting.RegionMultiColorTemplate;
            var getBrushFunc = GetRegionBrushFuncDic[regionViewTarget.ViewMode];
            var getVisibilityFunc = GetRegionVisibilityFuncDic[regionViewTarget.ViewMode];

            // Window start: with timepoint 12 and 5 timepoints to show, the range is 7 to 12. With
            // timepoint 3 the start is clamped to 1, giving 1 to 3.
            var minTimepoint = ((timepoint > viewSetting.CommonSetting.NumberOfTimepointShowTrackLine) ?
                                    timepoint - viewSetting.CommonSetting.NumberOfTimepointShowTrackLine : 1);
            var isChangeColorWithZIndex = viewSetting.CommonSetting.ChangeTheColorOfTrackLineByZ;
            var trackingPointRadius = viewSetting.CommonSetting.TrackingPointRadius;

            #region temp for check and to save checked target tree info.
            // Caches the resolved setting per target tree, so each tree's settings are merged once
            // per call.
            var targetTreeTrackLineSetting = new Dictionary<string, RegionViewSetting>();
            var removeLineLis = new List<TrackLineViewModel>();
            var removeLinesParentTrackID = new HashSet<long>();
            #endregion temp for check.

            foreach (TrackLineViewModel trackLineVM in viewRegionList.TrackLineList)
            {
                #region create targetTreeTrackLineSetting when this is not exist
                if (!targetTreeTrackLineSetting.ContainsKey(trackLineVM.TrackingObjects.TargetTree))
                {
                    // Cloning keeps the shared static dummy from being changed when the per-tree
                    // copy is overwritten.
                    var setting = dummyTrackLineSetting.Clone() as RegionViewSetting;
                    //We need to define data source. then, we use "TargetTree Name" + "TreckLine" : ObjectsTrackLine
                    var trackLineSettingName = trackLineVM.TrackingObjects.TargetTree + "TrackLine";
                    if (regionSettingDic.ContainsKey(trackLineSettingName)) 
                    {
                        setting.Opacity = regionSettingDic[trackLineSettingName].Opacity; //now we can change opacity in target
                        setting.StrokeThickness = regionSettingDic[trackLineSettingName].StrokeThickness; //We can change line width
                        setting.Color = regionSettingDic[trackLineSettingName].Color; //If this value is not exist, use dummyTrackLineSetting.
                        setting.IsVisible = regionSettingDic[trackLineSettingName].IsVisible;
                    };

                    targetTreeTrackLineSetting.Add(trackLineVM.TrackingObjects.TargetTree, setting);
                }

                var regionViewSetting = targetTreeTrackLineSetting[trackLineVM.TrackingObjects.TargetTree];
                // A tree-specific entry replaces the whole setting, including colour and
                // visibility, rather than merging with the per-target one.
                if (trackLineVM.LinkTreesSource != null)
                {
                    var treeSettingName = trackLineVM.LinkTreesSource.TreeInfo.Name + "TrackLine";
                    //We need to define data source. then, we use "TargetTree Name" + "TreckLine" : Tree_A_TrackLine
                    if (regionSettingDic.ContainsKey(treeSettingName))
                    {
                        regionViewSetting = regionSettingDic[treeSettingName];
                    }
                }
                #endregion create targetTreeTrackLineSetting when this is not exist

                // Lines whose gate name has no setting are styled with the dummy gate. In Gate
                // mode their final visibility is decided after the loop.
                bool isDummyGateSetting = !gateSettingDic.ContainsKey(trackLineVM.GateName);
                var gateSetting = isDummyGateSetting ? dummyGateSetting : gateSettingDic[trackLineVM.GateName];
                trackLineVM.Opacity = regionViewSetting.Opacity;
                trackLineVM.StrokeThickness = regionViewSetting.StrokeThickness;
                trackLineVM.Priority = gateSetting.Priority;
                trackLineVM.IsChangeColorWithZIndex = isChangeColorWithZIndex;
                trackLineVM.PointRadius = trackingPointRadius;
                trackLineVM.VisibilityBase = getVisibilityFunc.Invoke(regionViewSetting.IsVisible, gateSetting.IsVisible); //to gate mode is control line`visibility, it`s nesessary to invoke every Gate.
                trackLineVM.OutlineBrush = getBrushFunc.Invoke(trackLineVM.TrackID, brushTable, regionViewSetting.Brush, gateSetting.Brush); //to gate mode , is control line`OutlineBrush, it`s nesessary to invoke every Gate.
                // The window ends at the current timepoint, and UpdateCommonSettingOnly later
                // recomputes its start from the stored Timepoint.
                trackLineVM.TimePointRange = new Tuple<int, int>(minTimepoint, timepoint);
                trackLineVM.ZIndex = zIndex;
                trackLineVM.Timepoint = timepoint;

                //Lines that are not visible need no check.
                if (trackLineVM.VisibilityBase != Visibility.Visible)
                {
                    continue;
                }

                //this line is removeLine.
                if (isDummyGateSetting)
                {
                    // Only lines that are still visible are collected; the pass after the loop
                    // either keeps or collapses them.
                    removeLineLis.Add(trackLineVM);
                    continue;
                }

                // Starting from a visible gated line, this walks up to the root of its track and
                // records every ancestor ID. Each ParentID must be a key of TrackingObjectDic.
                var trackObj = trackLineVM.TrackingObject;

                while (trackObj.ParentID.HasValue)
                {
                    removeLinesParentTrackID.Add(trackObj.ParentID.Value);
                    trackObj = trackLineVM.TrackingObjects.TrackingObjectDic[trackObj.ParentID.Value];
                }
            }

            // Outside Gate mode, gate settings do not affect visibility, so the collected lines
            // keep the visibility already set.
            if (regionViewTarget.ViewMode == RegionViewModeType.Gate)
            {
                foreach (var removeLineVM in removeLineLis)
                {
                    removeLineVM.VisibilityBase = removeLinesParentTrackID.Contains(removeLineVM.TrackID) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        #endregion TrackLine method

        #endregion Create RegionView List

        #region Create RegionView DataBinding

        public RegionSourceViewModel Source
        {
            get { return source; }
            // The setter is internal; UpdateRegionSource sets it before rebuilding, and Reset
            // clears the field directly.
            internal set { source = value; RaisePropertyChanged("Source"); }
        }

        /// <summary>
        /// Assigning a different instance disposes the previous one, so this property owns the
        /// list. When UpdateRegionView_Main restyles in place and assigns the same instance back,
        /// nothing is disposed and no change is raised.
        /// </summary>
        public RegionsViewModel Regions
        {
            get { return regions; }
            set
            {
                if (regions != value)
                {
                    if (regions != null) { regions.Dispose(); }
                    regions = value;
                    RaisePropertyChanged("Regions");
                }
            }
        }

        /// <summary>
        /// Width and Height are in region grid units; WidthScale and HeightScale convert them to
        /// image pixels.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; RaisePropertyChanged("Width"); }
        }

        public int Height
        {
            get { return height; }
            set { height = value; RaisePropertyChanged("Height"); }
        }

        /// <summary>
        /// Scale starts at 0.5 and is not changed by the update methods here.
        /// </summary>
        private double scale = 0.5;

        public double Scale
        {
            get { return scale; }
            set { scale = value; RaisePropertyChanged("Scale"); }
        }

        public double WidthScale
        {
            get { return widthScale; }
            set { widthScale = value; RaisePropertyChanged("WidthScale"); }
        }

        public double HeightScale
        {
            get { return heightScale; }
            set { heightScale = value; RaisePropertyChanged("HeightScale"); }
        }

        /// <summary>
        /// Object ID text starts on; UpdateCommonSettingOnly overwrites it and
        /// ShowHighlightObjectID from the setting's ShowText.
        /// </summary>
        private bool showObjectID = true;

        public bool ShowObjectID
        {
            get { return showObjectID; }
            set { showObjectID = value; RaisePropertyChanged("ShowObjectID"); }
        }

        public bool ShowHighlightObjectID
        {
            get { return showHighlightObjectID; }
            set { showHighlightObjectID = value; RaisePropertyChanged("ShowHighlightObjectID"); }
        }

        /// <summary>
        /// Starts at 100 and is replaced by the setting's MaxShowTextCount on each common update.
        /// </summary>
        private int maxShowCount = 100;

        public int MaxShowCount
        {
            get { return maxShowCount; }
            set { maxShowCount = value; RaisePropertyChanged("MaxShowCount"); }
        }

        private System.Windows.Media.Color regionBackgroundColor = Colors.Transparent;

        public System.Windows.Media.Color RegionBackgroundColor
        {
            get { return regionBackgroundColor; }
            set { regionBackgroundColor = value; RaisePropertyChanged("RegionBackgroundColor"); }
        }

        /// <summary>
        /// Applies text settings, then updates every track line's point radius, time window start
        /// and Z-colour flag. Returns true when any radius, window start or flag differed, so the
        /// caller can recreate the lines. For example, a line at timepoint 20 whose shown-timepoint
        /// count goes from 5 to 10 changes its start from 15 to 10 and returns true. Returns false
        /// for a null setting or when no regions exist.
        /// </summary>
        public bool UpdateCommonSettingOnly(AnalysisViewSetting viewSetting)
        {
            if (viewSetting == null) return false;

            MaxShowCount = viewSetting.CommonSetting.MaxShowTextCount;
            ShowObjectID = viewSetting.CommonSetting.ShowText;
            ShowHighlightObjectID = viewSetting.CommonSetting.ShowText;

            var recreateLineVM = false;
            //TrackingPoint neds to update on now when this value change
            if (regions != null)
            {
                foreach (TrackLineViewModel trackLineVM in regions.TrackLineList)
                {
                    var timepoint = trackLineVM.Timepoint;
                    // The old radius is compared before it is overwritten, so a changed radius
                    // alone also yields true.
                    recreateLineVM = (recreateLineVM || (trackLineVM.PointRadius != viewSetting.CommonSetting.TrackingPointRadius));
                    trackLineVM.PointRadius = viewSetting.CommonSetting.TrackingPointRadius;
                    // Same clamped start as in SetTrackLineVMParameter, but taken from each line's
                    // own stored Timepoint.
                    var changeTrackLine = timepoint > viewSetting.CommonSetting.NumberOfTimepointShowTrackLine ?
                                timepoint - viewSetting.CommonSetting.NumberOfTimepointShowTrackLine : 1;
                    if (trackLineVM.TimePointRange.Item1 != changeTrackLine ||
                            trackLineVM.IsChangeColorWithZIndex != viewSetting.CommonSetting.ChangeTheColorOfTrackLineByZ)
                    {
                        trackLineVM.TimePointRange = new Tuple<int, int>(changeTrackLine, timepoint);
                        trackLineVM.IsChangeColorWithZIndex = viewSetting.CommonSetting.ChangeTheColorOfTrackLineByZ;
                        recreateLineVM = true;
                    }
                }
            }
            return recreateLineVM;
        }

        /// <summary>
        /// A new source always needs a full rebuild, whatever the last stored setting was.
        /// </summary>
        public void UpdateRegionSource(RegionSourceViewModel regionSource, AnalysisViewSetting viewSetting, int imageWidth, int imageHeigth, int zIndex, int timepoint)
        {
            Source = regionSource;
            UpdateRegionView_Main(viewSetting, imageWidth, imageHeigth, zIndex, timepoint, true); // regionSource exist, so doCreateRegionsVM is always true.
        }

        /// <summary>
        /// Rebuilds only when there is no previous setting, or when the selected target name or its
        /// view mode changed. For example, changing only an opacity keeps the same item list and
        /// just restyles it.
        /// </summary>
        public void UpdateRegionView(AnalysisViewSetting viewSetting, int imageWidth, int imageHeigth, int zIndex, int timepoint)
        {
            var doCreateRegionsVM = true; //default value

            //if target is chane or ViewMode is changed, then doCreateRegionsVM need to be true
            if (viewSetting != null && tempViewSetting != null &&
                    (viewSetting.RegionViewTargetList.SelectedTargetName == tempViewSetting.RegionViewTargetList.SelectedTargetName) &&
                    (viewSetting.RegionViewTargetList.SelectedTarget.ViewMode == tempViewSetting.RegionViewTargetList.SelectedTarget.ViewMode))
            {
                doCreateRegionsVM = false;
            }

            UpdateRegionView_Main(viewSetting, imageWidth, imageHeigth, zIndex, timepoint, doCreateRegionsVM);
        }

        /// <summary>
        /// A null setting clears the stored copy so the next update rebuilds, and leaves the
        /// current Regions in place. Otherwise it applies the common settings, then builds or
        /// restyles. It sets the dimensions from the first YRegions in the source, stores a clone
        /// of the setting and assigns Regions. If building yields null, Regions becomes null and
        /// the old list is disposed.
        /// </summary>
        private void UpdateRegionView_Main(AnalysisViewSetting viewSetting, int imageWidth, int imageHeigth, int zIndex, int timepoint, bool doCreateRegionsVM)
        {
            if (viewSetting == null)
            {
                tempViewSetting = null; //for doCreateRegionsVM when load setting
                return;
            }

            UpdateCommonSettingOnly(viewSetting);

            RegionsViewModel regionVM = null;

            if (doCreateRegionsVM)
            {
                regionVM = CreateRegionViewModelList(viewSetting, source, zIndex, timepoint);
            }
            else
            {
                regionVM = this.Regions;
                SetRegionVMParameter(regionVM, viewSetting, zIndex, timepoint);
            }

            if (regionVM != null)
            {
                // Only the first YRegions group's size is used, so every group is expected to
                // share one grid size.
                var regions = source.YRegionsDic.Values.First();
                UpdateViewParameter(regions, imageWidth, imageHeigth);
            }

            // Cloning keeps later edits to the caller's setting object from changing what the next
            // comparison sees.
            tempViewSetting = viewSetting.Clone() as AnalysisViewSetting;
            Regions = regionVM;
        }

        /// <summary>
        /// The casts make the division floating-point: a 1024-pixel image over a 512-wide grid
        /// gives a scale of 2.0. A zero grid size gives an infinite scale rather than an exception.
        /// </summary>
        private void UpdateViewParameter(YRegions regions, int imageWidth, int imageHeigth)
        {
            this.Width = regions.Width;
            this.Height = regions.Height;
            this.WidthScale = (double)imageWidth / (double)regions.Width;
            this.HeightScale = (double)imageHeigth / (double)regions.Height;
        }

        /// <summary>
        /// Moves every region and track line to a new z index without rebuilding or restyling
        /// anything else.
        /// </summary>
        public void UpdateZIndex(int zIndex)
        {
            if (Regions == null) return;

            foreach (var regionVM in Regions)
            {
                regionVM.ZIndex = zIndex;
            }
            foreach (TrackLineViewModel viewModel in Regions.TrackLineList)
            {
                viewModel.ZIndex = zIndex;
            }
        }


        /// <summary>
        /// A null NodeName highlights whole trees; a node name highlights single objects in that
        /// node. The view is refreshed afterwards.
        /// </summary>
        public void UpdateJumpHighlight(JumpInfoItem jumpInfo)
        {
            if (jumpInfo == null || tempViewSetting == null) return;

            if (jumpInfo.NodeName == null)
            {
                HighlightLinkTree(jumpInfo.TreeName, jumpInfo.ObjectIDs);
            }
            else
            {
                HighlightLinkObject(jumpInfo.TreeName, jumpInfo.NodeName, jumpInfo.ObjectIDs);
            }
            UpdateRegionView();
        }

        /// <summary>
        /// A region matches when it belongs to the named tree, its node has a OneToOne relationship
        /// and its tree's FeatureDataID is in the set. Every OneToOne region of a matching tree is
        /// therefore highlighted together.
        /// </summary>
        private void HighlightLinkTree(string treeName, HashSet<long> indices)
        {
            Func<RegionViewModel, bool> func = (region) =>
            {
                var result = false;
                if (region.LinkTreesSource.TreeInfo.Name == treeName && region.LinkNode.Relationship == RelationshipType.OneToOne)
                {
                    result = indices.Contains(region.LinkTreeSource.FeatureDataID);
                }
                return result;
            };
            HighlightLinkObject_Base(indices, func);
        }

        /// <summary>
        /// A region matches when it belongs to the named tree, its YRegions object name equals the
        /// node name, and the feature data index stored at its LinkNodeIndex is in the set.
        /// </summary>
        private void HighlightLinkObject(string treeName, string nodeObject, HashSet<long> indices)
        {
            Func<RegionViewModel, bool> func = (region) =>
            {
                var result = false;
                if (region.LinkTreesSource.TreeInfo.Name == treeName && region.ParentSource.ObjectName == nodeObject)
                {
                    var featureDataIndex = region.LinkNode.FeatureDataIndices[region.LinkNodeIndex];
                    result = indices.Contains(featureDataIndex);
                }
                return result;
            };
            HighlightLinkObject_Base(indices, func);
        }

        private void HighlightLinkObject_Base(HashSet<long> indices, Func<RegionViewModel, bool> func)
        {
            if (Regions == null) return;
            var isObjectRegion = tempViewSetting.RegionViewTargetList.SelectedTargetName != "Objects";
            var highlightedTreeUID = new HashSet<long>();
            foreach (var region in Regions)
            {
                region.IsHightlight = isObjectRegion ? func(region) : false;
                if (region.LinkTreeSource != null)
                {
                    if (region.IsHightlight.HasValue)
                    {
                        if (region.IsHightlight.Value)
                        {
                            highlightedTreeUID.Add(region.LinkTreeSource.UniqueID);
                        }
                    }
                }
            }
            if (regions.TrackLineList != null)
            {
                var highlightLinesParentTrackUID = new HashSet<long>();
                var trackIdLineDic = new Dictionary<long, TrackLineViewModel>();
                foreach (var lineVM in regions.TrackLineList)
                {
                    // Lines with no tree are set to false, so IsHightlight always has a value in
                    // the check below.
                    lineVM.IsHightlight = lineVM.LinkTreeSource != null ? highlightedTreeUID.Contains(lineVM.LinkTreeSource.UniqueID) : false;
                    if (lineVM.IsHightlight.Value) //lineVM.IsHightlight shows this node is highlight
                    {
                        if (lineVM.TrackingObject.ParentID.HasValue) //lineVM.IsHightlight shows this node is not root node
                        {
                            var objParentID = lineVM.TrackingObject.ParentID;
                            while (objParentID.HasValue)
                            {
                                highlightLinesParentTrackUID.Add(objParentID.Value);
                                // Every ParentID on the chain must be a key of TrackingObjectDic,
                                // otherwise the lookup throws.
                                objParentID = lineVM.TrackingObjects.TrackingObjectDic[objParentID.Value].ParentID; //unconditional
                            }
                        }
                    }
                    // Only lines with positive IDs and at least one child can be ancestors. If an
                    // ID repeats, as gate copies do, the first line seen is the one kept.
                    if (lineVM.TrackID > 0 && lineVM.TrackingObject.Children.Count > 0)
                    {
                        if (!trackIdLineDic.ContainsKey(lineVM.TrackID))
                        {
                            trackIdLineDic.Add(lineVM.TrackID, lineVM);
                        }
                    }
                }
                foreach (var parentTrackID in highlightLinesParentTrackUID)
                {
                    if (trackIdLineDic.ContainsKey(parentTrackID))
                    {
                        trackIdLineDic[parentTrackID].IsHightlight = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets every highlight back to null (no state) rather than false. The view is refreshed
        /// only when at least one item had a value.
        /// </summary>
        public void ResetHighlight()
        {
            if (Regions == null) return;

            bool doUpdate = false;
            foreach (var region in Regions)
            {
                doUpdate = doUpdate || region.IsHightlight.HasValue;
                region.IsHightlight = null;
            }

            if (regions.TrackLineList != null)
            {
                foreach (var line in regions.TrackLineList)
                {
                    doUpdate = doUpdate || line.IsHightlight.HasValue;
                    line.IsHightlight = null;
                }
            }

            if (doUpdate)
            {
                UpdateRegionView();
            }
        }

        public Rect GetRectOfHighlightedRegion()
        {
            // The query is lazy, so Count() and the loop below each run the filter.
            var highlightedRegionLis = Regions == null ? null : Regions.Where(r => r.IsHightlight.HasValue && r.IsHightlight.Value);
            if (highlightedRegionLis == null || highlightedRegionLis.Count() == 0)
            {
                return Rect.Empty;
            }

            // Starting at the extreme values means the first highlighted region sets all four
            // bounds. Double.MinValue is the most negative double.
            var minX = Double.MaxValue;
            var maxX = Double.MinValue;
            var minY = Double.MaxValue;
            var maxY = Double.MinValue;
            foreach (var highlightedRegion in highlightedRegionLis)
            {
                var x = highlightedRegion.CanvasLeft;
                if (x < minX) minX = x;

                var y = highlightedRegion.CanvasTop;
                if (y < minY) minY = y;

                var rightX = highlightedRegion.CanvasLeft + highlightedRegion.Width;
                if (rightX > maxX) maxX = rightX;

                var bottomY = highlightedRegion.CanvasTop + highlightedRegion.Height;
                if (bottomY > maxY) maxY = bottomY;
            }
            // Union of the highlighted regions' canvas boxes. For example, boxes at (10,20) of
            // size 5×5 and at (30,40) of size 10×10 give a Rect at (10,20) of size 30×30. Returns
            // Rect.Empty when nothing is highlighted.
            return new Rect(minX, minY, (maxX - minX), (maxY - minY));
        }

        #endregion Create RegionView DataBinding

        #region ResetAndRefresh

        public void Reset()
        {
            // Assigning null disposes the current regions through the Regions setter.
            // tempViewSetting is kept, so a later UpdateRegionView with the same target and mode
            // restyles nothing and assigns null again.
            Regions = null;
            if (source != null) { source.Reset(); source = null; }
        }

        public void UpdateRegionView()
        {
            if (Regions != null)
            {
                // The refresh runs through ExecInSTAThread from the base class and does nothing
                // while Regions is null.
                ExecInSTAThread(new Action(Regions.UpdateRegionView), null, false);
            }
        }

        public void Dispose()
        {
            this.Reset();
        }

        #endregion ResetAndRefresh
    }
}
