/*
 * Groups the features chosen for one target node: a node name and NodeType, plus a list of
 * FeatureInfo and a list of ExpressionFeatureInfo. It reads and writes an XML element in the
 * ICMSchemaUtil.NS namespace, and Clone deep-copies both lists. GetElement writes all FeatureInfo
 * children before all ExpressionFeatureInfo children, and SetValuesFromXElement picks each kind
 * back out by element name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class FeatureSetting : ICloneable
    {
        /// <summary>
        /// 要素情報定義XMLのElement名
        /// </summary>
        public const string Element_Name = "FeatureSetting";

        #region フィールド定義

        private string targetNode;
        private NodeType targetNodeType;

        /// <summary>
        /// Both lists start empty, so a new instance can be written by GetElement without setting
        /// them first.
        /// </summary>
        private List<FeatureInfo> featureList = new List<FeatureInfo>();
        private List<ExpressionFeatureInfo> expressionFeatureList = new List<ExpressionFeatureInfo>();

        /// <summary>
        /// 要素情報
        /// </summary>
        public string TargetNode
        {
            get { return targetNode; }
            set { targetNode = value; }
        }

        /// <summary>
        /// ノード種別
        /// </summary>
        public NodeType TargetNodeType
        {
            get { return targetNodeType; }
            set { targetNodeType = value; }
        }

        /// <summary>
        /// 要素リスト
        /// </summary>
        public List<FeatureInfo> FeatureList
        {
            get { return featureList; }
            set { featureList = value; }
        }
        /// <summary>
        /// 指標式リスト
        /// </summary>
        public List<ExpressionFeatureInfo> ExpressionFeatureList
        {
            get { return expressionFeatureList; }
            set { expressionFeatureList = value; }
        }
        #endregion

        #region メソッド定義
        public static FeatureSetting GetInstance(XElement element)
        {
            var newIns = new FeatureSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            // A null TargetNode produces no attribute, while TargetNodeType, an enum, is always
            // written as its member name.
            outputElement.SetAttributeValue(ns + "TargetNode", TargetNode);
            outputElement.SetAttributeValue(ns + "TargetNodeType", TargetNodeType);

            for (int i = 0; i < FeatureList.Count; i++)
                outputElement.Add(FeatureList[i].GetElement());
            for (int i = 0; i < ExpressionFeatureList.Count; i++)
                outputElement.Add(ExpressionFeatureList[i].GetElement());

            return outputElement;

        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.TargetNode = (string)element.Attribute(ns + "TargetNode");

            // TargetNodeType is required: without it node_tnt is null and reading Value throws,
            // and a value naming no NodeType member makes Enum.Parse throw.
            XAttribute node_tnt = element.Attribute(ns + "TargetNodeType");
            this.TargetNodeType = (NodeType)Enum.Parse(typeof(NodeType), node_tnt.Value);

            var tmpFeatureList = new List<FeatureInfo>();
            // Children are selected by name, so FeatureInfo and ExpressionFeatureInfo children
            // reach the right list in any order, and children with other names are ignored.
            foreach (var eaF in element.Elements(ns + "FeatureInfo"))
            {
                tmpFeatureList.Add(FeatureInfo.GetInstance(eaF));
            }
            // The list is replaced rather than appended to, so after parsing it holds exactly the
            // FeatureInfo children that were found.
            this.FeatureList = tmpFeatureList;

            var tmpExpressionFeatureInfoList = new List<ExpressionFeatureInfo>();
            foreach (var eaF in element.Elements(ns + "ExpressionFeatureInfo"))
            {
                tmpExpressionFeatureInfoList.Add(ExpressionFeatureInfo.GetInstance(eaF));
            }
            this.ExpressionFeatureList = tmpExpressionFeatureInfoList;

        }

        public object Clone()
        {
            // MemberwiseClone copies TargetNode and TargetNodeType. Each list is then rebuilt with
            // cloned items, so the copy shares no list or item with the original; a null list
            // stays null.
            FeatureSetting copied = this.MemberwiseClone() as FeatureSetting;

            if (this.FeatureList != null)
            {
                copied.FeatureList = new List<FeatureInfo>();
                foreach (FeatureInfo info in this.FeatureList)
                {
                    copied.FeatureList.Add(info.Clone() as FeatureInfo);
                }
            }

            if (this.ExpressionFeatureList != null)
            {
                copied.ExpressionFeatureList = new List<ExpressionFeatureInfo>();
                foreach (ExpressionFeatureInfo info in this.ExpressionFeatureList)
                {
                    copied.ExpressionFeatureList.Add(info.Clone() as ExpressionFeatureInfo);
                }
            }
            return copied;
        }

        #endregion

    }
}
