using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.CQ1DataExporter
{
    /// <summary>
    /// The data exporter's options. Each option keeps a value and a Specify flag; setting a value
    /// marks the option as given, so a second occurrence is reported as an overlap.
    /// </summary>
    public class DataExporterArgumentModel : ArgumentModel
    {
        private string inputFolder;
        private string outputFolder;
        // Slices, MIP and SUM are written unless their /RM... option clears the flag.
        private bool removeSlice = true;
        private bool removeMip = true;
        private bool removeSum = true;
        private bool isTile;
        private bool isStitch;
        private bool isTime;

        public bool SpecifyInputFolder { get; set; }
        public string InputFolder
        {
            get { return this.inputFolder; }
            set { this.inputFolder = value; this.SpecifyInputFolder = true; }
        }

        public bool SpecifyOutputFolder { get; set; }
        public string OutputFolder
        {
            get { return this.outputFolder; }
            set { this.outputFolder = value; this.SpecifyOutputFolder = true; }
        }

        public bool SpecifyRemoveSlice { get; set; }
        public bool RemoveSlice
        {
            get { return this.removeSlice; }
            set { this.removeSlice = value; this.SpecifyRemoveSlice = true; }
        }

        public bool SpecifyRemoveMip { get; set; }
        public bool RemoveMip
        {
            get { return this.removeMip; }
            set { this.removeMip = value; this.SpecifyRemoveMip = true; }
        }

        public bool SpecifyRemoveSum { get; set; }
        public bool RemoveSum
        {
            get { return this.removeSum; }
            set { this.removeSum = value; this.SpecifyRemoveSum = true; }
        }

        public bool SpecifyIsTile { get; set; }
        public bool IsTile
        {
            get { return this.isTile; }
            set { this.isTile = value; this.SpecifyIsTile = true; }
        }

        public bool SpecifyIsStitch { get; set; }
        public bool IsStitch
        {
            get { return this.isStitch; }
            set { this.isStitch = value; this.SpecifyIsStitch = true; }
        }

        /// <summary>
        /// Stitch channel; null when not given (-1).
        /// </summary>
        public int? TargetCh { get; set; }

        /// <summary>
        /// Stitch overlap in pixels; null when not given (-1).
        /// </summary>
        public int? OverlapPixel { get; set; }

        /// <summary>
        /// Stitch target image; null when the third stitch value is left out.
        /// </summary>
        public TargetImageOfXYTille? TargetImage { get; set; }

        public bool SpecifyIsTime { get; set; }
        public bool IsTime
        {
            get { return this.isTime; }
            set { this.isTime = value; this.SpecifyIsTime = true; }
        }
    }
}
