/*
 * Builds a name-keyed table of InformationType entries that pairs each detection, link and feature
 * method name with the delegates each image analysis offers for it, plus optional value and
 * imaging-method metadata. Get turns every analysis in the input into a delegate map through
 * CreateDelMap. It then runs SetInformationTypeDic once per method-name enum, so an entry from a
 * later enum replaces a same-named earlier one. The class also exposes fixed string keys for
 * detection attributes and object features, and a lazily built, cached dictionary of
 * imaging-method info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PfaDelegate = System.Delegate;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    using System;
    using System.Collections.Generic;
    using Welbetor.LS.PFAnalysis.Model;

    /// <summary>
    /// 画像認識情報クラス。
    /// </summary>
    public static partial class ImageAnalyzingInformation
    {
        // 静的プロパティ。
        /// <summary>イメージ集中法情報を取得する。</summary>
        public static Dictionary<string, ImagingMethodInfo> MethodInfoDic
        {
            // Built on the first read from ImagingMethodInfoGenerator.Generate() and cached in
            // methodInfoDic, so later reads return that same instance. ToDictionary throws
            // ArgumentException if two generated entries share a MethodName.
            get { return methodInfoDic ?? (methodInfoDic = ImagingMethodInfoGenerator.Generate().ToDictionary(info => info.MethodName)); }
        }

        /// <summary>検知属性キー。</summary>
        public static string WORKINGDATA { get { return "WorkingData"; } }
        /// <summary>検知属性キー。</summary>
        public static string PREVIOUSOUTPUT { get { return "PreviousOutput"; } }
        /// <summary>検知属性キー。</summary>
        public static string REFERENCENONE { get { return "ReferenceNone"; } }
        /// <summary>画像チャネル検知属性キー。</summary>
        public static string SRCCH { get { return "SrcImgCh"; } }
        /// <summary>画像チャネル検知属性キー。</summary>
        public static string YCVCH { get { return "YCVImageCh"; } }
        /// <summary>検知属性キー。</summary>
        public static string CPX { get { return "CenterPositionX"; } }
        /// <summary>検知属性キー。</summary>
        public static string CPY { get { return "CenterPositionY"; } }
        /// <summary>検知属性キー。</summary>
        public static string LINKTREES { get { return "LinkTrees"; } }
        /// <summary>検知属性キー。</summary>
        public static string TEMPTREE { get { return "TemplateTree"; } }
        /// <summary>検知属性キー。</summary>
        public static string LINKNAMETODETECTNAMEDID { get { return "LinkNameToDetectNameDic"; } }

        /// <summary>オブジェクト特徴キー。</summary>
        public static string UNIQUEID { get { return "UID"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string OBJECTID { get { return "OID"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string TRACKINGID { get { return "TrackingID"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string OBJECTIDGENERATOR { get { return "OIDGENERATOR"; } }

        /// <summary>オブジェクト特徴キー。</summary>
        public static string ONEANALYSISPARAM { get { return "OneFieldAnalysisParameter"; } }

        /// <summary>オブジェクト特徴キー。</summary>
        public static string TRACKINGPARAM { get { return "TrackingParameter"; } }

        /// <summary>オブジェクト特徴キー。</summary>
        public static string FLOATIMAGE { get { return "FlaotImage"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string BINARYIMAGE { get { return "BinaryImage"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string BEFOREIMAGE { get { return "BeforeImage"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string AFTERIMAGE { get { return "AfterImage"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string FEATUREVALUE { get { return "FeatureValue"; } }
        /// <summary>オブジェクト特徴キー。</summary>
        public static string FEATUREFILTERREGION { get { return "FeatureFilterRegion"; } }

        /// <summary>
        /// 情報タイプを取得する。
        /// </summary>
        /// <param name="imgAnaDic">画像解析処理。</param>
        /// <returns>情報タイプ。</returns>
        public static Dictionary<string, InformationType> Get(
            Dictionary<int, ImageAnalyzingMethods> imgAnaDic)
        {
            // Only null is rejected. An empty dictionary is accepted and still yields an entry
            // with an empty DelegateDic for every enum name.
            if (imgAnaDic == null)
            {
                throw new ArgumentNullException("imgAnaDic");
            }

            // Keyed by the same integers as imgAnaDic, so each resulting DelegateDic maps an
            // analysis key to that analysis's delegate for one method name.
            var inspectionDelMaps = new Dictionary<int, Dictionary<string, PfaDelegate>>();
            foreach (var k in imgAnaDic.Keys)
            {
                // CreateDelMap receives both the analysis and its ImageProcessor. Its result is
                // later looked up by method-name string.
                inspectionDelMaps[k] = CreateDelMap(imgAnaDic[k],
                    imgAnaDic[k].ImageProcessor);
            }

            var data = new Dictionary<string, InformationType>();

            // The passes run in the order detection, link, feature. Each pass assigns a fresh
            // InformationType per name, so a name shared by two enums keeps only the entry from
            // the later pass.
            SetInformationTypeDic(ref data,
                typeof (DetectionMethodName),
                inspectionDelMaps,
                DetectionValueInfoMap,DetectionImagingMethodInfoMap);
            SetInformationTypeDic(ref data,
                typeof (LinkMethodName),
                inspectionDelMaps,
                LinkValueInfoMap, LinkImagingMethodInfoMap);
            // Feature names draw value and imaging-method info from the detection maps, so a
            // feature name gets metadata only where a detection map has a matching key.
            SetInformationTypeDic(ref data,
                typeof (FeatureMethodName),
                inspectionDelMaps,
                DetectionValueInfoMap,DetectionImagingMethodInfoMap);

            return data;
        }

        /// <summary>
        /// 情報タイプの辞書を設定する。
        /// </summary>
        /// <param name="data">情報タイプの辞書。</param>
        /// <param name="enumType">列挙体の型。</param>
        /// <param name="delegateDic">デリゲート辞書。</param>
        /// <param name="valueInfoMap">関数値情報。</param>
        private static void SetInformationTypeDic(
            ref Dictionary<string, InformationType> data,
            Type enumType,
            Dictionary<int, Dictionary<string, PfaDelegate>> delegateDic,
            Dictionary<string, Dictionary<string, object>> valueInfoMap)
        {
            // Passes null for the imaging-method map, so entries created through this overload
            // never have ImagingMethodInfo assigned.
            SetInformationTypeDic(ref data, enumType, delegateDic, valueInfoMap, null);
        }
        /// <summary>
        /// 情報タイプの辞書を設定する。
        /// </summary>
        /// <param name="data">情報タイプの辞書。</param>
        /// <param name="enumType">列挙体の型。</param>
        /// <param name="delegateDic">デリゲート辞書。</param>
        /// <param name="valueInfoMap">関数値情報。</param>
        /// <param name="imagingMethodInfoMap">イメージ集中法情報。</param>
        private static void SetInformationTypeDic(
            ref Dictionary<string, InformationType> data,
            Type enumType,
            Dictionary<int, Dictionary<string, PfaDelegate>> delegateDic,
            Dictionary<string, Dictionary<string, object>> valueInfoMap,
            Dictionary<string, ImagingMethodInfo> imagingMethodInfoMap)
        {
            // Each enum member's name string becomes the result key and is also the key looked up
            // in every delegate and metadata map.
            foreach (var methodName in Enum.GetValues(enumType))
            {
                string colName = methodName.ToString();
                // Assigning a new entry replaces any existing one with the same name, including
                // delegates and metadata set by an earlier call.
                data[colName] = new InformationType();
                data[colName].DelegateDic = new Dictionary<int, PfaDelegate>();

                foreach (KeyValuePair<int, Dictionary<string, PfaDelegate>> inspe in
                    delegateDic)
                {
                    // Analyses whose map lacks this name are skipped. For example, with analyses 1
                    // and 2 where only map 2 has this name, DelegateDic ends up holding just key
                    // 2.
                    if (inspe.Value.ContainsKey(colName))
                    {
                        data[colName].DelegateDic[inspe.Key] = inspe.Value[colName];
                    }
                }

                // A null map, or a name absent from the map, leaves ValueInfoMap unassigned rather
                // than failing.
                if (valueInfoMap != null && valueInfoMap.ContainsKey(colName))
                {
                    data[colName].ValueInfoMap = valueInfoMap[colName];
                }
                if (imagingMethodInfoMap != null && imagingMethodInfoMap.ContainsKey(colName))
                {
                    data[colName].ImagingMethodInfo = imagingMethodInfoMap[colName];
                }
            }
        }
    }
}
