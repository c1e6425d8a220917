/*
 * Holds one group function chosen for statistics output and reads and writes it as a single
 * attribute of its own XML element. OutputStatisticsSetting keeps a list of these, reads one from
 * each matching child element, and writes them back in order. Clone returns a shallow copy, which
 * is complete because the only field is an enum.
 */
using System;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 出力する統計量情報
    /// </summary>
    [Serializable]
    public class OutputStatisticsInfo : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（OutputStatisticsInfo）
        /// </summary>
        public const string Element_Name = "OutputStatisticsInfo";

        /// <summary>
        /// 集合関数
        /// </summary>
        private GroupFunctionType groupFunction;
        /// <summary>
        /// 集合関数
        /// </summary>
        public GroupFunctionType GroupFunction
        {
            get
            {
                return this.groupFunction;
            }
            set
            {
                this.groupFunction = value;
            }
        }
    
        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static OutputStatisticsInfo GetInstance(XElement element)
        {
            OutputStatisticsInfo settingInfo = new OutputStatisticsInfo();

            settingInfo.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return settingInfo;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns>XML要素データ</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement elementInformation = new XElement(ns + Element_Name);
            // The enum is written by member name, which is the form Enum.Parse expects when
            // reading.
            elementInformation.SetAttributeValue(ns + "GroupFunction", this.GroupFunction);
            
            return elementInformation;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is required, and reading its value throws if it is missing. A name
            // that is not a member of the enum also makes Enum.Parse throw.
            this.GroupFunction = (GroupFunctionType)Enum.Parse(typeof(GroupFunctionType), element.Attribute(ns + "GroupFunction").Value);
        }
        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            return this.MemberwiseClone() as OutputStatisticsInfo;
        }
    }
}
