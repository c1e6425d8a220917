/*
 * Defines the 60 mm dish container on top of Dish. It gives a fixed type name and enum value,
 * builds file names from manufacturer and product ID, and saves and loads XML whose root element
 * is named Dish60mm. The constructor sets StructVersion. Both GetInstance and the default factory
 * therefore start from the current struct version before any loaded value replaces it. Field-level
 * XML conversion and post-clone copying are delegated to the inherited SetValuesToXElement,
 * SetValuesFromXElement and SetValuesFromCloneObject.
 */
using System;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public class Dish60mm : Dish
    {
        //! 定義

        /// <summary>ファイル形式のバージョン</summary>
        public const string Struct_Version = "1.0";
        /// <summary>現行バージョン</summary>
        public const string Current_Version = "1.0";

        /// <summary>XMLエレメント名</summary>
        public const string Element_Name = "Dish60mm";
        /// <summary>XMLエレメント名</summary>
        public const string Parameter_Element_Name = "DishParameter";

        /// <summary>ファイル名接頭辞</summary>
        public const string File_Name_Prefix = "Dish60mm";

        /// <summary>
        /// Every new instance, including those created by GetInstance before loading, starts with
        /// Struct_Version.
        /// </summary>
        public Dish60mm()
        {
            StructVersion = Struct_Version;
        }

        //! メソッド
        [XmlIgnore]
        public override string ContainerTypeName
        {
            // The same "Dish60mm" prefix is used for file names and at the start of ToString.
            get { return Dish60mm.File_Name_Prefix; }
        }

        [XmlIgnore]
        public override ESampleContainerType ContainerType
        {
            get { return ESampleContainerType.Dish60mm; }
        }

        /// <summary>
        /// The name is rebuilt from the current Manufacturer and ProductID. For manufacturer "M"
        /// and product "P" it becomes "Dish60mm_M_P". Nothing happens when FileInformation is null.
        /// </summary>
        public override void UpdateFilename()
        {
            if (FileInformation != null)
            {
                FileInformation.Name = Dish60mm.File_Name_Prefix + "_" + Manufacturer + "_" + ProductID;
            }
        }

        public override string ToInformation()
        {
            return Manufacturer + " " + ProductID;
        }

        public override string ToString()
        {
            // For example, ID "1", manufacturer "M", product "P" and a 50 mm observable circle
            // give "Dish60mm#1, M, P φ50".
            return this.ContainerTypeName + "#" + ID_Number + ", " + Manufacturer + ", " + ProductID + " φ" + ObservableCircleDiameter_mm.ToString();
        }

		/// <summary>
		/// XMLファイルからModelData.Schema.Dish60mmインスタンスを生成する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns></returns>
		public static new Dish60mm Load(string path)
		{
			// ReadPath records the file the instance came from.
			var result = GetInstance(ICMSchemaUtil.Load(path));
			if (result != null)
			{
				result.ReadPath = path;
			}
			return result;
		}

		public override void Save(string path)
        {
            // Unlike AutoFocusDataList.Save, this writes the element as it is, without stamping
            // creation or update times.
            ICMSchemaUtil.Save(path, GetElement());
        }

        public static Dish60mm GetInstance(XElement element)
        {
            var instance = new Dish60mm();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        public override XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Dish60mm.Element_Name);
            // GetElement passes true as the third argument, and GetHashInformationElement passes
            // false. Otherwise the two build the same root element.
            this.SetValuesToXElement(element, ns, true);
            return element;
        }

        public override XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Dish60mm.Element_Name);
            this.SetValuesToXElement(element, ns, false);
            // The attributes are namespace-qualified, so XML needs a prefix for them. Declaring
            // xmlns:icm fixes that prefix as "icm" instead of leaving LINQ to XML to generate one,
            // so the serialized text stays the same from call to call.
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);

            return element;
        }

        public override object Clone()
        {
            // MemberwiseClone gives a shallow copy of the same runtime type. The inherited
            // SetValuesFromCloneObject is then run on the copy.
            Dish60mm clone = (Dish60mm)MemberwiseClone();
            SetValuesFromCloneObject(clone);
            return clone;
        }

        /// <summary>
        /// This hides the base class's static factory. The ID is "1", the outer diameter 60 mm, the
        /// observable circle 50 mm, the bottom offset 0.70 mm and the cover thickness 0.90 mm.
        /// CreateUser is a fixed literal rather than Environment.UserName.
        /// </summary>
        public static new Dish60mm GenDefault_GeneralDish60mm()
        {
            string manufacturer = "NUNC";
            string productID = "150288";

            Dish60mm dish60mm = new Dish60mm()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation()
                {
                    Name = Dish60mm.File_Name_Prefix + "_" + manufacturer + "_" + productID,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                Manufacturer = manufacturer,
                ProductID = productID,
                OuterDiameter_mm = 60M,
                ObservableCircleDiameter_mm = 50M,
                BottomOffset_mm = 0.70M,
                CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                CoverGlassThickness_mm = 0.90M,
            };
            return dish60mm;
        }
}
}
