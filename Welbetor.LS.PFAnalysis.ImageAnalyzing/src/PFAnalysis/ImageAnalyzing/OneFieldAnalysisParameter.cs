/*
 * Holds the position and timing of one imaged field for analysis: row and column, well number,
 * area, field and optional z index, the field's center coordinates, and its time point and
 * timestamp. The constructor fixes these values, and they are exposed only through read-only
 * properties. Public fields for IDs, elapsed time, static-value dictionaries and a z range are
 * left for callers to fill in afterwards.
 */
using System.Collections.Generic;
using s0 = System;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class OneFieldAnalysisParameter
    {
        /// <summary>
        /// Assigned only in the public constructor and never changed afterwards, so an instance's
        /// location and time stay as created.
        /// </summary>
        private int rowIndex;
        private int columnIndex;
        private int wellNumber;
        private int areaIndex;
        private int fieldIndex;
        /// <summary>
        /// Nullable, so a field can be described without a z index. Reading ZIndex.Value when it is
        /// null throws.
        /// </summary>
        private int? zIndex;
        private double centerPositionX;
        private double centerPositionY;
        private int timePoint;
        private System.DateTimeOffset dateTimeOffset;

        /// <summary>
        /// Unlike the location fields, these are public and mutable, and the constructor does not
        /// set them. They hold 0, null or default(DateTimeOffset) until assigned.
        /// </summary>
        public int measurementID;
        public int wellID;
        public System.DateTimeOffset dateTimeWithWellID;
        public int elapsedTimeWithWellID;
        public Dictionary<string, object> staticValueDic;
        public Dictionary<string, object> staticValueGateDic;
        public s0.Tuple<int, int, int> zRange;
        /// <summary>
        /// Private, so code outside the class must supply every location and time value through the
        /// public constructor.
        /// </summary>
        private OneFieldAnalysisParameter()
        {

        }
        public OneFieldAnalysisParameter(
            int rowIndex,
            int columnIndex,
            int wellNumber,
            int areaIndex,
            int fieldIndex,
            int? zIndex,
            double centerPositionX,
            double centerPositionY,
            int timePoint,
            System.DateTimeOffset dateTimeOffset)
        {
            this.rowIndex = rowIndex;
            this.columnIndex = columnIndex;
            this.wellNumber = wellNumber;
            this.areaIndex = areaIndex;
            this.fieldIndex = fieldIndex;
            this.zIndex = zIndex;
            this.centerPositionX = centerPositionX;
            this.centerPositionY = centerPositionY;
            this.timePoint = timePoint;
            this.dateTimeOffset = dateTimeOffset;
        }

        public int RowIndex
        {
            get { return rowIndex; }
        }
        public int ColumnIndex
        {
            get { return columnIndex; }
        }
        public int WellNumber
        {
            get { return wellNumber; }
        }
        public int AreaIndex
        {
            get { return areaIndex; }
        }
        public int FieldIndex
        {
            get { return fieldIndex; }
        }
        public int? ZIndex
        {
            get { return zIndex; }
        }
        public double CenterPositionX
        {
            get { return centerPositionX; }
        }
        public double CenterPositionY
        {
            get { return centerPositionY; }
        }
        public int TimePoint
        {
            get { return timePoint; }
        }
        public System.DateTimeOffset DateTimeOffset
        {
            get { return dateTimeOffset; }
        }

    }
}
