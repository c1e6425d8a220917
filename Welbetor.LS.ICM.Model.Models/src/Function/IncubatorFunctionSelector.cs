/*
 * Builds a fixed map from incubator type to the function object for each of the two supported
 * devices, all created with the same SystemSetting. Callers look up a device's Clean operation
 * through Get.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.Function
{
    /// <summary>
    /// インキュベータの機能一覧を作る．
    /// マネージャー
    /// </summary>
    public class IncubatorFunctionSelector
    {
        public IncubatorFunctionSelector(IStageIncubatorSS2K stageIncubator, ISampleRack sampleRack, SystemSetting setting)
        {
            IncubatorFunctions = new Dictionary<IncubatorType, IncubatorFunction>
            {
                {IncubatorType.StageIncubatorSS2K, new IncubatorFunctionIStageIncubatorSS2K(stageIncubator,setting)},
                {IncubatorType.SampleRack, new IncubatorFunctionISampleRack(sampleRack,setting)}
            };
        }
        private Dictionary<IncubatorType, IncubatorFunction> IncubatorFunctions { get; set; }

        /// <summary>
        /// Returns null for any type not registered in the constructor, so callers must check the
        /// result before calling Clean on it.
        /// </summary>
        public IncubatorFunction Get(IncubatorType type)
        {
            if (!IncubatorFunctions.ContainsKey(type))
            {
                return null;
            }

            return IncubatorFunctions[type];
        }
    }
}
