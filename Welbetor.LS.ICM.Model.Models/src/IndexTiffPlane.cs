/*
 * Holds one plane's stage position, identifiers, file name, projection flags and acquisition time,
 * and builds a text key from six plane indices.
 */
using System;

namespace Welbetor.LS.ICM.Model.Models
{
    public class IndexTiffPlane
    {
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public float PositionZ { get; set; }

        public static string MakeHashString(int row, int col, int f, int t, int z, int c)
        {
            // Each index is written in decimal after its letter tag, e.g. (1, 2, 3, 0, 4, 1) gives
            // "WR1WC2F3T0Z4C1"; a negative index keeps its minus sign.
            return string.Format("WR{0:D}WC{1:D}F{2:D}T{3:D}Z{4:D}C{5:D}", row, col, f, t, z, c);
        }

        public string UUID { get; set; }
        public string UUIDAnyUri
        {
            get
            {
                return "urn:uuid:" + UUID;
            }
        }
        public string FileName { get; set; }
        public bool Mip { get; set; }
        public bool Sum { get; set; }

        public DateTime AcquisitionDate { get; set; }
    }
}
