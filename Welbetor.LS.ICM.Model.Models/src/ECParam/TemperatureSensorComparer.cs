/*
 * Treats two TemperatureSensor objects as equal when channel, alarm, low alarm and current
 * temperature all match; ThermoSensorStatus is not compared.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models.ECParam {
    public class TemperatureSensorComparer : IEqualityComparer<TemperatureSensor> {
        public bool Equals(TemperatureSensor x, TemperatureSensor y) {
            //チャンネルの比較
            if (x.Ch != y.Ch) {
                return false;
            }
            //アラーム温度の比較
            if (x.AlarmTemperature_degree != y.AlarmTemperature_degree) {
                return false;
            }
            //下限アラーム温度の比較
            if (x.LowAlarmTemperature_degree != y.LowAlarmTemperature_degree) {
                return false;
            }
            //現在温度の比較
            if (x.CurrentTemperature_degree != y.CurrentTemperature_degree) {
                return false;
            }
            return true;
        }
        public int GetHashCode(TemperatureSensor obj) {
            // Returns the comparer's own hash, so one instance gives every sensor the same code
            // and Except relies on Equals.
            return GetHashCode();
        }
    }
}
