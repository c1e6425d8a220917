/*
 * Holds a single integer setting, the auto-analysis mode switch cancel timer, and converts it to
 * and from an XML element in the PFSchemaUtil namespace. GetInstance reads the one attribute
 * GetElement writes, and GenDefault gives the default value. Clone makes a memberwise copy, which
 * is complete because the only field is an int.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 自動解析パラメータ
    /// </summary>
    [Serializable]
    public class AutoAnalysisParameter : ICloneable
    {
        /// <summary>
        /// 自動解析パラメータ
        /// </summary>
        public const string Element_Name = "AutoAnalysisParameter";

        /// <summary>
        /// 自動解析モード切り替えキャンセルタイマ（ミリ秒）
        /// </summary>
        private int autoAnalysisModeSwitchCancelTimer;

        /// <summary>
        /// 自動解析モード切り替えキャンセルタイマ（ミリ秒）
        /// </summary>
        public int AutoAnalysisModeSwitchCancelTimer
        {
            get { return autoAnalysisModeSwitchCancelTimer; }
            set { autoAnalysisModeSwitchCancelTimer = value; }
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static AutoAnalysisParameter GetInstance(XElement element)
        {
            var instance = new AutoAnalysisParameter();

            // The timer attribute is required: when it is missing the int cast throws, and a value
            // that is not an integer throws FormatException.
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

            // 自動解析モード切り替えキャンセルタイマ
            element.SetAttributeValue(ns + "AutoAnalysisModeSwitchCancelTimer", AutoAnalysisModeSwitchCancelTimer);

            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 自動解析モード切り替えキャンセルタイマ(必須)
            AutoAnalysisModeSwitchCancelTimer = (int)element.Attribute(ns + "AutoAnalysisModeSwitchCancelTimer");
        }

        /// <summary>
        /// デフォルトインスタンスを生成します
        /// </summary>
        /// <returns>デフォルトインスタンス</returns>
        public static AutoAnalysisParameter GenDefault()
        {
            // A plain constructor leaves the timer at 0; only GenDefault sets 30.
            return new AutoAnalysisParameter() { AutoAnalysisModeSwitchCancelTimer = 30 };
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // With a single int field, the memberwise copy shares nothing with the source.
            return this.MemberwiseClone() as AutoAnalysisParameter;
        }
    }
}
