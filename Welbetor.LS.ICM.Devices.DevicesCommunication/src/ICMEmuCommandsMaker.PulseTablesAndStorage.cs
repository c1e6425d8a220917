/*
 * Holds fixed lookup tables that convert between axis position indexes and pulse counts, and loads
 * and saves the emulator's command settings in the user settings folder. LoadEmuCommands builds a
 * view model from the saved settings, or from fresh defaults when none exist, and lets AddCommands
 * fill in its commands. Saved response fields are carried over by MatchStr. SaveEmuCommands writes
 * to the same folder that LoadEmuCommands reads from.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using System.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public partial class ICMEmuCommandsMaker
    {
        #region Xyz坐标和脉冲数相互映射表
        /// <summary>
        /// Key is (table name, axis, position index) and the value is a pulse count; several
        /// positions can share one pulse value, as positions 4 to 10 on axis 1 all map to 1474500.
        /// </summary>
        static readonly Dictionary<Tuple<string, int, int>, int> xyzPosition2PulseDic = new Dictionary<Tuple<string, int, int>, int>()
        {
            {Tuple.Create( "CQ", 1, 0), 0 },
            {Tuple.Create( "CQ", 1, 1), 305000 },
            {Tuple.Create( "CQ", 1, 2), 1540000 },
            {Tuple.Create( "CQ", 1, 4), 1474500 },
            {Tuple.Create( "CQ", 1, 5), 1474500 },
            {Tuple.Create( "CQ", 1, 6), 1474500 },
            {Tuple.Create( "CQ", 1, 7), 1474500 },
            {Tuple.Create( "CQ", 1, 8), 1474500 },
            {Tuple.Create( "CQ", 1, 9), 1474500 },
            {Tuple.Create( "CQ", 1, 10), 1474500 },
            {Tuple.Create( "CQ", 1, 11), 1404500 },
            {Tuple.Create( "CQ", 1, 12), 0 },
            {Tuple.Create( "CQ", 2, 0), 0 },
            {Tuple.Create( "CQ", 2, 1), 205000 },
            {Tuple.Create( "CQ", 2, 2), 205000 },
            {Tuple.Create( "CQ", 2, 4), 293250 },
            {Tuple.Create( "CQ", 2, 5), 273250 },
            {Tuple.Create( "CQ", 2, 6), 243250 },
            {Tuple.Create( "CQ", 2, 7), 213250 },
            {Tuple.Create( "CQ", 2, 8), 183250 },
            {Tuple.Create( "CQ", 2, 9), 153250 },
            {Tuple.Create( "CQ", 2, 10), 123250 },
            {Tuple.Create( "CQ", 2, 11), 119250 },
            {Tuple.Create( "CQ", 2, 12), 405000 },
            {Tuple.Create( "CQ", 3, 0), 0 },
            {Tuple.Create( "CQ", 3, 1), 0 },
            {Tuple.Create( "CQ", 3, 2), 0 },
            {Tuple.Create( "CQ", 3, 3), 0 },
            {Tuple.Create( "CQ", 3, 4), 181000 },
            {Tuple.Create( "CQ", 3, 5), 224000 },
            {Tuple.Create( "CQ", 3, 6), 237000 },
        };

        /// <summary>
        /// Reverse lookup keyed by (table name, axis, pulse). Because keys must be unique, each
        /// shared pulse appears once: 1474500 on axis 1 resolves only to 4, so position 7 goes to
        /// 1474500 and comes back as 4.
        /// </summary>
        static readonly Dictionary<Tuple<string, int, int>, int> xyzPulse2PositionDic = new Dictionary<Tuple<string, int, int>, int>()
        {
            {Tuple.Create( "CQ", 1, 305000 ), 1 },
            {Tuple.Create( "CQ", 1, 1540000 ), 2 },
            {Tuple.Create( "CQ", 1, 1474500 ), 4 },
            {Tuple.Create( "CQ", 1, 1404500 ), 11 },
            {Tuple.Create( "CQ", 1, 0), 12 },
            {Tuple.Create( "CQ", 2, 205000 ), 1 },
            {Tuple.Create( "CQ", 2, 293250 ), 4 },
            {Tuple.Create( "CQ", 2, 273250 ), 5 },
            {Tuple.Create( "CQ", 2, 243250 ), 6},
            {Tuple.Create( "CQ", 2, 213250 ), 7 },
            {Tuple.Create( "CQ", 2, 183250 ), 8 },
            {Tuple.Create( "CQ", 2, 153250 ), 9 },
            {Tuple.Create( "CQ", 2, 123250 ), 10 },
            {Tuple.Create( "CQ", 2, 119250 ), 11 },
            {Tuple.Create( "CQ", 2, 405000 ), 12 },
            {Tuple.Create( "CQ", 3, 0 ), 1 },
            {Tuple.Create( "CQ", 3, 181000 ), 4},
            {Tuple.Create( "CQ", 3, 224000 ), 5 },
            {Tuple.Create( "CQ", 3, 237000 ), 6 },
        };
        #endregion

        public static ICMEmurateParamsViewModel LoadEmuCommands(string portName)
        {
            // Setting the static path before Load makes it read from the user settings folder.
            Serializer<ICMEmurateParams>.DefaultPath = FolderUtil.GetUserSettingFolder();
            var xmlField = Serializer<ICMEmurateParams>.Load();
            // A null result is treated as no saved settings, so a default ICMEmurateParams is
            // built.
            if (xmlField == null)
            {
                xmlField = new ICMEmurateParams();
                var xmlBindingParam = new ICMEmurateParamsViewModel(xmlField);
                xmlBindingParam.MachineName = GetEmulatorMachine(portName);
                AddCommands(xmlBindingParam);
                return xmlBindingParam;
            }
            else
            {
                // Clones are taken before AddCommands runs, so the saved response fields survive
                // whatever it does to the command objects.
                var temp = new List<CmdResAct>();
                foreach (var item in xmlField.Commands)
                {
                    temp.Add((CmdResAct)item.Clone());
                }
                var xmlBindingParam = new ICMEmurateParamsViewModel(xmlField);
                xmlBindingParam.MachineName = GetEmulatorMachine(portName);
                AddCommands(xmlBindingParam);
                // Cross-joins the commands, read after AddCommands, with every saved clone and
                // keeps the pairs whose MatchStr is equal; a command with no saved match keeps its
                // current values.
                foreach (var v in xmlField.Commands
                    .SelectMany(x => temp,
                    (@file, tmps) => new { file, tmps })
                    .Where(e => e.file.MatchStr == e.tmps.MatchStr)
                    .Select(e => new { tmps = e.tmps, file = e.file }))
                {
                    // If several saved entries share a MatchStr, each is applied in turn, so the
                    // last one in the saved order wins.
                    v.file.ErrCode = v.tmps.ErrCode;
                    v.file.ResStr = v.tmps.ResStr;
                    v.file.ReturnsError = v.tmps.ReturnsError;
                }
                return xmlBindingParam;
            }
        }

        public static void SaveEmuCommands(ICMEmurateParams emurateParams)
        {
            // Uses the same folder as LoadEmuCommands so a saved file is found on the next load.
            Serializer<ICMEmurateParams>.DefaultPath = FolderUtil.GetUserSettingFolder();
            var serializer = new Serializer<ICMEmurateParams>(emurateParams);
            serializer.Save();
        }
    }
}
