/*
 * Event data raised when one well's analysis completes, carrying the well number, its row and
 * column indexes, and the time point.
 */
using System;

namespace Welbetor.LS.ICM.Model.Models
{
    public class WellTableUpdateEventArg : EventArgs
    {
        public WellTableUpdateEventArg(int wellNumber, int row, int col, int timePoint)
        {
            WellNumber = wellNumber;
            RowIndex = row;
            ColIndex = col;
            TimePoint = timePoint;
        }
        public int WellNumber { get; set; }
        public int ColIndex { get; set; }
        public int RowIndex { get; set; }
        public int TimePoint { get; set; }
    }


}
