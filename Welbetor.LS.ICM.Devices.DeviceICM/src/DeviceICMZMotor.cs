/*
 * Drives the Z motor as IZMotor through inherited parameter calls on channel 1. Named positions go
 * through ZMotorPosDic, which turns an IZMotor_Pos into the device's POS number on SetPos and back
 * again on GetPos, while teaching positions send the enum's own value. The last position set or
 * read is kept in _CurrentZMotorPos. When built with a positive wait, SetMove and SetMovePlus
 * block for that many milliseconds after sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMZMotor : DeviceXXX, IZMotor
    {
        /// <summary>
        /// POS numbers 0 to 5 for the six named positions; BOTTOM has no entry, so it can be read
        /// back but never sent.
        /// </summary>
        Dictionary<IZMotor_Pos, int> ZMotorPosDic = new Dictionary<IZMotor_Pos, int>
            {
                { IZMotor_Pos.ORIGIN, 0 },
                { IZMotor_Pos.ESCAPE_FOR_REVOLVER, 1 },
                { IZMotor_Pos.ESCAPE_FOR_SHUTDOWN, 2 },
                { IZMotor_Pos.REVOLVER_TEACHING_POS, 3 },
                { IZMotor_Pos.ESCAPE_FOR_STMOVE, 4 },
                { IZMotor_Pos.FIRST, 5 },
            };

        /// <summary>
        /// Starts as BOTTOM and is overwritten by every GetPos and SetPos.
        /// </summary>
        IZMotor_Pos _CurrentZMotorPos = IZMotor_Pos.BOTTOM;
        private int waitTime;
        private Action waitAct;

        public DeviceICMZMotor(RemoteDeviceSerial remoteDevice, int wait_ms = 0) : base(remoteDevice)
        {
            PrimaryChar = "ZM_";
            this.waitTime = wait_ms;
            if (0 < this.waitTime) { this.waitAct = () => { System.Threading.Thread.Sleep(this.waitTime); }; }
        }

        public IZMotor_Pos GetPos()
        {
            var val = GetParameter("POS", 1);

            var who = ZMotorPosDic.Where(pair => pair.Value == val);
            // A reply with no entry in the map, such as 7, is reported as BOTTOM.
            if (who == null || !who.Any()) _CurrentZMotorPos = IZMotor_Pos.BOTTOM;
            else
            {
                _CurrentZMotorPos = who.First().Key;
            }
            return _CurrentZMotorPos;
        }

        public void SetPos(IZMotor_Pos param)
        {
            // The indexer throws KeyNotFoundException for BOTTOM or any unmapped position before
            // anything is sent; the cache is updated only after SetParameter returns.
            SetParameter("POS", 1, ZMotorPosDic[param]);
            _CurrentZMotorPos = param;
        }

        public int GetMove()
        {
            return GetParameter("MOVE", 1);
        }

        public void SetMove(int param)
        {
            SetParameter("MOVE", 1, param);
            waitAct?.Invoke();
        }

        public void SetMovePlus(int param)
        {
            SetParameter("MOVE+", 1, param);
            waitAct?.Invoke();
        }

        public int GetSpeed()
        {
            return GetParameter("SPEED", 1);
        }

        public void SetSpeed(int param)
        {
            SetParameter("SPEED", 1, param);
        }

        public int GetSpeedMin()
        {
            return GetParameter("SPEEDMIN", 1);
        }

        public void SetSpeedMin(int param)
        {
            SetParameter("SPEEDMIN", 1, param);
        }

        public int GetSpeedMax()
        {
            return GetParameter("SPEEDMAX", 1);
        }

        public void SetSpeedMax(int param)
        {
            SetParameter("SPEEDMAX", 1, param);
        }

        public int GetAcceleration()
        {
            return GetParameter("ACCELERATION", 1);
        }

        public void SetAcceleration(int param)
        {
            SetParameter("ACCELERATION", 1, param);
        }

        public int GetDeceleration()
        {
            return GetParameter("DECELERATION", 1);
        }

        public void SetDeceleration(int param)
        {
            SetParameter("DECELERATION", 1, param);
        }

        public int GetSensor()
        {
            return GetParameter("SENSOR", 1);
        }

        public int GetCoff()
        {
            return GetParameter("COFF", 1);
        }

        public void SetCoff(int param)
        {
            SetParameter("COFF", 1, param);
        }

        public int GetTeachPos(IZMotor_Pos param )
        {
           // Passes the enum's own value as the third argument rather than its ZMotorPosDic
           // number.
           return GetParameter("TEACHPOS", 1, (int)param);
        }

        public void SetTeachPos(IZMotor_Pos param)
        {
            // Sends the enum's own value as the TEACHPOS value on channel 1; ZMotorPosDic is not
            // consulted.
            SetParameter("TEACHPOS", 1, (int)param);
        }
    }
}
