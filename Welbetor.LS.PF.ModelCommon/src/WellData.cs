/*
 * Describes one plate well used in an experiment: its column and row, reagent, control role, dose,
 * series and group numbers, plus an optional cell name, sample and reagent volumes and
 * description. GetInstance and GetElement convert it to and from a "WellData" element in the
 * PFSchemaUtil namespace, and WellDataList uses them for each item. Column, Row, ControlType,
 * DoseAmount, SeriesNo and GroupNo are required when reading. ReagentName and the four optional
 * fields may be absent and then become null.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.PF.ModelCommon
{
    /// <summary>
    /// 1WellのWellDataのクラス
    /// </summary>
    [Serializable]
    public class WellData : ICloneable
    {

        /// <summary>ExperimentInfoにおいて、WellDataリストの1WellDataを表す要素名</summary>
        public const string Element_Name = "WellData";

        /// <summary>実験に使用したwellの列</summary>
        private int column;

        /// <summary>実験に使用したwellの行</summary>
        private int row;

        /// <summary>Wellに対して使用した試薬名</summary>
        private string reagentName;

        /// <summary>Wellの役割</summary>
        private ControlType controlType;

        /// <summary>使用した試薬の投与量</summary>
        private double doseAmount;

        /// <summary>実験の経時</summary>
        private int seriesNo;

        /// <summary>replication間の関連付け</summary>
        private int groupNo;

        /// <summary>セルライン名(実験に使用したセルライン名)</summary>
        private string cellName;

        /// <summary>使用した試料量(uL)</summary>
        private double? sampleVolume;

        /// <summary>使用した試薬量(uL)</summary>
        private double? reagentVolume;

        /// <summary>設定者記入欄</summary>
        private string description;

        /// <summary>
        /// 実験に使用したWellの列
        /// </summary>
        public int Column
        {
            get { return column; }
            set { column = value; }
        }


        /// <summary>
        /// 実験に使用したWellの行
        /// </summary>
        public int Row
        {
            get { return row; }
            set { row = value; }
        }


        /// <summary>
        /// Wellに対して使用した試薬名
        /// </summary>
        public string ReagentName
        {
            get { return reagentName; }
            set { reagentName = value; }
        }


        /// <summary>
        /// Wellの役割
        /// "Experiment":実験目的
        /// "Negative":コントロール（陰性）
        /// "Positive":コントロール　（陽性）
        /// "Blank":空白
        /// デフォルトはExperiment
        /// </summary>
        public ControlType ControlType
        {
            get { return controlType; }
            set { controlType = value; }
        }


        /// <summary>
        /// 使用した試薬の投与量
        /// </summary>
        public double DoseAmount
        {
            get { return doseAmount; }
            set { doseAmount = value; }
        }


        /// <summary>
        /// 実験の経時
        /// </summary>
        public int SeriesNo
        {
            get { return seriesNo; }
            set { seriesNo = value; }
        }


        /// <summary>
        /// replication間の関連付け(1オリジン)
        /// </summary>
        public int GroupNo
        {
            get { return groupNo; }
            set { groupNo = value; }
        }


        /// <summary>
        /// 実験に使用したセルライン名
        /// </summary>
        public string CellName
        {
            get { return cellName; }
            set { cellName = value; }
        }

        /// <summary>
        /// 使用した試料量(uL単位)
        /// </summary>
        public double? SampleVolume
        {
            get { return sampleVolume; }
            set { sampleVolume = value; }
        }


        /// <summary>
        /// 使用した試薬量(uL単位)
        /// </summary>
        public double? ReagentVolume
        {
            get { return reagentVolume; }
            set { reagentVolume = value; }
        }


        /// <summary>
        /// 設定者記入欄
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }




        /// <summary>
        /// XElementからのインスタンス生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static WellData GetInstance(XElement element)
        {
            // This is the only entry point for reading. SetValuesFromXElement is private, so
            // callers cannot reload an existing instance in place.
            var instance = new WellData();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            // The element name is fixed to Element_Name, which is also what WellDataList filters
            // on when reading the children back.
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Column", Column);
            element.SetAttributeValue(ns + "Row", Row);
            element.SetAttributeValue(ns + "ReagentName", ReagentName);
            // The enum is written as its member name, the same text Enum.Parse expects on reading.
            // Renaming an enum member therefore breaks loading of existing files.
            element.SetAttributeValue(ns + "ControlType", ControlType);
            // LINQ to XML formats double and int values culture-invariantly, so the file reads
            // back the same regardless of locale.
            element.SetAttributeValue(ns + "DoseAmount", DoseAmount);
            element.SetAttributeValue(ns + "SeriesNo", SeriesNo);
            element.SetAttributeValue(ns + "GroupNo", GroupNo);
            // These four fields are written only when non-null, and reading maps a missing
            // attribute back to null, so null round-trips as absence.
            if (CellName != null) { element.SetAttributeValue(ns + "CellName", CellName); }
            if (this.SampleVolume != null) { element.SetAttributeValue(ns + "SampleVolume", SampleVolume); }
            if (this.ReagentVolume != null) { element.SetAttributeValue(ns + "ReagentVolume", ReagentVolume); }
            if (this.Description != null) { element.SetAttributeValue(ns + "Description", Description); }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int and double casts throw if the attribute is missing or its text is not a
            // valid number. This makes these fields mandatory in the file.
            Column = (int)element.Attribute(ns + "Column");
            Row = (int)element.Attribute(ns + "Row");
            ReagentName = (string)element.Attribute(ns + "ReagentName");
            // Reading .Value on a missing ControlType attribute throws. Enum.Parse here is
            // case-sensitive and throws for any text that is not a member name.
            ControlType = (ControlType)Enum.Parse(typeof(ControlType), element.Attribute(ns + "ControlType").Value); 
            DoseAmount = (double)element.Attribute(ns + "DoseAmount");
            SeriesNo = (int)element.Attribute(ns + "SeriesNo");
            GroupNo = (int)element.Attribute(ns + "GroupNo");
            var cellName = element.Attribute(ns + "CellName");
            CellName = cellName != null ? (string)cellName : null;
            
            var sampleVolume = element.Attribute(ns + "SampleVolume");
            // A present attribute is converted to double, and one that is not a valid number
            // throws. An absent attribute yields null instead of 0.
            this.SampleVolume = sampleVolume != null ? (double?)sampleVolume : null; ;
            
            var reagentVolume = element.Attribute(ns + "ReagentVolume");
            this.ReagentVolume = reagentVolume != null ? (double?)reagentVolume : null; ;

            var description = element.Attribute(ns + "Description");
            Description = description != null ? (string)description : null;
        }


        public object Clone()
        {
            // Every field is a value type, a nullable value or an immutable string, so the
            // memberwise copy is fully independent of the source.
            return this.MemberwiseClone() as WellData;
        }
    }
}
