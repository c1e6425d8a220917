/*
 * Brings the pinhole disk to DiskSpeed and records the speed in PinholeDiskModel. It restarts the
 * disk when the reported speed is below 1000, sends the new speed when the reading differs, and
 * can poll until the disk arrives.
 */
using System;
using System.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;



namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemCSUMS : ActionItem
    {
        private int diskSpeed;

        public int DiskSpeed
        {
            get { return diskSpeed; }
            set { diskSpeed = value; }
        }

        private PinholeDiskModel pinholeDiskModel;

        public PinholeDiskModel PinholeDiskModel
        {
            get { return pinholeDiskModel; }
            set { pinholeDiskModel = value; }
        }
        private ICSU deviceCSU;

        public ICSU DeviceCSU
        {
            get { return deviceCSU; }
            set { deviceCSU = value; }
        }

        /// <summary>CSUディスク速度変更待ちを行うか？</summary>
        private bool isWaitSpeedChange;
        /// <summary>CSUディスク速度変更待ちを行うか？</summary>
        public bool IsWaitSpeedChange
        {
            get { return isWaitSpeedChange; }
            set { isWaitSpeedChange = value; }
        }


        /// <summary>
        /// With integer speeds and a range of 1, only the exact target counts as reached.
        /// </summary>
        private int OKRange = 1;//±rpm
        private int maxWaitTime = 10000;//ms
        private int checkTime = 500; //ms


        public ActionItemCSUMS()
        {
        }

        public override ExecResult Exec(int index)
        {
            try
            {
                int nowSpeed = DeviceCSU.GetMS();
                // Below 1000 the disk is stopped, left for 500 ms, then run again before the speed
                // comparison.
                if (nowSpeed < 1000)
                {
                    DeviceCSU.Stop();
                    Thread.Sleep(500);
                    DeviceCSU.Run();
                }

                // Compares the reading taken before any restart. For DiskSpeed 4000, a reading of
                // 3999 or 4001 triggers SetMS, while 4000 does not.
                if (DiskSpeed - OKRange >= nowSpeed || nowSpeed >= DiskSpeed + OKRange)
                {
                    DeviceCSU.SetMS(DiskSpeed);
                    if (this.isWaitSpeedChange)
                    {
                        // Polls up to 10000 / 500 = 20 times, 500 ms apart; running out of polls
                        // raises no error.
                        for (int i = 0; i < maxWaitTime / checkTime; i++)//0つまりsetMSでエラーになったら待たない
                        {
                            int nowMS = DeviceCSU.GetMS();
                            if (DiskSpeed - OKRange < nowMS && nowMS < DiskSpeed + OKRange)
                            {
                                break;
                            }
                            Thread.Sleep(checkTime);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the model records 0 before the exception propagates. On success it
                // records DiskSpeed even if polling ran out.
                PinholeDiskModel.Speed_rpm = 0;
                throw e;
            }

            PinholeDiskModel.Speed_rpm = DiskSpeed;
            return base.Exec();
        }
    }
}
