// Stand-in: job and protocol records returned by the separate CV post-processing program (not in the repo).
using System;

namespace Welbetor.LS.CVPP.MeasurementIPCModel
{
    public class JobInformation
    {
        public string SourceFolderPath { get; set; }

        public bool IsActive { get; set; }
    }

    public class AnalysisProtocolInfo
    {
        public string Name { get; set; }

        public string User { get; set; }

        public DateTime Date { get; set; }
    }
}
