/*
 * A post-processing step with no data of its own: writing produces an empty PostProcess element,
 * and reading sets nothing. Only the number of steps in a protocol's list survives a save and
 * load.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{

    [Serializable]
    public class PostProcess : ICloneable
    {
        public const string Element_Name = "PostProcess";


        public static PostProcess GetInstance(XElement element)
        {
            PostProcess instance = new PostProcess();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
        }
 
        #region ICloneable メンバ

        public object Clone()
        {
            // With no fields to copy, a shallow copy is a complete clone.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
