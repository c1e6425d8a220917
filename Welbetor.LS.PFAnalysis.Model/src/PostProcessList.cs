/*
 * Holds a list of PostProcess items, written as PostProcess children of one XML element with an
 * optional StructVersion attribute. A new list carries version "2.0", while a list read from XML
 * keeps whatever the attribute held, or null when the attribute was absent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class PostProcessList : List<PostProcess>, ICloneable
    {
        public const string Element_Name = "PostProcessList";

        public const string Struct_Version = "2.0";
        public const string Struct_Version2 = "2.0";
        public const string Struct_Version1 = "1.0";

        /// <summary>
        /// Reading overwrites this default, so only lists created in code start at "2.0".
        /// </summary>
        private string structVersion = Struct_Version2;
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }


        public static PostProcessList GetInstance(XElement element)
        {
            PostProcessList instance = new PostProcessList();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // A null version, as left by reading an element without the attribute, is omitted, so
            // its absence survives a round trip.
            if (StructVersion != null)
            {
                element.SetAttributeValue(ns + "StructVersion", StructVersion);
            }
            foreach (PostProcess item in this)
            {
                element.Add(item.GetElement());
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute attStructVersion = element.Attribute(ns + "StructVersion");
            if (attStructVersion != null)
            {
                StructVersion = (string)attStructVersion;
            }
            else
            {
                StructVersion = null;
            }
            // Only children named PostProcess in the schema namespace are read; any other children
            // are ignored.
            foreach (XElement subElement in element.Elements(ns + "PostProcess"))
            {
                this.Add(PostProcess.GetInstance(subElement));
            }
        }

        //-----------------------------------------------------
        #region ICloneable メンバ
        public object Clone()
        {
            // The clone is built as a new list instead of with MemberwiseClone, so it gets its own
            // storage, and each item is cloned into it.
            PostProcessList obj = new PostProcessList();
            obj.StructVersion = this.StructVersion;
            foreach (PostProcess item in this)
            {
                obj.Add(item.Clone() as PostProcess);
            }
            return obj;
        }
        #endregion


    }

    

}
