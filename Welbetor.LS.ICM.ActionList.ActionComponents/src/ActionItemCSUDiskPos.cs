/*
 * Reads and moves the CSU disk refuge. When no refuge device is set, Exec only runs the base
 * action. Otherwise GetPos reads the position and SetPos moves the disk to TargetPos; with
 * PosFromCh, TargetPos is first derived from the current channel.
 */
using System;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.MFCApi;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemCSUDiskPos : ActionItem
    {
        #region Properties

        private SelectedChannelModel channelModel;
        public SelectedChannelModel ChannelModel
        {
            get { return channelModel; }
            set { channelModel = value; }
        }

        public PinholeDiskModel PinholeDiskModel { get; set; }

        public ICSU DeviceCSU { get; set; }

        public PinholeDisk NewPinholeDisk { get; set; }

        public ICSUDiskRefuge DeviceDiskRefuge { get; set; }

        /// <summary>
        /// GetPos and SetPos act independently; when both are true the position is read before the
        /// disk is moved.
        /// </summary>
        public Boolean GetPos { get; set; }

        public Boolean SetPos { get; set; }

        public Boolean PosFromCh { get; set; }

        public CSUDiskRefugePosition TargetPos { get; set; }

        #endregion

        #region Constructor

        public ActionItemCSUDiskPos()
            : base()
        {

        }

        #endregion

        #region Execution Methods

        public override ExecResult Exec(int index)
        {
            return this.Exec();
        }

        public override ExecResult Exec()
        {
            // A CSU without the disk refuge (the ICM's) has nothing to read or move.
            if (this.DeviceDiskRefuge == null)
            {
                return base.Exec();
            }

            if (this.GetPos)
            {
                this.DeviceDiskRefuge.GetPosition();
            }

            if (this.SetPos)
            {
                if (this.PosFromCh)
                {
                    // Only the first current channel decides: UseCSU true gives ViaDisk and false
                    // gives BypassDisk. First throws InvalidOperationException when there is no
                    // current channel, and the derived value stays in TargetPos after the run.
                    this.TargetPos = this.ChannelModel.CurrentChannels.First<Channel>().UseCSU
                        ? CSUDiskRefugePosition.ViaDisk
                        : CSUDiskRefugePosition.BypassDisk;
                }

                this.DeviceDiskRefuge.SetPosition(this.TargetPos);
            }

            return base.Exec();
        }

        #endregion
    }
}
