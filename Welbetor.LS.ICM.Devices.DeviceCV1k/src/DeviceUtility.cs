using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    /// <summary>
    /// Class to control the Utility of the device.
    /// <remarks>
    ///	This class has the role by order of device object.
    /// </remarks>
    /// </summary>
    public class DeviceUtility : DeviceXXX, IUtility
    {
        /// <summary>
        /// Laser decision class
        /// </summary>
        private class LaserTypeDecisionInfo
        {
            /// <summary>
            /// A device having a new function is dictionary of Revision number key true
            /// This variable should be add the value when you add the device.
            /// </summary>
            static private Dictionary<int, bool> isLegacyTypeDic = new Dictionary<int, bool>()
            {
                { (int)LaserTypeRevNum.L405rev0, true },  // 405nm Laser        Rev0
                { (int)LaserTypeRevNum.L405rev1, false }, // 405nm Laser        Rev1
                { (int)LaserTypeRevNum.L488rev0, true },  // 488nm Laser        Rev0
                { (int)LaserTypeRevNum.L488rev1, false }, // 488nm Laser        Rev1
                { (int)LaserTypeRevNum.L561rev0, true },  // 561nm Laser        Rev0
            };
            /// <summary>
            /// A device having a new function is dictionary of Revision number key true .Accessor
            /// </summary>
            static private Dictionary<int, bool> IsLegacyTypeDic
            {
                // The setter replaces the lookup table for every instance, because the field is
                // static.
                get { return isLegacyTypeDic; }
                set { isLegacyTypeDic = value; }
            }

            /// <summary>
            /// LasertypeNo decision　return value
            /// </summary>
            /// <param name="laserTypeNo">LasertypeNo decision function</param>
            /// <returns>true :Legacy device or false :New Device</returns>
            static public bool IsLegacyTypeLaser(int laserTypeNo)
            {
                // A laser type missing from the table is treated as not legacy. This means any
                // newly added revision counts as a new device until an entry for it is added.
                if (IsLegacyTypeDic.ContainsKey(laserTypeNo) && IsLegacyTypeDic[laserTypeNo])
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A Reversion number of  Laser type　that to newly define.
        /// </summary>
        private enum LaserTypeRevNum
        {
            /// <summary>
            /// These values are the codes returned by GetLaserType, and the table above is keyed by
            /// them. Renumbering an entry breaks both the lookups and the device codes.
            /// </summary>
            laserNone = 0,
            L405rev0 = 1,  // 405nm Laser        Rev0
            L488rev0 = 2,  // 488nm Laser        Rev0
            L561rev0 = 3,  // 561nm Laser        Rev0
            L405rev1 = 11, // 405nm Laser        Rev1
            L488rev1 = 12, // 488nm Laser        Rev1
            //561Laserの新規タイプが有った場合はここにタイプと番号を追加する
        }


        /// <summary>
        /// DeviceUtility constructor
        /// </summary>
        public DeviceUtility(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {
            // Every command this class sends carries the "SYS_" prefix. Unlike the temperature
            // control class, this class sets the prefix only here, in the constructor.
            this.PrimaryChar = "SYS_";
        }

        /// <summary>
        /// Load the factory default system data from the device.
        /// </summary>
        public void LoadInit()
        {
            // Channel 0 here is a placeholder. The command carries no value.
            this.SetParameter("LOADINIT", 0);
        }

        /// <summary>
        /// Load the system data information from the device.
        /// </summary>
        public void LoadMemory()
        {
            this.SetParameter("LOADMEM", 0);
        }

        /// <summary>
        /// Storage of system data information in the device.
        /// </summary>
        public void SaveMemory()
        {
            this.SetParameter("SAVEMEM", 0);
        }

        /// <summary>
        /// Sets the device serial number.
        /// </summary>
        /// <param name="param">Device serial number.</param>
        public void SetSn(string param)
        {
            // The serial number is sent as a string on channel 0. GetSn and GetSerialNumber both
            // read this same "SN" parameter.
            this.SetParameter("SN", 0, param);
        }

        /// <summary>
        /// Acquires the serial number of the device.
        /// </summary>
        /// <returns>Device serial number.</returns>
        public string GetSn()
        {
            // With no channel given, the call depends on the base class's default for the channel.
            return this.GetParameterString("SN");
        }

        /// <summary>
        /// Set the product ID of the device.
        /// </summary>
        /// <param name="param">Product ID.</param>
        public void SetProductID(string param)
        {
            this.SetParameter("PRODUCTID", 0, param);
        }

        /// <summary>
        /// Acquire the product ID of the device.
        /// </summary>
        /// <returns>Product ID.</returns>
        public string GetProductID()
        {
            return this.GetParameterString("PRODUCTID");
        }
        /// <summary>
        /// Sets the Board revision of the device.
        /// </summary>
        /// <param name="param">Board version</param>
        public void SetBoardRev(string param)
        {
            this.SetParameter("BDREV", 0, param);
        }
        /// <summary>
        /// Acquire the Board revision of the device.
        /// </summary>
        /// <returns>Board version</returns>
        public string GetBoardRev()
        {
            return this.GetParameterString("BDREV");
        }

        /// <summary>
        /// Sets the Device power ON delay time.
        /// </summary>
        /// <param name="param">Power on delay before initialization in milliseconds.</param>
        public void SetInitMS(int param)
        {
            this.SetParameter("INITMS", 0, param);
        }

        /// <summary>
        /// Acquire the Device power ON delay time.
        /// </summary>
        /// <returns>Power on delay before initialization in milliseconds.</returns>
        public int GetInitMS()
        {
            return this.GetParameter("INITMS");
        }

        /// <summary>
        /// Sets the I / O port local loop back.
        /// </summary>
        /// <param name="ch">I/O port number. 1-5, Devicemotorof I/O port number Starts at 1.</param>
        /// <param name="param">In the case of the motor driver, 1-the normal state 2 is to loop back output signal to the input. Used for checking diagnostic error.</param>
        public void SetPortType(int ch, int param)
        {
            this.SetParameter("PORTTYPE", ch, param);
        }

        /// <summary>
        /// Acquires the I / O port between the local loop back.
        /// </summary>
        /// <param name="ch">I/O port number. 1-5, Devicemotorof I/O port number Starts at 1.</param>
        /// <returns>In the case of the motor driver, 1-the normal state 2 is to loop back output signal to the input. Used for checking diagnostic error.</returns>
        public int GetPortType(int ch)
        {
            return this.GetParameter("PORTTYPE", ch);
        }

        /// <summary>
        /// Sets the name of the microscope frame.
        /// </summary>
        /// <param name="ch">First param</param>
        /// <param name="param">Second param.</param>
        public void SetDmName(int ch, string param)
        {
            this.SetParameter("DMNAME", ch, param);
        }

        /// <summary>
        /// Acquires the name of the microscope frame.
        /// </summary>
        /// <returns>Second param.</returns>
        /// <param name="ch">First param</param>
        public string GetDmName(int ch)
        {
            return this.GetParameterString("DMNAME", ch);
        }

        /// <summary>
        /// Sets the name of the stage incubator.
        /// </summary>
        /// <param name="ch">Channel.>/param>
        /// <param name="param">String of length 63 standard.</param>
        public void SetBaName(int ch, string param)
        {
            this.SetParameter("BANAME", ch, param);
        }
        /// <summary>
        /// Acquires the name of the stage incubator.
        /// </summary>
        /// <param name="ch">Channel.>/param>
        /// <returns>String of length 63 standard.</returns>
        public string GetBaName(int ch)
        {
            return this.GetParameterString("BANAME", ch);
        }

        /// <summary>
        /// Sets the type of auto focus.
        /// </summary>
        /// <param name="param">Type of autofocus. 0:Auto focus 1:Auto focus recording device 2:Mito focus device.</param>
        public void SetAfType(int param)
        {
            this.SetParameter("AFTYPE", 0, param);
        }

        /// <summary>
        /// Acquisition of the type of autofocus.
        /// </summary>
        /// <returns>Type of autofocus. 0:Auto focus 1:Auto focus recording device 2:Mito focus device.</returns>
        public int GetAfType()
        {
            // The setters for these single-value settings send channel 0, and the getters ask for
            // channel 0 explicitly to match.
            return this.GetParameter("AFTYPE", 0);
        }

        /// <summary>
        /// Sets the type of brightfield illumination.
        /// </summary>
        /// <param name="param">Types of brightfield. 0: no brightfield. 1: base on the DM. 2: Photo-fit</param>
        public void SetBfiType(int param)
        {
            this.SetParameter("BFITYPE", 0, param);
        }

        /// <summary>
        /// Acquire the type of brightfield illumination.
        /// </summary>
        /// <returns>Types of brightfield. 0: no brightfield. 1: base on the DM. 2: Photo-fit</returns>
        public int GetBfiType()
        {
            return this.GetParameter("BFITYPE", 0);
        }

        /// <summary>
        /// Sets the upper threshold of brightness of brightfield illumination.
        /// </summary>
        /// <param name="param">Values from 0-4095. 0: maximum luminance, more darker, the larger value 4095:minimum luminance, more brighter, the smaller value</param>
        public void SetBfiThreshH(int param)
        {
            this.SetParameter("BFITHRESHH", 0, param);
        }

        /// <summary>
        /// Acquisition of the upper threshold of brightness of brightfield illumination.
        /// </summary>
        /// <returns>Values from 0-4095. 0: maximum luminance, more darker, the larger value 4095: minimum luminance, more brighter, the smaller value</returns>
        public int GetBfiThreshH()
        {
            return this.GetParameter("BFITHRESHH", 0);
        }

        /// <summary>
        /// Sets the low threshold of brightness of brightfield illumination.
        /// </summary>
        /// <param name="param">Values from 0-4095. 0: maximum luminance, more darker, the larger value 4095:minimum luminance, more brighter, the smaller value</param>
        public void SetBfiThreshL(int param)
        {
            this.SetParameter("BFITHRESHL", 0, param);
        }

        /// <summary>
        /// Acquisition of the low threshold of brightness of brightfield illumination.
        /// </summary>
        /// <returns>Values from 0-4095. 0: maximum luminance, more darker, the larger value 4095:minimum luminance, more brighter, the smaller value</returns>
        public int GetBfiThreshL()
        {
            return this.GetParameter("BFITHRESHL", 0);
        }

        /// <summary>
        /// Sets the camera type.
        /// </summary>
        /// <param name="ch">param</param>
        /// <param name="param">param</param>
        public void SetCameraType(int ch, int param)
        {
            this.SetParameter("CAMERATYPE", ch, param);
        }

        /// <summary>
        /// Acquires the camera type.
        /// </summary>
        /// <returns>Midori: Midori, Aoi: Aoi, Hanamidori: Hanamidori, Iris: Iris</returns>
        public int GetCameraType(int ch)
        {
            return this.GetParameter("CAMERATYPE", ch);
        }

        /// <summary>
        /// Sets the serial number of the camera.
        /// </summary>
        /// <param name="ch">param</param>
        /// <param name="param">param</param>
        public void SetCameraSn(int ch, string param)
        {
            this.SetParameter("CAMERASN", ch, param);
        }

        /// <summary>
        /// Acquires the serial number of the camera.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <returns>Camera serial number.</returns>
        public string GetCameraSn(int ch)
        {
            return this.GetParameterString("CAMERASN", ch);
        }

        /// <summary>
        /// Sets the laser type.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <param name="param">Laser type. 0: none, 1: 405nm, 2: 488nm, 3: 561nm, 11: 405nm_rev1, 12: 488nm_rev1</param>
        public void SetLaserType(int ch, int param)
        {
            this.SetParameter("LASERTYPE", ch, param);
        }

        /// <summary>
        /// Acquire the laser type.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <returns>Laser type. 0: none, 1: 405nm, 2: 488nm, 3: 561nm, 11: 405nm_rev1, 12: 488nm_rev1</returns>
        public int GetLaserType(int ch)
        {
            return this.GetParameter("LASERTYPE", ch);
        }

        /// <summary>
        /// Sets the laser serial number.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <param name="param">param.</param>
        public void SetLaserSn(int ch, string param)
        {
            this.SetParameter("LASERSN", ch, param);
        }

        /// <summary>
        /// Acquires the laser serial number.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <returns>The laser serial number of the specified channel.</returns>
        public string GetLaserSn(int ch)
        {
            return this.GetParameterString("LASERSN", ch);
        }

        /// <summary>
        /// Sets the upper threshold of laser power monitor.
        /// </summary>
        /// <param name="ch">Laser number (1-3).laser channel index.</param>
        /// <param name="param">Values from 0-4095. 0: If the maximum power still lower power, The greater the value 4095: If the minimum power is still larger power, The smaller the value</param>
        public void SetLaserThreshH(int ch, int param)
        {
            this.SetParameter("LASERTHRESHH", ch, param);
        }

        /// <summary>
        /// Acquisition of the upper threshold of laser power monitor.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <returns>The upper threshold of laser power monitor.Values from 0-4095. 0: If the maximum power still lower power, The greater the value 4095: If the minimum power is still larger power, The smaller the value</returns>
        public int GetLaserThreshH(int ch)
        {
            return this.GetParameter("LASERTHRESHH", ch);
        }

        /// <summary>
        /// Sets the low threshold of laser power monitor.
        /// </summary>
        /// <param name="ch">Laser number (1-3).laser channel index.</param>
        /// <param name="param">Values from 0-4095. 0: If the maximum power still lower power, The greater the value 4095: If the minimum power is still larger power, The smaller the value</param>
        public void SetLaserThreshL(int ch, int param)
        {
            this.SetParameter("LASERTHRESHL", ch, param);
        }

        /// <summary>
        /// Acquisition of the low threshold of laser power monitor.
        /// </summary>
        /// <param name="ch">param.</param>
        /// <returns>The low threshold of laser power monitor.Values from 0-4095. 0: If the maximum power still lower power, The greater the value 4095: If the minimum power is still larger power, The smaller the value</returns>
        public int GetLaserThreshL(int ch)
        {
            return this.GetParameter("LASERTHRESHL", ch);
        }

        /// <summary>
        /// Sets the presence or absence of motor.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <param name="param">0:absence 1:exist</param>
        public void SetMotorExist(int ch, int param)
        {
            this.SetParameter("MOTOREXIST", ch, param);
        }

        /// <summary>
        /// Acquisition of the presence or absence of motor.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <returns>0:absence 1:exist</returns>
        public int GetMotorExist(int ch)
        {
            return this.GetParameter("MOTOREXIST", ch);
        }

        /// <summary>
        /// Sets the motor initialization after the initial position.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <param name="param">Initialization after position (Pulse).</param>
        public void SetMotorInitPos(int ch, int param)
        {
            this.SetParameter("MOTORINITPOS", ch, param);
        }

        /// <summary>
        /// Acquisition of the initial position of the motor after initialization.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <returns>Initialization after position (Pulse).</returns>
        public int GetMotorInitPos(int ch)
        {
            return this.GetParameter("MOTORINITPOS", ch);
        }

        /// <summary>
        /// Sets the motor initialization speed of the initial position.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <param name="param">Initial position initialization Speed (Pulse/Second).</param>
        public void SetMotorInitSpeed(int ch, int param)
        {
            this.SetParameter("MOTORINITSPEED", ch, param);
        }

        /// <summary>
        /// Acquisition of the initialization speed of the motor to the initial position.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <returns>Initial position Initialization Speed (Pulse/Second).</returns>
        public int GetMotorInitSpeed(int ch)
        {
            return this.GetParameter("MOTORINITSPEED", ch);
        }

        /// <summary>
        /// Sets the motor absolute position number pulse.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <param name="pos">Absolute Position.</param>
        /// <param name="pulse">Pulse Count.</param>
        public void SetMotorPosPulse(int ch, int pos, int pulse)
        {
            // Two indices are sent ahead of the value: motor channel, then position index, then
            // pulse count.
            this.SetParameter("MOTORPOSPULSE", ch, pos, pulse);
        }

        /// <summary>
        /// Acquires the number of motor absolute position pulse.
        /// </summary>
        /// <param name="ch">Motor number (1-3).</param>
        /// <param name="pos">Absolute Position.</param>
        /// <returns>The number of motor absolute position pulse.</returns>
        public int GetMotorPosPulse(int ch, int pos)
        {
            // The getter passes the same two indices, in the same order, as SetMotorPosPulse.
            return this.GetParameter("MOTORPOSPULSE", ch, pos);
        }

        /// <summary>
        /// Sets the objective name.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">If the HU or check-memory is available the object name otherwise "NO NAME".</param>
        public void SetObjLensName(int ch, string param)
        {
            this.SetParameter("OBJNAME", ch, param);
        }

        /// <summary>
        /// Acquires the object name.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Objective name.</returns>
        public string GetObjLensName(int ch)
        {
            return this.GetParameterString("OBJNAME", ch);
        }

        /// <summary>
        /// Sets the objective serial number.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">Object name.</param>
        public void SetObjLensSn(int ch, string param)
        {
            this.SetParameter("OBJSN", ch, param);
        }

        /// <summary>
        /// Acquires the object serial number.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Object serial number.</returns>
        public string GetObjLensSn(int ch)
        {
            return this.GetParameterString("OBJSN", ch);
        }

        /// <summary>
        /// Sets the magnification of the object.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">Magnification.</param>
        public void SetObjLensMag(int ch, int param)
        {
            this.SetParameter("OBJMAG", ch, param);
        }

        /// <summary>
        /// Acquires the magnification of the objective.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Magnification.</returns>
        public int GetObjLensMag(int ch)
        {
            return this.GetParameter("OBJMAG", ch);
        }

        /// <summary>
        /// Sets the objective lens heater type.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">Heater type. 0:non 1:heating no check type 2:heating checker type</param>
        public void SetObjLensHeaterType(int ch, int param)
        {
            this.SetParameter("OBJHEATERTYPE", ch, param);
        }

        /// <summary>
        /// Acquire the objective lens heater type.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Heater type. 0:non 1:heating no check type 2:heating checker type</returns>
        public int GetObjLensHeaterType(int ch)
        {
            return this.GetParameter("OBJHEATERTYPE", ch);
        }

        /// <summary>
        /// Sets the type of heater around the lens of the objective.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">Heater type. 0:non 1:no heater around the lens 2:with a heater around the lens 3:Lext heater</param>
        public void SetObjLensCringType(int ch, int param)
        {
            this.SetParameter("OBJCRINGTYPE", ch, param);
        }

        /// <summary>
        /// Acquires the type of heater around the lens of the objective.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Heater type. 0:非搭載 1:レンズ周囲ヒータレス 2:レンズ周囲ヒータあり 3:LextHeater</returns>
        public int GetObjLensCringType(int ch)
        {
            return this.GetParameter("OBJCRINGTYPE", ch);
        }

        /// <summary>
        /// Sets the parfocal value of the objective.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">Parfocal value.</param>
        public void SetObjLensOffsetX(int ch, int param)
        {
            this.SetParameter("OBJOFFSETX", ch, param);
        }

        /// <summary>
        /// Acquires the parfocal value of the objective.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Parfocal value.</returns>
        public int GetObjLensOffsetX(int ch)
        {
            return this.GetParameter("OBJOFFSETX", ch);
        }

        /// <summary>
        /// Sets the position of the X-axis direction of the objective turret.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">X direction offset value.</param>
        public void SetObjLensOffsetY(int ch, int param)
        {
            this.SetParameter("OBJOFFSETY", ch, param);
        }

        /// <summary>
        /// Acquisition of the position of the X-axis direction of the objective turret.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>X direction offset value.</returns>
        public int GetObjLensOffsetY(int ch)
        {
            return this.GetParameter("OBJOFFSETY", ch);
        }

        /// <summary>
        /// Sets the objective obstruct delta pulse.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">Obstruct delta.</param>
        public void SetObjLensObsPlus(int ch, int param)
        {
            this.SetParameter("OBJOBSPULSE", ch, param);
        }

        /// <summary>
        /// Acquisition of the objective obstruct delta pulse.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>Obstruct delta.</returns>
        public int GetObjLensObsPlus(int ch)
        {
            return this.GetParameter("OBJOBSPULSE", ch);
        }

        /// <summary>
        /// Sets the value of the resistance value converted interface board pt100 sensor.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">value.</param>
        public void SetObjLensPT100R(int ch, float param)
        {
            this.SetParameter("OBJPT100R", ch, param);
        }

        /// <summary>
        /// Acquisition of the value of the resistance value converted interface board pt100 sensor.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>value.</returns>
        public float GetObjLensPT100R(int ch)
        {
            return this.GetParameterFloat("OBJPT100R", ch);
        }

        /// <summary>
        /// Sets the PID parameters of P- heating control of objective lens.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">P PID setting value.</param>
        public void SetObjLensPID_P(int ch, float param)
        {
            this.SetParameter("OBJPIDP", ch, param);
        }

        /// <summary>
        /// Acquisition of the PID parameters of P- heating control of objective lens.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>P PID setting value.</returns>
        public float GetObjLensPID_P(int ch)
        {
            return this.GetParameterFloat("OBJPIDP", ch);
        }

        /// <summary>
        /// Sets the PID parameters of the I- side of the objective heater control.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">I PID setting value.</param>
        public void SetObjLensPID_I(int ch, float param)
        {
            this.SetParameter("OBJPIDI", ch, param);
        }

        /// <summary>
        /// Acquisition of the PID parameters of the I- side of the objective heater control.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>I PID setting value.</returns>
        public float GetObjLensPID_I(int ch)
        {
            return this.GetParameterFloat("OBJPIDI", ch);
        }

        /// <summary>
        /// Sets the PID parameters of the D- side of the objective heater control.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <param name="param">D PID setting value.</param>
        public void SetObjLensPID_D(int ch, float param)
        {
            this.SetParameter("OBJPIDD", ch, param);
        }

        /// <summary>
        /// Acquisition of the PID parameters of the D- side of the objective heater control.
        /// </summary>
        /// <param name="ch">Object number (1-8).</param>
        /// <returns>D PID setting value.</returns>
        public float GetObjLensPID_D(int ch)
        {
            return this.GetParameterFloat("OBJPIDD", ch);
        }

        /// <summary>
        /// Sets the stage incubator type.
        /// </summary>
        /// <param name="param">Stage incubator type. 0:non 1:Stage heater 2:Stage heater checker</param>
        public void SetStageIncubatorType(int param)
        {
            // SITYPE is written on channel 0. GetStageIncubatorType reads it back without giving a
            // channel.
            this.SetParameter("SITYPE", 0, param);
        }
        /// <summary>
        /// Sets the stage incubator type.
        /// </summary>
        /// <returns>Stage incubator type. 0:non 1:Stage heater 2:Stage heater checker</returns>
        public int GetStageIncubatorType()
        {
            return this.GetParameter("SITYPE");
        }

        /// <summary>
        /// Sets the serial number of the stage incubator.
        /// </summary>
        /// <param name="param">Serial number of the microscope stage incubator.</param>
        public void SetStageIncubatorSn(string param)
        {
            this.SetParameter("SISN", 0, param);
        }
        /// <summary>
        /// Acquisition of the serial number of the stage incubator.
        /// </summary>
        /// <returns>Serial number of the microscope stage incubator.</returns>
        public string GetStageIncubatorSn()
        {
            return this.GetParameterString("SISN");
        }

        /// <summary>
        /// Sets the value of the resistance value converted interface board pt100 sensor.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <param name="param">value.</param>
        public void SetStageIncubatorPT100R(int ch, float param)
        {
            this.SetParameter("SIPT100R", ch, param);
        }

        /// <summary>
        /// Acquisition of the value of the resistance value converted interface board pt100 sensor.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <returns>value.</returns>
        public float GetStageIncubatorPT100R(int ch)
        {
            return this.GetParameterFloat("SIPT100R", ch);
        }

        /// <summary>
        /// Sets the PID parameters of P- heating control of the stage incubator.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <param name="param">P PID setting value.</param>
        public void SetStageIncubatorPID_P(int ch, float param)
        {
            this.SetParameter("SIPIDP", ch, param);
        }

        /// <summary>
        /// Acquisition of the PID parameters of P- heating control of the stage incubator.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <returns>P PID setting value.</returns>
        public float GetStageIncubatorPID_P(int ch)
        {
            return this.GetParameterFloat("SIPIDP", ch);
        }

        /// <summary>
        /// Sets the PID parameters of the I- side of the stage incubator heater control.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <param name="param">I PID setting value.</param>
        public void SetStageIncubatorPID_I(int ch, float param)
        {
            this.SetParameter("SIPIDI", ch, param);
        }

        /// <summary>
        /// Acquisition of the PID parameters of the I- side of the stage incubator heater control.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <returns>I PID setting value.</returns>
        public float GetStageIncubatorPID_I(int ch)
        {
            return this.GetParameterFloat("SIPIDI", ch);
        }
        /// <summary>
        /// Sets the PID parameters of the D- side of the stage incubator heater control.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <param name="param">D PID setting value.</param>
        public void SetStageIncubatorPID_D(int ch, float param)
        {
            this.SetParameter("SIPIDD", ch, param);
        }

        /// <summary>
        /// Acquisition of the PID parameters of the D- side of the stage incubator heater control.
        /// </summary>
        /// <param name="ch">Channel number (1-8).</param>
        /// <returns>D PID setting value.</returns>
        public float GetStageIncubatorPID_D(int ch)
        {
            return this.GetParameterFloat("SIPIDD", ch);
        }

        /// <summary>
        /// Acquisition of the value of the device interlock.
        /// </summary>
        /// <returns>Value. 0:Control time in conjunction with the power off 1:Open or close the door is closed 2:to open to close the door</returns>
        public int GetInterlock()
        {
            return this.GetParameter("INTERLOCK");
        }

        /// <summary>
        /// Sets the init enable flag.
        /// </summary>
        /// <param name="param">SystemInit enable flag.ON/OFF Switches the Initialization of hardware.</param>
        public void SetEnableInit(int param)
        {
            this.SetParameter("ENABLEINIT", 0, param);
        }

        /// <summary>
        /// Acquisition of the hardware Initialization complete flag.
        /// </summary>
        /// <returns>0 : Initialization has not completed. 1 : Initialization has completed..</returns>
        public int GetCompInit()
        {
            return this.GetParameter("COMPINIT");
        }

        /// <summary>
        /// Acquisition of the System version information.
        /// </summary>
        /// <returns>Version information for the system.</returns>
        public string GetSystemVersion()
        {
            return this.GetParameterString("VER");
        }

        /// <summary>
        /// Acquire the built-time information of the firmware running on the microcomputer inside the device.
        /// </summary>
        /// <returns>Firmware build time.</returns>
        public string GetFirmBuildTime()
        {
            return this.GetParameterString("BUILDTIME");
        }

        /// <summary>
        /// Acquire the serial number of the device.
        /// </summary>
        /// <returns>Serial Number.</returns>
        public string GetSerialNumber()
        {
            return this.GetParameterString("SN");
        }

        /// <summary>
        /// Acquire the door lock state
        /// </summary>
        /// <returns>EDoorLock.LOCK/ EDoorLock.UNLOCK</returns>
        public DoorLock GetIsDoorLocked()
        {
            // The raw integer is cast to DoorLock without any check. This relies on the device's
            // codes matching the enum values.
            return (DoorLock)this.GetParameter("DOORLOCK");
        }

        /// <summary>
        /// Sets the door lock state
        /// </summary>
        /// <param name="doorLock">Door lock Flag</param>
        public void SetIsDoorLocked(DoorLock doorLock)
        {
            // Any value other than LOCK is sent as 0, so every other DoorLock value is treated as
            // unlocked.
            int param = doorLock == DoorLock.LOCK ? 1 : 0;
            // The write goes to channel 1, while GetIsDoorLocked reads without a channel.
            this.SetParameter("DOORLOCK", 1, param);
        }

        /// <summary>
        /// Implements an offset value to correspond to deviations of the lens surface temperature and stage incubator temperature
        /// </summary>
        /// <returns>Offset value(℃)</returns>
        public float GetStageIncubatorOffset_degree()
        {
            return this.GetParameterFloat("SIOFFSET");
        }

        /// <summary>
        /// Corresponding to the variation of the lens surface temperature and stage incubator temperature, it is possible to set the offset value
        /// </summary>
        public void SetStageIncubatorOffset_degree(float ag1)
        {
            // The offset is in degrees Celsius and is sent as a float on channel 0.
            this.SetParameter("SIOFFSET", 0, ag1);
        }

        /// <summary>
        /// Acquire the temperature table type of the stage incubator
        /// </summary>
        public int GetStageIncubatorTempTableType()
        {
            return this.GetParameter("SITBLTYPE");
        }
        /// <summary>
        /// Sets the temperature table type of the stage incubator
        /// </summary>
        /// <param name="ag1">Temperature table type(temp_normal=0, temp_memac=1)</param>
        public void SetStageIncubatorTempTableType(int ag1)
        {
            this.SetParameter("SITBLTYPE", 0, ag1);
        }
        /// <summary>
        /// Acquisition of the environment type of the stage incubator
        /// </summary>
        /// <returns>Environment type(Environment=0, Non_Environment=1)</returns>
        public int GetStageIncubatorEnvironmentType()
        {
            return this.GetParameter("SIENVTYPE");
        }
        /// <summary>
        /// Sets the environment type for the stage incubator
        /// </summary>
        /// <param name="ag1">Environment type(Environment=0, Non_Environment=1)</param>
        public void SetStageIncubatorEnvironmentType(int ag1)
        {
            this.SetParameter("SIENVTYPE", 0, ag1);
        }
        /// <summary>
        /// Acquisition of the Controlled fan of the stage incubator
        /// </summary>
        public int GetStageIncubatorFanON()
        {
            return this.GetParameter("SIFANON");
        }
        /// <summary>
        /// Sets the controlled fan of the stage incubator
        /// </summary>
        public void SetStageIncubatorFanON(int ag1)
        {
            this.SetParameter("SIFANON", 0, ag1);
        }

        /// <summary>
        /// Decision Legacy Type
        /// </summary>
        public bool IsLegacyTypeLaser(int laserTypeNo)
        {
            // This only forwards to the shared table. Unknown type numbers, and 0, return false.
            return LaserTypeDecisionInfo.IsLegacyTypeLaser(laserTypeNo);
        }

        /// <summary>
        /// Decision laser none(TypeNo == 0)
        /// </summary>
        public bool IsLaserNone(int laserTypeNo)
        {
            // Only 0 counts as no laser. Any other number, even one not in LaserTypeRevNum, counts
            // as a laser.
            if (laserTypeNo == (int)LaserTypeRevNum.laserNone)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Not supported by this device.
        /// </summary>
        public void SetSafeMode(int param)
        {
            // This device has no such command, so calling this method always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported by this device.
        /// </summary>
        public void SetTCUnitExist(int param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported by this device.
        /// </summary>
        public int GetTCUnitExist()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported by this device.
        /// </summary>
        public void SetINT(int val)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported by this device.
        /// </summary>
        public int GetINT(int timeout)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Getting the Saf Mode
        /// </summary>
        /// <returns>return[0] Normal Mode[1] Memac Mode</returns>
        public int GetSafeMode()
        {
            // The read uses channel 1. There is no setter for this device, since SetSafeMode
            // throws.
            return this.GetParameter("SAFEMODE", 1);
        }

    }
}
