/*
 * Holds the maximum number of processed batch jobs to keep and converts it to and from an XML
 * element in the PFSchemaUtil namespace. GetElement writes the one attribute that
 * SetValuesFromXElement requires. GenDefault supplies 50, and Clone returns a memberwise copy,
 * complete because the only field is an int.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// バッチ解析解析パラメータ
    /// </summary>
    [Serializable]
    public class BatchAnalysisParameter : ICloneable
    {
        /// <summary>
        /// バッチ解析パラメータ
        /// </summary>
        public const string Element_Name = "BatchAnalysisParameter";

        /// <summary>
        /// 処理済バッチ解析の最大保持数
        /// </summary>
        private int maxProcessedJobCount;

        /// <summary>
        /// 処理済バッチ解析の最大保持数
        /// </summary>
        public int MaxProcessedJobCount
        {
            get { return maxProcessedJobCount; }
            set { maxProcessedJobCount = value; }
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static BatchAnalysisParameter GetInstance(XElement element)
        {
            var instance = new BatchAnalysisParameter();

            // A missing MaxProcessedJobCount attribute makes the int cast throw, so the element
            // must come from GetElement or match its layout.
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <returns>要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // 処理済進行状況の最大数
            element.SetAttributeValue(ns + "MaxProcessedJobCount", MaxProcessedJobCount);

            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 処理済進行状況の最大数(必須)
            MaxProcessedJobCount = (int)element.Attribute(ns + "MaxProcessedJobCount");
        }

        /// <summary>
        /// デフォルトインスタンスを生成します
        /// </summary>
        /// <returns>デフォルトインスタンス</returns>
        public static BatchAnalysisParameter GenDefault()
        {
            // The constructor alone leaves the count at 0, so code that builds settings without
            // GenDefault gets that value.
            return new BatchAnalysisParameter() { MaxProcessedJobCount = 50 };
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return this.MemberwiseClone() as BatchAnalysisParameter;
        }

    }
}
