/*
 * Holds the static feature definitions and helpers that switch feature settings between their 2D
 * and 3D forms and derive table layouts and caption sets from them. calculateFeatureDic lists the
 * base features of each group with their display defaults. The two conversion tables map a feature
 * type to its counterpart in the other dimension and are filled from ProtocolConverter's change
 * definitions when the class is first initialized. ChangeFeatureInfo3DTo2D and
 * ChangeFeatureInfo2DTo3D rewrite one FeatureInfo in place through those tables. The
 * GetObjectTables overloads convert each feature setting's list for a Z target on a clone and hand
 * the result to FeatureDBStructManager, and GetAllFeatureCaptionList merges the base captions with
 * those of their TwoD and Slice conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Every member is static, including the constants, so all callers share the same dictionaries
    /// and lists. A change made to one of them by any caller is seen by every other caller.
    /// </summary>
    public class FeatureUtility
    {
        /// <summary>
        /// Parameter name under which each Texture feature in calculateFeatureDic stores its mask
        /// size, set there to the Double 1; changing this constant changes the Name stored in every
        /// Texture default.
        /// </summary>
        public const string TextureFeatureParameter_MaskSize = "maskSize";
        /// <summary>
        /// Parameter name for the Texture features' rounding flag, set to true in every Texture
        /// entry of calculateFeatureDic; like the mask size name, it is stored as the Name of a
        /// ValueData in each ParameterList.
        /// </summary>
        public const string TextureFeatureParameter_IsRoundZero = "isRoundZero";

        /// <summary>
        /// Targetが2D・3Dの特徴量定義変換ディクショナリ
        /// </summary>
        public static readonly Dictionary<Tuple<string, bool>, Dictionary<AnalysisFeatureType, FeatureInfo>> calculateFeatureDic
            = new Dictionary<Tuple<string, bool>, Dictionary<AnalysisFeatureType, FeatureInfo>>()
            {
                {
                    new Tuple<string, bool>("Shape", false),
                    new Dictionary<AnalysisFeatureType, FeatureInfo>
                    {
                        { AnalysisFeatureType.ZInt, new FeatureInfo(){ FeatureType = AnalysisFeatureType.ZInt, DecimalPlace = 2, DataType = typeof(Double).FullName}},
                        { AnalysisFeatureType.Coordinate, new FeatureInfo(){ FeatureType = AnalysisFeatureType.Coordinate, Caption = "Coordinate", DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.CoordinateInWell, new FeatureInfo(){ FeatureType = AnalysisFeatureType.CoordinateInWell, Caption = "CoordinateInWell", DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.DMaxNMH, new FeatureInfo(){ FeatureType = AnalysisFeatureType.DMaxNMH, DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.ZPosition, new FeatureInfo(){ FeatureType = AnalysisFeatureType.ZPosition, DecimalPlace = 2, DataType = typeof(Double).FullName} }, 
                        { AnalysisFeatureType.InRange, new FeatureInfo(){ FeatureType = AnalysisFeatureType.InRange, DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.Area,new FeatureInfo(){ FeatureType = AnalysisFeatureType.Area, DecimalPlace = 4, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.Perimeter,new FeatureInfo(){ FeatureType = AnalysisFeatureType.Perimeter, DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.Count,new FeatureInfo(){ FeatureType = AnalysisFeatureType.Count, DecimalPlace = 0, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.Number,new FeatureInfo(){ FeatureType = AnalysisFeatureType.Number, DecimalPlace = 0, DataType = typeof(Double).FullName} },
                    }
                },
                {
                    new Tuple<string, bool>("Intensity", true),
                    new Dictionary<AnalysisFeatureType, FeatureInfo>
                    {
                        { AnalysisFeatureType.TotalIntensity , new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalIntensity , DecimalPlace = 0, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.MeanIntensity , new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanIntensity , DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.MedianIntensity , new FeatureInfo(){ FeatureType = AnalysisFeatureType.MedianIntensity , DecimalPlace = 2, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.MaxIntensity,new FeatureInfo(){ FeatureType = AnalysisFeatureType.MaxIntensity, DecimalPlace = 0, DataType = typeof(Double).FullName} },
                        { AnalysisFeatureType.MinIntensity,new FeatureInfo(){ FeatureType = AnalysisFeatureType.MinIntensity, DecimalPlace = 0, DataType = typeof(Double).FullName} },
                    }
                },
                {
                    new Tuple<string, bool>("Texture", true),
                    new Dictionary<AnalysisFeatureType, FeatureInfo>
                    {
                        { AnalysisFeatureType.TotalPeak, new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalPeak, Caption = "TotalPeak", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.TotalHole, new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalHole, Caption = "TotalHole", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.TotalRidge, new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalRidge, Caption = "TotalRidge", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.TotalValley, new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalValley, Caption = "TotalValley", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.TotalEdge, new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalEdge, Caption = "TotalEdge", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.TotalSaddle, new FeatureInfo(){ FeatureType = AnalysisFeatureType.TotalSaddle, Caption = "TotalSaddle", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.MeanPeak, new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanPeak, Caption = "MeanPeak", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.MeanHole, new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanHole, Caption = "MeanHole", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.MeanRidge, new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanRidge, Caption = "MeanRidge", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.MeanValley, new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanValley, Caption = "MeanValley", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.MeanEdge, new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanEdge, Caption = "MeanEdge", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                        { AnalysisFeatureType.MeanSaddle, new FeatureInfo(){ FeatureType = AnalysisFeatureType.MeanSaddle, Caption = "MeanSaddle", DecimalPlace = 4, DataType = typeof(Double).FullName,
                        ParameterList = new List<IValueData>{new ValueData<Double>(){ Name = TextureFeatureParameter_MaskSize, Value = 1, },new ValueData<bool>(){ Name = TextureFeatureParameter_IsRoundZero, Value = true, }}}},
                    }
                }
            };

        /// <summary>
        /// 対象チャネルが固定されている場合、以下の特徴量情報の変換先を持つディクショナリ
        /// <para>Key:3D系　Value:2D系</para>
        /// </summary>
        internal static readonly Dictionary<AnalysisFeatureType, ConvertFeatureItem> feature3DTo2DDic = new Dictionary<AnalysisFeatureType, ConvertFeatureItem>()
        {
            {AnalysisFeatureType.ZInt3D,new ConvertFeatureItem(AnalysisFeatureType.ZInt2D,ChangeFeatureInfoDic[AnalysisFeatureType.ZInt2D])},
            {AnalysisFeatureType.CenterZ,null},
            {AnalysisFeatureType.Area3D,null},
            {AnalysisFeatureType.Volume,null},
            {AnalysisFeatureType.InRange3D,new ConvertFeatureItem(AnalysisFeatureType.InRange2D,ChangeFeatureInfoDic[AnalysisFeatureType.InRange2D])},
            {AnalysisFeatureType.Surface,null},
            {AnalysisFeatureType.Perimeter3D,new ConvertFeatureItem(AnalysisFeatureType.Perimeter2D,ChangeFeatureInfoDic[AnalysisFeatureType.Perimeter2D])},
        };

        /// <summary>
        /// 対象チャネルが固定されている場合、以下の特徴量情報の変換先を持つディクショナリ
        /// <para>Key:2D系　Value:3D系</para>
        /// </summary>
        internal static readonly Dictionary<AnalysisFeatureType, ConvertFeatureItem> feature2DTo3DDic = new Dictionary<AnalysisFeatureType, ConvertFeatureItem>()
        {
            {AnalysisFeatureType.ZInt2D,new ConvertFeatureItem(AnalysisFeatureType.ZInt3D,ChangeFeatureInfoDic[AnalysisFeatureType.ZInt3D])},
            {AnalysisFeatureType.InRange2D,new ConvertFeatureItem(AnalysisFeatureType.InRange3D,ChangeFeatureInfoDic[AnalysisFeatureType.InRange3D])},
            {AnalysisFeatureType.Perimeter2D,new ConvertFeatureItem(AnalysisFeatureType.Perimeter3D,ChangeFeatureInfoDic[AnalysisFeatureType.Perimeter3D])},
            {AnalysisFeatureType.BoundingRegion,null},
            {AnalysisFeatureType.ConvexHullRegion,null},
        };

        /// <summary>
        /// 特徴量情報自動変換定義辞書
        /// </summary>
        internal static Dictionary<AnalysisFeatureType, ProtocolConverter.FeatureInfoChangeItem> ChangeFeatureInfoDic
        {
            // Read while the static tables feature3DTo2DDic and feature2DTo3DDic are built. Each
            // lookup there uses the indexer, so a type missing from this dictionary throws
            // KeyNotFoundException during type initialization, and the first use of FeatureUtility
            // then fails with TypeInitializationException.
            get
            {
                return ProtocolConverter.ChangeFeatureInfoDic;
            }
        }

        /// <summary>
        /// Keyed by feature type; GetAllFeatureCaptionList uses only its keys, to decide which base
        /// features also get converted captions, while ChangeOutputFeatureInfo reads the same
        /// ProtocolConverter member directly.
        /// </summary>
        internal static Dictionary<AnalysisFeatureType, ProtocolConverter.FeatureInfoChangeItemList> FeatureInfoChangeItemDic
        {
            get
            {
                return ProtocolConverter.FeatureInfoChangeItemDic;
            }
        }


        /// <summary>
        /// 特徴量設定情報が3D系の場合、2D系に変更する
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool ChangeFeatureInfo3DTo2D(FeatureInfo info)
        {
            // Returns false when info is null or its type is CenterZ, Area3D, Volume or Surface,
            // which have null entries in feature3DTo2DDic, unless the group function is Region;
            // every other case returns true.
            return ChangeFeatureInfo(info, feature3DTo2DDic);
        }

        /// <summary>
        /// 特徴量設定情報が2D系の場合、3D系に変更する
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool ChangeFeatureInfo2DTo3D(FeatureInfo info)
        {
            // Same contract in the other direction: BoundingRegion and ConvexHullRegion are the 2D
            // types with null entries, so they yield false unless the group function is Region.
            return ChangeFeatureInfo(info, feature2DTo3DDic);
        }
        /// <summary>
        /// Rewrites info in place through convDic and reports false only for null info or a type
        /// whose table entry is null; types absent from the table and Region aggregates return true
        /// untouched.
        /// </summary>
        private static bool ChangeFeatureInfo(FeatureInfo info, Dictionary<AnalysisFeatureType, ConvertFeatureItem> convDic)
        {
            bool flg = false;
            if (info == null)
                return flg;


            // Region aggregates are accepted as they are, whatever their feature type, so this
            // check has to come before the table lookup.
            if (info.GroupFunction != null && info.GroupFunction.Value == GroupFunctionType.Region)
                return true;

            // A null feature type, or one the table does not list, is treated as needing no
            // conversion and returned as true without any change.
            if (info.FeatureType == null || !convDic.ContainsKey(info.FeatureType.Value))
                return true;

            // The indexer cannot throw here because ContainsKey passed above, but the value it
            // returns may be null.
            var item = convDic[info.FeatureType.Value];

            // A null entry marks a listed type without a counterpart: info is left exactly as it
            // was and false is returned.
            flg = item != null;
            // 変換対象特徴量の場合
            if (item != null)
            {
                var changeItem = item.ChangeItem;
                // A null or empty change caption clears info.Caption instead of keeping the old
                // one, so a converted feature never carries its previous caption over.
                if (changeItem.Caption != null && changeItem.Caption != "")
                {
                    // The channel tag is added only when a target channel is set, e.g.
                    // TargetChannel 2 gives " CH2", while no channel gives an empty string.
                    var ch = info.TargetChannel != null ? " CH" + info.TargetChannel.Value : "";
                    // Caption, suffix and channel tag are joined in that order; with Caption "A",
                    // Suffix "B" and channel 3 the result is "AB CH3".
                    info.Caption = changeItem.Caption + changeItem.Suffix + ch;
                }
                else
                {
                    info.Caption = null;
                }
                // Type and unit are replaced together, so the unit follows the new type;
                // GroupFunction, TargetChannel and all other settings are kept.
                info.FeatureType = item.Type;
                info.Unit = changeItem.Unit;
            }
            return flg;
        }

        /// <summary>
        /// Flattens each FeatureInfoChangeItemList into two lists of feature types, keyed like the
        /// source dictionary and keeping the source order. New lists and a new dictionary are built
        /// on every call, so callers may change them.
        /// </summary>
        public static Dictionary<AnalysisFeatureType, Tuple<List<AnalysisFeatureType>, List<AnalysisFeatureType>>> ChangeOutputFeatureInfo()
        {
            var dic = ProtocolConverter.FeatureInfoChangeItemDic;
            var retDic = new Dictionary<AnalysisFeatureType, Tuple<List<AnalysisFeatureType>, List<AnalysisFeatureType>>>();

            foreach (var kvp in dic)
            {
                // list collects the TwoD types and list2 the ThreeD types, becoming Item1 and
                // Item2 of the returned Tuple.
                var list = new List<AnalysisFeatureType>();
                var list2 = new List<AnalysisFeatureType>();
                foreach (var item in kvp.Value.TwoD)
                {
                    list.Add(item.FeatureType);
                }
                foreach (var item in kvp.Value.ThreeD)
                {
                    list2.Add(item.FeatureType);
                }
                // Add cannot meet a duplicate key here, since every key comes from a single source
                // dictionary.
                retDic.Add(kvp.Key, new Tuple<List<AnalysisFeatureType>, List<AnalysisFeatureType>>(list, list2));
            }

            return retDic;
        }

        /// <summary>
        /// 特徴量設定情報から、各特徴量テーブルのオブジェクトインスタンスを取得する
        /// </summary>
        /// <param name="linkSetting"></param>
        /// <param name="detectList"></param>
        /// <returns></returns>
        public static List<TableInfo> GetObjectTables(ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList)
        {
            // Passes the link and detect settings on as given; unlike the overloads below, no
            // feature infos are converted for a Z target.
            return FeatureDBStructManager.GetObjectTables(linkSetting, detectList);
        }

        /// <summary>
        /// Takes the Z target from the channel setting and the three setting lists from the imaging
        /// protocol, then defers to the list overload; protocol and these nested settings must not
        /// be null.
        /// </summary>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(AnalysisProtocol protocol)
        {
            var zt = protocol.ChannelSetting.ZTarget;
            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var featureList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
            return GetObjectTables(zt, featureList, linkList, detectList);
        }


        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(ZTargetEnum zTarget, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList)
        {
            // The feature list is converted for zTarget on the clone, so FeatureDBStructManager
            // lays out tables for the converted feature types.
            var newFs = featureSetting.Clone() as FeatureSetting;
            newFs.FeatureInfoList = ProtocolConverter.ConvertListFeatureInfo(featureSetting.FeatureInfoList, zTarget);

            // Only the converted clone is passed on; the link and detect settings are forwarded as
            // they came in.
            return FeatureDBStructManager.GetObjectTables(newFs, linkSetting, detectList);
        }

        /// <summary>
        /// List form of the overload above: each FeatureSetting is cloned and converted the same
        /// way, in order, and the new list goes on with the link and detect lists unchanged.
        /// </summary>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(ZTargetEnum zTarget, FeatureSettingList featureList, ObjectLinkSettingList linkSettingList, ObjectDetectSettingList detectList)
        {
            var newList = new FeatureSettingList();

            foreach (FeatureSetting featureSetting in featureList)
            {
                var newFs = featureSetting.Clone() as FeatureSetting;
                newFs.FeatureInfoList = ProtocolConverter.ConvertListFeatureInfo(featureSetting.FeatureInfoList, zTarget);

                newList.Add(newFs);
            }

            return FeatureDBStructManager.GetObjectTables(newList, linkSettingList, detectList);
            
        }

        /// <summary>
        /// Builds converted clones like GetObjectTables(AnalysisProtocol), but calls the
        /// ConvertListFeatureInfo overload that takes the whole protocol rather than its Z target,
        /// and returns each table's feature infos paired with their columns.
        /// </summary>
        public static Dictionary<TableInfo, List<Tuple<IFeatureInfo, ColumnInfo>>> GetObjectTablesPairs(AnalysisProtocol protocol)
        {
            var newList = new FeatureSettingList();

            foreach (FeatureSetting featureSetting in protocol.ImagingAnalysisProtocol.FeatureSettingList)
            {
                var newFs = featureSetting.Clone() as FeatureSetting;
                newFs.FeatureInfoList = ProtocolConverter.ConvertListFeatureInfo(featureSetting.FeatureInfoList, protocol);
                newList.Add(newFs);
            }
            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkSettingList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            return FeatureDBStructManager.GetObjectTablesPairs(newList,linkSettingList ,detectList);
        }

        /// <summary>
        /// Collects every base feature caption plus the captions of the 2D and Slice conversions.
        /// The HashSet drops duplicates and gives no defined order.
        /// </summary>
        public static HashSet<string> GetAllFeatureCaptionList()
        {
            var captionList = new HashSet<string>();
            var allFeatureList = new List<FeatureInfo>();
            foreach (var kvp in calculateFeatureDic)
            {
                // The Tuple flag of calculateFeatureDic: true for the Intensity and Texture
                // groups, false for Shape.
                var is3D = kvp.Key.Item2;
                foreach (var item in kvp.Value)
                {
                    // TargetChannel below is assigned to the cloned object, not directly to the
                    // entry in calculateFeatureDic.
                    var feature=item.Value.Clone() as FeatureInfo;
                    if (is3D)
                    {
                        // Flagged groups are captioned with channel 1 set; any digits this puts at
                        // the end are stripped below.
                        feature.TargetChannel = 1;
                    }
                    var cap = feature.ToCaption(null);
                    if (is3D)
                    {
                        // \d*$ removes the whole run of digits at the end, e.g. "Name1" and
                        // "Name12" both become "Name"; digits that end the feature's own name are
                        // removed as well, and a caption without trailing digits stays unchanged.
                        cap = Regex.Replace(cap, @"\d*$", "");
                    }
                    captionList.Add(cap);

                    // Only features with a change definition are gathered for conversion, and the
                    // clone is added, so flagged groups enter with TargetChannel 1.
                    // FeatureType.Value would throw on a null FeatureType, but every entry of
                    // calculateFeatureDic sets one.
                    if (FeatureInfoChangeItemDic.ContainsKey(item.Value.FeatureType.Value))
                    {
                        allFeatureList.Add(feature);
                    }
                }
            }

            // Each converted info has its TargetChannel cleared before ToCaption, so these
            // captions are built without a target channel.
            var feaInfo = ProtocolConverter.ConvertListFeatureInfo(allFeatureList, ZTargetEnum.TwoD);
            foreach (var v in feaInfo)
            {
                v.TargetChannel = null;
                captionList.Add(v.ToCaption(null));
            }

            // The same gathered features are converted again for the Slice target, and their
            // captions are added in the same way.
            feaInfo = ProtocolConverter.ConvertListFeatureInfo(allFeatureList, ZTargetEnum.Slice);
            foreach (var v in feaInfo)
            {
                v.TargetChannel = null;
                captionList.Add(v.ToCaption(null));
            }

            // The result mixes raw base captions, digit-stripped captions for flagged groups, and
            // the TwoD and Slice converted captions.
            return captionList;
        }

        /// <summary>
        /// Target of one conversion table entry: the feature type to switch to, and the change item
        /// whose Caption, Suffix and Unit ChangeFeatureInfo copies onto the FeatureInfo.
        /// </summary>
        internal class ConvertFeatureItem
        {
            public ConvertFeatureItem(AnalysisFeatureType type, ProtocolConverter.FeatureInfoChangeItem item)
            {
                Type = type;
                ChangeItem = item;
            }

            AnalysisFeatureType type;

            public AnalysisFeatureType Type
            {
                get { return type; }
                set { type = value; }
            }
            ProtocolConverter.FeatureInfoChangeItem changeItem;

            public ProtocolConverter.FeatureInfoChangeItem ChangeItem
            {
                get { return changeItem; }
                set { changeItem = value; }
            }
        }

        /// <summary>
        /// Six group functions, the same as wellStatisticsGroupFunctionList except that Max is
        /// absent; Region comes first in both lists.
        /// </summary>
        public static readonly List<GroupFunctionType> calculateGroupFunctionOfFeatureList = new List<GroupFunctionType>
        {
            GroupFunctionType.Region,

            GroupFunctionType.Count,
            GroupFunctionType.Total,

            GroupFunctionType.Average,
            GroupFunctionType.Min,
            GroupFunctionType.StandardDeviation
        };

        /// <summary>
        /// The field is readonly but the List is not, so a caller that adds or removes items
        /// changes the list for every other user.
        /// </summary>
        public static readonly List<GroupFunctionType> wellStatisticsGroupFunctionList = new List<GroupFunctionType>
        {
            GroupFunctionType.Region,

            GroupFunctionType.Count,
            GroupFunctionType.Total,

            GroupFunctionType.Average,
            GroupFunctionType.Max,
            GroupFunctionType.Min,

            GroupFunctionType.StandardDeviation
        };


        /// <summary>
        /// Maps each output feature type to a base type, and every base type used here is a key in
        /// calculateFeatureDic's Shape group. Several outputs share one base, so the inverse is
        /// one-to-many and cannot be made by swapping keys and values.
        /// </summary>
        public static readonly Dictionary<AnalysisFeatureType, AnalysisFeatureType> outputFeatureTypeToBaseFeatureTypeDic = new Dictionary<AnalysisFeatureType, AnalysisFeatureType>()
        {
         {AnalysisFeatureType.ZInt2D,AnalysisFeatureType.ZInt}
        ,{AnalysisFeatureType.ZInt3D,AnalysisFeatureType.ZInt}
        ,{AnalysisFeatureType.CenterX,AnalysisFeatureType.Coordinate}
        ,{AnalysisFeatureType.CenterY,AnalysisFeatureType.Coordinate}
        ,{AnalysisFeatureType.CenterZ,AnalysisFeatureType.Coordinate}
        ,{AnalysisFeatureType.CenterXInWell,AnalysisFeatureType.CoordinateInWell}
        ,{AnalysisFeatureType.CenterYInWell,AnalysisFeatureType.CoordinateInWell}
        ,{AnalysisFeatureType.Area2D,AnalysisFeatureType.DMaxNMH}
        ,{AnalysisFeatureType.ResolutionArea,AnalysisFeatureType.DMaxNMH}
        ,{AnalysisFeatureType.ResolutionSurface,AnalysisFeatureType.DMaxNMH}
        ,{AnalysisFeatureType.ResolutionVolume,AnalysisFeatureType.DMaxNMH}
        ,{AnalysisFeatureType.Area3D,AnalysisFeatureType.DMaxNMH}
        ,{AnalysisFeatureType.Volume,AnalysisFeatureType.DMaxNMH}
        ,{AnalysisFeatureType.InRange2D,AnalysisFeatureType.InRange}
        ,{AnalysisFeatureType.InRange3D,AnalysisFeatureType.InRange}
        ,{AnalysisFeatureType.Surface,AnalysisFeatureType.InRange}
        ,{AnalysisFeatureType.Perimeter2D,AnalysisFeatureType.Area}
        ,{AnalysisFeatureType.BoundingRegion,AnalysisFeatureType.Area}
        ,{AnalysisFeatureType.ConvexHullRegion,AnalysisFeatureType.Area}
        ,{AnalysisFeatureType.Perimeter3D,AnalysisFeatureType.Area}
        };
    }
}
