using System;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public enum EnvironmentInspectionResult
    {
        /// <summary>
        /// 結果OK
        /// </summary>
        OK = 0,
        /// <summary>
        /// 結果NG
        /// </summary>
        NG = 1,
        /// <summary>
        /// 判定パラメータ異常の為、判定不可
        /// </summary>
        Exception = 2,
        /// <summary>
        /// 判定パラメータ異常以外の異常の為、判定不可(製品には影響なし)
        /// </summary>
        Error = 3,
        /// <summary>
        /// Userストップの為、判定不可
        /// </summary>
        UserStop = 4,
        /// <summary>
        ///  No Target の為、判定不可
        /// </summary>
        NoTarget = 5
    }
}
