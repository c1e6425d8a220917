/*
 * Pairs a deep learning structure type with a file path and maps the pair to and from an XML
 * element whose two attributes sit in the PFSchemaUtil.NS namespace.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;

    using Welbetor.LS.PF.ModelCommon;

    [Serializable()]
    public class PreTrainFileInfo
    {
        public const string Element_Name = "PreTrainFileInfo";

        private DeepLearningStructureType structureType;
        public DeepLearningStructureType StructureType
        {
            get { return this.structureType; }
            set { this.structureType = value; }
        }

        private string filePath;
        public string FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        public static PreTrainFileInfo GetInstance(XElement element)
        {
            PreTrainFileInfo ret = new PreTrainFileInfo();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);

            // The enum is written by member name and read back with Enum.Parse, so renaming an
            // enum member makes files saved earlier unreadable.
            ret.SetAttributeValue(ns + "StructureType", this.StructureType);
            ret.SetAttributeValue(ns + "FilePath", this.FilePath);

            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Enum.Parse throws if the attribute is missing or names no member. FilePath reads as
            // null when its attribute is absent.
            this.StructureType = (DeepLearningStructureType)System.Enum.Parse(typeof(DeepLearningStructureType), element.Attribute(ns + "StructureType").Value);
            this.FilePath = (string)element.Attribute(ns + "FilePath");
        }

        public object Clone()
        {
            // The two fields are an enum value and an immutable string, so this shallow copy
            // behaves as a full copy.
            PreTrainFileInfo clone = this.MemberwiseClone() as PreTrainFileInfo;

            return clone;
        }
        /// <summary>
        /// base is object, so the text starts with the full type name. Then come ",StructureType:"
        /// with the enum member name and ",FilePath:" with the path, which is empty when FilePath
        /// is null.
        /// </summary>
        public override string ToString() {
            return base.ToString() +",StructureType:"+this.StructureType.ToString()+",FilePath:"+this.FilePath;
        }
    }
}
