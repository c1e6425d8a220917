// Written for the build: no part holds PCRPlate. HandlingSampleContainer names it (XmlInclude,
// and GetInstance builds it from a "PCRPlate" element) and ContainersInformation calls
// PCRPlate.GenDefaultList. Only those members and the abstract ones, in the style of Dish.
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public class PCRPlate : HandlingSampleContainer
    {
        public const string Current_Version = "1.0";
        public const string Struct_Version = Current_Version;

        // 要素の型名（GetInstanceはこの名前からクラスを引く）
        public const string Element_Name = "PCRPlate";
        public const string File_Name_Prefix = "PCR";

        public PCRPlate()
        {
            StructVersion = Struct_Version;
        }

        [XmlIgnore]
        public override EHandlingSampleContainerType HandlingContainerType { get { return EHandlingSampleContainerType.PCR; } }

        [XmlIgnore]
        public override ESampleContainerType ContainerType { get { return ESampleContainerType.Microplate; } }

        [XmlIgnore]
        public override decimal OffsetFromObservOrigin_mm { get { return AFCorrectedBottomOffset_mm - Dish.GeneralDishesBottomOffset_mm; } }

        [XmlIgnore]
        public override decimal SampleThickness_mm { get { return CoverGlassThickness_mm; } }

        [XmlIgnore]
        public override bool IsAF2ndPeekDetectable { get { return true; } }

        public override void UpdateFilename()
        {
            if (FileInformation != null)
            {
                FileInformation.Name = File_Name_Prefix + "_" + this.Manufacturer + "_" + this.ProductID;
            }
        }

        public override string ToInformation()
        {
            return Manufacturer + " " + ProductID;
        }

        public override void Save(string path)
        {
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        public override XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + Element_Name);
            SetValuesToXElement(result, ns, true);
            return result;
        }

        public override XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + Element_Name);
            SetValuesToXElement(result, ns, false);
            //Hash値のInputとして，明示的に使用するNamespaceを指定
            result.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return result;
        }

        public override object Clone()
        {
            PCRPlate clone = (PCRPlate)this.MemberwiseClone();
            SetValuesFromCloneObject(clone);
            return clone;
        }

        /// <summary>
        /// The PCR plates shipped as defaults. No part of the code names a PCR plate product, so
        /// there are none.
        /// </summary>
        public static List<PCRPlate> GenDefaultList()
        {
            return new List<PCRPlate>();
        }
    }
}
