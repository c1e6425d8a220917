/*
 * Bundles a protocol, a command result, a folder path and two text values, and Reset clears all of
 * them while keeping the same Result object.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Model.Models
{

    public class MeasurementJobResult
    {
        public MeasurementProtocol MeasurementProtocol { get; set; }
        /// <summary>
        /// Initialized here so Reset can call Result.Reset() without a null check; if null is
        /// assigned to Result, Reset will throw.
        /// </summary>
        public CommandResult Result { get; set; } = new CommandResult();
        public string MeasurementFolder { get; set; }
        public string AnalysisData { get; set; }
        public string FeatureData { get; set; }
        public void Reset()
        {
            Result.Reset();
            MeasurementProtocol = null;
            MeasurementFolder = null;
            AnalysisData = null;
            FeatureData = null;
        }

    }
}
