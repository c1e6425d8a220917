using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    /// <summary>
    /// Class to operate the z-motor that is integrated with the device.
    /// <remarks>
    ///	This class has the role by order of device object.
    /// </remarks>
    /// </summary>
    public class DeviceZMotor : DeviceXXX, IZMotor
    {
        /// <summary>
        /// Every command this class sends carries the "ZM_" prefix, and every command goes to motor
        /// channel 1.
        /// </summary>
        public DeviceZMotor(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {
            this.PrimaryChar = "ZM_";
        }

        #region implement
        /// <summary>
        /// Acquire the current position of the focus motor.
        /// </summary>
        /// <returns>IZMotor_Pos.LD30_Pos / IZMotor_Pos.LD100_Pos / IZMotor_Pos.LD20_5_Pos</returns>
        public IZMotor_Pos GetPos()
        {
            // The raw position code is cast to IZMotor_Pos without any check.
            return (IZMotor_Pos)this.GetParameter("POS", 1);
        }

        /// <summary>
        /// Sets the current position of the focus motor.
        /// </summary>
        /// <param name="param">IZMotor_Pos.LD30_Pos / IZMotor_Pos.LD100_Pos / IZMotor_Pos.LD20_5_Pos</param>
        public void SetPos(IZMotor_Pos param)
        {
            this.SetParameter("POS", 1, (int)param);
        }

        /// <summary>
        /// Acquire the current focus motor movement amount.
        /// </summary>
        /// <returns>Number of pulses.</returns>
        public int GetMove()
        {
            return this.GetParameter("MOVE", 1);
        }

        /// <summary>
        /// Acquire the current focus motor movement amount.
        /// </summary>
        /// <param name="param">Number of pulses.</param>
        public void SetMove(int param)
        {
            this.SetParameter("MOVE", 1, param);
        }

        /// <summary>
        /// Acquire the current focus motor movement amount.
        /// </summary>
        /// <param name="param">Amount of movement.</param>
        public void SetMovePlus(int param)
        {
            // "MOVE+" is a separate command from "MOVE". Both carry a pulse count on channel 1.
            this.SetParameter("MOVE+", 1, param);
        }

        /// <summary>
        /// Acquire the focus motor drive speed.
        /// </summary>
        /// <returns>Pulse speed.</returns>
        public int GetSpeed()
        {
            return this.GetParameter("SPEED", 1);
        }

        /// <summary>
        /// Sets the focus motor drive speed.
        /// </summary>
        /// <param name="param">Pulse speed.</param>
        public void SetSpeed(int param)
        {
            this.SetParameter("SPEED", 1, param);
        }

        /// <summary>
        /// Acquire the minimum speed that can be set of the focus motor.
        /// </summary>
        /// <returns>Minimum speed.</returns>
        public int GetSpeedMin()
        {
            return this.GetParameter("SPEEDMIN", 1);
        }

        /// <summary>
        /// Sets the minimum speed that can be set of the focus motor.
        /// </summary>
        /// <param name="param">Minimum speed.</param>
        public void SetSpeedMin(int param)
        {
            this.SetParameter("SPEEDMIN", 1, param);
        }

        /// <summary>
        /// Get the maximum speed that can be set for the focus motor.
        /// </summary>
        /// <returns>Maximum speed.</returns>
        public int GetSpeedMax()
        {
            return this.GetParameter("SPEEDMAX", 1);
        }

        /// <summary>
        /// Sets the maximum speed that can be set for the focus motor.
        /// </summary>
        /// <param name="param">Maximum speed.</param>
        public void SetSpeedMax(int param)
        {
            this.SetParameter("SPEEDMAX", 1, param);
        }

        /// <summary>
        /// Acquire the focus motor acceleration speed.
        /// </summary>
        /// <returns>Acceleration.</returns>
        public int GetAcceleration()
        {
            return this.GetParameter("ACCELERATION", 1);
        }

        /// <summary>
        /// Sets the focus motor acceleration speed.
        /// </summary>
        /// <param name="param">Acceleration</param>
        public void SetAcceleration(int param)
        {
            this.SetParameter("ACCELERATION", 1, param);
        }

        /// <summary>
        /// Acquire the focus motor deceleration speed.
        /// </summary>
        /// <returns>Deceleration</returns>
        public int GetDeceleration()
        {
            return this.GetParameter("DECELERATION", 1);
        }

        /// <summary>
        /// Sets the focus motor deceleration speed.
        /// </summary>
        /// <param name="param">Deceleration</param>
        public void SetDeceleration(int param)
        {
            this.SetParameter("DECELERATION", 1, param);
        }

        /// <summary>
        /// Get the value of the focus motor sensor.
        /// </summary>
        /// <returns>0: sensor cover IZMotor_Sensor.SHIELDING/ 1: IZMotor_Sensor.UNSHIELDED sensor not covered.</returns>
        public int GetSensor()
        {
            return this.GetParameter("SENSOR", 1);
        }

        /// <summary>
        /// Acquire the offset value in pulse for the focus motor.
        /// </summary>
        /// <returns>Pulse</returns>
        public int GetCoff()
        {
            return this.GetParameter("COFF", 1);
        }

        /// <summary>
        /// Sets the focus motor offset value in pulse.
        /// </summary>
        /// <param name="param">Pulse</param>
        public void SetCoff(int param)
        {
            this.SetParameter("COFF", 1, param);
        }

        /// <summary>
        /// Teach positions are not available on this device, so both teach methods always throw.
        /// </summary>
        public int GetTeachPos(IZMotor_Pos param)
        {
            throw new NotSupportedException();
        }

        public void SetTeachPos(IZMotor_Pos param)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
