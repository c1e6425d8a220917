/*
 * Holds the current pinhole disk and its rotation speed in rpm. Setting either property raises
 * CurrentPinholeDiskChanged or PinholeDiskSpeedChanged synchronously on the setting thread.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// PinholeDiskModel
    /// </summary>
    public class PinholeDiskModel
    {
        #region イベント

        /// <summary>
        /// <see cref="CurrentPinholeDiskPosition"/>のアップデートイベント
        /// </summary>
        public event EventHandler CurrentPinholeDiskChanged =
                                (sender, arg) => { };
        /// <summary>
        /// <see cref="Speed_rpm"/>のアップデートイベント
        /// </summary>
        public event EventHandler PinholeDiskSpeedChanged =
                                (sender, arg) => { };
        #endregion

        #region フィールド

        private PinholeDisk currentPinholeDisk;
        /// <summary>
        /// The speed starts at 0 rpm, and the disk is null until first set.
        /// </summary>
        private int speed_rpm = 0;
        #endregion

        #region プロパティ

        /// <summary>
        /// PinholeDiskポジションの取得、設定
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public PinholeDisk CurrentPinholeDiskPosition
        {
            get
            {
                return this.currentPinholeDisk;
            }

            set
            {
                this.currentPinholeDisk = value;
                // Fires on every set, even when the value is unchanged. The no-op initial handlers
                // mean no null check is needed.
                this.CurrentPinholeDiskChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// PinholeDiskの回転速度(回転/毎分)
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public int Speed_rpm
        {
            get
            {
                return this.speed_rpm;
            }

            set
            {
                // No range check is made, so a negative speed is stored and announced like any
                // other value.
                this.speed_rpm = value;
                this.PinholeDiskSpeedChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
