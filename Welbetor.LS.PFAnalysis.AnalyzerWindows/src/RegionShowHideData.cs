/*
 * Pairs string region IDs with 3D points, and bundles that list with a region binning factor that
 * defaults to 2 and X/Y spacing that defaults to 1.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RegionIDsWithLocation
    {
        public string ID { get; private set; }
        public Point3D Location { get; private set; }

        public RegionIDsWithLocation(string id, Point3D p)
        {
            ID = id;
            Location = p;
        }
    }

    public class RegionShowHideData
    {
        public List<RegionIDsWithLocation> Data { get; set; }
        public int RegionBinningFactor { get; set; } = 2;
        public double SpaceInX { get; set; } = 1;
        public double SpaceInY { get; set; } = 1;
    }
}
