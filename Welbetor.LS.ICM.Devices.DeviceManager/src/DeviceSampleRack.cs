/*
 * Drives the sample rack motor through MotorDeviceBase. Its BoardID and AxisCh overrides (6 and 1)
 * set it apart from the top-heater and shutter classes, which send the same command set.
 * Synchronous methods build a command with a Combine*CommandStr helper and pass it to SetParameter
 * or a GetParameter variant. The *Async methods use the async builders and SendAsync, and return
 * nothing. Named positions, speed and COFF travel as enum values cast to int, while MOVE, MOVE+,
 * teach positions and pulse settings use raw integers.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceSampleRack : MotorDeviceBase, ISampleRack
    {
        protected override int BoardID { get { return 6; } }
        protected override int AxisCh { get { return 1; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceSampleRack(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetPosition(int posNumber)
        {
            // The cast to the enum makes the next call bind to the enum overload instead of
            // recursing into this one. No range check is made, so any integer reaches the device.
            var posEnum = (SampleRackPosition)posNumber;
            SetPosition(posEnum);
        }

        public void SetPosition(SampleRackPosition posEnum)
        {
            var x = CombineSetCommandStr("POS", (int)posEnum);
            SetParameter(x);
        }

        public SampleRackPosition GetPosition()
        {
            var x = CombineGetCommandStr("POS");
            return (SampleRackPosition)GetParameter(x);
        }

        public void SetSpeed(MotorSpeed speed)
        {
            var x = CombineSetCommandStr("SPEED", (int)speed);
            SetParameter(x);
        }

        public MotorSpeed GetSpeed()
        {
            var x = CombineGetCommandStr("SPEED");
            return (MotorSpeed)GetParameter(x);
        }

        public void SetMove(int absPulse)
        {
            // The target goes out with MOVE; the relativePulse variant below differs only in
            // sending MOVE+, and GetMove queries MOVE alone.
            var x = CombineSetCommandStr("MOVE", absPulse);
            SetParameter(x);
        }

        public void SetMovePlus(int relativePulse)
        {
            var x = CombineSetCommandStr("MOVE+", relativePulse);
            SetParameter(x);
        }

        public int GetMove()
        {
            var x = CombineGetCommandStr("MOVE");
            return GetParameter(x);
        }

        public void SetCoff(MotorCoff coff)
        {
            var x = CombineSetCommandStr("COFF", (int)coff);
            SetParameter(x);
        }

        public MotorCoff GetCoff()
        {
            var x = CombineGetCommandStr("COFF");
            return (MotorCoff)GetParameter(x);
        }

        public void SetTeachPos(SampleRackPosition posEnum)
        {
            var x = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            SetParameter(x);
        }

        public void SetTeachPos(int position)
        {
            // Same overload routing as SetPosition(int): the cast sends the call to the enum
            // overload rather than back into this method.
            var posEnum = (SampleRackPosition)position;
            SetTeachPos(posEnum);
        }

        /// <summary>
        /// Unlike GetPosition, the reply is returned as a plain int rather than cast to an enum.
        /// </summary>
        public int GetTeachPos(SampleRackPosition posEnum)
        {
            var x = CombineGetCommandStr("TEACHPOS", (int)posEnum);
            return GetParameter(x);
        }

        public List<string> GetSensor()
        {
            // The SENSOR reply is turned into a list of strings by the base class rather than read
            // as a single value.
            var x = CombineGetCommandStr("SENSOR");
            return GetParameterStringList(x);
        }

        public string GetVersion()
        {
            // Version queries use their own builder, CombineGetVerCommandStr, rather than the
            // normal get builder.
            var x = CombineGetVerCommandStr("VER");
            return GetParameterString(x);
        }

        public void SetPositionAsync(SampleRackPosition posEnum)
        {
            var x = CombineAsyncSetCommandStr("POS", (int)posEnum);
            // SendAsync is called without a return value here, so the device's response is not
            // handed back by this method.
            SendAsync(x);
        }

        public void GetPositionAsync()
        {
            var x = CombineAsyncGetCommandStr("POS");
            SendAsync(x);
        }

        public void SetMoveAsync(int absPulse)
        {
            var x = CombineAsyncSetCommandStr("MOVE", absPulse);
            SendAsync(x);
        }

        public void SetMovePlusAsync(int relativePulse)
        {
            var x = CombineAsyncSetCommandStr("MOVE+", relativePulse);
            SendAsync(x);
        }

        public void GetMoveAsync()
        {
            var x = CombineAsyncGetCommandStr("MOVE");
            SendAsync(x);
        }

        public int GetPulseFromOrigin()
        {
            // ORGCOR is read back as a raw integer with no conversion.
            var x = CombineGetCommandStr("ORGCOR");
            return GetParameter(x);
        }

        public void SetCPowerDS(int intensity)
        {
            // The intensity is sent as given; no limit is applied in this class.
            var x = CombineSetCommandStr("CPOWERDS", intensity);
            SetParameter(x);

        }

        public int GetCPowerDS()
        {
            var x = CombineGetCommandStr("CPOWERDS");
            return GetParameter(x);
        }

        public void SetCPowerDM(int intensity)
        {
            var x = CombineSetCommandStr("CPOWERDM", intensity);
            SetParameter(x);
        }

        public int GetCPowerDM()
        {
            var x = CombineGetCommandStr("CPOWERDM");
            return GetParameter(x);
        }

        public void SetPositionPulse(SampleRackPosition position, int pulse)
        {
            // POSPLS carries two arguments, the position index first and the pulse second; the
            // getter below sends only the index.
            var x = CombineSetCommandStr("POSPLS", (int)position, pulse);
            SetParameter(x);
        }

        public int GetPositionPulse(SampleRackPosition position)
        {
            var x = CombineGetCommandStr("POSPLS", (int)position);
            return GetParameter(x);
        }
    }
}
