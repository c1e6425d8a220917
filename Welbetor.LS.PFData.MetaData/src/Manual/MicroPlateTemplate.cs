/*
 * Keeps a shared, static catalogue of seven microplate layouts, built once by the static
 * constructor, each with its well count, column and row counts, width and depth, and column and
 * row pitch. The static property has a setter, so assigning it replaces the catalogue for every
 * user of the class. Instances created outside the catalogue start with 0 wells and 1 for every
 * other value.
 */
using System.Collections.Generic;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    /// <summary>
    /// MicroPlateの型。
    /// </summary>
    class MicroPlateTemplate
    {
        static List<MicroPlateTemplate> microPlateTemplateList;

        static MicroPlateTemplate()
        {
            microPlateTemplateList = new List<MicroPlateTemplate>();
            // In every entry WellCount equals ColCount × RowCount, from 3 × 2 = 6 up to 48 × 32 =
            // 1536; width and depth are the same throughout, and row pitch equals column pitch.
            // Going from 24 to 96 wells doubles the columns and rows and halves the pitch from 18
            // to 9.
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 6, ColCount = 3, RowCount = 2, Width = 127.76, Depth = 85.48, ColPitch = 36, RowPitch = 36 });
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 12, ColCount = 4, RowCount = 3, Width = 127.76, Depth = 85.48, ColPitch = 27, RowPitch = 27 });
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 24, ColCount = 6, RowCount = 4, Width = 127.76, Depth = 85.48, ColPitch = 18, RowPitch = 18 });
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 48, ColCount = 8, RowCount = 6, Width = 127.76, Depth = 85.48, ColPitch = 13.5, RowPitch = 13.5 });
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 96, ColCount = 12, RowCount = 8, Width = 127.76, Depth = 85.48, ColPitch = 9, RowPitch = 9 });
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 384, ColCount = 24, RowCount = 16, Width = 127.76, Depth = 85.48, ColPitch = 4.5, RowPitch = 4.5 });
            microPlateTemplateList.Add(new MicroPlateTemplate() { WellCount = 1536, ColCount = 48, RowCount = 32, Width = 127.76, Depth = 85.48, ColPitch = 2.25, RowPitch = 2.25 });
        }
         
        public static List<MicroPlateTemplate> MicroPlateTemplateList 
        {
            get { return MicroPlateTemplate.microPlateTemplateList; }
            set { MicroPlateTemplate.microPlateTemplateList = value; }
        }

        /// <summary>
        /// Nothing computes WellCount from ColCount and RowCount, so a new entry has to keep the
        /// three consistent by hand.
        /// </summary>
        int wellCount;
        /// <summary>
        /// Well count
        /// </summary>
        public int WellCount
        {
            get { return wellCount; }
            set { wellCount = value; }
        }

        int colCount = 1;
        /// <summary>
        /// Column count
        /// </summary>
        public int ColCount
        {
            get { return colCount; }
            set { colCount = value; }
        }

        int rowCount = 1;
        /// <summary>
        /// Row count
        /// </summary>
        public int RowCount
        {
            get { return rowCount; }
            set { rowCount = value; }
        }

        double colPitch = 1;
        /// <summary>
        /// Well pitch in column
        /// </summary>
        public double ColPitch
        {
            get { return colPitch; }
            set { colPitch = value; }
        }

        double rowPitch = 1;
        /// <summary>
        /// Well pitch in row
        /// </summary>
        public double RowPitch
        {
            get { return rowPitch; }
            set { rowPitch = value; }
        }

        double width = 1;
        /// <summary>
        /// Width
        /// </summary>
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        double depth = 1;
        /// <summary>
        /// Depth
        /// </summary>
        public double Depth
        {
            get { return depth; }
            set { depth = value; }
        }
    }
}
