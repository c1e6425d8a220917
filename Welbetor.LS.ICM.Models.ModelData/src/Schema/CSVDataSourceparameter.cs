/*
 * Holds the CSV file search pattern and the column headers used to read well row, well column,
 * field index, object center X/Y/Z and the object's min/max X/Y. Every value is a string.
 * GetElement writes only the non-null values as namespaced attributes, and GetInstance reads back
 * only the attributes that are present. A missing attribute therefore leaves its property null
 * rather than restoring the default. The constants are the defaults that GenDefault assigns.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// CSVからViewer側で必要なデータを取得するために使用するCSVファイルのFile検索キーやColumn名の情報を定義する
    /// </summary>
    [Serializable]
    public class CSVDataSourceParameter : ICloneable
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "CSVDataSourceParameter";

        /// <summary>
        /// Default values used by GenDefault. They are not applied when reading XML, so a property
        /// whose attribute is absent stays null.
        /// </summary>
        public const string File_Search_Pattern = "Cell.csv";
        public const string Well_Row_Column_Name = "Row";
        public const string Well_Column_Column_Name = "Column";
        public const string Field_Column_Name = "FieldIndex";
        public const string X_Column_Name = "(Object1) X-CoordinateInWell";
        public const string Y_Column_Name = "(Object1) Y-CoordinateInWell";
        public const string Z_Column_Name = "(Object1) Z-Coordinate";
        public const string Min_X_Column_Name = "(Object1) MinX";
        public const string Min_Y_Column_Name = "(Object1) MinY";
        public const string Max_X_Column_Name = "(Object1) MaxX";
        public const string Max_Y_Column_Name = "(Object1) MaxY";

        /// <summary>
        /// File検索キー
        /// </summary>
        private string fileSearchPattern;

        /// <summary>
        /// ウエル列に対応するColumn名
        /// </summary>
        private string wellColumnColumnName;

        /// <summary>
        /// ウエル行に対応するColumn名
        /// </summary>
        private string wellRowColumnName;

        /// <summary>
        /// フィールドインデックスに対応するColumn名
        /// </summary>
        private string fieldColumnName;

        /// <summary>
        /// オブジェクト中心位置X座標に対応するColumn名
        /// </summary>
        private string xColumnName;

        /// <summary>
        /// オブジェクト中心位置Y座標に対応するColumn名
        /// </summary>
        private string yColumnName;

        /// <summary>
        /// オブジェクト中心位置Z座標に対応するColumn名
        /// </summary>
        private string zColumnName;

        /// <summary>
        /// X最小値に対応するColumn名
        /// </summary>
        private string minXColumnName;

        /// <summary>
        /// Y最小値に対応するColumn名
        /// </summary>
        private string minYColumnName;

        /// <summary>
        /// X最大値に対応するColumn名
        /// </summary>
        private string maxXColumnName;

        /// <summary>
        /// Y最大値に対応するColumn名
        /// </summary>
        private string maxYColumnName;

        /// <summary>
        /// The file search pattern is kept as a plain string; how it is matched against file names
        /// is left to the code that uses it.
        /// </summary>
        public string FileSearchPattern
        {
            get => fileSearchPattern;
            set => fileSearchPattern = value;
        }

        /// <summary>
        /// Holds the header of the column that gives the well's column number. The row number uses
        /// WellRowColumnName.
        /// </summary>
        public string WellColumnColumnName
        {
            get => wellColumnColumnName;
            set => wellColumnColumnName = value;
        }

        /// <summary>
        /// Holds the header of the column that gives the well's row number.
        /// </summary>
        public string WellRowColumnName
        {
            get => wellRowColumnName;
            set => wellRowColumnName = value;
        }

        public string FieldColumnName
        {
            get => fieldColumnName;
            set => fieldColumnName = value;
        }

        public string XColumnName
        {
            get => xColumnName;
            set => xColumnName = value;
        }

        public string YColumnName
        {
            get => yColumnName;
            set => yColumnName = value;
        }

        public string ZColumnName
        {
            get => zColumnName;
            set => zColumnName = value;
        }

        public string MinXColumnName
        {
            get => minXColumnName;
            set => minXColumnName = value;
        }

        public string MinYColumnName
        {
            get => minYColumnName;
            set => minYColumnName = value;
        }

        public string MaxXColumnName
        {
            get => maxXColumnName;
            set => maxXColumnName = value;
        }

        public string MaxYColumnName
        {
            get => maxYColumnName;
            set => maxYColumnName = value;
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static CSVDataSourceParameter GetInstance(XElement element)
        {
            // Starts from an instance whose fields are all null, so only attributes present in the
            // element get values.
            CSVDataSourceParameter csvDataSourceParameter = new CSVDataSourceParameter();
            csvDataSourceParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return csvDataSourceParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            // Attributes use ICMSchemaUtil.NS, and SetValuesFromXElement must look them up with
            // the same namespace.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Each null property is skipped, so an object with no values set produces an element
            // with no attributes. An empty string is still written.
            if (FileSearchPattern != null)
            {
                element.SetAttributeValue(ns + "FileSearchPattern", FileSearchPattern);
            }
            // Row is written before column here, which differs from the field order. Attribute
            // order plays no part in reading, since each attribute is found by name.
            if (WellRowColumnName != null)
            {
                element.SetAttributeValue(ns + "WellRowColumnName", WellRowColumnName);
            }
            if (WellColumnColumnName != null)
            {
                element.SetAttributeValue(ns + "WellColumnColumnName", WellColumnColumnName);
            }
            if (FieldColumnName != null)
            {
                element.SetAttributeValue(ns + "FieldColumnName", FieldColumnName);
            }
            if (XColumnName != null)
            {
                element.SetAttributeValue(ns + "XColumnName", XColumnName);
            }
            if (YColumnName != null)
            {
                element.SetAttributeValue(ns + "YColumnName", YColumnName);
            }
            if (ZColumnName != null)
            {
                element.SetAttributeValue(ns + "ZColumnName", ZColumnName);
            }
            if (MinXColumnName != null)
            {
                element.SetAttributeValue(ns + "MinXColumnName", MinXColumnName);
            }
            if (MinYColumnName != null)
            {
                element.SetAttributeValue(ns + "MinYColumnName", MinYColumnName);
            }
            if (MaxXColumnName != null)
            {
                element.SetAttributeValue(ns + "MaxXColumnName", MaxXColumnName);
            }
            if (MaxYColumnName != null)
            {
                element.SetAttributeValue(ns + "MaxYColumnName", MaxYColumnName);
            }

            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each lookup is optional. A missing attribute leaves the property at its current
            // value, which is null on a fresh instance from GetInstance.
            XAttribute fileSearchPatternAttribute = element.Attribute(ns + "FileSearchPattern");
            if (fileSearchPatternAttribute != null)
            {
                // The explicit conversion yields the attribute text unchanged, including an empty
                // string.
                FileSearchPattern = (string)fileSearchPatternAttribute;
            }
            XAttribute wellRowColumnNameAttribute = element.Attribute(ns + "WellRowColumnName");
            if (wellRowColumnNameAttribute != null)
            {
                WellRowColumnName = (string)wellRowColumnNameAttribute;
            }
            XAttribute wellColumnColumnNameAttribute = element.Attribute(ns + "WellColumnColumnName");
            if (wellColumnColumnNameAttribute != null)
            {
                WellColumnColumnName = (string)wellColumnColumnNameAttribute;
            }
            XAttribute fieldColumnNameAttribute = element.Attribute(ns + "FieldColumnName");
            if (fieldColumnNameAttribute != null)
            {
                FieldColumnName = (string)fieldColumnNameAttribute;
            }
            XAttribute xColumnNameAttribute = element.Attribute(ns + "XColumnName");
            if (xColumnNameAttribute != null)
            {
                XColumnName = (string)xColumnNameAttribute;
            }
            XAttribute yColumnNameAttribute = element.Attribute(ns + "YColumnName");
            if (yColumnNameAttribute != null)
            {
                YColumnName = (string)yColumnNameAttribute;
            }
            XAttribute zColumnNameAttribute = element.Attribute(ns + "ZColumnName");
            if (zColumnNameAttribute != null)
            {
                ZColumnName = (string)zColumnNameAttribute;
            }
            XAttribute minXColumnNameAttribute = element.Attribute(ns + "MinXColumnName");
            if (minXColumnNameAttribute != null)
            {
                MinXColumnName = (string)minXColumnNameAttribute;
            }
            XAttribute minYColumnNameAttribute = element.Attribute(ns + "MinYColumnName");
            if (minYColumnNameAttribute != null)
            {
                MinYColumnName = (string)minYColumnNameAttribute;
            }
            XAttribute maxXColumnNameAttribute = element.Attribute(ns + "MaxXColumnName");
            if (maxXColumnNameAttribute != null)
            {
                MaxXColumnName = (string)maxXColumnNameAttribute;
            }
            XAttribute maxYColumnNameAttribute = element.Attribute(ns + "MaxYColumnName");
            if (maxYColumnNameAttribute != null)
            {
                MaxYColumnName = (string)maxYColumnNameAttribute;
            }
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static CSVDataSourceParameter GenDefault()
        {
            // Fills every property from the constants above, so a default object writes all eleven
            // attributes in GetElement.
            CSVDataSourceParameter csvDataSourceParameter = new CSVDataSourceParameter
            {
                FileSearchPattern = File_Search_Pattern,
                WellRowColumnName = Well_Row_Column_Name,
                WellColumnColumnName = Well_Column_Column_Name,
                FieldColumnName = Field_Column_Name,
                XColumnName = X_Column_Name,
                YColumnName = Y_Column_Name,
                ZColumnName = Z_Column_Name,
                MinXColumnName = Min_X_Column_Name,
                MinYColumnName = Min_Y_Column_Name,
                MaxXColumnName = Max_X_Column_Name,
                MaxYColumnName = Max_Y_Column_Name,
            };

            return csvDataSourceParameter;
        }

        /// <summary>
        /// プロパティ情報から強いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // All fields are strings, which cannot be changed in place, so a memberwise copy
            // already behaves as an independent copy.
            return this.MemberwiseClone() as CSVDataSourceParameter;
        }

        /// <summary>
        /// プロパティ情報から弱いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            // This gives the same result as Clone, because there are no mutable nested objects to
            // share.
            return this.MemberwiseClone() as CSVDataSourceParameter;
        }
    }
}
