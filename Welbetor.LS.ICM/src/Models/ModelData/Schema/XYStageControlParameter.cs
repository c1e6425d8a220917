using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Class for XYStage Control Parameter element.
    /// </summary>
    [Serializable]
    public class XYStageControlParameter : ICloneable
    {
        /// <summary>
        /// A name of the XML element.
        /// </summary>
        public const string Element_Name = "XYStageControlParameter";

        private int moveMode;

        /// <summary>
        /// XYStage move mode.
        /// </summary>
        public int MoveMode
        {
            get { return moveMode; }
            set { moveMode = value; }
        }

        /// <summary>
        /// Create instance from XElement.
        /// </summary>
        /// <param name="element">XElement.</param>
        /// <returns>XYStageControlParameter.</returns>
        public static XYStageControlParameter GetInstance(XElement element)
        {
            var ret = new XYStageControlParameter();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Get XElement of this instance.
        /// </summary>
        /// <returns>XElement.</returns>
        public XElement GetElement()
        {
            // The attribute is written with the schema namespace, so SetValuesFromXElement must
            // look it up with the same namespace or it will not find it.
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + XYStageControlParameter.Element_Name);
            ret.SetAttributeValue(ns + "MoveMode", MoveMode);
            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit int conversion of an XAttribute throws ArgumentNullException when the
            // MoveMode attribute is absent, so a file without it fails to load instead of
            // defaulting to zero.
            this.MoveMode = (int)element.Attribute(ns + "MoveMode");
        }

        /// <summary>
        /// Generate default instance.
        /// </summary>
        /// <returns>XYStageControlParameter.</returns>
        public static XYStageControlParameter GenDefault()
        {
            var ret = new XYStageControlParameter();
            // GenDefault always uses move mode 3; MoveMode is otherwise never range-checked here.
            ret.MoveMode = 3;
            return ret;
        }

        #region ICloneable メンバ

        /// <summary>
        /// コピーします。
        /// </summary>
        /// <returns>コピーしたオブジェクト。</returns>
        public object Clone()
        {
            // A shallow copy is a full copy here because the only field is an int.
            return MemberwiseClone();
        }
        #endregion
    }
}
