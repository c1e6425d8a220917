/*
 * Compares two temperature control boards by their two cycle times, then by the contents of their
 * three lists. Each list is checked with its item type's comparer, and the first difference found
 * returns false.
 */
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
            if (CountDiff(x.PIDControllers, y.PIDControllers, new ComparerOfPIDController()) > 0) {
                return false;
            }

            //TemperatureSensorコレクションの中身の同値比較
            if (CountDiff(x.TemperatureSensors, y.TemperatureSensors, new TemperatureSensorComparer()) > 0) {
                return false;
            }

            //LensHeaterSwitchのコレクションの中身の同値比較
            if (CountDiff(x.LensHeaterSwitches, y.LensHeaterSwitches, new LensHeaterSwitchComparer()) > 0) {
                return false;
            }
            return true;
        }
        private static int CountDiff<T>(IEnumerable<T> x, IEnumerable<T> y, IEqualityComparer<T> comparer) {
            // Adds the items found on one side but not the other. Example: [A, B] against [A]
            // gives 1 + 0 = 1, so the boards are unequal. [A, A, B] against [B, A] gives 0 + 0 =
            // 0, so they are equal, because neither list order nor repeat count matters.
            return x.Except(y, comparer).Count() + y.Except(x, comparer).Count();
        }
        public int GetHashCode(TemperatureControlBoard obj) {
            // Every board gets the same code from one comparer instance.
            return GetHashCode();
        }
    }
}
