/*
 * Keeps the list of statistics output entries, each of which names one group function. GetInstance
 * reads every OutputStatisticsInfo child into the list in document order, and GetElement writes
 * the entries back as children in list order. Clone gives the copy a new list of cloned entries.
 * OutputFeatureSettingList owns one instance and reads, writes and clones it along with its own
 * data.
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
    public class OutputStatisticsSetting : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（OutputStatisticsSetting）
        /// </summary>
        public const string Element_Name = "OutputStatisticsSetting";

        /// <summary>
        /// 総括設定リスト
        /// </summary>
        private List<OutputStatisticsInfo> outputStatisticsInfoList = new List<OutputStatisticsInfo>();
        /// <summary>
        /// 総括設定リスト
        /// </summary>
        public List<OutputStatisticsInfo> OutputStatisticsInfoList
        {
            // Starts empty, so an element without OutputStatisticsInfo children reads as an empty
            // list.
            get
            {
                return this.outputStatisticsInfoList;
            }
            set
            {
                this.outputStatisticsInfoList = value;
            }
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static OutputStatisticsSetting GetInstance(XElement element)
        {
            OutputStatisticsSetting outputStatisticsSetting = new OutputStatisticsSetting();

            outputStatisticsSetting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return outputStatisticsSetting;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns>XML要素データ</returns>
        public XElement GetElement()
        {
            // No attributes are written, because the element only wraps the entries.
            XElement element = new XElement(PFSchemaUtil.NS + Element_Name);

            foreach (OutputStatisticsInfo info in this.OutputStatisticsInfoList)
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
            // The given element must not be null, since its children are enumerated directly.
            // Entries are appended to the list created with the new instance.
            foreach (XElement infoElement in element.Elements(ns + OutputStatisticsInfo.Element_Name))
            {
                OutputStatisticsInfoList.Add(OutputStatisticsInfo.GetInstance(infoElement));
            }
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            OutputStatisticsSetting setting = this.MemberwiseClone() as OutputStatisticsSetting;
            // Replacing the list that MemberwiseClone shared keeps additions to or removals from
            // the copy away from the original.
            setting.OutputStatisticsInfoList = new List<OutputStatisticsInfo>();
            foreach (OutputStatisticsInfo info in this.OutputStatisticsInfoList)
            {
                setting.OutputStatisticsInfoList.Add(info.Clone() as OutputStatisticsInfo);
            }

            return setting;
        }
    }
}
