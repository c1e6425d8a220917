/*
 * Holds a major and minor version number with a date; ToString renders major 1, minor 0 as "1.0, "
 * followed by the date.
 */
using System;

namespace Welbetor.LS.ICM.Model.Models
{
    public class FileVersion
    {
        public int Major { get; set; }

        public int Miner { get; set; }

        public DateTime Date { get; set; }

        public override string ToString()
        {
            return string.Format("{0}.{1:#0}, {2}", this.Major, this.Miner, this.Date);
        }
    }
}
