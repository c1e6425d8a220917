/*
 * Drives the shutter motor on BoardID 5, AxisCh 2 through MotorDeviceBase, with TSHShutterPosition
 * as the position type. It uses the same commands as the two sample rack classes. Synchronous
 * calls build a command string and wait on SetParameter or a GetParameter variant. The *Async
 * calls send through SendAsync and return no reply. The integer overloads of SetPosition and
 * SetTeachPos cast to the enum and forward to the enum overload.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceTSHShutter : MotorDeviceBase, ITSHShutter
    {
        protected override int BoardID { get { return 5; } }
        protected override int AxisCh { get { return 2; } }

        /// <summary>リモート通信機オブジェクトを指定して、シリアル通信のインスタンスを新規に作成します。</summary>
        /// <param name="remote">リモート通信機オブジェクト。</param>
        public DeviceTSHShutter(RemoteDeviceSerial remote)
            : base(remote)
        {
        }

        public void SetPosition(int posNumber)
        {
            var posEnum = (TSHShutterPosition)posNumber;
            // There is no range check on the cast, so a number with no named TSHShutterPosition
            // still reaches the device.
            SetPosition(posEnum);
        }

        public void SetPosition(TSHShutterPosition posEnum)
        {
            var x = CombineSetCommandStr("POS", (int)posEnum);
            SetParameter(x);
        }

        public TSHShutterPosition GetPosition()
        {
            var x = CombineGetCommandStr("POS");
            // The device's integer is cast straight to TSHShutterPosition, which C# accepts even
            // for values the enum does not name.
            return (TSHShutterPosition)GetParameter(x);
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
            var x = CombineSetCommandStr("MOVE+", relativePulse);
            // MOVE+ is the only difference from SetMove; both pass the pulse argument unchanged.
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

        public void SetTeachPos(TSHShutterPosition posEnum)
        {
            var x = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            SetParameter(x);
        }

        public void SetTeachPos(int position)
        {
            var posEnum = (TSHShutterPosition)position;
            // The enum cast makes this bind to SetTeachPos(TSHShutterPosition) rather than
            // recurse.
            SetTeachPos(posEnum);
        }

        public int GetTeachPos(TSHShutterPosition posEnum)
        {
            var x = CombineGetCommandStr("TEACHPOS", (int)posEnum);
            // Returns the integer reply as is, not as a position enum.
            return GetParameter(x);
        }

        public List<string> GetSensor()
        {
            var x = CombineGetCommandStr("SENSOR");
            // SENSOR is the one query in this class whose reply is parsed into a list of strings.
            return GetParameterStringList(x);
        }

        public string GetVersion()
        {
            var x = CombineGetVerCommandStr("VER");
            // The version query uses CombineGetVerCommandStr instead of the standard get builder.
            return GetParameterString(x);
        }

        public void SetPositionAsync(TSHShutterPosition posEnum)
        {
            var x = CombineAsyncSetCommandStr("POS", (int)posEnum);
            // The async-built command goes to SendAsync, and no reply is returned to the caller.
            SendAsync(x);
        }

        public void GetPositionAsync()
        {
            var x = CombineAsyncGetCommandStr("POS");
            // Only issues the query; the position is not returned here.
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
            return GetParameter(x);
        }

        public void SetCPowerDS(int intensity)
        {
            // The intensity goes out unchecked, as in SetCPowerDM.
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

        public void SetPositionPulse(TSHShutterPosition position, int pulse)
        {
            // Two arguments are sent, position index then pulse; the getter sends only the index.
            var x = CombineSetCommandStr("POSPLS", (int)position, pulse);
            SetParameter(x);
        }

        public int GetPositionPulse(TSHShutterPosition position)
        {
            var x = CombineGetCommandStr("POSPLS", (int)position);
            return GetParameter(x);
        }
    }
}
