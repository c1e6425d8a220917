using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceInterface.SystemUtility;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public partial class ICMEmuCommandsMaker
    {
        /// <summary>
        /// CQ: the motor module and stage coordinate commands.
        /// </summary>
        static void EditCQVCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> list)
        {
            AddCQVMTCommands(emurateParams, list);
            AddXYZCommands("CQ", emurateParams, list);
        }

        /// <summary>
        /// SS2000: the unit commands, then the per-channel cover door, slider and solenoid valve
        /// commands, whose match strings take the channel as second field ("EP,2").
        /// </summary>
        static void AddSS2KCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> list)
        {
            list.AddRange(GetEmuCommands(new SS2K(), emurateParams));
            foreach (var ch in new List<CoverDoorCh>(emurateParams.SS2kEmuParams.CoverDoor.Keys))
            {
                AddWithChannel(list, GetCoverDoorEmuCommands(emurateParams, ch), (int)ch);
                AddWithChannel(list, GetSlider1CoverDoorEmuCommands(emurateParams, (CoverDoorCh)((int)ch + 10)), (int)ch + 10);
            }
            foreach (var ch in new List<SolenoidValveCh>(emurateParams.SS2kEmuParams.SolenoidValve.Keys))
            {
                AddWithChannel(list, GetSolenoidValveEmuCommands(emurateParams, ch), (int)ch);
            }
        }

        private static void AddWithChannel(List<CmdResAct> list, List<CmdResAct> commands, int ch)
        {
            foreach (var command in commands)
            {
                command.MatchStr = command.MatchStr + "," + ch;
                list.Add(command);
            }
        }
    }
}
