using System;


namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Measurements for one time point, stored as parallel arrays. Each array is expected to hold
    /// one entry per object at the same index, so that entry i in every array describes the same
    /// object.
    /// </summary>
    public class TimePointAnalysisItems
    {
        /// <summary>
        /// Object center x[μm]
        /// </summary>
        public double[] CenterX { get; set; }
        /// <summary>
        /// Object center y[μm]
        /// </summary>
        public double[] CenterY { get; set; }
        /// <summary>
        /// Object center z[μm]
        /// </summary>
        public double[] CenterZ { get; set; }
        /// <summary>
        /// Object center x[pix]
        /// </summary>
        public double[] CenterX_pix { get; set; }
        /// <summary>
        /// Object center y[pix]
        /// </summary>
        public double[] CenterY_pix { get; set; }
        /// <summary>
        /// Object center z[slice]
        /// </summary>
        public double[] CenterZ_pix { get; set; }
        /// <summary>
        /// Area[μm2]
        /// </summary>
        public double[] Size { get; set; }
        /// <summary>
        /// Diameter[μm]
        /// </summary>
        public double[] Diameter { get; set; }
  }
}
