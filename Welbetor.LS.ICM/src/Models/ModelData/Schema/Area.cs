/*
 * Models one imaging area as an ordered list of fields, with a process-wide numeric ID, an
 * optional label and an optional absolute bottom value. GetInstance and GetElement convert it to
 * and from an XML element in the ICMSchemaUtil namespace, and each Field's element sits under a
 * Fields child. The grid helpers work out rows and columns from the X coordinates of the fields in
 * list order, so they expect the list to run row by row, left to right. Equality and hashing use
 * only UniqueID. Clone copies the fields, so a copy can be edited without touching the original.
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
    /// Area.
    /// </summary>
    [Serializable]
    public class Area : ICloneable, IEquatable<Area>
    {
        #region define

        /// <summary>
        /// Total instance number.
        /// </summary>
        private static int totalInstanceNewCount;

        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "Area";
        /// <summary>
        /// Name of the child element that holds the field elements. Reading needs it: a missing one
        /// gives GetInstanceFieldsSetting a null element.
        /// </summary>
        public const string Fields_Element_Name = "Fields";

        #endregion

        /// <summary>
        /// Unique ID
        /// </summary>
        private int uniqueID;
        /// <summary>
        /// Equals and GetHashCode compare this value. A value read from XML replaces the one the
        /// constructor took from the counter.
        /// </summary>
        public int UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }

        /// <summary>
        /// Label
        /// </summary>
        private string label;
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// Bottom Abs
        /// </summary>
        private decimal? bottomAbs_um;
        /// <summary>
        /// Null means no value is stored. GetElement then writes no BottomAbs_um attribute, and
        /// reading an element without one gives null again.
        /// </summary>
        public decimal? BottomAbs_um
        {
            get { return bottomAbs_um; }
            set { bottomAbs_um = value; }
        }

        /// <summary>
        /// Field list.
        /// </summary>
        private List<Field> fields = new List<Field>();
        /// <summary>
        /// Order matters, because CalcAreaRowColIndex and the centre helpers treat the list as rows
        /// laid out left to right. The current ZBottomOffset reaches the fields only when
        /// ZBottomOffset is set, not when this list is replaced.
        /// </summary>
        public List<Field> Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        /// <summary>
        /// Z Bottom Offset(no save).
        /// </summary>
        private ZPosition zBottomOffset = ZPosition.Zero;
        /// <summary>
        /// Held only in memory. XmlIgnore, and its absence from GetElement, mean it is neither
        /// saved nor read.
        /// </summary>
        [XmlIgnore]
        public ZPosition ZBottomOffset
        {
            get { return zBottomOffset; }
            set
            {
                // The setter also copies the value onto every field now in the list. Fields added
                // afterwards keep their own offset until the next set.
                zBottomOffset = value;

                // fields BottomOffsettθXV
                this.Fields.ForEach(field => field.BottomOffset = this.zBottomOffset);
            }
        }

        /// <summary>
        /// BottomAbsZݒ菉l(Default Auto l)
        /// </summary>
        public void ResetBottomAbs()
        {
            this.BottomAbs_um = null;
            // Set through the property, not the field, so each field's BottomOffset is also reset
            // to zero.
            this.ZBottomOffset = ZPosition.Zero;
        }

        #region ⏝\bh

        /// <summary>
        /// Constructor
        /// </summary>
        public Area()
        {
            // Each new Area takes the next process-wide ID, starting at 1; the counter is not
            // thread-safe and is raised past IDs read from XML so later IDs do not repeat them.
            totalInstanceNewCount++;
            this.UniqueID = totalInstanceNewCount;
        }

        /// <summary>
        /// Override Equals.
        /// </summary>
        /// <param name="obj">ΏۂƔr̃I</param>
        /// <returns>true:</returns>
        public override bool Equals(object obj)
        {
            // Only another Area with the same UniqueID is equal; labels and fields are not
            // compared.
            Area well = obj as Area;
            if (well == null)
            {
                return false;
            }
            return this.UniqueID.Equals(well.UniqueID);
        }

        /// <summary>
        /// Override ToString
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return this.Label + ", #" + this.UniqueID.ToString() + ", " + base.ToString();
        }

        /// <summary>
        /// wb`ArealROŻޯق𒙂邷麮݂܂
        /// </summary>
        public void CalcAreaRowColIndex(ref int row, ref int col)
        {
            // Columns are counted as the length of the first run of fields whose X strictly
            // increases; the first drop or repeat in X ends the first row. The row and col values
            // passed in are ignored.
            int column = 1;

            for (int i = 0; i < this.Fields.Count - 1; i++)
            {
                // change row.
                if (!(this.Fields[i + 1].X - this.Fields[i].X > 0))
                {
                    break;
                }

                column++;
            }

            col = column;
            // Integer division. Six fields with X 0,100,200,0,100,200 give col 3 and row 2; seven
            // such fields still give row 2, with the remainder dropped. An empty list gives col 1
            // and row 0.
            row = this.Fields.Count / col;

            return;
        }

        /// <summary>
        /// Ԓ̃System.Int32
        /// </summary>
        /// <returns></returns>
        public int GetCenterFieldIndex()
        {
            int row = 0, col = 0;
            this.CalcAreaRowColIndex(ref row, ref col);
            // Even counts take the upper or left of the two middle indexes. Row 2, col 3 gives
            // centerRow 0, centerCol 1 and index 1; row 3, col 3 gives index 4. With no fields row
            // is 0, so the result is -1.
            int centerRow = row % 2 == 0 ? (row / 2) - 1 : row / 2;
            int centerCol = col % 2 == 0 ? (col / 2) - 1 : col / 2;
            return (centerRow * col) + centerCol;
        }

        /// <summary>
        /// The point at the centre of the area. With an even row or column count the centre lies
        /// between the middle fields; centerIndexList gets their zero-based indexes.
        /// </summary>
        public Field GetAroundTheCenterField(out int[] centerIndexList)
        {
            int row = 0, col = 0;
            this.CalcAreaRowColIndex(ref row, ref col);
            // Even counts keep both middle indexes. Row 2, col 2 gives rows {0,1} and cols {0,1},
            // so indexes 0,1,2,3, and the centre is the mean of all four fields; row 3, col 3
            // gives the single index 4. An empty list gives index -1, and indexing Fields then
            // throws.
            var rows = row % 2 == 0 ? new[] { (row / 2) - 1, row / 2 } : new[] { row / 2 };
            var cols = col % 2 == 0 ? new[] { (col / 2) - 1, col / 2 } : new[] { col / 2 };
            centerIndexList = rows.SelectMany(r => cols.Select(c => (r * col) + c)).ToArray();
            var around = centerIndexList.Select(i => this.Fields[i]).ToList();
            // Cloning the first middle field keeps its other values, including a cloned
            // BottomOffset; only X and Y are replaced by the averages.
            var center = (Field)around[0].Clone();
            center.X = around.Average(f => f.X);
            center.Y = around.Average(f => f.Y);
            return center;
        }

        /// <summary>
        /// Gives the same result for callers that do not need the middle indexes.
        /// </summary>
        public Field GetAroundTheCenterField()
        {
            int[] centerIndexList;
            return GetAroundTheCenterField(out centerIndexList);
        }

        #endregion

        #region GetInstace,GetElement

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">Xmlⳗhandle</param>
        public static Area GetInstance(XElement element)
        {
            // The constructor takes an ID from the counter first. SetValuesFromXElement then
            // overwrites it and raises the counter to at least the ID read.
            Area aContext = new Area();
            aContext.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return aContext;
        }

        /// <summary>
        /// Create XElement.
        /// </summary>
        /// <returns>DataContext's XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "UniqueID", this.UniqueID);
            // Label and BottomAbs_um are written only when set. This matches
            // SetValuesFromXElement, which reads an absent attribute back as null. ZBottomOffset
            // is not written.
            if (this.Label != null)
            {
                element.SetAttributeValue(ns + "Label", this.Label);
            }
            if (this.BottomAbs_um != null)
            {
                element.SetAttributeValue(ns + "BottomAbs_um", this.BottomAbs_um.Value);
            }

            // The Fields child is always added, even when empty, because reading expects it.
            element.Add(this.GetElementFieldsSetting());

            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // UniqueID is required: the explicit XAttribute cast throws when the attribute is
            // missing.
            this.UniqueID = (int)element.Attribute(ns + "UniqueID");
            // Stops later new Areas from reusing an ID read here. If the counter was lower,
            // reading ID 40 makes the next constructor give 41.
            if (this.UniqueID > totalInstanceNewCount)
            {
                totalInstanceNewCount = this.UniqueID;
            }
            {
                XAttribute xAttr = element.Attribute(ns + "Label");
                if (xAttr != null)
                {
                    this.Label = (string)xAttr;
                }
                else
                {
                    this.Label = null;
                }
            }
            {
                XAttribute xAttr = element.Attribute(ns + "BottomAbs_um");
                if (xAttr != null)
                {
                    this.BottomAbs_um = (decimal)xAttr;
                }
                else
                {
                    this.BottomAbs_um = null;
                }
            }
            // Fields is required. The list read here replaces the one the constructor made.
            this.Fields = GetInstanceFieldsSetting(element.Element(ns + Fields_Element_Name));
        }

        /// <summary>
        /// Create "Fields" XElement
        /// </summary>
        /// <returns>XElement</returns>
        private XElement GetElementFieldsSetting()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Fields_Element_Name);
            // Each field adds one child in list order, and reading keeps that order, so the grid
            // layout survives a round trip.
            for (int i = 0; i < this.Fields.Count; i++)
            {
                element.Add(this.Fields[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// Get Fields instance from "Fields" XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        private static List<Field> GetInstanceFieldsSetting(XElement element)
        {
            List<Field> fields = new List<Field>();
            // Every child is read as a Field, whatever its name.
            foreach (XElement childEle in element.Elements())
            {
                fields.Add(Field.GetInstance(childEle));
            }
            return fields;
        }
        #endregion

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>clone object</returns>
        public object Clone()
        {
            // MemberwiseClone copies UniqueID and does not run the constructor, so the copy takes
            // no new ID and stays equal to the source.
            Area copyObj = this.MemberwiseClone() as Area;
            copyObj.zBottomOffset = (ZPosition)this.ZBottomOffset.Clone();

            // CloneNg
            if (this.Fields != null)
            {
                // A new list of cloned fields keeps edits to the copy's fields away from the
                // original.
                copyObj.Fields = new List<Field>();
                foreach (Field f in this.Fields)
                {
                    copyObj.Fields.Add((f.Clone() as Field));
                }
            }
            return copyObj;
        }

        /// <summary>
        /// Hash taken from UniqueID only, consistent with both Equals methods.
        /// </summary>
        public override int GetHashCode()
        {
            return this.UniqueID.GetHashCode();
        }

        public virtual bool Equals(Area other)
        {
            return other != null && this.UniqueID == other.UniqueID;
        }
    }
}
