/*
 * Ties a target node, identified by name and node type, to the list of features to output for it.
 * GetInstance reads the node attributes and then every OutputFeatureInfo child in document order,
 * and GetElement writes the same shape back. Clone gives the copy its own list of cloned infos.
 * OutputFeatureSettingList holds these settings as its items.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 出力統計量の設定
    /// </summary>
    [Serializable]
    public class OutputFeatureSetting : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（OutputFeatureSetting）
        /// </summary>
        public const string Element_Name = "OutputFeatureSetting";

        /// <summary>
        /// 対象ノード
        /// </summary>
        private string targetNode;
        /// <summary>
        /// 対象ノード
        /// </summary>
        public string TargetNode
        {
            get
            {
                return this.targetNode;
            }
            set
            {
                this.targetNode = value;
            }
        }

        /// <summary>
        /// 対象ノードタイプ
        /// </summary>
        private NodeType targetNodeType;
        /// <summary>
        /// 対象ノードタイプ
        /// </summary>
        public NodeType TargetNodeType
        {
            get
            {
                return this.targetNodeType;
            }
            set
            {
                this.targetNodeType = value;
            }
        }

        /// <summary>
        /// 出力統計量リスト
        /// </summary>
        private List<OutputFeatureInfo> outputFeatureInfoList = new List<OutputFeatureInfo>();
        /// <summary>
        /// 出力統計量リスト
        /// </summary>
        public List<OutputFeatureInfo> OutputFeatureInfoList
        {
            // Starts empty, so a setting without OutputFeatureInfo children reads as an empty
            // list.
            get
            {
                return this.outputFeatureInfoList;
            }
            set
            {
                this.outputFeatureInfoList = value;
            }
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static OutputFeatureSetting GetInstance(XElement element)
        {
            OutputFeatureSetting setting = new OutputFeatureSetting();

            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return setting;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // A null TargetNode is left out of the element, and reading restores null through the
            // string cast.
            element.SetAttributeValue(ns + "TargetNode", this.TargetNode);
            // The node type is written by member name so that Enum.Parse can read it back.
            element.SetAttributeValue(ns + "TargetNodeType", this.TargetNodeType);

            // Infos are written in list order, which is also the order in which they are read
            // back.
            foreach (OutputFeatureInfo info in this.OutputFeatureInfoList)
            {
                element.Add(info.GetElement());
            }

            return element;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.TargetNode = (string)element.Attribute(ns + "TargetNode");
            // TargetNodeType is required: without the attribute there is no value for Enum.Parse,
            // and the read fails.
            this.TargetNodeType = (NodeType)Enum.Parse(typeof(NodeType), element.Attribute(ns + "TargetNodeType").Value);

            // Each matching child becomes one entry appended to the list created with the
            // instance; an element with no such children leaves the list empty.
            foreach (XElement infoElement in element.Elements(ns + OutputFeatureInfo.Element_Name))
            {
                this.OutputFeatureInfoList.Add(OutputFeatureInfo.GetInstance(infoElement));
            }
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            OutputFeatureSetting setting = this.MemberwiseClone() as OutputFeatureSetting;
            // A new list of cloned infos replaces the one that MemberwiseClone left shared.
            setting.OutputFeatureInfoList = new List<OutputFeatureInfo>();
            foreach (OutputFeatureInfo info in this.OutputFeatureInfoList)
            {
                setting.OutputFeatureInfoList.Add(info.Clone() as OutputFeatureInfo);
            }

            return setting;
        }
    }
}
