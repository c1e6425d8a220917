/*
 * Wraps temperature-controller boards behind the "TC_" prefix. Every call takes a ThermoBoardID
 * whose integer value becomes the first command parameter, so one instance serves every board the
 * enum names. Reads return a string, a pair of strings or a float. Writes cover loading initial
 * values, loading and saving memory, resistance, the temperature offset and a raw pass-through
 * command. No values are cached.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using System;
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceTemperatureControllerBoard : MiscDeviceBase, ITemperatureContorolBoard
    {
        protected override string DeviceID { get { return "TC_"; } }

        #region constructor

        public DeviceTemperatureControllerBoard(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region ITemperatureContorolBoard メンバ

        public string GetVersion(ThermoBoardID boardId)
        {
            // Unlike the motor classes, this version query goes through CombineGetCommandStr with
            // a board number.
            var cmd = this.CombineGetCommandStr("VER", (int)boardId);
            return this.GetParameterString(cmd);
        }

        public Tuple<string, string> GetBoardRevision(ThermoBoardID boardId)
        {
            var cmd = this.CombineGetCommandStr("BDREV", (int)boardId);
            var param = this.GetParameterStringList(cmd);
            // Only the first two reply items are kept. A reply with fewer than two items makes the
            // indexing throw.
            return new Tuple<string, string>(param[0], param[1]);
        }

        public void LoadInitValue(ThermoBoardID boardId)
        {
            var cmd = this.CombineSetCommandStr("LOADINIT", (int)boardId);
            this.SetParameter(cmd);
        }

        public void LoadMemory(ThermoBoardID boardId)
        {
            var cmd = this.CombineSetCommandStr("LOADMEM", (int)boardId);
            this.SetParameter(cmd);
        }

        public void SaveMemory(ThermoBoardID boardId)
        {
            var cmd = this.CombineSetCommandStr("SAVEMEM", (int)boardId);
            this.SetParameter(cmd);
        }

        public void SetInternalStdResistance(ThermoBoardID boardId, float exResistance)
        {
            // The setter uses RPROOF while the getter queries INTSTDR, so a written value is read
            // back under a different command name.
            var cmd = this.CombineSetCommandStr("RPROOF", (int)boardId, exResistance);
            this.SetParameter(cmd);
        }

        public float GetInternalStdResistance(ThermoBoardID boardId)
        {
            var cmd = this.CombineGetCommandStr("INTSTDR", (int)boardId);
            return this.GetParameterFloat(cmd);
        }

        public void SetTempOffset(ThermoBoardID boardId, float offsetTemp)
        {
            var cmd = this.CombineSetCommandStr("OFFSETTEMP", (int)boardId, offsetTemp);
            // The float is passed to the shared builder, which controls how it is formatted.
            this.SetParameter(cmd);
        }

        public float GetTempOffset(ThermoBoardID boardId)
        {
            var cmd = this.CombineGetCommandStr("OFFSETTEMP", (int)boardId);
            return this.GetParameterFloat(cmd);
        }

        public void ExecuteUniqueCommand(ThermoBoardID boardId, string command)
        {
            var id = (int)boardId;
            // Assembled by hand instead of through a builder: prefix, CMD, Delimiters[0], board
            // number, Delimiters[0], then the command text unchanged. For example, board value 2
            // with text X gives "TC_CMD", a delimiter, "2", a delimiter, then "X".
            var cmd = this.DeviceID + "CMD" + Delimiters[0] + id + Delimiters[0] + command;
            this.SetParameter(cmd);
        }

        #endregion        
    }
}
