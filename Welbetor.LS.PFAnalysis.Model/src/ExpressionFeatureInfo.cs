/*
 * Describes a computed feature, defined by an expression over the FeatureInfo items in
 * FeatureInfoList, for a target object and an optional group function. ToName and ToCaption build
 * its identifying name and display text, borrowing the group short names from FeatureInfo, and
 * ToString joins the target-prefixed name with the expression caption. GetInstance fills a new
 * object from XML through SetValuesFromXElement, and GetElement writes the same attributes plus
 * one child element per FeatureInfo, so both must use the same attribute names. Clone copies the
 * contained features, and Equals identifies an expression by name, target and group function only.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Welbetor.LS.MeasurementMetaDataManager.Component.Interface.Record.FilterNorm;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    ///特徴情報計算式クラス
    /// </summary>
    [System.Serializable]
    public class ExpressionFeatureInfo : IFeatureInfo, ICloneable, IEquatable<IFeatureInfo>
    {
        public const string Element_Name = "ExpressionFeatureInfo";

        /// <summary>
        /// 特徴情報の対象オブジェクト名
        /// </summary>
        private string targetObjectName;

        /// <summary>
        /// 特徴情報の対象オブジェクト名
        /// </summary>
        public string TargetObjectName
        {
            get { return targetObjectName; }
            set { targetObjectName = value; }
        }

        /// <summary>
        /// 特徴情報のグループ処理内容
        /// </summary>
        private GroupFunctionType? groupFunction;

        /// <summary>
        /// 特徴情報のグループ処理内容
        /// </summary>
        public GroupFunctionType? GroupFunction
        {
            get { return groupFunction; }
            set { groupFunction = value; }
        }

        /// <summary>
        /// 計算式情報名
        /// </summary>
        private string name;

        /// <summary>
        /// 計算式情報名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 計算式情報の表示キャプション
        /// </summary>
        private string caption;

        /// <summary>
        /// 計算式情報の表示キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// データ型
        /// </summary>
        private string dataType = typeof(double).FullName;

        /// <summary>
        /// データ型
        /// </summary>
        public string DataType
        {
            // Defaults to the full name of System.Double; SetValuesFromXElement overwrites it with
            // the attribute text, which is null when the attribute is absent.
            get { return dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// 小数点位置
        /// </summary>
        private int? decimalPlace = 4;

        /// <summary>
        /// 小数点位置
        /// </summary>
        public int? DecimalPlace
        {
            // Defaults to 4; reading XML replaces it only when a DecimalPlace attribute exists.
            get { return decimalPlace; }
            set { decimalPlace = value; }
        }

        /// <summary>
        /// 計算式
        /// </summary>
        private string expression;

        /// <summary>
        /// 計算式
        /// </summary>
        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        /// <summary>
        /// 計算式の表示キャプション
        /// </summary>
        private string expressionCaption;

        /// <summary>
        /// 計算式の表示キャプション
        /// </summary>
        public string ExpressionCaption
        {
            get { return expressionCaption; }
            set { expressionCaption = value; }
        }

        /// <summary>
        /// この計算式が使用する特徴情報の定義
        /// </summary>
        private List<FeatureInfo> featureInfoList = new List<FeatureInfo>();

        /// <summary>
        /// この計算式が使用する特徴情報の定義
        /// </summary>
        public List<FeatureInfo> FeatureInfoList
        {
            get { return featureInfoList; }
            set { featureInfoList = value; }
        }

        /// <summary>
        ///特徴情報名
        /// </summary>
        /// <returns></returns>
        public string ToName()
        {
            return ToName(null);
        }

        /// <summary>
        ///特徴情報の名称を出力する。
        ///グループ化処理内容が特徴情報名の末尾へ、
        ///渡したリンク情報は冒頭へ追加される
        /// </summary>
        /// <returns>特徴情報の名称</returns>
        public string ToName(string linkName)
        {
            StringBuilder strBld = new StringBuilder();
            // The link text is prefixed with no separator: link "Nuc_", Name "Ratio" and group
            // Average give "Nuc_Ratio_AVG".
            if (linkName != null)
            {
                strBld.Append(linkName);
            }
            strBld.Append(Name);
            // Any group function set here must have an entry in
            // FeatureInfo.GroupFunctionTypeToShortName, otherwise the dictionary lookup throws
            // KeyNotFoundException.
            if (groupFunction != null)
            {
                //グループ化処理内容は特徴情報名末尾へ追加する
                strBld.Append("_" + FeatureInfo.GroupFunctionTypeToShortName[(GroupFunctionType)groupFunction]);
            }
            return strBld.ToString();
        }

        /// <summary>
        ///特徴情報表示文字列を出力する。
        /// </summary>
        /// <returns> 特徴情報表示文字列</returns>
        public string ToCaption(string linkName)
        {
            StringBuilder captionBld = new StringBuilder();
            // Unlike FeatureInfo.ToCaption, the link is shown only for a grouped expression and
            // only when it is non-empty; an ungrouped expression gets the bare caption.
            if (groupFunction != null && linkName != null && linkName != "")
            {
                //グループ化処理中はターゲットの後ろにリンク情報を表示
                captionBld.Append("(");
                captionBld.Append(linkName);
                captionBld.Append(") ");
            }
            captionBld.Append(Caption + " ");

            if (groupFunction != null)
            {
                //グループ化処理内容は特徴情報名末尾へ追加する
                captionBld.Append(FeatureInfo.GroupFunctionTypeToShortName[(GroupFunctionType)groupFunction] + " ");
            }
            // Every part ends with a space, and Caption + " " guarantees at least one character,
            // so dropping the last character trims exactly that trailing space: group Max, link
            // "Cell" and caption "Area" give "(Cell) Area MAX".
            return captionBld.ToString(0, captionBld.Length - 1);
        }

        public static ExpressionFeatureInfo GetInstance(XElement element)
        {
            var res = new ExpressionFeatureInfo();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + Element_Name);
            res.SetAttributeValue(ns + "TargetObjectName", this.TargetObjectName);
            // GroupFunction is written only when set, by the enum name that Enum.Parse reads back;
            // the other attributes are set unconditionally, and SetAttributeValue leaves out any
            // whose value is null.
            if (this.GroupFunction != null) res.SetAttributeValue(ns + "GroupFunction", this.GroupFunction);
            res.SetAttributeValue(ns + "Name", this.Name);
            res.SetAttributeValue(ns + "Caption", this.Caption);
            res.SetAttributeValue(ns + "DataType", this.DataType);
            res.SetAttributeValue(ns + "DecimalPlace", this.DecimalPlace);
            res.SetAttributeValue(ns + "Expression", this.Expression);
            res.SetAttributeValue(ns + "ExpressionCaption", this.ExpressionCaption);
            // Each used feature becomes a FeatureInfo child element, read back in the same order
            // by SetValuesFromXElement.
            foreach (var f in featureInfoList)
            {
                res.Add(f.GetElement());
            }
            return res;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.TargetObjectName = (string)element.Attribute(ns + "TargetObjectName");
            var att1 = element.Attribute(ns + "GroupFunction");
            if (att1 != null)
            {
                this.GroupFunction = (GroupFunctionType)Enum.Parse(typeof(GroupFunctionType), att1.Value);
            }
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.DataType = (string)element.Attribute(ns + "DataType");
            var att2 = element.Attribute(ns + "DecimalPlace");
            if (att2 != null)
            {
                this.DecimalPlace = (int)att2;
            }
            this.Expression = (string)element.Attribute(ns + "Expression");
            this.ExpressionCaption = (string)element.Attribute(ns + "ExpressionCaption");
            // Child features are appended to the existing list, which is empty for an instance
            // created by GetInstance; children with other element names are ignored.
            foreach (var f in element.Elements(ns + FeatureInfo.Element_Name))
            {
                this.FeatureInfoList.Add(FeatureInfo.GetInstance(f));
            }
        }
        public object Clone()
        {
            var res = this.MemberwiseClone() as ExpressionFeatureInfo;
            // A new list of cloned features keeps the two objects from sharing one list; strings
            // and nullable values are copied as they are by MemberwiseClone.
            res.FeatureInfoList = new List<FeatureInfo>();
            foreach (var f in this.FeatureInfoList) { res.FeatureInfoList.Add((FeatureInfo)f.Clone()); }
            return res;
        }

        public bool Equals(IFeatureInfo other)
        {
            // A FeatureInfo never equals an ExpressionFeatureInfo here, even with the same name
            // and target.
            if (!(other is ExpressionFeatureInfo))
            {
                return false;
            }
            else
            {
                var otherF = other as ExpressionFeatureInfo;
                // Expression, captions, data type, decimal place and the feature list are not
                // compared, so two expressions differing only in formula count as equal.
                return this.Name == otherF.Name && this.TargetObjectName == otherF.TargetObjectName && this.GroupFunction == otherF.GroupFunction;
            }
        }

        public override string ToString()
        {
            // The target object name serves as the link prefix: target "Cell", Name "Ratio", no
            // group and expression caption "R" give "CellRatio R".
            return ToName(this.targetObjectName) + " " + this.ExpressionCaption;
        }
    }
}
