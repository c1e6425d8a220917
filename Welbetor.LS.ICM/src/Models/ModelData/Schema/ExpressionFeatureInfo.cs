/*
 * Describes one expression-based feature and maps it to and from an XML element. The feature has
 * an optional group function and decimal place, a caption, a data type, expression text and a list
 * of FeatureInfo elements. GetInstance parses through SetValuesFromXElement. GetElement writes the
 * attributes and then one child per FeatureInfo. Clone copies the object with a new list of cloned
 * FeatureInfo items. The two nullable values are written only when set and read only when their
 * attribute exists, so an absent attribute round-trips to null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ExpressionFeatureInfo : ICloneable
    {
        /// <summary>
        /// 指標式要素情報定義XMLのElement名
        /// </summary>
        public const string Element_Name = "ExpressionFeatureInfo";

        #region フィールド定義
        private GroupFunctionType? groupFunction;
        private string caption;
        private string dataType;
        private int? decimalPlace;
        private string expression;
        private List<FeatureInfo> featureInfoList;

        /// <summary>
        /// 累積オプション種別:選択式
        /// </summary>
        public GroupFunctionType? GroupFunction
        {
            get { return groupFunction; }
            set { groupFunction = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// データ型
        /// </summary>
        public string DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// 小数点位置
        /// </summary>
        public int? DecimalPlace
        {
            get { return decimalPlace; }
            set { decimalPlace = value; }
        }

        /// <summary>
        /// 指標式
        /// </summary>
        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        /// <summary>
        /// 指標式要素情報 要素リスト
        /// </summary>
        public List<FeatureInfo> FeatureInfoList
        {
            get { return featureInfoList; }
            set { featureInfoList = value; }
        }
        #endregion

        #region メソッド定義

        public static ExpressionFeatureInfo GetInstance(XElement element)
        {
            var newIns = new ExpressionFeatureInfo();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);

            // GroupFunction and DecimalPlace are written only when they hold a value, so reading
            // the element back leaves them null.
            if (GroupFunction != null)
                outputElement.SetAttributeValue(ns + "GroupFunction", GroupFunction);
            // The string attributes are always passed in, but SetAttributeValue with a null value
            // writes no attribute, so a null Caption, DataType or Expression is simply absent from
            // the output.
            outputElement.SetAttributeValue(ns + "Caption", Caption);
            outputElement.SetAttributeValue(ns + "DataType", DataType);
            if (DecimalPlace != null)
                outputElement.SetAttributeValue(ns + "DecimalPlace", DecimalPlace);
            outputElement.SetAttributeValue(ns + "Expression", Expression);

            for (int i = 0; i < FeatureInfoList.Count; i++)
                outputElement.Add(FeatureInfoList[i].GetElement());

            return outputElement;

        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var attElm_gf = element.Attribute(ns + "GroupFunction");
            if (attElm_gf != null)
                this.GroupFunction = (GroupFunctionType)Enum.Parse(typeof(GroupFunctionType), attElm_gf.Value);

            // The explicit string cast on XAttribute returns null for a missing attribute, so
            // these three properties may end up null.
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.DataType = (string)element.Attribute(ns + "DataType");
            XAttribute attElm_dp = element.Attribute(ns + "DecimalPlace");
            // The int cast parses the attribute text and throws if the text is not an integer.
            if (attElm_dp != null)
                this.DecimalPlace = (int)attElm_dp;
            this.Expression = (string)element.Attribute(ns + "Expression");

            var tmpFeatureInfoList = new List<FeatureInfo>();
            // Every child element is parsed as a FeatureInfo, whatever its name, so this element
            // is expected to hold only FeatureInfo children.
            foreach (var eaF in element.Elements())
            {
                tmpFeatureInfoList.Add(FeatureInfo.GetInstance(eaF));
            }
            // The list is always replaced with a new one, which is empty when the element has no
            // children.
            this.FeatureInfoList = tmpFeatureInfoList;
        }

        public object Clone()
        {
            ExpressionFeatureInfo copied = this.MemberwiseClone() as ExpressionFeatureInfo;

            // A null FeatureInfoList stays null in the copy through MemberwiseClone; otherwise
            // each item is cloned, so edits to the copy's items do not reach this instance.
            if (this.FeatureInfoList != null)
            {
                copied.FeatureInfoList = new List<FeatureInfo>();
                foreach (FeatureInfo info in this.FeatureInfoList)
                {
                    copied.FeatureInfoList.Add(info.Clone() as FeatureInfo);
                }
            }
            return copied;
        }
        #endregion
    }
}
