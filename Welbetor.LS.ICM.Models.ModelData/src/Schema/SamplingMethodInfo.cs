/*
 * Holds how cells are sampled, as a sampling mode and a pooling flag, and converts them to and
 * from a SamplingMethodInfo XML element. Besides the static GetInstance, the public
 * SetValueFromXElement overloads refill an existing instance in place. GenDefault gives preset
 * starting values, and Clone gives an independent copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 採取方法情報
    /// </summary>
    [Serializable]
    public class SamplingMethodInfo : ICloneable
    {
        public const string Element_Name = "SamplingMethodInfo";

        /// <summary>
        /// 採取方法
        /// </summary>
        public CellSamplingMode Method { get; set; }

        /// <summary>
        /// プールフラグ
        /// </summary>
        public bool DoPool { get; set; }

        /// <summary>
        /// XMLのXElement型にシリアライズされた実験情報から採取方法情報情報を取得する
        /// </summary>
        /// <param name="element">XMLのXElement型にシリアライズされた採取方法情報</param>
        /// <returns>採取方法情報</returns>
        public static SamplingMethodInfo GetInstance(XElement element)
        {
            SamplingMethodInfo output = new SamplingMethodInfo();

            output.SetValueFromXElement(element, ICMSchemaUtil.NS);

            return output;
        }

        /// <summary>
        /// 採取方法情報のXElement型の入れ物を取得する
        /// </summary>
        /// <returns>採取方法のXMLのXElement型の入れ物</returns>
        public XElement GetXElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);

            // Method is written by its enum member name and DoPool as "true" or "false", which are
            // the forms the read path parses.
            element.SetAttributeValue(ns + "Method", this.Method);
            element.SetAttributeValue(ns + "DoPool", this.DoPool);

            return element;
        }

        /// <summary>
        /// XMLのXElement型から採取方法情報へ変換する
        /// </summary>
        /// <param name="element">XMLのXElement型にシリアライズされた採取方法情報</param>
        public void SetValueFromXElement(XElement element)
        {
            // This is the two-argument form with the namespace fixed to ICMSchemaUtil.NS, the same
            // one GetXElement writes with.
            this.SetValueFromXElement(element, ICMSchemaUtil.NS);
        }

        /// <summary>
        /// XMLのXElement型から採取方法情報へ変換する
        /// </summary>
        /// <param name="element">XMLのXElement型にシリアライズされた採取方法情報</param>
        /// <param name="ns">名前空間</param>
        public void SetValueFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required. A missing Method makes .Value throw, and a name that
            // is not a CellSamplingMode member makes Enum.Parse throw.
            this.Method = (CellSamplingMode)Enum.Parse(typeof(CellSamplingMode), element.Attribute(ns + "Method").Value);
            this.DoPool = (bool)element.Attribute(ns + "DoPool");
        }

        /// <summary>
        /// Returns automatic discharge with pooling on, instead of the zero enum value and false
        /// that a bare constructor leaves.
        /// </summary>
        public static SamplingMethodInfo GenDefault()
        {
            return new SamplingMethodInfo()
            {
                Method = CellSamplingMode.AutomaticDischarge,
                DoPool = true,
            };
        }

        public object Clone()
        {
            // Both properties are value types, so the memberwise copy is fully independent.
            return MemberwiseClone() as SamplingMethodInfo;
        }
    }
}
