/*
 * Static helpers that read an analysis protocol and turn its settings into lookups for the view,
 * keeping no state between calls. GetCanUseChannel pairs each virtual channel of the protocol, in
 * ascending Number order, with the imported meta channel whose Index equals its ReferenceChannel.
 * Both GetRefChannel overloads search that list to find the channel that a detection setting or a
 * feature points at. The other methods map setting names to captions or collect the detection
 * objects that object links use.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.ICM.CellPathfinderView
{
    public class AnalysisProtocolUtility
    {
        public static string TextureFeatureParameter_MaskSize => "maskSize";

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every setting Name in the list must be
        /// distinct.
        /// </summary>
        public static Dictionary<string, string> GetObjectNameToCaptionDic(ObjectDetectSettingList list)
        {
            var dic = new Dictionary<string, string>();

            foreach (var setting in list)
            {
                dic.Add(setting.Name, setting.Caption);
            }
            return dic;
        }
        public static AnalysisChannel GetRefChannel(ObjectDetectSetting setting, AnalysisProtocol protocol, List<Channel> metaChList)
        {
            bool dmy;
            return GetRefChannel(setting, protocol, metaChList, out dmy);
        }

        /// <summary>
        /// Returns the first usable channel, in ascending Number order, whose Number is at least
        /// setting.ReferenceChannel; if no channel qualifies, it returns the last one. With
        /// channels 1, 3 and 5: reference 3 gives 3 with isNotChangeChannel true, reference 4 gives
        /// 5 with it false, and reference 7 gives 5 with it false.
        /// </summary>
        public static AnalysisChannel GetRefChannel(ObjectDetectSetting setting, AnalysisProtocol protocol, List<Channel> metaChList, out bool isNotChangeChannel)
        {
            isNotChangeChannel = false;
            if (protocol == null || setting == null)
            {
                return null;
            }

            var chList = GetCanUseChannel(protocol, metaChList);
            // First throws on an empty list, so the protocol needs at least one channel setting
            // and metaChList must not be null, since a null metaChList yields an empty list here.
            var retVal = chList.First();
            foreach (var ch in chList)
            {
                retVal = ch;
                if (setting.ReferenceChannel <= retVal.VirtualCh.Number)
                {
                    isNotChangeChannel = (setting.ReferenceChannel == retVal.VirtualCh.Number);
                    break;
                }
            }
            return retVal;
        }

        public static List<AnalysisChannel> GetCanUseChannel(AnalysisProtocol protocol, List<Channel> metaChList)
        {
            if (protocol == null || metaChList == null)
            {
                return new List<AnalysisChannel>();
            }
            var retVal = new List<AnalysisChannel>();
            // SingleOrDefault leaves MetaCh null when no meta channel has the matching Index, and
            // throws when more than one does.
            foreach (var virCh in protocol.ChannelSetting.OrderBy(ch => ch.Number))
            {
                // ビュワー側にMetaデータをインポートするので、取り込めていないはずがない。
                var metaCh = metaChList.SingleOrDefault(item => item.Index == virCh.ReferenceChannel);
                var ch = new AnalysisChannel()
                {
                    VirtualCh = virCh,
                    MetaCh = metaCh
                };
                retVal.Add(ch);
            }
            return retVal;
        }

        public static List<string> GetLinkedObjectDetectList(ImagingAnalysisProtocol protocol)
        {
            var nameList = new List<string>();
            if (protocol == null)
            {
                return nameList;
            }
            // Collects every node that a root or sub link targets. The result keeps the order of
            // ObjectDetectSettingList, and a name repeated there is repeated in the result.
            var linkedSet = new HashSet<string>();
            if (protocol.ObjectLinkSettingList != null)
            {
                foreach (var link in protocol.ObjectLinkSettingList)
                {
                    linkedSet.Add(link.RootLinkSetting.TrgetNode);
                    foreach (var obj in link.SubLinkSettingList)
                    {
                        linkedSet.Add(obj.TrgetNode);
                    }
                }
            }
            foreach (var setting in protocol.ObjectDetectSettingList)
            {
                if (linkedSet.Contains(setting.Name))
                {
                    nameList.Add(setting.Name);
                }
            }
            return nameList;
        }

        /// <summary>
        /// The link, its root and each sub link share one dictionary, so all of their names must
        /// differ or Add throws.
        /// </summary>
        public static Dictionary<string, string> GetLinkNameToCaptionDic(ObjectLinkSetting linkSetting)
        {
            var dic = new Dictionary<string, string>();
            dic.Add(linkSetting.Name, linkSetting.Caption);
            dic.Add(linkSetting.RootLinkSetting.Name, linkSetting.RootLinkSetting.Caption);
            foreach (var obj in linkSetting.SubLinkSettingList)
            {
                dic.Add(obj.Name, obj.Caption);
            }
            return dic;
        }
        /// <summary>
        /// Runs the same search as the detection-setting overload, keyed on TargetChannel, but does
        /// not report an exact match. A null TargetChannel returns null before any channel list is
        /// built.
        /// </summary>
        public static AnalysisChannel GetRefChannel(FeatureInfo info, AnalysisProtocol protocol, List<Channel> metaChList)
        {
            if (protocol == null || info == null || info.TargetChannel == null)
            {
                return null;
            }

            var chList = GetCanUseChannel(protocol, metaChList);
            var retVal = chList.First();
            foreach (var ch in chList)
            {
                retVal = ch;
                if (info.TargetChannel <= retVal.VirtualCh.Number)
                {
                    break;
                }
            }
            return retVal;
        }
    }
}
