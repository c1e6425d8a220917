/*
 * Holds the XY stage move mode as an int and converts it to and from an XML element whose MoveMode
 * attribute carries it in the ICMSchemaUtil.NS namespace. GetInstance reads an element, and
 * GetElement writes one. GenDefault sets mode 3, and Clone copies the object.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Xyステージ制御パラメータを表すクラス
    /// </summary>
    [Serializable]
    public class XYStageControlParameter : ICloneable
    {
        /// <summary>
        /// XMLのルート要素名
        /// </summary>
        public const string Element_Name = "XYStageControlParameter";

        /// <summary>
        /// ステージ制御モード
        /// </summary>
        private int moveMode;
        /// <summary>
        /// Any int is accepted here; nothing in this class checks which modes exist.
        /// </summary>
        public int MoveMode
        {
            get { return moveMode; }
            set { moveMode = value; }
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        public static XYStageControlParameter GetInstance(XElement element)
        {
            XYStageControlParameter instance = new XYStageControlParameter();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        /// <summary>
        /// XMLのエレメントを取得する
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement ele = new XElement(ns + Element_Name);
            // Written as a plain integer attribute, which the int conversion in
            // SetValuesFromXElement reads back unchanged.
            ele.SetAttributeValue(ns + "MoveMode", MoveMode);
            return ele;
        }
        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Throws if MoveMode is missing or is not an integer; no default is applied when
            // reading.
            MoveMode = (int)element.Attribute(ns + "MoveMode");
        }

        public static XYStageControlParameter GenDefault()
        {
            XYStageControlParameter p = new XYStageControlParameter();
            p.MoveMode = 3; // 常にワーク切換を行う
            return p;
        }

        public object Clone()
        {
            // The single int field makes the MemberwiseClone copy independent of the source.
            return this.MemberwiseClone();
        }
    }
}
