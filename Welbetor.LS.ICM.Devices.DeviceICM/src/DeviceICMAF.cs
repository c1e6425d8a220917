/*
 * Wraps an autofocus unit as IAF: each property and method becomes one inherited GetParameter or
 * SetParameter call with a fixed parameter name on channel 1, sometimes with a peak or buffer
 * index as a third argument. The constructor sets PrimaryChar. When given a positive wait, it also
 * builds a sleep action that only AF_ExecMode2 runs after sending its command.
 * IsCachedAFLDLaserPowerON is a local flag, kept apart from the device-backed IsAFLDLaserPowerON.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMAF : DeviceXXX, IAF
    {
        #region フィールド

        private int waitTime;
        /// <summary>
        /// Null unless the constructor got a wait_ms above zero; callers use ?.Invoke, so a zero or
        /// negative wait means no pause.
        /// </summary>
        private Action waitAct;
        /// <summary>
        /// Starts false and changes only through IsCachedAFLDLaserPowerON; no shown member fills it
        /// from a device read.
        /// </summary>
        private bool isCachedAFLDLaserPowerON = false;    // LDランプON/OFF

        #endregion

        public bool IsCachedAFLDLaserPowerON
        {
            get { return this.isCachedAFLDLaserPowerON; }
            set { this.isCachedAFLDLaserPowerON = value; }
        }

        public DeviceICMAF(RemoteDeviceSerial remoteDevice, int wait_ms = 0) : base(remoteDevice)
        {
            PrimaryChar = "AF_";
            this.waitTime = wait_ms;
            // Captures this.waitTime, so wait_ms 200 makes each invoke block the calling thread
            // for 200 ms.
            if (0 < this.waitTime) { this.waitAct = () => { System.Threading.Thread.Sleep(this.waitTime); }; }
        }

        #region IAF メンバー

        public bool CanShutterOpenControl => true;

        public bool CanShutterCloseControl => true;

        public bool IsAFLDLaserPowerON
        {
            get
            {
                // Only a reply of exactly 1 counts as on; 0 or any other value, such as 2, reads
                // as false.
                return GetParameter("LDPOWER", 1) == 1;
            }

            set
            {
                SetParameter("LDPOWER", 1, value ? 1 : 0);
            }
        }

        public void AF_ExecMode2(int limit_pulse)
        {
            SetParameter("EXECMODE2", 1, limit_pulse);
            // Runs after SetParameter returns, so the pause follows the sent command and holds the
            // caller for waitTime ms.
            waitAct?.Invoke();
        }

        public int GetAFResult_pulse()
        {
            return GetParameter("GETRESULT", 1);
        }

        public int GetAFResult_pulse(int peakNumber)
        {
            return GetParameter("GETRESULT", 1, peakNumber);
        }

        public int GetAFResultI()
        {
            return GetParameter("GETRESULTI", 1);
        }

        public int GetAFResultI(int peakNumber)
        {
            return GetParameter("GETRESULTI", 1, peakNumber);
        }

        public List<int> GetPeak(int peakNumber)
        {
            // Makes two separate reads for the same peak index, GETRESULT first and then
            // GETRESULTI, so the list always has those two items at index 0 and 1.
            return new List<int> { GetAFResult_pulse(peakNumber), GetAFResultI(peakNumber) };
        }

        public int AFGain
        {
            get { return GetParameter("GAIN", 1); }
            set { SetParameter("GAIN", 1, value); }
        }

        public int RECLEN
        {
            get { return GetParameter("RECLEN", 1); }
            set { SetParameter("RECLEN", 1, value); }
        }

        public int RECTHRESH
        {
            get { return GetParameter("RECTHRESH", 1); }
            set { SetParameter("RECTHRESH", 1, value); }
        }

        public int AVRGNUM1
        {
            get { return GetParameter("AVRGNUM1", 1); }
            set { SetParameter("AVRGNUM1", 1, value); }
        }

        public int AVRGNUM2
        {
            get { return GetParameter("AVRGNUM2", 1); }
            set { SetParameter("AVRGNUM2", 1, value); }
        }

        public int CGRANGE
        {
            get { return GetParameter("CGRANGE", 1); }
            set { SetParameter("CGRANGE", 1, value); }
        }

        public int OBSOFFSET
        {
            get { return GetParameter("OBSOFFSET", 1); }
            set { SetParameter("OBSOFFSET", 1, value); }
        }

        public int RECINTERVAL
        {
            get { return GetParameter("RECINTERVAL", 1); }
            set { SetParameter("RECINTERVAL", 1, value); }
        }

        public int PEAKNUM
        {
            get { return GetParameter("PEAKNUM", 1); }
            set { SetParameter("PEAKNUM", 1, value); }
        }

        public int CGTHICK
        {
            get { return GetParameter("CGTHICK", 1); }
            set { SetParameter("CGTHICK", 1, value); }
        }

        public int GETBUFLEN
        {
            // GETBUFLEN, GETBUFSTART and REVISION have no setter; REVISION reads the parameter
            // named REV.
            get { return GetParameter("GETBUFLEN", 1); }
        }

        public int GETBUFSTART
        {
            get { return GetParameter("GETBUFSTART", 1); }
        }

        /// <summary>
        /// index goes as the third argument, like peakNumber in the result reads.
        /// </summary>
        public int GETBUF(int index)
        {
            return GetParameter("GETBUF", 1, index);
        }

        public int REVISION
        {
            get { return GetParameter("REV", 1); }
        }

        public int SHUTTER
        {
            get { return GetParameter("SH", 1); }
            set { SetParameter("SH", 1, value); }
        }

        public void ResetCached()
        {

        }
        #endregion
    }
}
