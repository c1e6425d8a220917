using System.Threading;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// States of the CO2 booster. Completed, Timeout and Non_compliant all mean that boosting has
    /// ended.
    /// </summary>
    public enum EStatusOfCo2Booster
    {
        /// <summary> 初期化中 /// </summary>
        Init  ,

        /// <summary> start～ブースト終了まで /// </summary>
        Running  ,

        /// <summary>通常 停止 /// </summary>
        Idle         ,

        /// <summary> エラー状態 /// </summary>
        Error      ,

        /// <summary> ブースト終了 /// </summary>
        Completed ,

        /// <summary> タイムアウトなどで完了できずブースト終了 /// </summary>
        Timeout,

        /// <summary> Slave動作不良 /// </summary>
        Non_compliant
    }
}
