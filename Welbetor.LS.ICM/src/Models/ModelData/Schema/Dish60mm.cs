/*
 * Describes a 60 mm dish sample container and converts it to and from the XML schema. Load reads
 * an element through ICMSchemaUtil, fills a new instance with the inherited reader, then sets
 * ReadPath, which triggers the inherited hash update. Save writes the full element. GetElement and
 * GetHashInformationElement share the inherited writer and differ only in full-set mode and in
 * declaring the icm prefix. GenDefault_GeneralDish60mm builds a preset with fixed dimensions.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    ///     Dish60mmサンプル容器情報
    /// </summary>
    public class Dish60mm : Dish
    {
        /// <summary>
        /// Written to files as StructVersion. A new instance gets it from the constructor, but
        /// loading replaces it with whatever the file holds.
        /// </summary>
        public const string Struct_Version = "1.0";
        public const string Current_Version = "1.0";

        /// <summary>
        /// Used both as the XML element name and as ContainerTypeName. SampleContainer.GetInstance
        /// maps an element with this local name back to a class in this namespace, so it must match
        /// the class name.
        /// </summary>
        public const string Element_Name = "Dish60mm";
        public const string Parameter_Element_Name = "DishParameter";
        public const string File_Name_Prefix = "Dish60mm";

        public Dish60mm()
        {
            StructVersion = Struct_Version;
        }

        [XmlIgnore]
        public override string ContainerTypeName
        {
            get
            {
                return Element_Name;
            }
        }

        [XmlIgnore]
        public override ESampleContainerType ContainerType
        {
            get
            {
                return ESampleContainerType.Dish60mm;
            }
        }

        /// <summary>
        /// For example, with ID 1 and a 50 mm observable circle, the text reads "Dish60mm#1,
        /// &lt;manufacturer&gt;, &lt;product ID&gt; φ50".
        /// </summary>
        public override string ToString()
        {
            return ContainerTypeName + "#" + ID_Number + ", " + Manufacturer + ", " + ProductID + " φ" + ObservableCircleDiameter_mm;
        }

        /// <summary>
        /// Hides SampleContainer.Load. This version skips the version upgrade hook and builds a
        /// Dish60mm whatever the element's name is.
        /// </summary>
        public static new Dish60mm Load(string path)
        {
            // ReadPath is set last so that the hash its setter computes comes from the loaded
            // values.
            var result = GetInstance(ICMSchemaUtil.Load(path));
            if (result != null)
            {
                result.ReadPath = path;
            }
            return result;
        }

        public override void Save(string path)
        {
            // Always writes the full element, including file information.
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        public static new Dish60mm GetInstance(XElement element)
        {
            var result = new Dish60mm();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public override XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            SetValuesToXElement(element, ns, true);
            return element;
        }

        public override XElement GetHashInformationElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Passing false selects hash mode, which leaves out the version, validity, file
            // information and other full-set-only parts in the base writer, so editing those does
            // not change XMLDataHash.
            SetValuesToXElement(element, ns, false);
            // Declares the icm prefix so the element's string form, which is what gets hashed,
            // uses that prefix for the namespace.
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return element;
        }

        public override object Clone()
        {
            Dish60mm cloneObject = (Dish60mm)this.MemberwiseClone();
            // MemberwiseClone shares reference members. This call gives the clone its own
            // LegacyHashList copy, while FileInformation stays shared with the original.
            this.SetValuesFromCloneObject(cloneObject);
            return (object)cloneObject;
        }


        public static Dish60mm GenDefault_GeneralDish60mm()
        {
            var manufacturer = "NUNC";
            var productID = "150288";
            // CreateTime is the current time, so presets built at different moments differ in
            // their file information. The file name is formed as Dish60mm_<manufacturer>_<product
            // ID>.
            return new Dish60mm()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                FileInformation = new FileInformation()
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + productID,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                IsOriginalData = true,
                Manufacturer = manufacturer,
                ProductID = productID,

                OuterDiameter_mm = 60M,
                ObservableCircleDiameter_mm = 50M,
                BottomOffset_mm = 0.7M,

                CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                CoverGlassThickness_mm = 0.90M,
            };
        }
    }
}
