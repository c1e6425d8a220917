/*
 * Pairs a path string with a region value and holds no logic.
 */
using System.IO;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class RegionData
    {
        public string Path { get; set; }
        public Data.YRegions Region { get; set; }
    }
}
