// Stand-in: parameter sent to the separate CV post-processing program (not in the repo) for validation.
using System.Collections.Generic;

namespace Welbetor.LS.CVPP.MeasurementIPCModel
{
    public enum FileMode
    {
        Copy,
        Move,
    }

    public enum DarkShadingCorrectionMode
    {
        None,
        ApplyInfoFile,
    }

    public enum GeometricCorrectionMode
    {
        None,
    }

    public enum ChannelRegistrationMode
    {
        None,
    }

    public class CrosstalkCorrectionParameter
    {
        public bool IsEnabled { get; set; }
    }

    public class ImageCorrectionParameter
    {
        public DarkShadingCorrectionMode DarkShading { get; set; }

        public GeometricCorrectionMode GeometricCorrection { get; set; }

        public ChannelRegistrationMode ChannelRegistration { get; set; }

        public CrosstalkCorrectionParameter CrosstalkCorrection { get; set; }
    }

    public class CVPPParameter
    {
        public string SourcePath { get; set; }

        public string DestinationPath { get; set; }

        public FileMode FileOperation { get; set; }

        public ImageCorrectionParameter ImageCorrection { get; set; }

        public List<string> AnalysisProtocolList { get; set; }

        public object DataRegistration { get; set; }
    }
}
