/*
 * Carries the arguments of an open-measurement request: a measurement path, a block index, a
 * sub-data path and an integer mode. AnalysisFolder exposes the sub-data path only when mode is 0.
 * The single-argument Update sets mode to 0, so its path becomes the analysis folder while the
 * measurement path and block index keep their previous values.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public class OpenMeasurementCommandInfo
    {
        public OpenMeasurementCommandInfo()
        {
        }
        private string measurementPath;
        public string MeasurementPath
        {
            get
            {
                return measurementPath;
            }
            set
            {
                measurementPath = value;
            }
        }

        private int measurementBlockIndex;
        public int MeasurementBlockIndex
        {
            get
            {
                return measurementBlockIndex;
            }
            set
            {
                measurementBlockIndex = value;
            }
        }

        private string subDataPath;
        public string SubDataPath
        {
            get
            {
                return subDataPath;
            }
            set
            {
                subDataPath = value;
            }
        }

        private int mode;
        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public string AnalysisFolder
        {
            get
            {
                // Any non-zero mode, such as 1, yields null instead of the sub-data path.
                if(mode == 0)
                {
                    return subDataPath;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Overwrites all four values in one call; passing mode 0 makes subDataPath readable
        /// through AnalysisFolder.
        /// </summary>
        public void Update(string measurement,int blockIndex,string subDataPath, int mode)
        {
            MeasurementPath = measurement;
            MeasurementBlockIndex = blockIndex;
            SubDataPath = subDataPath;
            Mode = mode;
        }

        /// <summary>
        /// Leaves MeasurementPath and MeasurementBlockIndex as they were, changing only the
        /// sub-data path and mode.
        /// </summary>
        public void Update(string analysis)
        {
            SubDataPath = analysis;
            Mode = 0;
        }
    }
}
