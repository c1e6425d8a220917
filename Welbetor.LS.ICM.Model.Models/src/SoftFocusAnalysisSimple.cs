/*
 * Returns the first sample with the highest Y, after DoCutOff copies the list and may drop its
 * first sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.ICM.Model.Models
{
    public class SoftFocusAnalysisSimple : List<Point>
    {
        public SoftFocusAnalysisSimple()
        {
            this.CutOFFData = new List<Point>();
        }

        public List<Point> CutOFFData { get; set; }

        public Point GetCenterSimpleMaxValue()
        {
            this.DoCutOff();
            double maxv = this.CutOFFData.Max(item => item.Y);
            return this.CutOFFData.Find(item => item.Y == maxv);
        }

        private void DoCutOff()
        {
            this.CutOFFData.Clear();
            foreach (var p in this)
            {
                this.CutOFFData.Add(p);
            }
            // With more than three samples, the first one is dropped when the second is a dip
            // below both neighbours; Y values 9,2,4,8 then give the sample with 8, not 9.
            if (this.CutOFFData.Count() > 3)
            {
                if (this.CutOFFData[0].Y > this.CutOFFData[1].Y)
                {
                    if (this.CutOFFData[2].Y > this.CutOFFData[1].Y)
                    {
                        this.CutOFFData.RemoveAt(0);
                    }
                }
            }
        }
    }
}
