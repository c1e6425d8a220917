/*
 * Holds correction-collar state per lens. CorrectionCollarModel keeps one
 * EachCorrectionCollarModel per motor channel. Each of those stores the current collar position
 * and raises CurrentCorrectionCollarPositionChanged whenever that position is set, so listeners
 * follow position updates.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// CorrectionCollarModel
    /// </summary>
    public class CorrectionCollarModel
    {
        /// <summary>
        /// 全補正環の情報を保持（key：モータチャンネル番号）
        /// </summary>
        public System.Collections.Generic.Dictionary<int, EachCorrectionCollarModel> CorrectionCollars { get; set; }
    }

    /// <summary>
    /// 各補正環のModel
    /// </summary>
    public class EachCorrectionCollarModel
    {
        #region イベント

        /// <summary>
        /// <see cref="CurrentCorrectionCollarPosition"/>のアップデートイベント
        /// </summary>
        public event EventHandler CurrentCorrectionCollarPositionChanged =
                                (sender, arg) => { };

        #endregion

        #region フィールド

        /// <summary>
        /// Null until the first set.
        /// </summary>
        private CorrectionCollarPosition currentCorrectionCollarPosition;

        #endregion

        #region プロパティ

        /// <summary>
        /// CollerPositionポジションの取得、設定
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public CorrectionCollarPosition CurrentCorrectionCollarPosition
        {
            get
            {
                return this.currentCorrectionCollarPosition;
            }

            set
            {
                this.currentCorrectionCollarPosition = value;
                // Raised on every set, even when the new value equals the old one, and on the
                // setter's thread. The no-op initial handler lets the event be invoked without a
                // null check.
                this.CurrentCorrectionCollarPositionChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
