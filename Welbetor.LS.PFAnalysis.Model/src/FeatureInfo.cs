/*
 * Describes one measured feature of an analysed object: its feature type, target object, input
 * channel, group function, display settings and a list of parameter values. ToName builds the
 * identifying name from those parts and ToCaption the display text, using the shared statics
 * GroupFunctionTypeToShortName and ChPrefix, which ExpressionFeatureInfo also reads. GetInstance
 * and GetElement convert to and from XML, every attribute being optional and the parameters being
 * stored as child elements that are rebuilt through ValueData.Get_Instance_Function_Dic. Clone
 * copies the parameter list, and Equals identifies a feature by name, target, channel and group
 * function.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.MeasurementMetaDataManager.Component.Implementation.Record.FilterNorm;
using Welbetor.LS.MeasurementMetaDataManager.Component.Interface.Record.Condition;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 特徴情報を表すクラス
    /// </summary>
    [System.Serializable]
    public class FeatureInfo : IFeatureInfo, ICloneable, IEquatable<IFeatureInfo>
    {
        /// <summary>
        /// グループ化方法とグループ化名称の変換辞書
        /// </summary>
        public static Dictionary<GroupFunctionType, string> GroupFunctionTypeToShortName = new Dictionary<GroupFunctionType, string>()
        {
            { GroupFunctionType.Average, "AVG" },
            { GroupFunctionType.Count, "COUNT" },
            { GroupFunctionType.Max, "MAX" },
            { GroupFunctionType.Median, "MEDIAN" },
            { GroupFunctionType.Min, "MIN" },
            { GroupFunctionType.StandardDeviation, "SD" },
            { GroupFunctionType.Total, "TOTAL" }
        };

        //特徴情報の特定にこのインスタンスを使用する。
        public static FeatureInfo dummyFeature = new FeatureInfo
        {
            DataType = typeof(int).FullName
        };

        /// <summary>
        /// 入力チャネルの接頭辞
        /// </summary>
        public static string ChPrefix = "CH";

        /// <summary>
        /// ExpressionFeatureInfo uses this same name to find its FeatureInfo children.
        /// </summary>
        public const string Element_Name = "FeatureInfo";

        //特徴情報の対象オブジェクト名
        private string targetObjectName;

        //特徴情報の対象オブジェクト名
        public string TargetObjectName
        {
            get { return targetObjectName; }

            set { targetObjectName = value; }
        }

        //特徴情報種別
        private AnalysisFeatureType? featureType;


        //特徴情報種別
        public AnalysisFeatureType? FeatureType
        {
            get { return featureType; }

            set { featureType = value; }
        }


        /// <summary>
        /// Null means the feature is not grouped; ToName and ToCaption then add no group suffix.
        /// </summary>
        private GroupFunctionType? groupFunction;


        //特徴情報のグループ処理内容
        public GroupFunctionType? GroupFunction
        {
            get { return groupFunction; }

            set { groupFunction = value; }
        }

        //特徴情報の名称
        public string Name
        {
            get
            {
                // Name has no setter and comes only from FeatureType: an unset type gives an empty
                // string, so Equals treats two untyped features as having the same name.
                if (featureType == null)
                {
                    return "";
                }
                else
                {
                    return featureType.ToString();
                }
            }

        }

        //特徴情報の表示キャプション
        private string caption;


        //特徴情報の表示キャプション
        public string Caption
        {
            get { return caption; }

            set { caption = value; }
        }

        //特徴情報のデータ型
        private string dataType;


        //特徴情報のデータ型
        public string DataType
        {
            get { return dataType; }

            set { dataType = value; }
        }


        //特徴情報の単位
        private string unit;


        //特徴情報の単位
        public string Unit
        {
            get { return unit; }

            set { unit = value; }
        }

        //特徴情報の小数点位置
        private int? decimalPlace;


        //特徴情報の小数点位置
        public int? DecimalPlace
        {
            get { return decimalPlace; }

            set { decimalPlace = value; }
        }


        //特徴情報の抽出対象の入力チャネル
        private int? targetChannel;


        //特徴情報の抽出対象の入力チャネル
        public int? TargetChannel
        {
            get { return targetChannel; }

            set { targetChannel = value; }
        }

        //特徴情報のパラメータリスト
        private List<IValueData> parameterList = new List<IValueData>();

        //特徴情報のパラメータリスト
        public List<IValueData> ParameterList
        {
            get { return parameterList; }

            set { parameterList = value; }
        }
        


        /// <summary>
        /// 特徴情報名称
        /// </summary>
        /// <returns></returns>
        public string ToName()
        {
            return ToName(null);
        }


        /// <summary>
        /// 特徴情報の名称を出力する。
        /// チャネルは特徴情報名末尾へ、
        /// グループ化処理内容が特徴情報名の末尾へ、
        /// 渡したリンク情報は冒頭へ追加される
        /// </summary>
        /// <param name="linkName"></param>
        /// <returns></returns>
        public string ToName(string linkName)
        {
            StringBuilder strBld = new StringBuilder();

            // Parts are joined with no separator except the underscore before the group name: link
            // "Nuc", a feature type named Size, channel 2 and Average give "NucSizeCH2_AVG".
            if (linkName != null)
            {
                strBld.Append(linkName);
            }
            if (featureType != null)
            {
                strBld.Append((AnalysisFeatureType)featureType);
            }
            // ChPrefix is a mutable static, so changing it alters the names of all features at
            // once, and names built before and after the change differ.
            if (targetChannel != null)
            {
                //入力チャネルは特徴情報名末尾へ追加する
                strBld.Append(ChPrefix + (int)targetChannel);
            }
            // The group value must be a key of GroupFunctionTypeToShortName, which covers seven
            // group functions; any other value makes the lookup throw KeyNotFoundException.
            if (groupFunction != null)
            {
                //グループ化処理内容は特徴情報名末尾へ追加する
                strBld.Append("_" + GroupFunctionTypeToShortName[(GroupFunctionType)groupFunction]);
            }
            return strBld.ToString();
        }
        /// <summary>
        /// 特徴情報表示文字列を出力する。
        /// </summary>
        /// <param name="linkName">リンク情報</param>
        /// <returns></returns>
        public string ToCaption(string linkName)
        {
            StringBuilder captionBld = new StringBuilder();
            // Unlike ExpressionFeatureInfo.ToCaption, a non-empty link is shown whether or not the
            // feature is grouped.
            if (linkName != null && linkName != "")
            {      
                //リンク情報を表示
                captionBld.Append("(" + linkName + ") ");
            }
            // An explicit caption replaces the type and channel parts; only when it is null or
            // empty is the text built from the feature type and CH channel, so type Size and
            // channel 1 give "Size CH1".
            if (caption == null || caption == "")
            {
                if (featureType != null)
                {
                    captionBld.Append(featureType + " ");
                }
                if (targetChannel != null)
                {
                    //入力チャネルは特徴情報名末尾へ追加する
                    captionBld.Append(ChPrefix + (int)targetChannel + " ");
                }
            }
            else
            {
                captionBld.Append(caption + " ");
            }
            if (groupFunction != null)
            {
                //グループ化処理内容は特徴情報名末尾へ追加する
                captionBld.Append(GroupFunctionTypeToShortName[(GroupFunctionType)groupFunction] + " ");
            }
            // Each appended part ends with a space, and cutting the last character removes the
            // final one: link "Cell", caption "Area" and Min give "(Cell) Area MIN".
            return captionBld.ToString(0, captionBld.Length - 1);
        }

        public static FeatureInfo GetInstance(XElement element)
        {
            var res = new FeatureInfo();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + Element_Name);
            // Each optional attribute is written only when set, matching SetValuesFromXElement,
            // which leaves a field at its default when its attribute is absent.
            if (this.TargetObjectName != null)
                res.SetAttributeValue(ns + "TargetObjectName", this.TargetObjectName);
            if (this.FeatureType != null)
                res.SetAttributeValue(ns + "FeatureType", this.FeatureType);
            if (this.GroupFunction != null)
                res.SetAttributeValue(ns + "GroupFunction", this.GroupFunction);
            if (this.Caption != null)
                res.SetAttributeValue(ns + "Caption", this.Caption);
            // DataType is set without a check, but SetAttributeValue with a null value adds no
            // attribute, so a null type is omitted as well.
            res.SetAttributeValue(ns + "DataType", this.DataType);
            if (this.Unit != null)
                res.SetAttributeValue(ns + "Unit", this.Unit);
            if (this.DecimalPlace != null)
                res.SetAttributeValue(ns + "DecimalPlace", this.DecimalPlace);
            if (this.TargetChannel != null)
                res.SetAttributeValue(ns + "TargetChannel", this.TargetChannel);
            // Parameters are written after the attributes as child elements, in list order.
            this.SetElementParameterList(res);
            return res;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var att1 = element.Attribute(ns + "TargetObjectName");
            if (att1 != null)
                this.TargetObjectName = (string)att1;
            var att2 = element.Attribute(ns + "FeatureType");
            if (att2 != null)
                this.FeatureType = (AnalysisFeatureType)Enum.Parse(typeof(AnalysisFeatureType), att2.Value);
            var att3 = element.Attribute(ns + "GroupFunction");
            if (att3 != null)
            {
                this.GroupFunction = (GroupFunctionType)Enum.Parse(typeof(GroupFunctionType), att3.Value);
            }
            var att4 = element.Attribute(ns + "Caption");
            if (att4 != null)
                this.Caption = (string)att4;
            var att5 = element.Attribute(ns + "DataType");
            if (att5 != null)
                this.DataType = (string)att5;
            var att6 = element.Attribute(ns + "Unit");
            if (att6 != null)
                this.Unit = (string)att6;
            var att7 = element.Attribute(ns + "DecimalPlace");
            if (att7 != null)
            {
                this.DecimalPlace = (int)att7;
            }
            var att8 = element.Attribute(ns + "TargetChannel");
            if (att8 != null)
            {
                this.TargetChannel = (int)att8;
            }
            // ParameterList is replaced rather than appended to, so any parameters the instance
            // held before are dropped.
            this.ParameterList = GetInstanceParameterList(element);
        }


        /// <summary>
        /// XMLに特徴判定情報後のパラメータを吐く
        /// </summary>
        /// <param name="element"></param>
        private void SetElementParameterList(XElement element)
        {
            // Each parameter writes its own element, whose local name is later the key
            // GetInstanceParameterList uses to rebuild it.
            for (int i = 0; i < this.ParameterList.Count; i++)
            {
                element.Add(this.parameterList[i].GetElement());
            }
        }

        /// <summary>
        /// 特徴情報検索条件取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static List<IValueData> GetInstanceParameterList(XElement element)
        {
            var res = new List<IValueData>();

            //ここからはXMLにあるfeatureの中にあるValueData系クラスを生成します。
            foreach (XElement el in element.Elements())
            {
                // All children are scanned regardless of namespace and matched by local name only;
                // children without a registered factory are skipped and not kept.
                if (ValueData.Get_Instance_Function_Dic.ContainsKey(el.Name.LocalName))
                {
                    res.Add(ValueData.Get_Instance_Function_Dic[el.Name.LocalName](el));
                }
            }

            return res;

        }

        public object Clone()
        {
            var res = this.MemberwiseClone() as FeatureInfo;
            res.ParameterList = new List<IValueData>();
            // Each parameter is cloned into a new list so the copies do not share parameter
            // objects; the other fields are strings and nullable values copied by MemberwiseClone.
            foreach (var p in this.ParameterList) { res.ParameterList.Add(p.Clone() as IValueData); }
            return res;
        }

        public bool Equals(IFeatureInfo other)
        {
            // Returns false for any other IFeatureInfo, including an ExpressionFeatureInfo with
            // the same name and target.
            if (!(other is FeatureInfo))
            {
                return false;
            }
            else
            {
                var otherF = other as FeatureInfo;
                // Caption, data type, unit, decimal place and parameters are ignored, so two
                // features differing only in parameter values count as equal.
                return this.Name == otherF.Name && this.TargetObjectName == otherF.TargetObjectName && this.TargetChannel == otherF.TargetChannel && this.GroupFunction == otherF.GroupFunction;
            }
        }

        public override string ToString()
        {
            // The target object name is used as the link prefix, so target "Cell" with Min and no
            // type or channel gives "Cell_MIN".
            return ToName(this.targetObjectName);
        }
    }
}
