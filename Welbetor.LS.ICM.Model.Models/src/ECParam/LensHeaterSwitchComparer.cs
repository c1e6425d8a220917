/*
 * Treats two LensHeaterSwitch objects as equal when both their channel and SubControlOn value
 * match; no other member is compared.
 */
using System.Collections.Generic;

using Welbetor.LS.ICM;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam {
    /// <summary>
    /// レンズヒータ好み温度自動再設定機能保留対応I
    /// 1.1.0.25No.1854(2013/12/2)
    /// 
    /// @[SETUP V2.0.0]③レンズヒータ好み温度自動再設定機能留保対応II
    /// </summary>
    public class LensHeaterSwitchComparer : IEqualityComparer<LensHeaterSwitch> {
        public bool Equals(LensHeaterSwitch x, LensHeaterSwitch y) {
            //Chの比較
            if (x.Ch != y.Ch) {
                return false;
            }
            //SubControlOの比較
            if (x.SubControlOn != y.SubControlOn) {
                return false;
            }
            return true;
        }
        public int GetHashCode(LensHeaterSwitch obj) {
            // Gives every switch the same code from one comparer instance, so matching rests on
            // Equals.
            return GetHashCode();
        }
    }
}
