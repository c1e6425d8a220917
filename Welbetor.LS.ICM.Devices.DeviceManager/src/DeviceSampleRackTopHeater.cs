/*
 * Drives the sample rack top heater motor with the same MotorDeviceBase command set as the sample
 * rack and shutter classes. Only BoardID 7, AxisCh 1 and the SampleRackTHPosition enum differ. Set
 * and get methods each send one synchronous command built by a Combine*CommandStr helper. The
 * *Async variants hand an async-built command to SendAsync without returning a reply. Enum
 * arguments are cast to int before sending, and replies for position, speed and COFF are cast back
 * to their enums.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceSampleRackTopHeater : MotorDeviceBase, ISampleRackTH
    {
        protected override int BoardID { get { return 7; } }
        protected override int AxisCh { get { return 1; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceSampleRackTopHeater(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetPosition(int posNumber)
        {
            // The cast selects the SampleRackTHPosition overload; without it this method would
            // call itself endlessly. Integers outside the enum's named values are not rejected.
            var posEnum = (SampleRackTHPosition)posNumber;
            SetPosition(posEnum);
        }

        public void SetPosition(SampleRackTHPosition posEnum)
        {
            var x = CombineSetCommandStr("POS", (int)posEnum);
            SetParameter(x);
        }

        public SampleRackTHPosition GetPosition()
        {
            var x = CombineGetCommandStr("POS");
            // An enum cast does not validate, so an unexpected reply becomes an unnamed
            // SampleRackTHPosition value rather than an exception.
            return (SampleRackTHPosition)GetParameter(x);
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
            var x = CombineSetCommandStr("MOVE", absPulse);
            SetParameter(x);
        }

        public void SetMovePlus(int relativePulse)
        {
            // Identical to SetMove except for the MOVE+ command name; the argument is not checked.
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

        public void SetTeachPos(SampleRackTHPosition posEnum)
        {
            var x = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            SetParameter(x);
        }

        public void SetTeachPos(int position)
        {
            // Converts and delegates exactly like SetPosition(int), with the same lack of range
            // checking.
            var posEnum = (SampleRackTHPosition)position;
            SetTeachPos(posEnum);
        }

        public int GetTeachPos(SampleRackTHPosition posEnum)
        {
            // The reply for the given position comes back as a raw integer, not an enum.
            var x = CombineGetCommandStr("TEACHPOS", (int)posEnum);
            return GetParameter(x);
        }

        public List<string> GetSensor()
        {
            var x = CombineGetCommandStr("SENSOR");
            // Returns the base class's list parsing of the SENSOR reply; how the entries are split
            // is decided there.
            return GetParameterStringList(x);
        }

        public string GetVersion()
        {
            var x = CombineGetVerCommandStr("VER");
            // VER is built with the dedicated version builder, not CombineGetCommandStr.
            return GetParameterString(x);
        }

        public void SetPositionAsync(SampleRackTHPosition posEnum)
        {
            var x = CombineAsyncSetCommandStr("POS", (int)posEnum);
            SendAsync(x);
        }

        public void GetPositionAsync()
        {
            var x = CombineAsyncGetCommandStr("POS");
            // Only sends the query; whatever the device answers is not returned by this method.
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
            var x = CombineGetCommandStr("ORGCOR");
            // ORGCOR is queried synchronously and its integer reply is returned unchanged.
            return GetParameter(x);
        }

        public void SetCPowerDS(int intensity)
        {
            // CPOWERDS and CPOWERDM below take the intensity without any bounds check.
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

        public void SetPositionPulse(SampleRackTHPosition position, int pulse)
        {
            // The position index and pulse are sent together; GetPositionPulse sends only the
            // index and returns the integer reply.
            var x = CombineSetCommandStr("POSPLS", (int)position, pulse);
            SetParameter(x);
        }

        public int GetPositionPulse(SampleRackTHPosition position)
        {
            var x = CombineGetCommandStr("POSPLS", (int)position);
            return GetParameter(x);
        }
    }
}
