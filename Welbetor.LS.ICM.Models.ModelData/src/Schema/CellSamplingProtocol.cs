/*
 * Stores a cell sampling protocol: a structure version string, a selection method, and four
 * optional parts for sampling method info, sampling parameters, chart view and data extraction.
 * Each part is read and written through its own type's GetInstance and element method, and a null
 * part is skipped both ways. Clone replaces each non-null part with that part's own Clone, while
 * ReferClone keeps the same part objects. GenDefault builds a starting protocol with the user
 * selection method.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable()]
   public class CellSamplingProtocol : ICloneable
   {
        /// <summary>
        /// 構造定義バージョン
        /// </summary>
        public const string Struct_Version = "1.0";
       /// <summary>
        /// 構造定義バージョン4.0
        /// </summary>
        public const string Struct_Version4 = "4.0";

        /// <summary>
        /// 構造定義バージョン3.0
        /// </summary>
        public const string Struct_Version3 = "3.0";
        /// <summary>
        /// 構造定義バージョン2.0
        /// </summary>
        public const string Struct_Version2 = "2.0";
        /// <summary>
        /// 構造定義バージョン1.0
        /// </summary>
        public const string Struct_Version1 = "1.0";
        
        /// <summary>
        /// This is the element name GetElement writes; SetValuesFromXElement does not check the
        /// name of the element it reads.
        /// </summary>
        public const string Element_Name = "CellSamplingProtocol";

        public CellSamplingProtocol()
        {
            // New instances start at "1.0". GetInstance then overwrites this with the XML
            // attribute value.
            this.StructVersion = Struct_Version1;
        }

        /// <summary>
        /// 構造定義バージョン
        /// </summary>
        public string StructVersion { get; set; }

        /// <summary>
        /// 試料照射箇所指定方法
        /// </summary>
        public ECellSamplingSelectionMethod SelectionMethod { get; set; }

        /// <summary>
        /// サンプリングメソッド情報
        /// </summary>
        public SamplingMethodInfo SamplingMethodInfo { get; set; }

        /// <summary>
        /// サンプリングパラメータ
        /// </summary>
        public SamplingParameter SamplingParameter
        {
            get;
            set;
        }

        /// <summary>
        /// グラフビュー情報
        /// </summary>
        public ChartViewParameter ChartViewParameter { get; set; }

        /// <summary>
        /// データ抽出情報
        /// </summary>
        public ExtractionParameter ExtractionParameter { get; set; }



       public static CellSamplingProtocol GetInstance(XElement element)
       {
           CellSamplingProtocol instance = new CellSamplingProtocol();
           instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
           return instance;
       }

       public XElement GetElement()
       {
           XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // The enum is written by its name, which Enum.Parse reads back in
            // SetValuesFromXElement.
            element.SetAttributeValue(ns + "SelectionMethod", this.SelectionMethod);
           // Child elements are always written in this order: method info, sampling parameter,
           // chart view, extraction.
           if (SamplingMethodInfo != null)
               element.Add(this.SamplingMethodInfo.GetXElement());
           if (this.SamplingParameter != null)
               element.Add(this.SamplingParameter.GetXElement());
           if (this.ChartViewParameter != null)
               element.Add(this.ChartViewParameter.GetElement());
           if (this.ExtractionParameter != null)
               element.Add(this.ExtractionParameter.GetElement());
           return element;
       }


       private void SetValuesFromXElement(XElement element, XNamespace ns)
       {
            // A missing attribute gives null here, which replaces the constructor's "1.0".
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // The SelectionMethod attribute is required. If it is missing, reading .Value throws
            // NullReferenceException.
            this.SelectionMethod = (ECellSamplingSelectionMethod)Enum.Parse(typeof(ECellSamplingSelectionMethod), element.Attribute(ns + "SelectionMethod").Value);

           // Only the first child with each name is read. A missing child leaves its property
           // null, which GetElement and Clone both accept.
           XElement childElement = element.Element(ns + "SamplingMethodInfo");
           if (childElement != null)
               this.SamplingMethodInfo = SamplingMethodInfo.GetInstance(childElement);

           childElement = element.Element(ns + "SamplingParameter");
           if (childElement != null)
               this.SamplingParameter = SamplingParameter.GetInstance(childElement);

           childElement = element.Element(ns + "ChartViewParameter");
           if (childElement != null)
               this.ChartViewParameter = ChartViewParameter.GetInstance(childElement);

           childElement = element.Element(ns + "ExtractionParameter");
           if (childElement != null)
               this.ExtractionParameter = ExtractionParameter.GetInstance(childElement);
       }


       /// <summary>
       /// Chart view and extraction stay null, and the version is "1.0" from the constructor.
       /// </summary>
       public static CellSamplingProtocol GenDefault()
       {
           return new CellSamplingProtocol()
           {
               SelectionMethod = ECellSamplingSelectionMethod.User,
               SamplingMethodInfo = SamplingMethodInfo.GenDefault(),
               SamplingParameter = new SamplingParameter()
           };
       }

    public object Clone()
    {
        // MemberwiseClone copies the version and selection method. Each non-null part is then
        // replaced by the result of its own Clone.
        CellSamplingProtocol instance = MemberwiseClone() as CellSamplingProtocol;
        instance.SamplingMethodInfo = (this.SamplingMethodInfo != null) ? this.SamplingMethodInfo.Clone() as SamplingMethodInfo : null;
        instance.SamplingParameter = (this.SamplingParameter != null) ? this.SamplingParameter.Clone() as SamplingParameter : null;
        instance.ChartViewParameter = (this.ChartViewParameter != null) ? this.ChartViewParameter.Clone() as ChartViewParameter : null;
        instance.ExtractionParameter = (this.ExtractionParameter != null) ? this.ExtractionParameter.Clone() as ExtractionParameter : null;
        return instance;
    }

    /// <summary>
    /// 参照用のCloneのため、メンバ、ポインタは共通のものとしています
    /// </summary>
    /// <returns></returns>
    public object ReferClone()
    {
        // Setting a part property on the copy leaves the original unchanged, but editing the
        // contents of a shared part shows up in both.
        return MemberwiseClone() as CellSamplingProtocol;
    }
   }
}
