using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The volumes one 3D view renders: the channel volume first, then the labelled (region)
    /// volume; either may be null.
    /// What the volume creators read.
    /// </summary>
    public class VolumesData : List<VTKVolumeData>
    {
        public VTKVolumeData ChannelData
        {
            get { return this.Count > 0 ? this[0] : null; }
        }

        public VTKVolumeData LabelledData
        {
            get { return this.Count > 1 ? this[1] : null; }
        }
    }
}
