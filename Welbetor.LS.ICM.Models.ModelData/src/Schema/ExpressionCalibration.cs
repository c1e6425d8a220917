using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 式を指定することでGas流量の計算方法を変更する設定
    /// 式は「 (x) => x 」の形式で指定
    /// </summary>
    /// <remarks>
    /// =========
    /// 例
    /// (x) => x * 20.0 - 100
    /// 流量が100[SCCM]のとき、計算式中でxの変数に流量値が入る
    /// return値が計算上の流量値となり、ここでは
    /// 100 * 20.0 -100 = 1900 [SCCM]が計算結果の流量値となる
    /// ============
    /// </remarks>
    [Serializable]
    public class ExpressionCalibration : ElementsConvertible
    {
        /// <summary>
        /// The identity expression returns the flow value unchanged, so enabling UseExpression
        /// without editing either expression gives the same result as leaving it off.
        /// </summary>
        public static readonly string DefaultExpression = "(x) => x";

        /// <summary>
        /// falseのときは式を利用しない(デフォルト値)
        /// </summary>
        public bool UseExpression { get; set; } = false;
        /// <summary>
        /// 流量コントロール時に利用する式
        /// </summary>
        public string ControlExpression { get; set; } = DefaultExpression;
        /// <summary>
        /// 流量測定時に利用する式
        /// </summary>
        public string EstimateExpression { get; set; } = DefaultExpression;
    }

}
