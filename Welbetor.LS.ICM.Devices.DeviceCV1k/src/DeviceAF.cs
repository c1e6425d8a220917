using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    /// <summary>
    /// Class to operate the auto-focusing unit that is integrated with the device.
    /// <remarks>
    ///	This class has the role by order of device object.
    /// </remarks>
    /// </summary>
    public class DeviceAF : DeviceXXX, IAF
    {
        /// <summary>
        /// whether cached auflaser power on or off
        /// </summary>
        private bool isCachedAFLDLaserPowerON;

        /// <summary>
        /// Gets a value indicating whether is cached auflaser power on or off.
        /// </summary>
        /// <value><c>true</c> if is cached auflaser power on or off; otherwise, <c>false</c>.</value>
        public bool IsCachedAFLDLaserPowerON
        {
            // This flag is only stored locally. Nothing in this class reads it or sets it from the
            // device.
            get { return this.isCachedAFLDLaserPowerON; }
            set { this.isCachedAFLDLaserPowerON = value; }
        }

        /// <summary>
        /// the device's revision. If not greater than zero that means V1 S/V(first revision) .
        /// </summary>
        private int? revision = null;

        /// <summary>
        /// DeviceAFConstructor
        /// </summary>
        public DeviceAF(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {
            // Every command this class sends carries the "AF_" prefix.
            this.PrimaryChar = "AF_";
        }

        #region Implement IAF
        /// <summary>
        /// AuflaserShutterOpen is available if "REVISION" is greater than zero.
        /// </summary>
        public bool CanShutterOpenControl
        {
            get
            {
                // Reading this property triggers the one-time device query for the revision, if it
                // has not already been made.
                return REVISION > 0;
            }
        }

        /// <summary>
        /// AuflaserShutterClose is available if "REVISION" is greater than one.
        /// </summary>
        public bool CanShutterCloseControl
        {
            get
            {
                // Close control needs revision 2 or higher, while open control needs revision 1 or
                // higher. A revision 1 device can open the shutter but cannot close it.
                return REVISION > 1;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is AFLD laser power on or off.
        /// </summary>
        /// <value><c>true</c> if is AFLD laser power on or off; otherwise, <c>false</c>.</value>
        public bool IsAFLDLaserPowerON
        {
            get
            {
                // Only a reply of 1 counts as on. Any other value reads as off.
                return this.GetParameter("LDPOWER", 0) == 1;
            }
            set
            {
                this.SetParameter("LDPOWER", 0, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Start the auto-focus function Mode 2 (iris maximum + Curve fitting).
        /// </summary>
        /// <param name="limit_pulse">Pulse.</param>
        public void AF_ExecMode2(int limit_pulse)
        {
            this.SetParameter("EXECMODE2", 0, limit_pulse);
        }

        /// <summary>
        /// Getting the AutoFocus result list[0] = z-position[pulse]
        /// </summary>
        /// <returns>AF_Result</returns>
        public int GetAFResult_pulse()
        {
            return this.GetParameter("GETRESULT", 0);
        }

        /// <summary>
        /// Args : peakNumber , Getting the AutoFocus result for multi-Peak....list[0] = z-position[pulse]
        /// </summary>
        public int GetAFResult_pulse(int peakNumber)
        {
            return this.GetParameter("GETRESULT", 0, peakNumber);
        }

        /// <summary>
        /// Getting the AutoFocus result list[1] = luminance
        /// </summary>
        public int GetAFResultI()
        {
            return this.GetParameter("GETRESULTI", 0);
        }

        /// <summary>
        /// Args : peakNumber , Getting the AutoFocus result for multi-Peak....list[1] = luminance
        /// </summary>
        public int GetAFResultI(int peakNumber)
        {
            return this.GetParameter("GETRESULTI", 0, peakNumber);
        }

        /// <summary>
        /// Args : peakNumber , Getting the AutoFocus result for multi-Peak....list[0] = z-position[pulse], list[1] = luminance
        /// </summary>
        public List<int> GetPeak(int peakNumber)
        {
            // This makes two device queries, pulse first, then luminance. The peak can change
            // between the two reads.
            return new List<int> { this.GetAFResult_pulse(peakNumber),
                                       this.GetAFResultI(peakNumber) };
        }

        /// <summary>
        /// Gets or sets the autofocus gain.
        /// </summary>
        public int AFGain
        {
            get
            {
                return this.GetParameter("GAIN", 0);
            }
            set
            {
                this.SetParameter("GAIN", 0, value);
            }
        }

        /// <summary>
        /// Gets or sets the autofocus recording length.
        /// </summary>
        public int RECLEN
        {
            get
            {
                return this.GetParameter("RECLEN", 0);
            }
            set
            {
                this.SetParameter("RECLEN", 0, value);
            }
        }


        /// <summary>
        /// Gets or sets the autofocus recording threshold.
        /// </summary>
        public int RECTHRESH
        {
            get
            {
                return this.GetParameter("RECTHRESH", 0);
            }
            set
            {
                this.SetParameter("RECTHRESH", 0, value);
            }
        }


        /// <summary>
        /// Gets or sets the first averaging count.
        /// </summary>
        public int AVRGNUM1
        {
            get
            {
                return this.GetParameter("AVRGNUM1", 0);
            }
            set
            {
                this.SetParameter("AVRGNUM1", 0, value);
            }
        }

        /// <summary>
        /// Gets or sets the second averaging count.
        /// </summary>
        public int AVRGNUM2
        {
            get
            {
                return this.GetParameter("AVRGNUM2", 0);
            }
            set
            {
                this.SetParameter("AVRGNUM2", 0, value);
            }
        }


        /// <summary>
        /// Gets or sets the CG range.
        /// </summary>
        /// <value>The cg range.</value>
        public int CGRANGE
        {
            get
            {
                return this.GetParameter("CGRANGE", 0);
            }
            set
            {
                this.SetParameter("CGRANGE", 0, value);
            }
        }


        /// <summary>
        /// Gets or sets the OBS offset.
        /// </summary>
        /// <value>The OBS offset.</value>
        public int OBSOFFSET
        {
            get
            {
                return this.GetParameter("OBSOFFSET", 0);
            }
            set
            {
                this.SetParameter("OBSOFFSET", 0, value);
            }
        }

        /// <summary>
        /// Total count of detected peaks.
        /// </summary>
        /// <value>The peak number.</value>
        public int PEAKNUM
        {
            get
            {
                return this.GetParameter("PEAKNUM", 0);
            }
            set
            {
                this.SetParameter("PEAKNUM", 0, value);
            }
        }

        /// <summary>
        /// Gets or sets the CG thickness.
        /// </summary>
        /// <value>The cg thick.</value>
        public int CGTHICK
        {
            get
            {
                return this.GetParameter("CGTHICK", 0);
            }
            set
            {
                this.SetParameter("CGTHICK", 0, value);
            }
        }

        /// <summary>
        /// Gets the size of the recording buffer.
        /// </summary>
        public int GETBUFLEN
        {
            get
            {
                // No channel is given here, so the call depends on the base class's default for
                // the channel.
                return this.GetParameter("GETBUFLEN");
            }
        }

        /// <summary>
        /// Gets the start position of the recording buffer.
        /// </summary>
        public int GETBUFSTART
        {
            get
            {
                return this.GetParameter("GETBUFSTART");
            }
        }

        /// <summary>
        /// Gets an element of the recording buffer.
        /// </summary>
        /// <param name="index">The recording buffer index.</param>
        public int GETBUF(int index)
        {
            return this.GetParameter("GETBUF", 0, index);
        }

        /// <summary>
        /// Gets the revision of V1 S/V(first revision) is 0.
        /// </summary>
        public int REVISION
        {
            get
            {
                // The revision is read from the device only once per instance and then cached. A
                // revision change on the device is not seen until a new DeviceAF is created.
                if (!this.revision.HasValue)
                {
                    this.revision = this.GetParameter("REV", 0);
                }
                return this.revision.Value;
            }
        }

        /// <summary>
        /// Gets or sets the shutter.
        /// </summary>
        /// <value>The shutter.</value>
        public int SHUTTER
        {
            get
            {
                return this.GetParameter("SH", 0);
            }
            set
            {
                this.SetParameter("SH", 0, value);
            }
        }

        /// <summary>
        /// Reset cached flags.
        /// </summary>
        public void ResetCached()
        {
            //　ハードウェア未対応のため、ここでは何も処理しない。
        }

        /// <summary>
        /// Gets or sets Confirming the interval of AF Timer Value.
        /// </summary>
        /// <value>The RECINTERVAL</value>
        public int RECINTERVAL { get; set; }
        #endregion
    }
}
