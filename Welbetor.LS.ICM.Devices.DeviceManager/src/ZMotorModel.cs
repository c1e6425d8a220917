/*
 * Holds the Z axis state. A nullable Z position raises CurrentZPositionChanged on every set, and
 * two plain pulse counters have no events.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Z軸Model
    /// </summary>
    public class ZMotorModel
    {
        #region イベント

        /// <summary>
        /// <see cref="CurrentZPosition"/>のアップデートイベント
        /// </summary>
        public event EventHandler CurrentZPositionChanged =
                                (sender, arg) => { };

        #endregion

        #region フィールド

        private ZPosition? currentZPosition;
        /// <summary>
        /// The pulse fields start at -1 and -2, so comparing them before either is set shows them
        /// as different.
        /// </summary>
        private int current_Pulse = -1;
        private int oldX_Pulse = -2;

        #endregion

        #region プロパティ

        /// <summary>
        /// Zポジションの取得、設定
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public ZPosition? CurrentZPosition
        {
            get
            {
                return this.currentZPosition;
            }

            set
            {
                this.currentZPosition = value;

                // Raised synchronously on the setting thread, including when null or an unchanged
                // value is set.
                this.CurrentZPositionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Z軸モータの現在のパルス値を設定、取得する
        /// </summary>
        public int Current_Pulse { get => current_Pulse; set => current_Pulse = value; }
        public int OldX_Pulse { get => oldX_Pulse; set => oldX_Pulse = value; }
        #endregion
    }
}
