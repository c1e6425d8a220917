/*
 * Holds a list of output exclusion entries. GetInstance reads each OutputExcludeInfo child element
 * into the list in document order, and GetElement writes the entries back as children in list
 * order. Clone copies the list and every entry, so the copy shares neither. Each entry handles its
 * own XML through OutputExcludeInfo.GetInstance and GetElement.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 出力除外リストの設定
    /// </summary>
    [Serializable]
    public class OutputExcludeSetting : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（OutputExcludeSetting）
        /// </summary>
        public const string Element_Name = "OutputExcludeSetting";

        /// <summary>
        /// 出力除外リストの設定リスト
        /// </summary>
        private List<OutputExcludeInfo> outputExcludeInfoList = new List<OutputExcludeInfo>();
        /// <summary>
        /// Starts empty, so an element with no OutputExcludeInfo children reads as an empty list
        /// and writes back as an empty element.
        /// </summary>
        public List<OutputExcludeInfo> OutputExcludeInfoList
        {
            get
            {
                return this.outputExcludeInfoList;
            }
            set
            {
                this.outputExcludeInfoList = value;
            }
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static OutputExcludeSetting GetInstance(XElement element)
        {
            OutputExcludeSetting outputExcludeSetting = new OutputExcludeSetting();

            outputExcludeSetting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return outputExcludeSetting;
        }
        
        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns>XML要素データ</returns>
        public XElement GetElement()
        {
            // This element carries no attributes; all of its data sits in its children.
            XElement element = new XElement(PFSchemaUtil.NS + Element_Name);

            foreach (OutputExcludeInfo info in OutputExcludeInfoList)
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
            // Only children named OutputExcludeInfo in the given namespace are read, and other
            // children are ignored. Entries are appended, which relies on the list being empty on
            // the new instance that GetInstance creates.
            foreach (XElement infoElement in element.Elements(ns + "OutputExcludeInfo"))
            {
                OutputExcludeInfoList.Add(OutputExcludeInfo.GetInstance(infoElement));
            }
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            OutputExcludeSetting setting = this.MemberwiseClone() as OutputExcludeSetting;
            // A new list of cloned entries replaces the one that MemberwiseClone would otherwise
            // leave shared with the original.
            setting.OutputExcludeInfoList = new List<OutputExcludeInfo>();
            foreach (OutputExcludeInfo info in this.OutputExcludeInfoList)
            {
                setting.OutputExcludeInfoList.Add(info.Clone() as OutputExcludeInfo);
            }

            return setting;
        }
    }
}
