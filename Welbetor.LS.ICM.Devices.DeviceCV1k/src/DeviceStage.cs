/*
 * Wraps the stage behind IStage, sending fixed command names with the caller's channel to the
 * inherited GetParameter, SetParameter and list-returning reads. The ST_ prefix is set once in the
 * constructor and never reassigned. Besides plain int settings, it converts POS to and from
 * IStage_Pos and reads MOVE and teaching positions as int lists. It also splits the SENSOR reply
 * into numbers and computes a maintenance position locally without any device call.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceStage : DeviceXXX, IStage
    {
        private bool isCachedStageSpeed = false;
        public bool IsCachedStageSpeed
        {
            get
            {
                return isCachedStageSpeed;
            }
            set
            {
                isCachedStageSpeed = value;
            }
        }

        public DeviceStage(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "ST_";
        }

        public int GetPlateType()
        {
            var ch = 1;
            return GetParameter("PLATETYPE", ch);
        }

        /// <summary>
        /// Casts the raw reply to IStage_Pos; a number with no matching member still casts without
        /// error, as C# enum casts allow.
        /// </summary>
        public IStage_Pos GetPos(int ch)
        {
            var param = GetParameter("POS", ch);
            return (IStage_Pos)param;
        }

        public void SetPos(int ch, IStage_Pos param)
        {
            SetParameter("POS", ch, (int)param);
        }

        public List<int> GetMove(int ch)
        {
            return GetParameterIntList("MOVE", ch);
        }
        public void SetMove(int ch, int param)
        {
            SetParameter("MOVE", ch, param);
        }
        public void SetMovePlus(int ch, int param)
        {
            SetParameter("MOVE+", ch, param);
        }


        /// <summary>
        /// The two-value forms send param1 and param2 together in one MOVE or MOVE+ command.
        /// </summary>
        public void SetMove(int ch, int param1, int param2)
        {
            SetParameter("MOVE", ch, param1, param2);
        }

        public void SetMovePlus(int ch, int param1, int param2)
        {
            SetParameter("MOVE+", ch, param1, param2);
        }

        public int GetSpeed(int ch)
        {
            return GetParameter("SPEED", ch);
        }
        /// <summary>
        /// Sends the same value twice through the two-value SetParameter form, while GetSpeed reads
        /// back a single int.
        /// </summary>
        public void SetSpeed(int ch, int param)
        {
            SetParameter("SPEED", ch, param, param);
        }

        public int GetSpeedMin(int ch)
        {
            return GetParameter("SPEEDMIN", ch);
        }
        public void SetSpeedMin(int ch, int param)
        {
            SetParameter("SPEEDMIN", ch, param);
        }

        public int GetSpeedMax(int ch)
        {
            return GetParameter("SPEEDMAX", ch);
        }
        public void SetSpeedMax(int ch, int param)
        {
            SetParameter("SPEEDMAX", ch, param);
        }

        public int GetAcceleration(int ch)
        {
            return GetParameter("ACCELERATION", ch);
        }
        public void SetAcceleration(int ch, int param)
        {
            SetParameter("ACCELERATION", ch, param);
        }

        public int GetDeceleration(int ch)
        {
            return GetParameter("DECELERATION", ch);
        }
        public void SetDeceleration(int ch, int param)
        {
            SetParameter("DECELERATION", ch, param);
        }

        public int GetCoff(int ch)
        {
            return GetParameter("COFF", ch);
        }
        public void SetCoff(int ch, int param)
        {
            SetParameter("COFF", ch, param);
        }

        /// <summary>
        /// arg1 chooses the first or second item of the SENSOR reply ("name:value"), as the CQV and
        /// ICM stages read it; any other arg1 gives -1.
        /// </summary>
        public int GetSensor(int ch, int arg1)
        {
            // The reply is requested before arg1 is checked, so an invalid arg1 still costs one
            // device round trip.
            var arg = GetParameterStringList("SENSOR", ch);
            if (arg1 != 0 && arg1 != 1)
            {
                return -1;
            }
            // Example: reply items "A:120" and "B:-5" with arg1 = 1 give -5. A reply with fewer
            // items, or an item without ':', throws an index error, and a non-numeric value makes
            // int.Parse throw.
            return int.Parse(arg[arg1].Split(':')[1]);
        }

        public List<int> GetTeachingPos(int ch, int param)
        {
            return GetParameterIntList("TEHCHINGPOS", ch, param);
        }
        public void SetTeachingPos(int ch, int param)
        {
            SetParameter("TEHCHINGPOS", ch, param);
        }

        /// <summary>
        /// Pure arithmetic with no device call: it offsets the centre by -200000 in X and 0 in Y,
        /// so a centre of (1000, 2000) gives [-199000, 2000].
        /// </summary>
        public List<int> GetMaintenancePos_pulse(int stageCenterX_pulse, int stageCenterY_pulse)
        {
            var maintenancePosX = -200000;
            var maintenancePosY = 0;
            return new List<int>() {
                maintenancePosX + stageCenterX_pulse,
                maintenancePosY + stageCenterY_pulse
            };
        }

        public void ResetCached()
        {
        }
    }
}
