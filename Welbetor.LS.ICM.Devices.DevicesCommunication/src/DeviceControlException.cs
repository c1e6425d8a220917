/*
 * Exception that carries the DeviceControlStatus from the point of failure and exposes it through
 * Status.
 */
using System;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// デバイスコントロール例外の基本クラス
    /// </summary>
    public class DeviceControlException : Exception
    {
        private DeviceControlStatus status;

        /// <summary>
        /// This constructor keeps the caller's status object itself, so later changes to it show
        /// through Status; the inner-exception constructor stores a clone instead.
        /// </summary>
        public DeviceControlException(DeviceControlStatus status, string message)
            : base(message)
        {
            this.status = status;
        }

        public DeviceControlException(DeviceControlStatus status, string message, Exception innerException)
            : base(message, innerException)
        {
            // 別スレッドで状態が変わることもあるので
            this.status = (DeviceControlStatus)status.Clone();
        }

        #region プロパティ

        /// <summary>
        /// 発生時の装置コントロールステータス
        /// </summary>
        public DeviceControlStatus Status
        {
            get
            {
                return status;
            }
        }

        #endregion プロパティ
    }
}
