/*
 * Decides whether two PIDController objects hold the same settings. It compares device type,
 * channel, on/off flag, the three gains, reference thermometer channel and target temperature, and
 * returns false at the first mismatch.
 */
using System.Collections.Generic;

using Welbetor.LS.ICM;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam {
    public class ComparerOfPIDController : IEqualityComparer<PIDController> {
        public bool Equals(PIDController x, PIDController y) {
            //制御機器種別DA/SSRの比較
            if (x.DeviceType != y.DeviceType) {
                return false;
            }
            //使用チャンネルの比較
            if (x.Ch != y.Ch) {
                return false;
            }
            //ON/OFFの比較
            if (x.ControlOn != y.ControlOn) {
                return false;
            }
            //比例ゲインの比較
            if (x.P != y.P) {
                return false;
            }
            //積分係数の比較
            if (x.I != y.I) {
                return false;
            }
            //微分係数の比較
            if (x.D != y.D) {
                return false;
            }
            //2.100.28 EC-068対応
            //温度測定素子の比較
            if (x.ReferenceThermometerCh != y.ReferenceThermometerCh) {
                return false;
            }

            //目標温度の比較
            if (x.TargetTemperature_degree != y.TargetTemperature_degree) {
                return false;
            }
            return true;
        }
        public int GetHashCode(PIDController obj) {
            // Returns the comparer instance's own hash, so every PIDController gets the same code
            // and hash-based operations such as Except find matches through Equals alone.
            return GetHashCode();
        }
    }
}
