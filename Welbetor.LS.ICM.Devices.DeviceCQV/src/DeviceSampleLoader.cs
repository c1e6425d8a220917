/*
 * Opens or closes the sample loader by combining a stage, a Z motor, a utility device and an
 * external action, all of them assigned through properties. Stage channel 0 is the only signal for
 * open or closed: OPEN means open. Exec and IsOpen use DeviceStage, DeviceZMotor, DeviceUtility
 * and ExecSampleLoaderAction directly, so these must be assigned first. The door-history helpers
 * accept a null DeviceUtility and swallow its exceptions.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using System;
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceSampleLoader : ISampleLoadable
    {
        #region ISampleLoadable メンバ

        /// <summary> ステージ軸 </summary>
        public IStage DeviceStage { get; set; }

        /// <summary> Z軸 </summary>
        public IZMotor DeviceZMotor { get; set; }

        /// <summary> ユーティリティデバイス </summary>
        public DeviceUtility DeviceUtility { get; set; }

        /// <summary>サンプルローダー外部実行用アクション</summary>
        public Action ExecSampleLoaderAction { get; set; }

        /// <summary>
        /// Reads stage channel 0 once and does nothing if it already equals OPEN (for true) or
        /// CLOSE (for false). Otherwise the order is: Z to its open position when opening, then the
        /// external action, then the door button, and when closing, the history clear and a final Z
        /// move.
        /// </summary>
        public void Exec(bool isOpen)
        {
            var posStageAxis = this.DeviceStage.GetPos(0);

            if (posStageAxis != (isOpen ? IStage_Pos.OPEN : IStage_Pos.CLOSE))
            {
                if (isOpen)
                {
                    //Z軸をオープン位置に移動する
                    this.DeviceZMotor.SetPos(IZMotor_Pos.オープン);
                }

                // Invoked directly, so a null action throws here. When opening, the Z move has
                // already been sent by this point.
                ExecSampleLoaderAction(); //アクション実行

                this.DeviceUtility.PushDoorBotton();

                if (isOpen == false)
                {
                    //サンプル扉の履歴をクリアする。
                    SetSampleDoorOpenHistory();

                    // A failure of this last Z move is swallowed, so a close still returns
                    // normally.
                    try { this.DeviceZMotor.SetPos(IZMotor_Pos.劣化度取得完了位置); } catch { }
                }
            }
        }

        public bool IsOpen()
        {
            var posStageAxis = this.DeviceStage.GetPos(0);
            // Only OPEN counts as open. CLOSE, or any other stage value, gives false.
            return posStageAxis == IStage_Pos.OPEN;
        }

        /// <summary>
        /// Calling this with the default NoOpen is how both Exec and GetSampleDoorOpenHistory clear
        /// the history.
        /// </summary>
        public void SetSampleDoorOpenHistory(DoorHistory value = DoorHistory.NoOpen)
        {
            try
            {
                if (this.DeviceUtility != null)
                {
                    this.DeviceUtility.SetSampleDoorOpenHistory(value);
                }
            }
            catch { }
        }

        /// <summary>
        /// By default this reads and then clears. If the read returns anything but NoOpen, NoOpen
        /// is written back, so an immediate second call returns NoOpen. A failed read leaves NoOpen
        /// and sends no reset. A null utility gives NoOpen.
        /// </summary>
        public DoorHistory GetSampleDoorOpenHistory(bool isResetHistory = true)
        {
            DoorHistory value = DoorHistory.NoOpen;
            if (this.DeviceUtility != null)
            {
                try
                {
                    value = this.DeviceUtility.GetSampleDoorOpenHistory();
                }
                catch { }

                if (isResetHistory && value != DoorHistory.NoOpen)
                {
                    SetSampleDoorOpenHistory();
                }
            }

            return value;
        }

        #endregion
    }
}
