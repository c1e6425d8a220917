/*
 * Models one well of a plate: its number, row and column, scan centre coordinate, ignore, scan and
 * analysis flags, and its ordered areas of fields. Field indexes across the whole well are 1-based
 * and run through the areas in list order; GetSerialFieldIndexesOnArea and
 * GetAreaFromFieldIndexOnWell map between field indexes and areas. While the ignore flag is set,
 * IsEnabled and IsAnalysis can only be false. Equality and hashing use Number, while UniqueID
 * comes from a process-wide counter like Area's. GetElement and GetInstance convert to and from
 * XML, with Areas nested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Common.Utils.Converter;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Well.
    /// </summary>
    [Serializable]
    public class Well : ICloneable, IEquatable<Well>
    {
        #region define

        /// <summary>
        /// Total instance number.
        /// </summary>
        private static int totalInstanceNewCount;

        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "Well";
        public const string SameWellSetting_Element_Name = "SameSettingWell";
        /// <summary>
        /// Name of the child element that holds the area elements. Reading requires it.
        /// </summary>
        public const string Areas_Element_Name = "Areas";
        #endregion

        /// <summary>
        /// Unique ID.
        /// </summary>
        private int uniqueID;
        /// <summary>
        /// Written and read like any attribute, but Equals and GetHashCode ignore it and go by
        /// Number.
        /// </summary>
        public int UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }

        /// <summary>
        /// Well number.
        /// </summary>
        private int number;
        /// <summary>
        /// 1-based: ArrayIndex is Number minus 1, and Equals and GetHashCode use Number alone.
        /// </summary>
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>
        /// Well column.
        /// </summary>
        private int column;
        public int Column
        {
            get { return column; }
            set { column = value; }
        }

        /// <summary>
        /// Well Row.
        /// </summary>
        private int row;
        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>
        /// Ignore well flag.
        /// </summary>
        private bool isIgnore;
        /// <summary>
        /// Turning ignore on also clears isEnabled. Turning it off restores nothing, so the flags
        /// must be set again.
        /// </summary>
        public bool IsIgnore
        {
            get { return isIgnore; }
            set
            {
                isIgnore = value;
                if (isIgnore)
                {
                    this.isEnabled = false;
                }
            }
        }

        /// <summary>
        /// Scan well flag.
        /// </summary>
        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            // While ignored, any value is stored as false: setting IsIgnore true and then
            // IsEnabled true leaves false.
            set { isEnabled = this.isIgnore ? false : value; }
        }

        // ZWbgɒǉ

        /// <summary>
        /// Analysis well flag.
        /// </summary>
        private bool isAnalysis;
        public bool IsAnalysis
        {
            get { return this.isAnalysis; }
            // Follows the same ignore rule as IsEnabled.
            set { this.isAnalysis = this.isIgnore ? false : value; }
        }

        /// <summary>
        /// Scan center coordinate
        /// </summary>
        private Coord centerCoord;
        public Coord CenterCoord
        {
            get { return centerCoord; }
            set { centerCoord = value; }
        }

        /// <summary>
        /// Area list.
        /// </summary>
        private List<Area> areas;
        public List<Area> Areas
        {
            get { return areas; }
            set { areas = value; }
        }

        /// <summary>
        /// WellArray index.
        /// </summary>
        [XmlIgnore]
        public int ArrayIndex
        {
            get
            {
                // Number 1 maps to index 0; a Number of 0 gives -1.
                return this.Number - 1;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Well()
        {
            // A new well takes the next counter value. GetInstance overwrites it with the value
            // read from XML.
            totalInstanceNewCount++;
            this.UniqueID = totalInstanceNewCount;
        }

        #region ⏝\bh

        /// <summary>
        /// Is the Index is serial value(1,2,...n) in self.
        /// </summary>
        /// <param name="area">Searching Area</param>
        /// <returns>Serial index List</returns>
        public List<int> GetSerialFieldIndexesOnArea(Area area)
        {
            // Matches by reference, not Equals, so an Area taken from a clone of this well is not
            // found. For areas of 4 and 3 fields, the second area gives idx 4, then 5, and the
            // list 5, 6, 7. An area that is not here gives null, and an empty one gives an empty
            // list.
            int idx = 0;
            foreach (Area currArea in this.Areas)
            {
                if (object.ReferenceEquals(currArea, area))
                {
                    idx++;
                    return Enumerable.Range(idx, currArea.Fields.Count).ToList<int>();
                }
                idx += currArea.Fields.Count;
            }
            return null;
        }

        /// <summary>
        /// Is the Index is serial value(1,2,...n) in self.
        /// </summary>
        /// <param name="fieldIndex">Searching Area Field Index</param>
        /// <returns>Area on well</returns>
        public Area GetAreaFromFieldIndexOnWell(int fieldIndex)
        {
            // fieldIndex uses the same 1-based numbering. With areas of 4 and 3 fields, 5 returns
            // the second area; 0, negatives or anything above 7 give null.
            int idx = 0;
            foreach (Area currArea in this.Areas)
            {
                foreach (Field field in currArea.Fields)
                {
                    idx++;
                    if (fieldIndex == idx)
                    {
                        return currArea;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get all fields total count.
        /// </summary>
        /// <returns>Fields total count.</returns>
        public int GetFieldsTotalCount()
        {
            // The total equals the largest index GetAreaFromFieldIndexOnWell accepts.
            int count = 0;
            foreach (Area area in this.Areas)
            {
                count += area.Fields.Count;
            }

            return count;
        }

        /// <summary>
        /// Copy next Well properties
        /// </summary>
        /// <param name="well">Well</param>
        public void CopyCommonItem(Well well)
        {
            // Copies from this well into the argument, not the other way round. CenterCoord is
            // cloned so the two wells do not share it, and the target's UniqueID, flags and Areas
            // are left as they are.
            well.Number = this.Number;
            well.CenterCoord = (Coord)this.CenterCoord.Clone();
            well.Column = this.Column;
            well.Row = this.Row;
        }

        /// <summary>
        /// Overrideg ToString
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return Well.Element_Name + this.Number + ", R" + this.Row + "C" + this.Column + ", Areas:" + this.Areas.Count.ToString() + (this.IsEnabled ? " Enabled" : " Disabled") + (this.IsAnalysis ? " Enabled" : " Disabled") + ", Coord" + this.CenterCoord.ToString() + ", IsEnable:" + this.IsEnabled.ToString() + ", #" + this.UniqueID.ToString();
        }

        /// <summary>
        /// Override Equals.
        /// </summary>
        /// <param name="obj">Ώۂ̔rIuWFN</param>
        /// <returns>true:</returns>
        public override bool Equals(object obj)
        {
            // Wells with the same Number are equal even when their UniqueID, flags or areas
            // differ.
            Well well = obj as Well;
            if (well == null)
            {
                return false;
            }

            return this.Number.Equals(well.Number);
        }

        /// <summary>
        /// Override GetHashCode.
        /// </summary>
        /// <returns>Hash Code</returns>
        public override int GetHashCode()
        {
            // Using Number as the hash makes equal wells hash alike.
            return this.Number;
        }
        #endregion
        #region GetInstace,GetElement

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">Xmlⳗhandle</param>
        public static Well GetInstance(XElement element)
        {
            Well aContext = new Well();
            aContext.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return aContext;
        }

        /// <summary>
        /// Create XElement.
        /// </summary>
        /// <returns>DataContext's XElement</returns>
        public XElement GetElement()
        {
            // Full form: all attributes, the CenterCoord child and the Areas child, under the Well
            // element name.
            return this.GetElement(Element_Name);
        }
        public XElement GetElement(string elementName, bool isWriteInfomation = true, bool isWriteArea = true)
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + elementName);
            // With isWriteInfomation false only the Areas child is written; with isWriteArea false
            // it is left out. SetValuesFromXElement reads only the full form.
            if (isWriteInfomation)
            {
                element.SetAttributeValue(ns + "UniqueID", this.UniqueID);
                element.SetAttributeValue(ns + "Number", this.Number);
                element.SetAttributeValue(ns + "Column", this.Column);
                element.SetAttributeValue(ns + "Row", this.Row);
                element.SetAttributeValue(ns + "IsIgnore", this.IsIgnore);
                element.SetAttributeValue(ns + "IsEnabled", this.IsEnabled);
                element.SetAttributeValue(ns + "IsAnalysis", this.IsAnalysis);
                // CenterCoord must be set whenever the information part is written.
                element.Add(this.CenterCoord.GetElement("CenterCoord"));
            }
            if (isWriteArea)
            {
                element.Add(this.GetElementAreasSetting());
            }
            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.UniqueID = (int)element.Attribute(ns + "UniqueID");
            this.Number = (int)element.Attribute(ns + "Number");
            this.Column = (int)element.Attribute(ns + "Column");
            this.Row = (int)element.Attribute(ns + "Row");
            // IsIgnore is read before IsEnabled and IsAnalysis so that their setters apply the
            // ignore rule: an ignored well stored with IsEnabled true is read as disabled.
            this.IsIgnore = (bool)element.Attribute(ns + "IsIgnore");
            this.IsEnabled = (bool)element.Attribute(ns + "IsEnabled");
            // ZڍŒǉ
            XAttribute xIsAnalysis = element.Attribute(ns + "IsAnalysis");
            // IsAnalysis is optional and reads as false when absent. The other attributes, and the
            // CenterCoord and Areas children, are required.
            this.IsAnalysis = xIsAnalysis != null ? (bool)xIsAnalysis : false;
            this.CenterCoord = Coord.GetInstance(element.Element(ns + "CenterCoord"));
            this.Areas = GetInstanceAreasSetting(element.Element(ns + Areas_Element_Name));
        }

        /// <summary>
        /// Create "Areas" XElement
        /// </summary>
        /// <returns>XElement</returns>
        private XElement GetElementAreasSetting()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Areas_Element_Name);
            for (int i = 0; i < this.Areas.Count; i++)
            {
                element.Add(this.Areas[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// Get Areas instance from "Areas" XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        private static List<Area> GetInstanceAreasSetting(XElement element)
        {
            List<Area> areas = new List<Area>();
            // Every child is read as an Area, whatever its name, and each Area.GetInstance also
            // raises Area's ID counter.
            foreach (XElement childEle in element.Elements())
            {
                areas.Add(Area.GetInstance(childEle));
            }
            return areas;
        }
        #endregion

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>clone object</returns>
        public object Clone()
        {
            // MemberwiseClone keeps UniqueID and Number, so the copy equals its source.
            // CenterCoord and every Area are cloned, and the areas keep their own IDs; a null
            // CenterCoord or Areas stays null.
            Well copyObj = this.MemberwiseClone() as Well;
            copyObj.CenterCoord = this.CenterCoord == null ? null : this.CenterCoord.Clone() as Coord;

            // CloneNg
            if (this.Areas != null)
            {
                copyObj.Areas = new List<Area>();
                foreach (Area area in this.Areas)
                {
                    copyObj.Areas.Add((area.Clone() as Area));
                }
            }

            return copyObj;
        }

        /// <summary>
        /// Same rule as the object overload: only Number is compared.
        /// </summary>
        public virtual bool Equals(Well other)
        {
            return other != null && this.Number == other.Number;
        }
    }
}
