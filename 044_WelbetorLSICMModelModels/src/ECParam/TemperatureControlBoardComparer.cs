using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.ICM.Util;
namespace Welbetor.LS.ICM.Model.Models.ECParam {
    public class TemperatureControlBoardComparer : IEqualityComparer<TemperatureControlBoard> {
        /// <summary>
        /// Except ignores duplicates and is applied in both directions, so extra
        /// items on either side compare unequal.
        /// </summary>
        public bool Equals(TemperatureControlBoard x, TemperatureControlBoard y) {
            //DA制御時間間隔間隔値の同値比較
            if (x.DA_CycleTime_ms != y.DA_CycleTime_ms) {
                return false;
            }
            //SSR制御時間間隔間隔値の同値比較
            if (x.SSR_CycleTime_ms != y.SSR_CycleTime_ms) {
                return false;
            }

            //PIDControllerコレクションの中身の同値比較
            int cntDiffPIDController = x.PIDControllers.Except(y.PIDControllers, new ComparerOfPIDController()).ToList().Count
                + y.PIDControllers.Except(x.PIDControllers, new ComparerOfPIDController()).ToList().Count;
            if (cntDiffPIDController > 0) {
                return false;
            }

            //TemperatureSensorコレクションの中身の同値比較
            int cntDiffTemperatureSensor = x.TemperatureSensors.Except(y.TemperatureSensors, new TemperatureSensorComparer()).ToList().Count
                + y.TemperatureSensors.Except(x.TemperatureSensors, new TemperatureSensorComparer()).ToList().Count;
            if (cntDiffTemperatureSensor > 0) {
                return false;
            }

            //LensHeaterSwitchのコレクションの中身の同値比較
            int cntDiffLensHeaterSwitch = x.LensHeaterSwitches.Except(y.LensHeaterSwitches, new LensHeaterSwitchComparer()).ToList().Count
                + y.LensHeaterSwitches.Except(x.LensHeaterSwitches, new LensHeaterSwitchComparer()).ToList().Count;
            if (cntDiffLensHeaterSwitch > 0) {
                return false;
            }
            return true;
        }
        public int GetHashCode(TemperatureControlBoard obj) {
            // This returns the comparer's own hash code, ignoring obj; every board therefore
            // hashes the same within this comparer.
            return GetHashCode();
        }
    }
}
