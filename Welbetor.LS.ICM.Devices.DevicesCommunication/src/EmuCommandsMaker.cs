/*
 * Builds the command table for a device emulator. Each CmdResAct pairs a command match string with
 * a fixed reply, an optional error code and optional write and query lambdas, and those lambdas
 * read or change shared state on an EmurateParamsViewModel. LoadEmuCommands loads saved parameters
 * through Serializer from the user setting folder and runs AddCommands, which hands unit groups to
 * AddSICommans, AddAFCommands and AddTCCommands and then passes the whole list to
 * RegisterCommands. It then copies saved replies, error codes and error flags back onto entries
 * with the same match string. SaveEmuCommands writes the parameters back to the same folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;
using Welbetor.LS.ICM.Devices.DeviceInterface.Device;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// Holds no state of its own; everything the commands read or change lives on the
    /// EmurateParamsViewModel passed in or returned, so calls don't affect each other through this
    /// class.
    /// </summary>
    public class EmuCommandsMaker
    {
        /// <summary>
        /// コマンド登録
        /// </summary>
        /// <param name="emurateParams"></param>
        private static void AddCommands(EmurateParamsViewModel emurateParams)
        {
            // Entries are collected here and registered in one call near the end, in the order
            // they are added. An entry with only MatchStr and ResStr answers that fixed string,
            // because it has no lambda to rebuild the reply.
            var cmdResActList = new List<CmdResAct>();

            //バージョン情報
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_VER,0", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_SN,0", ResStr = "0001" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_PRODUCTID,0", ResStr = "CV1kEmulatorV2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_VER,1", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_VER,2", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_VER,0", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_VER,0", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_VER,0", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "PT_VER,1", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "PT_VER,2", ResStr = "1.07.01" });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_VER,0", ResStr = "1.08.02" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SI_VER,0", ResStr = "1.01" });
            // The build time is read when AddCommands runs and is formatted with the current
            // culture, so it stays fixed until the table is built again and its format follows the
            // machine locale.
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_BUILDTIME,0", ResStr = DateTime.Now.ToString() });

            //フィルタYステージ
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_POS,1", ResStr = "2" });
            // A match string is a command name and a channel or axis number joined by a comma. The
            // same name with another number is a separate entry with its own reply.
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_SPEED,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_SPEEDMIN,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_SPEEDMAX,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_ACCELERATION,1", ResStr = "4" });
            cmdResActList.Add(new CmdResAct { MatchStr = "FW_DECELERATION,1", ResStr = "5" });

            //ズーム
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_POS,1", ResStr = "2" });
            // The write and query share ZPosition_pulse with ZM_MOVE+,1, so a query on either
            // entry returns the position left by the last absolute or relative move. ResStr 2 is
            // the reply only until the first query overwrites it.
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "ZM_MOVE,1",
                ResStr = "2",
                ActWrite = (prms, it) =>
                {
                    //Zの位置を更新
                    emurateParams.ZMMove(prms[2]);

                    // The position is updated before this check, so an entry flagged with
                    // ReturnsError still moves the emulated axis and only reports false.
                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    // The reply is rebuilt from state on every query instead of being kept from
                    // the last write.
                    it.ResStr = emurateParams.ZPosition_pulse.ToString();

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "ZM_MOVE+,1",
                ResStr = "2",
                ActWrite = (prms, it) =>
                {
                    //Zの位置を更新(相対移動)
                    emurateParams.ZMMoveRel(prms[2]);

                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    it.ResStr = emurateParams.ZPosition_pulse.ToString();

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_SPEED,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_SPEEDMIN,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_SPEEDMAX,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_ACCELERATION,1", ResStr = "4" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ZM_DECELERATION,1", ResStr = "5" });

            //ステージXY
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_MOTORPOSPULSE,1", ResStr = "630000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_MOTORPOSPULSE,2", ResStr = "490000" });
            // ST_MOVE,0 writes both axes at once: prms[2] becomes X and prms[3] becomes Y, stored
            // as the given strings with no parsing. ST_MOVE,1 and ST_MOVE,2 read and write the
            // same two strings, so a move through any of the three is seen by the others. For
            // example, writing 100000 and 200000 here makes this query reply 100000,200000,
            // ST_MOVE,1 reply 100000 and ST_MOVE,2 reply 200000.
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "ST_MOVE,0", ResStr = "630000,490000", ErrCode = "30108",
                ActWrite = (prms, it) =>
                {
                    emurateParams.StagePositionStrX = prms[2];
                    emurateParams.StagePositionStrY = prms[3];

                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    // Joined with a comma in X,Y order, which matches the layout of the initial
                    // ResStr.
                    it.ResStr = emurateParams.StagePositionStrX + "," + emurateParams.StagePositionStrY;

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_TEHCHINGPOS,0", ResStr = "3,1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_POS,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_OBJOBSPULSE,1", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_OBJOBSPULSE,2", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_OBJOBSPULSE,3", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_OBJOBSPULSE,4", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_OBJOBSPULSE,5", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_OBJOBSPULSE,6", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "ST_MOVE,1", ResStr = "630000",
                ActWrite = (prms, it) =>
                {
                    emurateParams.StagePositionStrX = prms[2];

                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    it.ResStr = emurateParams.StagePositionStrX;

                    // Unlike ST_MOVE,0, this query returns true even when the entry is flagged
                    // with ReturnsError. ST_MOVE,2 below does the same.
                    return true;
                },
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SPEED,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SPEEDMIN,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SPEEDMAX,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_ACCELERATION,1", ResStr = "4" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_DECELERATION,1", ResStr = "5" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_TEHCHINGPOS,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SENSOR,1", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_POS,2", ResStr = "3" });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "ST_MOVE,2", ResStr = "490000",
                ActWrite = (prms, it) =>
                {
                    emurateParams.StagePositionStrY = prms[2];

                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    it.ResStr = emurateParams.StagePositionStrY;

                    return true;
                }
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SPEED,2", ResStr = "4" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SPEEDMIN,2", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SPEEDMAX,2", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_ACCELERATION,2", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_DECELERATION,2", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_SENSOR,2", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_TEHCHINGPOS,2", ResStr = "1" });

            //ウェルプレート
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_PLATETYPE,0", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_PLATETYPE,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "ST_PLATETYPE,2", ResStr = "3" });

            //励起ユニット
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_SH,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_SHDELAY,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_POWER,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_INTENSITY,1", ResStr = "10" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_ISVALID,1", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_WLENGTH,1", ResStr = "488" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_SH,2", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_SHDELAY,2", ResStr = "20" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_POWER,2", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_INTENSITY,2", ResStr = "20" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_ISVALID,2", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_WLENGTH,2", ResStr = "561" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_SH,3", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_SHDELAY,3", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_POWER,3", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_INTENSITY,3", ResStr = "30" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_ISVALID,3", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_WLENGTH,3", ResStr = "405" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BCND_MOVE,3", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BCND_COFF,3", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BCND_SENSOR,3", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BCND_MONITOR,3", ResStr = "1" });

            //CSUユニット
            cmdResActList.Add(new CmdResAct { MatchStr = "CSU_MS,1", ResStr = "1800" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSU_UNITTYPE,1", ResStr = "1" });

            cmdResActList.Add(new CmdResAct { MatchStr = "CSU_DISKTYPE,0", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSU_DISKTYPE,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSU_DISKTYPE,2", ResStr = "-1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_POS,0", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_POS,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_POS,2", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_POS,3", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_MOVE,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_SENSOR,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "CSUDISK_COFF,1", ResStr = "0" });

            //レボルバー
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "MSREV_POS,1", ResStr = "2", ErrCode = "",
                ActWrite = (prms, it) =>
                {
                    // int.Parse throws FormatException or OverflowException on a non-numeric or
                    // out-of-range argument, so a bad write ends in an exception and not in a
                    // false result.
                    int i = int.Parse(prms[2]);
                    emurateParams.MSRevolverPos = i;

                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    // Replies with the last value written, so reading after a write returns the
                    // same revolver position as a decimal number.
                    it.ResStr = emurateParams.MSRevolverPos.ToString();

                    return true;
                }
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_MOVE,1", ResStr = "6" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_SPEED,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_SPEEDMIN,1", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_SPEEDMAX,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_ACCELERATION,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_DECELERATION,1", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_SENSOR,1", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSREV_COFF,1", ResStr = "1" });

            //クローズドループ工作機
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_POS,5", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_MOVE,5", ResStr = "  6" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SPEED,5", ResStr = "  1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SPEEDMIN,5", ResStr = "  2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SPEEDMAX,5", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_ACCELERATION,5", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_DECELERATION,5", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SENSOR,5", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_COFF,5", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_POS,6", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_MOVE,6", ResStr = "5" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SPEED,6", ResStr = "0" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SPEEDMIN,6", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SPEEDMAX,6", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_ACCELERATION,6", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_DECELERATION,6", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_SENSOR,6", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "MSCC_COFF,6", ResStr = "1" });

            //共焦点ユニット
            AddSICommans(emurateParams, cmdResActList);

            //水位ユニット
            cmdResActList.Add(new CmdResAct { MatchStr = "WM_POWER,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,1", ResStr = "-0.0000086759" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,2", ResStr = "0.0072969325" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,3", ResStr = "42.786821693" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,4", ResStr = "0.007898126" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,5", ResStr = "-0.646354411" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,6", ResStr = "13.95713466" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,7", ResStr = "0.8738348" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,8", ResStr = "50" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,9", ResStr = "25" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_WMPARAM,10", ResStr = "60" });

            //AFユニット
            AddAFCommands(emurateParams, cmdResActList);

            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "TCAD_VOLT,207", ResStr = "200",
                ActQuery = (prms, it) =>
                {
                    // Invariant culture keeps the decimal separator a dot whatever the machine
                    // locale is.
                    it.ResStr = emurateParams.WaterLevel_mv.ToString(CultureInfo.InvariantCulture);

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "SYS_SITYPE,0", ResStr = "0",
                ActQuery = (prms, it) =>
                {
                    string resTmp = string.Empty;
                    bool rtnRes = false;

                    // While the attachment is unloaded, or when the entry is flagged to return an
                    // error, the query replies with 32101 in place of a type number and returns
                    // false. Otherwise it replies with SITypeNum and returns true.
                    if (emurateParams.IsAttachmentUnloaded || it.ReturnsError)
                    {
                        resTmp = "32101";
                        rtnRes = false;
                    }
                    else
                    {
                        resTmp = emurateParams.SITypeNum.ToString();
                        rtnRes = true;
                    }

                    it.ResStr = resTmp;

                    return rtnRes;
                },
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_LASERTYPE,1", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_LASERTYPE,2", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_LASERTYPE,3", ResStr = "3" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_LASERTYPE,4", ResStr = "4" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_CHECK,1", ResStr = "ALARM:0,STABLE:1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_CHECK,2", ResStr = "ALARM:0,STABLE:1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_CHECK,3", ResStr = "ALARM:0,STABLE:1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "BC_CHECK,4", ResStr = "ALARM:0,STABLE:1" });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "ST_POS,0", ResStr = "0",
                ActWrite = (prms, it) =>
                {
                    // Only an argument of exactly 2 marks the door as open; any other value,
                    // including 1, marks it closed.
                    emurateParams.IsDoorOpened = (prms[2] == "2");

                    if (prms[2] == "2")
                    {
                        // Blocks the calling thread for 1.5 seconds on each open request, so every
                        // open write takes at least that long before it returns.
                        System.Threading.Thread.Sleep(1500);
                    }

                    return true;
                },
                ActQuery = (prms, it) =>
                {
                    // The query reports 2 for open and 1 for closed, mirroring the value the write
                    // compares against.
                    it.ResStr = emurateParams.IsDoorOpened ? "2" : "1";
                    return true;
                },
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "SYS_INTERLOCK,0", ResStr = "0",
                ActQuery = (prms, it) =>
                {
                    // This entry defines no write action, so the reply follows IsInterlocked
                    // alone: 1 when set, 0 otherwise.
                    it.ResStr = emurateParams.IsInterlocked ? "1" : "0";
                    return true;
                },
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "SYS_SIOFFSET,0", ResStr = "0.5",
                ActQuery = (prms, it) =>
                {
                    // Formatted with invariant culture so the offset always uses a dot as its
                    // decimal separator.
                    it.ResStr = emurateParams.SIOffset.ToString(CultureInfo.InvariantCulture);

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "SYS_SITBLTYPE,0", ResStr = "3",
                ActQuery = (prm2, it) =>
                {
                    it.ResStr = emurateParams.SITblType.ToString();

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_SIENVTYPE,0", ResStr = "1" });
            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_SIFANON,0", ResStr = "1" });

            //温調ユニット
            AddTCCommands(emurateParams, cmdResActList);

            cmdResActList.Add(new CmdResAct { MatchStr = "SYS_SISN,0", ResStr = "ABCDEFG" });
            cmdResActList.Add(new CmdResAct { MatchStr = "AF_GETBUFLEN,0", ResStr = "2000" });
            cmdResActList.Add(new CmdResAct { MatchStr = "AF_GETBUFSTART,0", ResStr = "240000" });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "AF_GETBUF,0",
                ActQuery = (prms, it) =>
                {
                    // The argument at prms[2] is parsed leniently: on failure TryParse leaves buf
                    // at 0. The reply is the remainder after dividing by 1000, so 240123 gives 123
                    // and 1000 gives 0. A negative argument gives a negative remainder, so -1234
                    // gives -234.
                    int buf = 0;
                    int.TryParse(prms[2], out buf);

                    int wk = buf % 1000;
                    it.ResStr = wk.ToString();

                    return !it.ReturnsError;
                },
            });

            //ファイル読込で登録したコマンドを追加する。
            emurateParams.RegisterCommands(cmdResActList);

            // Runs after registration and fills SiTypes with the defaults from
            // EmurateParams.GenDefSiTypes only when none are set, so SI types loaded from file are
            // kept.
            if (emurateParams.SiTypes == null)
            {
                emurateParams.SiTypes = EmurateParams.GenDefSiTypes();
            }
        }

        /// <summary>
        /// AFユニットコマンド定義追加
        /// </summary>
        /// <param name="emurateParams">エミュレーター情報</param>
        /// <param name="cmdResActList">コマンド応答追加先</param>
        private static void AddAFCommands(
            EmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            cmdResActList.Add(new CmdResAct { MatchStr = "AF_REV,0", ResStr = "2" });
            cmdResActList.Add(new CmdResAct { MatchStr = "AF_SH,0", ResStr = "0" });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "AF_GETRESULT,0", ResStr = "240000",
                ActQuery = (prms, it) =>
                {
                    // A non-numeric channel falls back to channel 0, because TryParse leaves chNum
                    // at 0 on failure.
                    int chNum = 0;
                    int.TryParse(prms[2], out chNum);

                    // The peak position comes from the GetAFPeakPosition delegate on every query
                    // and is also recorded with AddAFPos for that channel. Each query therefore
                    // both replies and records one value, and ResStr 240000 is replaced by the
                    // first query.
                    int pos = emurateParams.GetAFPeakPosition.Invoke(chNum);
                    emurateParams.AddAFPos(chNum,pos);

                    it.ResStr = pos.ToString();

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "AF_GETRESULTI,0", ResStr = "240000",
                ActQuery = (prms, it) =>
                {
                    int chNum = 0;
                    int.TryParse(prms[2], out chNum);

                    // The intensity path works the same way: the GetAFPeakIntensity delegate gives
                    // the value, AddAFInt records it for the channel, and the reply is that value
                    // as a decimal string.
                    int int_ = emurateParams.GetAFPeakIntensity.Invoke(chNum);
                    emurateParams.AddAFInt(chNum, int_);

                    it.ResStr = int_.ToString();

                    return !it.ReturnsError;
                },
            });
        }

        /// <summary>
        /// 温調ユニットコマンド定義追加
        /// </summary>
        /// <param name="emurateParams">エミュレーター情報</param>
        /// <param name="cmdResActList">コマンド応答追加先</param>
        private static void AddTCCommands(
            EmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            // These lambdas change no state and only return the inverted error flag, so the
            // replies stay at the fixed ResStr values.
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_LOAD_INIT_EX,1", ResStr = "1",
                ActQuery = (prms, it) =>
                {
                    return !it.ReturnsError;
                }
            });
            cmdResActList.Add(new CmdResAct
            {
                MatchStr = "TC_ALMLOWTEMP,1", ResStr = "99.0",
                ActWrite = (prms, it) =>
                {
                    return !it.ReturnsError;
                },
                ActQuery = (prms, it) =>
                {
                    return !it.ReturnsError;
                }
            });

            //各センサ温度
            string roomAirTemperatureStatus = "25.0," + 0.ToString();
            // Each sensor channel in EThermoSensorChNum gets one TC_CURRTEMP entry keyed by its
            // numeric value. The room-air string holds temperature 25.0 and a second field 0, and
            // every other channel falls back to it while its control is off.
            foreach (EThermoSensorChNum sensorCh in Enum.GetValues(typeof(EThermoSensorChNum)))
            {
                int sensorChNum = (int)sensorCh;

                // Room air gets a plain entry with no query action, so it answers its fixed string
                // no matter what the temperature controls hold.
                if(sensorCh == EThermoSensorChNum.RoomAir)
                {
                    cmdResActList.Add(new CmdResAct
                    {
                        MatchStr = "TC_CURRTEMP," + sensorChNum.ToString(),
                        ResStr = roomAirTemperatureStatus,
                    });

                    // 室内環境センサの場合は以降の処理をしない
                    continue;
                }

                // These maps are rebuilt on each loop pass and captured by the query lambda below.
                // All six objective lens sensors map to the one ObjectiveLenz DA channel, so they
                // share its on flag and target temperature. ZMotor is the only sensor driven
                // through the SSR map.
                Dictionary<EThermoSensorChNum, EDaCtrlChNum> SensordaDic = new Dictionary<EThermoSensorChNum, EDaCtrlChNum>{
                    { EThermoSensorChNum.ObjectiveLenz1, EDaCtrlChNum.ObjectiveLenz },
                    { EThermoSensorChNum.ObjectiveLenz2, EDaCtrlChNum.ObjectiveLenz },
                    { EThermoSensorChNum.ObjectiveLenz3, EDaCtrlChNum.ObjectiveLenz },
                    { EThermoSensorChNum.ObjectiveLenz4, EDaCtrlChNum.ObjectiveLenz },
                    { EThermoSensorChNum.ObjectiveLenz5, EDaCtrlChNum.ObjectiveLenz },
                    { EThermoSensorChNum.ObjectiveLenz6, EDaCtrlChNum.ObjectiveLenz },
                    { EThermoSensorChNum.PreHeater, EDaCtrlChNum.PreHeater },
                    { EThermoSensorChNum.UpperOrRightPeltier, EDaCtrlChNum.UpperOrRightPeltier },
                    { EThermoSensorChNum.LowerOrLeftPeltier, EDaCtrlChNum.LowerOrLeftPeltier },
                    { EThermoSensorChNum.GlassHeater, EDaCtrlChNum.GlassHeater },
                };

                Dictionary<EThermoSensorChNum, ESsCtrlChNum> SensorSsrDic = new Dictionary<EThermoSensorChNum, ESsCtrlChNum>{
                    { EThermoSensorChNum.ZMotor, ESsCtrlChNum.SSR }
                };

                // The foreach variable sensorCh is a new variable on each pass, so each lambda
                // keeps the channel it was created for.
                cmdResActList.Add(new CmdResAct
                {
                    MatchStr = "TC_CURRTEMP," + sensorChNum.ToString(),
                    ResStr = roomAirTemperatureStatus,
                    ActQuery = (prms, it) =>
                    {
                        string ctrlOn = string.Empty;
                        string trgtTmp = string.Empty;
                        bool isCtrlOn = false;
                        decimal currentTemp = 0.0M;
                        // Builds the lookup keys from the control channel's numeric value: a
                        // sensor mapped to DA channel n reads TC_DACTRLON,n and TC_DATRGTTEMP,n,
                        // and an SSR sensor reads the TC_SS pair. A channel in neither map gets no
                        // TC_ key built.
                        if (SensordaDic.ContainsKey(sensorCh))
                        {
                            EDaCtrlChNum daCh;
                            SensordaDic.TryGetValue(sensorCh, out daCh);
                            ctrlOn = "TC_DACTRLON," + (int)daCh;
                            trgtTmp = "TC_DATRGTTEMP," + (int)daCh;
                        }
                        else if (SensorSsrDic.ContainsKey(sensorCh))
                        {
                            ESsCtrlChNum daCh;
                            SensorSsrDic.TryGetValue(sensorCh, out daCh);
                            ctrlOn = "TC_SSCTRLON," + (int)daCh;
                            trgtTmp = "TC_SSTRGTTEMP," + (int)daCh;
                        }

                        // The other entries are read at query time through CommandDictionary, so
                        // whatever their ResStr holds at that moment decides the reply. Control
                        // counts as on only when that reply is exactly 1.
                        if (emurateParams.CommandDictionary.ContainsKey(ctrlOn))
                        {
                            isCtrlOn = emurateParams.CommandDictionary[ctrlOn].ResStr == "1" ? true : false;
                        }

                        if (emurateParams.CommandDictionary.ContainsKey(trgtTmp))
                        {
                            // The target is parsed with invariant culture; a missing or unparsable
                            // target leaves currentTemp at 0.
                            decimal.TryParse(emurateParams.CommandDictionary[trgtTmp].ResStr, NumberStyles.Number, CultureInfo.InvariantCulture, out currentTemp);
                        }

                        // The second field of the current reply is kept and reused, so it.ResStr
                        // must contain a comma for tempData[1] to exist. Starting from 25.0,0 with
                        // control on and target 37.0, the reply becomes 37.0,0.
                        string[] tempData = it.ResStr.Split(',');

                        if (isCtrlOn)
                        {
                            it.ResStr = currentTemp.ToString(CultureInfo.InvariantCulture) + "," + tempData[1];
                        }
                        else
                        {
                            // With control off the reply goes back to the room-air string,
                            // whatever target is set.
                            it.ResStr = roomAirTemperatureStatus;
                        }

                        return !it.ReturnsError;
                    },
                });
            }

            // Each control channel reports the numeric enum value of the sensor channel it
            // references. The ObjectiveLenz channel reports the first objective lens sensor.
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAREFTMCH," + ((int)EDaCtrlChNum.ObjectiveLenz).ToString(), ResStr = ((int)EThermoSensorChNum.ObjectiveLenz1).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAREFTMCH," + ((int)EDaCtrlChNum.PreHeater).ToString(), ResStr = ((int)EThermoSensorChNum.PreHeater).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAREFTMCH," + ((int)EDaCtrlChNum.UpperOrRightPeltier).ToString(), ResStr = ((int)EThermoSensorChNum.UpperOrRightPeltier).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAREFTMCH," + ((int)EDaCtrlChNum.LowerOrLeftPeltier).ToString(), ResStr = ((int)EThermoSensorChNum.LowerOrLeftPeltier).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAREFTMCH," + ((int)EDaCtrlChNum.GlassHeater).ToString(), ResStr = ((int)EThermoSensorChNum.GlassHeater).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSREFTMCH," + ((int)ESsCtrlChNum.SSR).ToString(), ResStr = ((int)EThermoSensorChNum.ZMotor).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSREFTMCH," + ((int)ESsCtrlChNum.Spare).ToString(), ResStr = ((int)EThermoSensorChNum.Spare).ToString() });
            cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAMODE,1", ResStr = "0" });
            // Every DA and SS control channel starts off, with zero PID parameters and a zero
            // target. The TC_CURRTEMP lambdas read the CTRLON and TRGTTEMP entries registered
            // here, and if one were absent from CommandDictionary the matching query would treat
            // control as off.
            foreach (EDaCtrlChNum daCh in Enum.GetValues(typeof(EDaCtrlChNum)))
            {
                int daChNum = (int)daCh;

                cmdResActList.Add(new CmdResAct { MatchStr = "TC_DACTRLON," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAPARAMP," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAPARAMI," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_DAPARAMD," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_DATRGTTEMP," + daChNum.ToString(), ResStr = "0" });
            }
            foreach (ESsCtrlChNum daCh in Enum.GetValues(typeof(ESsCtrlChNum)))
            {
                int daChNum = (int)daCh;

                cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSCTRLON," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSPARAMP," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSPARAMI," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSPARAMD," + daChNum.ToString(), ResStr = "0" });
                cmdResActList.Add(new CmdResAct { MatchStr = "TC_SSTRGTTEMP," + daChNum.ToString(), ResStr = "0" });
            }
        }

        /// <summary>
        /// 共焦点ユニットコマンド定義追加
        /// </summary>
        /// <param name="emurateParams">エミュレーター情報</param>
        /// <param name="cmdResActList">コマンド応答追加先</param>
        private static void AddSICommans(
            EmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            cmdResActList.Add(new CmdResAct { MatchStr = "SI_MFCTRGT,1", ResStr = "180,DACH=2" });
            cmdResActList.Add(new CmdResAct { 
                MatchStr = "SI_PUMPON,1",
                ActWrite = (prms, it) =>
                {
                    // The reply is 0x followed by the argument's decimal digits, so an argument of
                    // 1 gives 0x1. int.Parse throws on non-numeric input.
                    it.ResStr = "0x" + (int.Parse(prms[2])).ToString();
                    return !it.ReturnsError;
                }
            });
            cmdResActList.Add(new CmdResAct { MatchStr = "SI_CO2CYCLE,1", ResStr = 2000.ToString() });
            cmdResActList.Add(new CmdResAct { 
                MatchStr = "SIDA_DATA,1", ResStr = "0",
                ActQuery = (prms, it) =>
                {
                    int daValue = 0;
                    // ResStr is read as hexadecimal and written back with X formatting below, so
                    // each query continues from the previous reply.
                    if ((int.TryParse(it.ResStr, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out daValue))) {
                        string cycleParam = "SI_CO2CYCLE,1";
                        
                        if (emurateParams.CommandDictionary.ContainsKey(cycleParam))
                        {
                            ICmdResAct cycleCmd = emurateParams.CommandDictionary[cycleParam];

                            int cycle = 0;

                            if (int.TryParse(cycleCmd.ResStr, out cycle))
                            {
                                // Each query adds 2500/480 times rate, rounded by Convert.ToInt32.
                                // With the default cycle 2000, rate is 1 and the step 5.2083
                                // rounds to 5, so the replies run 5, A, F and on. A cycle of 400
                                // gives rate 5 and a step of 26. A cycle of 0 makes rate infinite,
                                // and Convert.ToInt32 then throws OverflowException.
                                double rate = 2000.0 / cycle;
                                double DA_PLS_1 = 480;
                                //400ms周期で+4.8%
                                if(daValue < 2500.0)
                                {
                                    daValue += Convert.ToInt32(2500.0 / DA_PLS_1 * rate);
                                }
                                else
                                {
                                    daValue = Convert.ToInt32(2500.0);
                                }
                            }
                        }
                    }
                    // If ResStr was not valid hex, daValue stays at 0 and the reply starts again
                    // from 0.
                    it.ResStr = daValue.ToString("X");

                    return !it.ReturnsError;
                }
            });
            cmdResActList.Add(new CmdResAct { 
                MatchStr = "SI_CO2TRGT,1", ResStr = "5.1",
                ActWrite = (prms, it) =>
                {
                    decimal trgt = 0.0M;
                    // Parsed with invariant culture; when parsing fails the stored concentration
                    // is left as it was.
                    if (decimal.TryParse(prms[2], NumberStyles.Number, CultureInfo.InvariantCulture, out trgt))
                    {
                        // SI_CURRCO2,1 reads this same value, so the current concentration jumps
                        // to the target at once.
                        emurateParams.Co2Concentration_pct = trgt;
                    }

                    return !it.ReturnsError;
                },
            });
            cmdResActList.Add(new CmdResAct { 
                MatchStr = "SI_CURRCO2,1", ResStr = "5.1",
                ActQuery = (prms, it) =>
                {
                    it.ResStr = emurateParams.Co2Concentration_pct.ToString(CultureInfo.InvariantCulture);

                    return !it.ReturnsError;
                }
            });
        }

        /// <summary>
        /// コマンド返り値、コマンドアクションをエミュレーター情報から読み込み
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        public static EmurateParamsViewModel LoadEmuCommands(string portName)
        {
            // The default path must be set before Load. SaveEmuCommands sets the same folder, so
            // loading and saving use one location.
            Serializer<EmurateParams>.DefaultPath = FolderUtil.GetUserSettingFolder();

            ////ファイルからエミュレーション用の情報を読み込む
            var emurateParams = Serializer<EmurateParams>.Load();

            EmurateParamsViewModel emurateParamsVm;

            //読み込みに失敗した場合はnull
            if (emurateParams is null)
            {
                //内部で定義したコマンドを登録
                emurateParams = new EmurateParams();
                // With no saved data, a new parameter set gets only the built-in commands.
                emurateParamsVm = new EmurateParamsViewModel(emurateParams);
                AddCommands(emurateParamsVm);
                return emurateParamsVm;
            }

            // ファイルから読み込んだコマンドパラメータを保存
            var temp = new List<CmdResAct>();
            // Clones are taken before AddCommands because registration may overwrite entries in
            // Commands. The clones keep the file's reply, error code and error flag.
            foreach (var cr in emurateParams.Commands)
            {
                temp.Add((CmdResAct)cr.Clone());
            }

            //内部で定義したコマンドで上書き
            emurateParamsVm = new EmurateParamsViewModel(emurateParams);
            // AddCommands registers the built-in entries, including their write and query lambdas,
            // on top of the loaded ones.
            AddCommands(emurateParamsVm);

            //ファイルで読み込んだ一致コマンドの第３引数以降のエラーコード、レスポンス、エラー判断を付け替える
            foreach (var duplicate in emurateParams.Commands.SelectMany(file => temp, (file, tmps) => new { file, tmps }).Where(e => e.file.MatchStr == e.tmps.MatchStr).Select(e => new { tmps = e.tmps, file = e.file }))
            {
                // Every current entry is paired with every clone that has an equal MatchStr, and
                // ErrCode, ResStr and ReturnsError are copied back. Saved replies and error
                // settings therefore win, while the lambdas stay the built-in ones. If several
                // clones share a MatchStr, the last one in the saved order is applied last and
                // wins. Work grows with the product of the two counts.
                duplicate.file.ErrCode = duplicate.tmps.ErrCode;
                duplicate.file.ResStr = duplicate.tmps.ResStr;
                duplicate.file.ReturnsError = duplicate.tmps.ReturnsError;
            }

            return emurateParamsVm;
        }

        /// <summary>
        /// エミュレーター情報保存
        /// </summary>
        /// <param name="emurateParams"></param>
        public static void SaveEmuCommands(EmurateParams emurateParams)
        {
            // Sets the same folder as LoadEmuCommands so the saved data is found on the next load.
            Serializer<EmurateParams>.DefaultPath = FolderUtil.GetUserSettingFolder();

            // Serializes the EmurateParams passed in, not a view model, through a new Serializer
            // instance.
            var saveDataInstance = new Serializer<EmurateParams>(emurateParams);

            //ファイルに書き込む処理
            saveDataInstance.Save();
        }
    }
}
