/*
 * Registers emulated motor-board command handlers. For every board and axis pair it adds entries
 * keyed by strings such as "MT_POS,<board>,<axis>", and for every board it adds one
 * "MT_VER,<board>" entry. Each write or query action looks up the pair's MotorCommandEmulator in
 * the shared MotorCommandDic and returns false when the pair has no entry, so only configured
 * pairs respond. Writes parse a value from prms[3] and store it on that emulator, and queries copy
 * the stored value into the entry's ResStr. Axis 1 of boards 1, 2 and 3 is also mirrored into the
 * X, Y and Z stage fields of the emulator parameters, converting between position and pulse in
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DevicesCommunication.CQV;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public partial class ICMEmuCommandsMaker
    {
        /// <summary>
        /// Only appends to cmdResActList and never clears it, so calling it twice registers every
        /// command twice. emurateParams is captured by every lambda, so the actions read and write
        /// its live state when a command arrives, not the state it had when this method ran.
        /// </summary>
        private static void AddCQVMTCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            // Enum.GetValues yields every declared board value, so a board added to MotorBoardID
            // gets its full command set with no other change here.
            foreach (MotorBoardID boardCh in Enum.GetValues(typeof(MotorBoardID)))
            {
                // In C# foreach, boardCh and axisCh are fresh variables on each iteration, so each
                // lambda below keeps its own board and axis pair. For a board value of 2 and an
                // axis value of 1, the first key built is "MT_POS,2,1".
                foreach (AxisNum axisCh in Enum.GetValues(typeof(AxisNum)))
                {
                    // Set target position to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_POS," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;
                            // The lookup key is the (board, axis) tuple. If the pair is missing,
                            // nothing changes and false is returned, which tells the caller this
                            // entry did not handle the command.
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // int.Parse throws on non-numeric text or on a value outside the
                                // int range, and it does so before Pos or any display field is
                                // touched.
                                motorCommand.Pos = int.Parse(prms[3]);

                                // Emulate to move device in emulator UI
                                if (MotorBoardID.Board1 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // Board1 axis 1 drives the X stage. The position is shown at
                                    // once, but Pulse and the X pulse text change only when the
                                    // ("CQ", 1, position) key exists in xyzPosition2PulseDic.
                                    // Otherwise both keep their previous values.
                                    emurateParams.StagePositionXPos = motorCommand.Pos;
                                    if (xyzPosition2PulseDic.TryGetValue(Tuple.Create("CQ", 1, motorCommand.Pos), out int pulse))
                                    {
                                        emurateParams.StagePositionStrX = pulse.ToString();
                                        motorCommand.Pulse = pulse;
                                    }
                                }
                                else if (MotorBoardID.Board2 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // Board2 axis 1 drives the Y stage and follows the same rule,
                                    // using 2 as the axis index in the lookup key.
                                    emurateParams.StagePositionYPos = motorCommand.Pos;
                                    if (xyzPosition2PulseDic.TryGetValue(Tuple.Create("CQ", 2, motorCommand.Pos), out int pulse))
                                    {
                                        emurateParams.StagePositionStrY = pulse.ToString();
                                        motorCommand.Pulse = pulse;
                                    }
                                }
                                else if (MotorBoardID.Board3 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    emurateParams.ZPosition = motorCommand.Pos;
                                    // ZPosition was set to motorCommand.Pos on the line above, so
                                    // this key is built from the same position as in the X and Y
                                    // branches.
                                    if (xyzPosition2PulseDic.TryGetValue(Tuple.Create("CQ", 3, emurateParams.ZPosition), out int pulse))
                                    {
                                        // Z pulses go through ZMMove with a string instead of a
                                        // pulse property, so any movement handling inside ZMMove
                                        // runs as well.
                                        emurateParams.ZMMove(pulse.ToString());
                                        motorCommand.Pulse = pulse;
                                    }
                                }

                                // Pairs other than axis 1 of boards 1 to 3 only store Pos and
                                // touch no stage field, but they still count as matched.
                                isMatched = true;
                            }

                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // Answers with the stored position. MT_MOVE or MT_MOVE+ may have
                                // replaced it with -1 or with a value converted from the pulse.
                                self.ResStr = motorCommand.Pos.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Get current position(Moving Pulse) from the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_MOVE," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // MT_MOVE is an absolute pulse write. Pos is set to -1 first, so
                                // on any pair outside the three mapped axes it stays -1 after the
                                // move.
                                motorCommand.Pulse = int.Parse(prms[3]);
                                motorCommand.Pos = -1;
                                if (MotorBoardID.Board1 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    emurateParams.StagePositionStrX = motorCommand.Pulse.ToString();
                                    // UpdatePulse2Position turns the new pulse back into a
                                    // position. Its out value replaces the -1 on the emulator and
                                    // in the X stage field.
                                    UpdatePulse2Position("CQ", 1, motorCommand.Pulse, out int pos);
                                    motorCommand.Pos = pos;
                                    emurateParams.StagePositionXPos = pos;
                                }
                                else if (MotorBoardID.Board2 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // For Y, the pulse text is set directly from the parsed value
                                    // before the conversion.
                                    emurateParams.StagePositionStrY = motorCommand.Pulse.ToString();
                                    UpdatePulse2Position("CQ", 2, motorCommand.Pulse, out int pos);
                                    motorCommand.Pos = pos;
                                    emurateParams.StagePositionYPos = pos;
                                }
                                else if (MotorBoardID.Board3 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // Z shows the move through ZMMove, and the converted position
                                    // then goes to both Pos and ZPosition.
                                    emurateParams.ZMMove(motorCommand.Pulse.ToString());
                                    UpdatePulse2Position("CQ", 3, motorCommand.Pulse, out int pos);
                                    motorCommand.Pos = pos;
                                    emurateParams.ZPosition = pos;
                                }

                                isMatched = true;
                            }

                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // The MT_MOVE query reports Pulse, not Pos, so a client reads the
                                // current pulse count here and the position through MT_POS.
                                self.ResStr = motorCommand.Pulse.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Set moving pulse to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_MOVE+," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // MT_MOVE+ is relative: the parsed delta is added to the stored
                                // Pulse. For example, a Pulse of 1000 with a value of -200 becomes
                                // 800.
                                motorCommand.Pulse += int.Parse(prms[3]);
                                motorCommand.Pos = -1;
                                if (MotorBoardID.Board1 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // The displayed X text is advanced from its own current text,
                                    // not copied from Pulse, so it stays equal to Pulse only while
                                    // both started equal. int.Parse throws here if the text is not
                                    // a number.
                                    int currentPulse = int.Parse(emurateParams.StagePositionStrX);
                                    emurateParams.StagePositionStrX = (currentPulse + int.Parse(prms[3])).ToString();

                                    // The position is derived from the accumulated Pulse after the
                                    // delta was added, not from the delta alone.
                                    UpdatePulse2Position("CQ", 1, motorCommand.Pulse, out int pos);
                                    motorCommand.Pos = pos;
                                    emurateParams.StagePositionXPos = pos;
                                }
                                else if (MotorBoardID.Board2 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // Y repeats the X steps with its own displayed text and the Y
                                    // index 2.
                                    int currentPulse = int.Parse(emurateParams.StagePositionStrY);
                                    emurateParams.StagePositionStrY = (currentPulse + int.Parse(prms[3])).ToString();

                                    UpdatePulse2Position("CQ", 2, motorCommand.Pulse, out int pos);
                                    motorCommand.Pos = pos;
                                    emurateParams.StagePositionYPos = pos;
                                }
                                else if (MotorBoardID.Board3 == boardCh && AxisNum.Axis1 == axisCh)
                                {
                                    // Z passes the raw delta text from prms[3] to ZMMoveRel, while
                                    // the position comes from the accumulated Pulse.
                                    emurateParams.ZMMoveRel(prms[3]);
                                    UpdatePulse2Position("CQ", 3, motorCommand.Pulse, out int pos);
                                    motorCommand.Pos = pos;
                                    emurateParams.ZPosition = pos;
                                }

                                // Only a write action is set for MT_MOVE+. The resulting pulse is
                                // read back through the MT_MOVE query.
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Set motor speed(3:Fast, 2:Middle, 1:Slow) to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_SPEED," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "3",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // Speed is stored as parsed. The 1 to 3 range named in the comment
                                // above is not enforced here.
                                motorCommand.Speed = int.Parse(prms[3]);
                                isMatched = true;
                            }

                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // The entry's starting ResStr is "3", unlike the "0" used by the
                                // other entries. This query overwrites it with the stored Speed
                                // whenever the pair exists.
                                self.ResStr = motorCommand.Speed.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Set Coincidence pulse value to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_COFF," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // The coincidence value is only stored and echoed back. No other
                                // handler here reads Coff.
                                motorCommand.Coff = int.Parse(prms[3]);
                                isMatched = true;
                            }

                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                self.ResStr = motorCommand.Coff.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // MT_SENSOR has only a query action. It reports "OR:1" when the stored
                    // position is exactly 0 and "OR:0" otherwise, and S is always 0.
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_SENSOR," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "OR:0,S:0",
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // A Pos of -1, left by MT_MOVE or MT_MOVE+ on an unmapped pair,
                                // falls into the else branch and reads as "OR:0".
                                if(motorCommand.Pos == 0)
                                {
                                    self.ResStr = "OR:1,S:0";
                                }
                                else
                                {
                                    self.ResStr = "OR:0,S:0";
                                }
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Set Backlash State(0:Off, 1:On) to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_BACKLASH," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // Any integer is accepted, not only the 0 and 1 named in the
                                // comment above.
                                motorCommand.BacklashState = int.Parse(prms[3]);
                                isMatched = true;
                            }

                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                self.ResStr = motorCommand.BacklashState.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Set BacklashPulse to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_BACKLASHPLS," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;

                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // BacklashPulse is stored independently of BacklashState. Neither
                                // one changes Pulse or Pos in the move handlers above.
                                motorCommand.BacklashPulse = int.Parse(prms[3]);
                                isMatched = true;
                            }
                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                self.ResStr = motorCommand.BacklashPulse.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });

                    // Set DataResponseDelay to the Motor module
                    cmdResActList.Add(new CmdResAct()
                    {
                        MatchStr = "MT_RESDLY," + ((int)boardCh).ToString() + "," + ((int)axisCh).ToString(),
                        ResStr = "0",
                        ActWrite = (prms, self) =>
                        {
                            bool isMatched = false;

                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                // The delay is only stored and returned. Nothing in these handlers
                                // waits on it before answering.
                                motorCommand.ResponseDelay = int.Parse(prms[3]);
                                isMatched = true;
                            }
                            return isMatched;
                        },
                        ActQuery = (prms, self) =>
                        {
                            bool isMatched = false;
                            if (emurateParams.CQVEnumParams.MotorCommandDic.TryGetValue(Tuple.Create(boardCh, axisCh), out MotorCommandEmulator motorCommand))
                            {
                                self.ResStr = motorCommand.ResponseDelay.ToString();
                                isMatched = true;
                            }

                            return isMatched;
                        }
                    });
                }
            }

            // This loop runs once per board, outside the axis loop, so there is exactly one MT_VER
            // entry for each board, whatever the number of axes.
            foreach (MotorBoardID ch in Enum.GetValues(typeof(MotorBoardID)))
            {
                // An int copy of the board number, captured by the query below and used in the
                // initial ResStr.
                int boradCh = (int)ch;
                // ResStr is filled once here from the same FirmVer element, so it holds the
                // version as it was when the entry was registered.
                cmdResActList.Add(new CmdResAct()
                {
                    MatchStr = "MT_VER," + boradCh.ToString(),
                    ActQuery = (prms, self) =>
                    {
                        // FirmVer is indexed by board number minus one, so a board value of 2
                        // reads FirmVer[1]. The query re-reads the array each time, so later edits
                        // to the version appear in the reply.
                        self.ResStr = emurateParams.CQVEnumParams.MotorBoard.FirmVer[boradCh - 1];
                        return true;
                    },
                    ResStr = emurateParams.CQVEnumParams.MotorBoard.FirmVer[boradCh - 1]
                });
            }
        }
    }
}
