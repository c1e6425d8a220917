/*
 * Builds and refreshes the display settings for an analysis view. These are the per-channel
 * contrast, colour and visibility settings and the region and gate view targets, all derived from
 * an analysis protocol and the measurement block's channel metadata.
 * CreateDefaultAnalysisViewSetting assembles a fresh setting from the protocol's channels,
 * detected objects, links, tracking and gates, and hands out colours from a template list.
 * UpdateAnalysisViewSetting rebuilds those defaults and then copies values from an existing
 * setting onto entries matched by channel identifier or name, so entries no longer in the protocol
 * drop out and new ones start with defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller.Measurement
{
    public class ViewSettingController
    {
        /// <summary>
        /// Returns only the bare name of the matching file whose name sorts last, so zero-padded
        /// names such as "run_002" win over "run_001". It returns null when the directory does not
        /// exist or nothing matches the filter.
        /// </summary>
        public string GetFileName(string path, string filter)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (!(directoryInfo.Exists))
            {
                return null;
            }
            FileInfo file = directoryInfo.GetFiles(filter).OrderByDescending(data => data.Name).FirstOrDefault();
            if(file == null)
            {
                return null;
            }
            return file.Name;
        }

        /// <summary>
        /// Starts a channel in auto, visible mode with contrast limits and colour taken from the
        /// metadata channel, narrowed by an int cast. Bit depth falls back to 16 when the camera
        /// reports none.
        /// </summary>
        public static ChannelViewSetting CreateChannelViewSetting(Channel ch, Welbetor.LS.PFData.MetaData.Channel metaCh)
        {
            var channelViewSetting = new ChannelViewSetting() { Ch = ch.Number };
            channelViewSetting.BaseChIdentifier = ch.Identifier;
            channelViewSetting.IsAuto = true;
            channelViewSetting.IsVisible = true;
            channelViewSetting.MinContrast = (int)metaCh.MinContrast;
            channelViewSetting.MaxContrast = (int)metaCh.MaxContrast;
            channelViewSetting.Color = metaCh.Color;
            channelViewSetting.BitDepth = metaCh.Camera.BitDepth ?? 16;
            return channelViewSetting;
        }

        /// <summary>
        /// Only overwrites Color. Each view channel is linked to the protocol channel with the same
        /// identifier, then to the metadata channel whose Index equals that protocol channel's
        /// ReferenceChannel. Views with no match at either step keep their colour, and when there
        /// are duplicates only the first match is used.
        /// </summary>
        public void SetDefaultFromMeasurementData(Welbetor.LS.PFData.MetaData.MeasurementBlock block, ChannelSetting channelSetting, ref List<ChannelViewSetting> channelViewSettingList)
        {
            foreach(var viewCh in channelViewSettingList)
            {
                var protocolChannel = channelSetting.Where(item => item.Identifier == viewCh.BaseChIdentifier);
                if (protocolChannel.Count() >= 1)
                {
                    var protocolCh = protocolChannel.First();
                    var chList = block.ChannelList.Where(item => item.Index == protocolCh.ReferenceChannel);
                    if (chList.Count() >= 1)
                    {
                        var ch = chList.First();
                        viewCh.Color = ch.Color;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null as soon as any protocol channel refers to an Index absent from the block,
        /// before any region targets are built. The 2D and 3D lists each get their own instances
        /// from separate calls, so changing one leaves the other alone.
        /// </summary>
        public AnalysisViewSetting CreateDefaultAnalysisViewSetting(AnalysisProtocol protocol, Welbetor.LS.PFData.MetaData.MeasurementBlock block, List<System.Windows.Media.Color> colors_template)
        {
            AnalysisViewSetting setting = AnalysisViewSetting.GenDefault();
            foreach (Channel ch in protocol.ChannelSetting)
            {
                var metaCh = block.ChannelList.Where(item => item.Index == ch.ReferenceChannel).FirstOrDefault();
                if(metaCh == null)
                {
                    return null;
                }
                setting.ChannelViewSettingList.Add(CreateChannelViewSetting(ch, metaCh));
                setting.Channel3DViewSettingList.Add(CreateChannelViewSetting(ch, metaCh));
            }

            var objList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            setting.RegionViewTargetList.Add(CreateRegionViewTargetFromDetectObject(objList, colors_template));
            setting.Region3DViewTargetList.Add(CreateRegionViewTargetFromDetectObject(objList, colors_template));
            var linkViewSettingDic = new Dictionary<IViewSetting, bool>();
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var objTrackingList = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList;
            var gateSettingList = protocol.ImagingAnalysisProtocol.GateSettingList;
            // Priorities are computed once for all gate settings before the link loop, because
            // each link target looks up its own and its gates' priorities in this map.
            var priorityDic = GetGetNameAndPriority(gateSettingList);
            foreach (var link in linkList)
            {
                // SingleOrDefault throws if two gate or tracking settings target the same link.
                // Each link needs both a gate and a tracking setting, because the builder reads
                // from them directly.
                var gate = gateSettingList.SingleOrDefault(item => item.TargetNode == link.Name);
                var tracking = objTrackingList.SingleOrDefault(item => item.TargetNode == link.Name);
                setting.RegionViewTargetList.Add(CreateRegionViewTargetFromLinkTree(link, tracking, gate, ref linkViewSettingDic, colors_template, priorityDic));
                setting.Region3DViewTargetList.Add(CreateRegionViewTargetFromLinkTree(link, tracking, gate, ref linkViewSettingDic, colors_template, priorityDic));
            }
            // Colouring runs once over the views of every link, 2D and 3D together, so colours
            // cycle across all link views rather than restarting for each target.
            SetViewColor(ref linkViewSettingDic, colors_template);

            // Selection is chosen before CreateAllLinkItem runs, so it is picked from the link and
            // Objects targets built above.
            setting.RegionViewTargetList.SelectedTargetName = GetDefaultSelectedTarget(setting.RegionViewTargetList);
            setting.Region3DViewTargetList.SelectedTargetName = GetDefaultSelectedTarget(setting.Region3DViewTargetList);
            setting.RegionViewTargetList.CreateAllLinkItem();
            setting.Region3DViewTargetList.CreateAllLinkItem();
            return setting;
        }

        /// <summary>
        /// Builds the single "Objects" target with one view per detected object. Each call uses its
        /// own dictionary, so the 2D and 3D Objects targets receive the same colour sequence from
        /// the template.
        /// </summary>
        private RegionViewTarget CreateRegionViewTargetFromDetectObject(ObjectDetectSettingList list, List<System.Windows.Media.Color> colors_template)
        {
            var regionViewSettingDic = new Dictionary<IViewSetting, bool>();
            RegionViewTarget target = new RegionViewTarget() { Name = "Objects", Caption = "Objects", ViewMode = RegionViewModeType.Object, IsLink = false };
            foreach (var obj in list)
            {
                var view = GetDefaultRegionViewSetting(obj.Name, obj.Caption);
                view.ParentName = target.Name;
                target.RegionViewSettingList.Add(view);
                regionViewSettingDic.Add(view, true);
            }
            SetViewColor(ref regionViewSettingDic, colors_template);
            return target;
        }

        /// <summary>
        /// Root and sub-link views are flagged true so SetViewColor recolours them. The track line
        /// is flagged false, which keeps TrackLine_Color and takes that colour out of the pool. The
        /// priority lookups throw KeyNotFoundException unless link.Name and every gate name were
        /// numbered by GetGetNameAndPriority.
        /// </summary>
        private RegionViewTarget CreateRegionViewTargetFromLinkTree(ObjectLinkSetting link, ObjectTrackingSetting tacking, GateSetting gate, ref Dictionary<IViewSetting, bool> linkViewSettingDic, List<System.Windows.Media.Color> colors_template, Dictionary<string, int> priorityDic)
        {
            RegionViewTarget target = new RegionViewTarget() { Name = link.Name, Caption = link.Caption, ViewMode = RegionViewModeType.Object, IsLink = true };

            var rootView = GetDefaultRegionViewSetting(link.RootLinkSetting.Name, link.RootLinkSetting.Caption);
            rootView.ParentName = target.Name;
            linkViewSettingDic.Add(rootView, true);
            target.RegionViewSettingList.Add(rootView);

            foreach (var sub in link.SubLinkSettingList)
            {
                var view = GetDefaultRegionViewSetting(sub.Name, sub.Caption);
                view.ParentName = target.Name;
                target.RegionViewSettingList.Add(view);
                linkViewSettingDic.Add(view, true);
            }

            if(tacking.TTarget == TimeAnalysisType.Tracking)
            {
                var trackingLine = GetDefaultRegionViewSetting("TrackLine", "Track Line");
                trackingLine.ParentName = target.Name;
                trackingLine.Color = RegionViewSetting.TrackLine_Color;
                target.RegionViewSettingList.Add(trackingLine);
                linkViewSettingDic.Add(trackingLine, false);
            }

            // Every link target begins with an "All" gate in DimGray and an empty group name,
            // ranked by the link's own priority.
            var allGate = GetDefaultGateViewSetting(GateViewSetting.GetAllName(link.Name), "All", "", Colors.DimGray);
            allGate.Priority = priorityDic[link.Name];
            target.GateViewSettingList.Add(allGate);
            foreach (var sub in gate.GateInfoList)
            {
                var gateView = GetDefaultGateViewSetting(sub.Name, sub.Caption, sub.GraphName, sub.Color);
                gateView.Priority = priorityDic[sub.Name];
                target.GateViewSettingList.Add(gateView);
            }
            return target;
        }



        /// <summary>
        /// Numbers nodes breadth-first, starting at 1. Every TargetNode is numbered first in list
        /// order, then gate infos level by level through ParentNode. For example, with S1 (target
        /// L1, g1 under L1, g2 under g1) and S2 (target L2, h1 under L2), the result is L1=1, L2=2,
        /// g1=3, h1=4, g2=5. Gate infos whose parent chain never reaches the TargetNode get no
        /// entry, and Dictionary.Add throws if a name repeats.
        /// </summary>
        private Dictionary<string, int> GetGetNameAndPriority(GateSettingList list)
        {
            var dic = new Dictionary<string, int>();
            Queue<Tuple<GateSetting, GateInfo>> queue = new Queue<Tuple<GateSetting, GateInfo>>();
            foreach (var gateSetting in list)
            {
                dic.Add(gateSetting.TargetNode, dic.Count + 1);
                foreach (var gateInfo in gateSetting.GateInfoList)
                {
                    if (gateInfo.ParentNode == gateSetting.TargetNode)
                    {
                        queue.Enqueue(new Tuple<GateSetting, GateInfo>(gateSetting, gateInfo));
                    }
                }
            }
            while(queue.Count > 0)
            {
                var set = queue.Dequeue();
                dic.Add(set.Item2.Name, dic.Count + 1);
                foreach (var gateInfo in set.Item1.GateInfoList)
                {
                    if (gateInfo.ParentNode == set.Item2.Name)
                    {
                        queue.Enqueue(new Tuple<GateSetting, GateInfo>(set.Item1, gateInfo));
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Blue is only a placeholder for region views, because SetViewColor overwrites the colour
        /// of every view flagged true.
        /// </summary>
        private RegionViewSetting GetDefaultRegionViewSetting(string name, string caption)
        {
            return new RegionViewSetting() { Name = name, Caption = caption, IsVisible = true, IsFill = false, Opacity = 1.0, 
                StrokeThickness = 1, Color = Colors.Blue };
        }

        private GateViewSetting GetDefaultGateViewSetting(string name, string caption, string groupName, System.Windows.Media.Color color)
        {
            return new GateViewSetting() { Name = name, Caption = caption, GroupName = groupName, Color = color };
        }

        /// <summary>
        /// Works on a copy, so the template list itself is never modified. The first pass removes
        /// one occurrence of each fixed (false) view's colour from the pool. The second pass cycles
        /// through what remains. For example, with template [Red, Green, Blue] and a Green track
        /// line, four recoloured views get Red, Blue, Red, Blue. An empty pool falls back to Blue.
        /// </summary>
        private void SetViewColor(ref Dictionary<IViewSetting, bool> viewSetting, List<System.Windows.Media.Color> colors_template)
        {
            var colors = new List<System.Windows.Media.Color>(colors_template);
            foreach (var view in viewSetting)
            {
                if (!(view.Value))
                {
                    colors.Remove(view.Key.Color);
                }
            }

            var index = 0;
            foreach (var view in viewSetting)
            {
                if (view.Value)
                {
                    view.Key.Color = colors.Count > 0 ? colors[index % colors.Count] : Colors.Blue;
                    ++index;
                }
            }
        }

        /// <summary>
        /// Prefers the first target not named "Objects", which in these lists is the first link
        /// target, and falls back to "Objects" otherwise. An empty or null list yields null.
        /// </summary>
        private string GetDefaultSelectedTarget(RegionViewTargetList list)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }
            var first = list.FirstOrDefault(item => item.Name != "Objects");
            if(first == null)
            {
                first = list.FirstOrDefault(item => item.Name == "Objects");
            }
            return first.Name;
        }

        /// <summary>
        /// Each of the four lists is replaced with a newly built one. The block must contain every
        /// channel the protocol references, because both update paths depend on finding it.
        /// </summary>
        public void UpdateAnalysisViewSetting(ref AnalysisViewSetting viewSetting, AnalysisProtocol protocol, Welbetor.LS.PFData.MetaData.MeasurementBlock block, List<System.Windows.Media.Color> colors_template, bool suspendUpdateGateColor)
        {
            viewSetting.ChannelViewSettingList = UpdateChannelViewSettingList(viewSetting.ChannelViewSettingList, protocol, block);
            viewSetting.Channel3DViewSettingList = UpdateChannelViewSettingList(viewSetting.Channel3DViewSettingList, protocol, block);
            viewSetting.RegionViewTargetList = UpdateRegionViewTargetList(viewSetting.RegionViewTargetList, protocol, block, colors_template, suspendUpdateGateColor);
            viewSetting.Region3DViewTargetList = UpdateRegionViewTargetList(viewSetting.Region3DViewTargetList, protocol, block, colors_template, suspendUpdateGateColor);
        }


        /// <summary>
        /// Walks the protocol's channels in order, so the result follows the protocol and any old
        /// setting without a matching channel is dropped. A reused setting is cloned and its Ch and
        /// BaseChIdentifier are rewritten to the current channel, which leaves the old list's
        /// objects untouched. Otherwise a fresh setting is built from the metadata, and Single
        /// throws unless exactly one metadata channel has that Index.
        /// </summary>
        public static List<ChannelViewSetting> UpdateChannelViewSettingList(List<ChannelViewSetting> tempChList, AnalysisProtocol protocol, Welbetor.LS.PFData.MetaData.MeasurementBlock block)
        {
            var newChViewSettingList = new List<ChannelViewSetting>();
            foreach(var virCh in protocol.ChannelSetting)
            {
                var newSetting = GetBaseChannelViewSetting(tempChList, virCh);
                if (newSetting == null)
                {
                    var metaCh = block.ChannelList.Single(item => item.Index == virCh.ReferenceChannel);
                    newSetting = CreateChannelViewSetting(virCh, metaCh);
                }
                else
                {
                    var newSet = (newSetting as ChannelViewSetting).Clone() as ChannelViewSetting;
                    newSet.Ch = virCh.Number;
                    newSet.BaseChIdentifier = virCh.Identifier;
                    newSetting = newSet as ChannelViewSetting;
                }
                
                newChViewSettingList.Add(newSetting);
            }
            return newChViewSettingList;
        }

        /// <summary>
        /// Matches by identifier first, so a channel that was renumbered keeps its settings. It
        /// falls back to the channel number, where SingleOrDefault throws if two old settings share
        /// that number.
        /// </summary>
        private static ChannelViewSetting GetBaseChannelViewSetting(List<ChannelViewSetting> tempChList, Channel ch)
        {
            var baseChannelSetting = tempChList.Where(tempCh => tempCh.BaseChIdentifier == ch.Identifier);
            if (baseChannelSetting.Count() > 0)
            {
                return baseChannelSetting.First();
            }
            else
            {
                return tempChList.SingleOrDefault(tempCh => tempCh.Ch == ch.Number);
            }
        }

        /// <summary>
        /// Starts from freshly built defaults, then restores the previous selection if that target
        /// still exists. Otherwise the default selection is kept. Finally it copies saved values
        /// onto targets with the same name. Only the 2D list of the fresh default is used, for both
        /// the 2D and the 3D update.
        /// </summary>
        private RegionViewTargetList UpdateRegionViewTargetList(RegionViewTargetList tempList, AnalysisProtocol protocol, Welbetor.LS.PFData.MetaData.MeasurementBlock block, List<System.Windows.Media.Color> colors_template, bool suspendUpdateGateColor)
        {
            var defaultNewSetting = CreateDefaultAnalysisViewSetting(protocol, block, colors_template).RegionViewTargetList;
            var selectedName = tempList.SelectedTargetName;
            SyncSelectedTargetName(selectedName, ref defaultNewSetting);

            // target is a reference into defaultNewSetting, so syncing it changes the returned
            // list in place.
            for (int i = 0; i < defaultNewSetting.Count; ++i)
            {
                var target = defaultNewSetting[i];
                var tempTarget = tempList.Where(item => (target.Name == item.Name));
                if (tempTarget.Count() > 0)
                {
                    SyncRegionViewTarget(ref target, tempTarget.First(), suspendUpdateGateColor);
                }
            }
            return defaultNewSetting;
        }

        /// <summary>
        /// Changes nothing when no target has that name, which also covers a null name in practice.
        /// </summary>
        private void SyncSelectedTargetName(string targetName, ref RegionViewTargetList defaultNewSetting)
        {
            if(defaultNewSetting.Count(item => item.Name == targetName) > 0)
            {
                defaultNewSetting.SelectedTargetName = targetName;
            }
        }

        /// <summary>
        /// Region views are matched on Name alone. Gates must match on both Name and GroupName, so
        /// a gate that moved to another graph keeps its fresh defaults. Only the first match is
        /// copied.
        /// </summary>
        private void SyncRegionViewTarget(ref RegionViewTarget target, RegionViewTarget temp, bool suspendUpdateGateColor)
        {
            
            target.ViewMode = temp.ViewMode;
            for (int i = 0; i < target.RegionViewSettingList.Count; ++i)
            {
                var targetRegion = target.RegionViewSettingList[i];
                var tempRegions = temp.RegionViewSettingList.Where(item => (targetRegion.Name == item.Name));
                if(tempRegions.Count() > 0)
                {
                    targetRegion.SyncParameter(tempRegions.First());
                }
            }
            // When gate updates are suspended, every gate keeps the colour and priority it was
            // freshly built with.
            if (suspendUpdateGateColor)
            {
                return;
            }
            for (int i = 0; i < target.GateViewSettingList.Count; ++i)
            {
                var targetGate = target.GateViewSettingList[i];
                var tempGates = temp.GateViewSettingList.Where(item => (targetGate.Name == item.Name && targetGate.GroupName == item.GroupName));
                if (tempGates.Count() > 0)
                {
                    targetGate.SyncParameter(tempGates.First());
                }
            }
        }
    }
}
