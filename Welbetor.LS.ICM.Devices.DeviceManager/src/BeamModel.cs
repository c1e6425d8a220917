using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// BeamModel
    /// </summary>
    public class BeamModel
    {
        /// <summary>
        /// 全レーザーの情報を保持（e.g. index：１番は405nm、2番は488nm…）
        /// </summary>
        public Dictionary<int, EachBeamModel> Beams { get; set; }
    }

    /// <summary>
    /// 各LightSources（レーザー）の光源情報のModel編
    /// </summary>
    public class EachBeamModel
    {
        /// <summary>
        /// Power 設定値(%)
        /// </summary>
        private decimal? power;
        /// <summary>
        /// Beam 状態
        /// </summary>
        private bool? underEmission;
        /// <summary>
        /// 光源種別0:レーザー 1:LED 2:AOTF 3:LED CWレーザーの場合のみ
        /// </summary>
        private int laserType;

        /// <summary>
        /// ビーム発光状態の取得、設定
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public bool? UnderEmission
        {
            get
            {
                return this.underEmission;
            }

            set
            {
                // Null means the emission state is not yet known; the event fires on every
                // assignment, including a repeat of the same value.
                this.underEmission = value;
                this.UnderEmissionStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// ビーム光出力パーセントの取得、設定
        /// </summary>
        /// <remarks>
        /// 値を設定する際にはイベントが発火される
        /// </remarks>
        public decimal? Power
        {
            get
            {
                return this.power;
            }

            set
            {
                // Stored as given with no range check on the percentage; the event fires even when
                // the value is unchanged.
                this.power = value;
                this.PowerChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 光源種別の取得、設定
        /// </summary>
        /// 0:レーザー 1:LED 2:AOTF 3:LED CWレーザーの場合のみ
        public int LaserType
        {
            get
            {
                return this.laserType;
            }

            set
            {
                // Unlike Power and UnderEmission, no event is raised here, so a change of type is
                // not observed by listeners.
                this.laserType = value;
            }
        }        

        /// <summary>
        /// <see cref="UnderEmission"/>のアップデートイベント
        /// </summary>
        public event EventHandler UnderEmissionStateChanged =
                                (sender, arg) => { };

        /// <summary>
        /// <see cref="Power"/>のアップデートイベント
        /// </summary>
        public event EventHandler PowerChanged = (sender, arg) => { };
    }
}
