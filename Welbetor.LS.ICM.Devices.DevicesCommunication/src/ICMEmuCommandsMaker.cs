/*
 * Builds the emulated instrument's command table. Each CmdResAct pairs a match string of the form
 * "NAME,index" either with a fixed reply in ResStr or with ActWrite/ActQuery delegates that change
 * or read the shared ICMEmurateParamsViewModel. AddCommands first gathers the common entries and
 * the laser and attachment groups, then adds a set chosen by the MachineName string ("CQ1", "CQ"
 * or anything else), sorts the list and registers it on the params object. Stage and Z commands
 * keep two views of each axis in step: a pulse count and a position number. UpdatePulse2Position
 * converts pulses to a position, and xyzPosition2PulseDic maps a position back to pulses. The
 * delegates capture the params object, so a value set by one command is seen by later queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LocalizeResource;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
	public partial class ICMEmuCommandsMaker
	{
		/// <summary>
		/// Maps a serial port name to a machine string. The ICM special port gives "CQ1", the CQV
		/// special port gives "CQ", and any other name, null included, falls through to "SS2000".
		/// These are the same three strings AddCommands branches on.
		/// </summary>
		private static string GetEmulatorMachine(string portName)
		{
			string result = null;
			if (portName == TestSiteEmulatedSerialPort.ICM_SpecialPortName)
			{
				result = "CQ1";
			}
			else if (portName == TestSiteEmulatedSerialPort.CQV_SpecialPortName)
			{
				result = "CQ";
			}
			else
			{
				result = "SS2000";
			}
			return result;
		}

		/// <summary>
		/// Reads the machine type once from MachineName into emulatorMachine, so every delegate
		/// built here keeps that value even if MachineName changes later. UpdateXYStagePostion, by
		/// contrast, reads MachineName each time it runs.
		/// </summary>
		private static void AddCommands(ICMEmurateParamsViewModel emurateParams)
		{
			string emulatorMachine = emurateParams.MachineName;
			// One scratch variable is captured by all the stage and Z delegates. Each delegate
			// fills it through the out argument and copies it out immediately, so no value carries
			// over from one command to the next.
			int position;
			// Entries with only ResStr give a fixed reply. ActWrite handles set commands and
			// ActQuery handles queries, and most of them return false when the entry's
			// ReturnsError flag is set. The BUILDTIME replies are DateTime.Now formatted in the
			// current culture at the moment the list is built, not when the query arrives.
			List<CmdResAct> list = new List<CmdResAct>
			{
				new CmdResAct
				{
					MatchStr = "SYS_VER,1",
					ResStr = "0.90.01"
				},
				new CmdResAct
				{
					MatchStr = "SYS_SN,1",
					ResStr = "0001"
				},
				new CmdResAct
				{
					MatchStr = "SYS_PRODUCTID,1",
					ResStr = "ICM_Emulator"
				},
				new CmdResAct
				{
					MatchStr = "SYS_BUILDTIME,1",
					ResStr = DateTime.Now.ToString()
				},
				new CmdResAct
				{
					MatchStr = "ST_VER,1",
					ResStr = "0.90.01"
				},
				new CmdResAct
				{
					MatchStr = "ST_VER,2",
					ResStr = "0.90.01"
				},
				new CmdResAct
				{
					MatchStr = "UB_VER,1",
					ResStr = "0.90.01"
				},
				new CmdResAct
				{
					MatchStr = "UB_BUILDTIME,1",
					ResStr = DateTime.Now.ToString()
				},
				new CmdResAct
				{
					MatchStr = "GM_VER,1",
					ResStr = "0.90.01"
				},
				new CmdResAct
				{
					MatchStr = "GM_BUILDTIME,1",
					ResStr = DateTime.Now.ToString()
				},
				new CmdResAct
				{
					MatchStr = "ZM_VER,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "LC_VER,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "TSH_VER,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "FW_VER,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "CD_VER,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "TC_VER,1",
					ResStr = "0.90.02"
				},
				new CmdResAct
				{
					MatchStr = "FW_POS,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "ZM_MOVE,1",
					ResStr = "2",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// prms[2] is the absolute Z target in pulses. Once ZMMove has updated
						// ZPosition_pulse, axis 3 converts it to the Z position number so both
						// views agree.
						emurateParams.ZMMove(prms[2]);
						UpdatePulse2Position(emulatorMachine, 3, emurateParams.ZPosition_pulse, out position);
						emurateParams.ZPosition = position;
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						// Z queries reply with the pulse count, not the position number that
						// ZM_POS reports.
						it.ResStr = emurateParams.ZPosition_pulse.ToString();
						return !it.ReturnsError;
					}
				},
				new CmdResAct
				{
					MatchStr = "ZM_MOVE+,1",
					ResStr = "2",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Same as ZM_MOVE except that prms[2] is an offset added to the current
						// pulse count by ZMMoveRel.
						emurateParams.ZMMoveRel(prms[2]);
						UpdatePulse2Position(emulatorMachine, 3, emurateParams.ZPosition_pulse, out position);
						emurateParams.ZPosition = position;
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						it.ResStr = emurateParams.ZPosition_pulse.ToString();
						return !it.ReturnsError;
					}
				},
				new CmdResAct
				{
					MatchStr = "ZM_POS,1",
					ResStr = "2",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Sets the Z position number first, then looks up its pulse count under
						// (machine, 3, position). If there is no entry, the pulse count keeps its
						// old value. The command reports success either way, ignoring
						// ReturnsError.
						emurateParams.ZPosition = int.Parse(prms[2]);
						int pulse;
						if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emulatorMachine, 3, emurateParams.ZPosition), out pulse))
						{
							emurateParams.ZMMove(pulse.ToString());
						}
						return true;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						it.ResStr = emurateParams.ZPosition.ToString();
						return true;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_MOVE,0",
					ResStr = "630000,490000",
					ErrCode = "30108",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Two-axis absolute move: prms[2] and prms[3] are the X and Y pulses,
						// stored as strings and then converted through axes 1 and 2. A non-numeric
						// value is stored first and then makes int.Parse throw FormatException.
						emurateParams.StagePositionStrX = prms[2];
						emurateParams.StagePositionStrY = prms[3];
						UpdatePulse2Position(emulatorMachine, 1, int.Parse(emurateParams.StagePositionStrX), out position);
						emurateParams.StagePositionXPos = position;
						UpdatePulse2Position(emulatorMachine, 2, int.Parse(emurateParams.StagePositionStrY), out position);
						emurateParams.StagePositionYPos = position;
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						// Replies with the stored pulse strings joined by a comma, for example
						// "630000,490000".
						it.ResStr = emurateParams.StagePositionStrX + "," + emurateParams.StagePositionStrY;
						return !it.ReturnsError;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_MOVE+,0",
					ResStr = emurateParams.StagePositionStrX + "," + emurateParams.StagePositionStrY,
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// The ResStr of this entry was built from the stage strings when the list
						// was created, and this write does not update it. Offsets add to the
						// current pulses: X at 630000 with offset -1000 becomes "629000", and then
						// both positions are recomputed.
						int pulseX = int.Parse(emurateParams.StagePositionStrX);
						int pulseY = int.Parse(emurateParams.StagePositionStrY);
						int offsetX = int.Parse(prms[2]);
						int offsetY = int.Parse(prms[3]);
						emurateParams.StagePositionStrX = (pulseX + offsetX).ToString();
						emurateParams.StagePositionStrY = (pulseY + offsetY).ToString();
						UpdatePulse2Position(emulatorMachine, 1, int.Parse(emurateParams.StagePositionStrX), out position);
						emurateParams.StagePositionXPos = position;
						UpdatePulse2Position(emulatorMachine, 2, int.Parse(emurateParams.StagePositionStrY), out position);
						emurateParams.StagePositionYPos = position;
						return !it.ReturnsError;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_POS,0",
					ResStr = "0",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Absolute move by position numbers: prms[2] is X and prms[3] is Y,
						// converted back to pulses by UpdateXYStagePostion.
						UpdateXYStagePostion(emurateParams, int.Parse(prms[2]), int.Parse(prms[3]));
						return true;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						// Replies with position numbers, not pulses, for example "3,1".
						it.ResStr = emurateParams.StagePositionXPos + "," + emurateParams.StagePositionYPos;
						return true;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_TEHCHINGPOS,0",
					ResStr = "3,1"
				},
				new CmdResAct
				{
					MatchStr = "ST_MOVE,1",
					ResStr = "630000",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// X-only absolute move in pulses. The Y pulse and Y position are left
						// untouched.
						emurateParams.StagePositionStrX = prms[2];
						UpdatePulse2Position(emulatorMachine, 1, int.Parse(emurateParams.StagePositionStrX), out position);
						emurateParams.StagePositionXPos = position;
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						it.ResStr = emurateParams.StagePositionStrX;
						return true;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_MOVE+,1",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// X-only relative move: the stored X pulse string is parsed, and prms[2]
						// is added to it, so 630000 plus 500 becomes "630500".
						int pulseX = int.Parse(emurateParams.StagePositionStrX) + int.Parse(prms[2]);
						emurateParams.StagePositionStrX = pulseX.ToString();
						UpdatePulse2Position(emulatorMachine, 1, int.Parse(emurateParams.StagePositionStrX), out position);
						emurateParams.StagePositionXPos = position;
						return !it.ReturnsError;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_POS,1",
					ResStr = "2",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Sets the X position number and, when the dictionary has a pulse count
						// for (machine, 1, position), updates the X pulse string to match. If
						// there is no entry, the old pulse string stays.
						emurateParams.StagePositionXPos = int.Parse(prms[2]);
						int pulse;
						if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emulatorMachine, 1, emurateParams.StagePositionXPos), out pulse))
						{
							emurateParams.StagePositionStrX = pulse.ToString();
						}
						return true;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						it.ResStr = emurateParams.StagePositionXPos.ToString();
						return true;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_SPEED,1",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "ST_TEHCHINGPOS,1",
					ResStr = "3"
				},
				new CmdResAct
				{
					MatchStr = "ST_MOVE,2",
					ResStr = "490000",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Y-only absolute move in pulses through axis 2. It mirrors ST_MOVE,1.
						emurateParams.StagePositionStrY = prms[2];
						UpdatePulse2Position(emulatorMachine, 2, int.Parse(emurateParams.StagePositionStrY), out position);
						emurateParams.StagePositionYPos = position;
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						it.ResStr = emurateParams.StagePositionStrY;
						return true;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_MOVE+,2",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Y-only relative move, for example 490000 plus -2000 becomes "488000".
						int pulseY = int.Parse(emurateParams.StagePositionStrY) + int.Parse(prms[2]);
						emurateParams.StagePositionStrY = pulseY.ToString();
						UpdatePulse2Position(emulatorMachine, 2, int.Parse(emurateParams.StagePositionStrY), out position);
						emurateParams.StagePositionYPos = position;
						return !it.ReturnsError;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_POS,2",
					ResStr = "3",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// Sets the Y position number and syncs the Y pulse string only when
						// (machine, 2, position) is in the dictionary.
						emurateParams.StagePositionYPos = int.Parse(prms[2]);
						int pulse;
						if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emulatorMachine, 2, emurateParams.StagePositionYPos), out pulse))
						{
							emurateParams.StagePositionStrY = pulse.ToString();
						}
						return true;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						it.ResStr = emurateParams.StagePositionYPos.ToString();
						return true;
					}
				},
				new CmdResAct
				{
					MatchStr = "ST_SPEED,2",
					ResStr = "4"
				},
				new CmdResAct
				{
					MatchStr = "ST_TEHCHINGPOS,2",
					ResStr = "1"
				},
				new CmdResAct
				{
					MatchStr = "ST_SPEED,0",
					ResStr = "3,3"
				},
				new CmdResAct
				{
					MatchStr = "SYS_MOTORPOSPULSE,1",
					ResStr = "630000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_MOTORPOSPULSE,2",
					ResStr = "490000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_MOTORPOSPULSE,3",
					ResStr = "200000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_OBJOBSPULSE,1",
					ResStr = "195000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_OBJOBSPULSE,2",
					ResStr = "195000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_OBJOBSPULSE,3",
					ResStr = "195000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_OBJOBSPULSE,4",
					ResStr = "195000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_OBJOBSPULSE,5",
					ResStr = "195000"
				},
				new CmdResAct
				{
					MatchStr = "SYS_OBJOBSPULSE,6",
					ResStr = "195000"
				}
			};
			// Adds one entry per ObjType member, indexed by its integer value. The reply ignores
			// the objective and depends only on prms[2]: "3" gives "195000", and any other value
			// gives "0".
			foreach (object value in Enum.GetValues(typeof(ObjType)))
			{
				list.Add(new CmdResAct
				{
					MatchStr = $"LC_OBJOFFSET,{(int)value}",
					ActQuery = delegate(string[] arg, ICmdResAct command)
					{
						command.ResStr = ((arg[2] == "3") ? "195000" : "0");
						return true;
					}
				});
			}
			list.Add(new CmdResAct
			{
				MatchStr = "BC_SH,1",
				ResStr = "1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_POWER,1",
				ResStr = "1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_SH,2",
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_POWER,2",
				ResStr = "2"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_SH,3",
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_POWER,3",
				ResStr = "2"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_SH,4",
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_POWER,4",
				ResStr = "2"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CSU_MS,1",
				ResStr = "1800"
			});
			// Adds the per-channel laser intensity and threshold commands for channels 1 to 4 to
			// the same list.
			AddLaserStateCommands(emurateParams, list);
			list.Add(new CmdResAct
			{
				MatchStr = "LC_POS,1",
				ResStr = "2",
				ErrCode = "",
				ActWrite = delegate(string[] prms, ICmdResAct it)
				{
					// Stores the revolver position from prms[2]. Queries echo it back and always
					// succeed.
					emurateParams.MSRevolverPos = int.Parse(prms[2]);
					return !it.ReturnsError;
				},
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					it.ResStr = emurateParams.MSRevolverPos.ToString();
					return true;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "LC_MOVE,1",
				ResStr = "6"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "LC_SPEED,1",
				ResStr = "1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "LC_SENSOR,1",
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "LC_COFF,1",
				ResStr = "1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "AF_REV,1",
				ResStr = "2"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "AF_SH,1",
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "AF_GETRESULT,1",
				ResStr = "210000",
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					// TryParse leaves obj at 0 when prms[2] is not a number, so a bad argument
					// still gets a reply for objective 0. The peak position is also recorded
					// through AddAFPos.
					int.TryParse(prms[2], out var obj);
					int peakPosition = emurateParams.GetAFPeakPosition(obj);
					emurateParams.AddAFPos(obj, peakPosition);
					it.ResStr = peakPosition.ToString();
					return !it.ReturnsError;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "AF_GETRESULTI,1",
				ResStr = "210000",
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					int.TryParse(prms[2], out var obj);
					// Same as AF_GETRESULT but for peak intensity, recorded through AddAFInt.
					int peakIntensity = emurateParams.GetAFPeakIntensity(obj);
					emurateParams.AddAFInt(obj, peakIntensity);
					it.ResStr = peakIntensity.ToString();
					return !it.ReturnsError;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "AF_GETPEAK,1",
				ResStr = "210000,10000",
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					int.TryParse(prms[2], out var obj);
					int peakPosition = emurateParams.GetAFPeakPosition(obj);
					int peakIntensity = emurateParams.GetAFPeakIntensity(obj);
					// Reads position and intensity for the same objective and records both at
					// once. The reply has the form "position,intensity".
					emurateParams.AddAFPeak(obj, peakPosition, peakIntensity);
					it.ResStr = peakPosition + "," + peakIntensity;
					return !it.ReturnsError;
				}
			});
			// Adds AT_TYPE,1 and AT_TYPE,2 to the same list.
			AddATCommands(emurateParams, list);
			list.Add(new CmdResAct
			{
				MatchStr = "BC_LASERTYPE,1",
				ResStr = "1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_LASERTYPE,2",
				ResStr = "2"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_LASERTYPE,3",
				ResStr = "3"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_LASERTYPE,4",
				ResStr = "4"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_CHECK,1",
				ResStr = "ALARM:0,STABLE:1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_CHECK,2",
				ResStr = "ALARM:0,STABLE:1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_CHECK,3",
				ResStr = "ALARM:0,STABLE:1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "BC_CHECK,4",
				ResStr = "ALARM:0,STABLE:1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_INTERLOCK,1",
				ResStr = "0",
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					// Replies with the live interlock flag as "1" or "0" rather than the fixed
					// ResStr.
					it.ResStr = (emurateParams.IsInterlocked ? "1" : "0");
					return true;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_DOOROPEN,1",
				ActWrite = delegate
				{
					// Blocks the calling thread for three seconds, then toggles the flag. Each
					// write flips the door state, so two writes return it to where it started.
					System.Threading.Thread.Sleep(3000);
					emurateParams.IsDoorOpened = !emurateParams.IsDoorOpened;
					return true;
				},
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_DOOROPEN,2",
				ActWrite = delegate
				{
					System.Threading.Thread.Sleep(3000);
					// Toggles the tip rack door flag kept in SS2kEmuParams, with the same
					// three-second block.
					emurateParams.SS2kEmuParams.IsTipRackDoorOpened = !emurateParams.SS2kEmuParams.IsTipRackDoorOpened;
					return true;
				},
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_DOOROPEN,3",
				ActWrite = delegate
				{
					System.Threading.Thread.Sleep(3000);
					// Toggles the sample rack door flag kept in SS2kEmuParams, with the same
					// three-second block.
					emurateParams.SS2kEmuParams.IsSampleRackDoorOpened = !emurateParams.SS2kEmuParams.IsSampleRackDoorOpened;
					return true;
				},
				ResStr = "0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_DOORHIST,1",
				ActWrite = delegate(string[] prms, ICmdResAct it)
				{
					// prms[1] is the door index from the match string and prms[2] is the value
					// written. The three SYS_DOORHIST entries share this same body.
					emurateParams.SS2kEmuParams.UpdateDoorHist(prms[1], prms[2]);
					return true;
				},
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					it.ResStr = emurateParams.SS2kEmuParams.GetDoorHist(prms[1]);
					return !it.ReturnsError;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_DOORHIST,2",
				ActWrite = delegate(string[] prms, ICmdResAct it)
				{
					emurateParams.SS2kEmuParams.UpdateDoorHist(prms[1], prms[2]);
					return true;
				},
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					it.ResStr = emurateParams.SS2kEmuParams.GetDoorHist(prms[1]);
					return !it.ReturnsError;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_DOORHIST,3",
				ActWrite = delegate(string[] prms, ICmdResAct it)
				{
					emurateParams.SS2kEmuParams.UpdateDoorHist(prms[1], prms[2]);
					return true;
				},
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					it.ResStr = emurateParams.SS2kEmuParams.GetDoorHist(prms[1]);
					return !it.ReturnsError;
				}
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CD_POS,1",
				ResStr = "1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_SISN,1",
				ResStr = "ABCDEFG"
			});
            list.Add(new CmdResAct
            {
                MatchStr = "AF_GETBUFLEN,1",
                ResStr = "2000"
            });
            list.Add(new CmdResAct
            {
                MatchStr = "AF_GETBUFSTART,1",
                ResStr = "240000"
            });
            list.Add(new CmdResAct
            {
                MatchStr = "AF_GETBUF,1",
                ActQuery = delegate(string[] prms, ICmdResAct it)
                {
                    // An unparsable index becomes 0. The reply cycles from 0 to 999, so index 2345
                    // gives "345". A negative index gives a negative reply, because C# % keeps the
                    // sign of the dividend.
                    int.TryParse(prms[2], out var index);
                    string resStr = (index % 1000).ToString();
                    it.ResStr = resStr;
                    return !it.ReturnsError;
                }
            });
            list.Add(new CmdResAct
			{
				MatchStr = "UB_CURRTEMP,1",
				ResStr = "26.0,0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "ST_SENSOR,1",
				ResStr = "OR:0,S:1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "ST_SENSOR,2",
				ResStr = "OR:0,S:1"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "AT_SENSOR,1",
				ResStr = "OR:0"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_CO2,1",
				ResStr = "5.05"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_O2,1",
				ResStr = "5.64"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_RH,1",
				ResStr = "35.39"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_TEMP,1",
				ResStr = "24.02"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_TP,1",
				ResStr = "23.42"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_TP,2",
				ResStr = "22.91"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_TP,3",
				ResStr = "23.48"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_TP,4",
				ResStr = "23.30"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "CB_TP,5",
				ResStr = "23.48"
			});
			list.Add(new CmdResAct
			{
				MatchStr = "SYS_INT,1",
				ResStr = "0"
			});
			// The machine-specific group is chosen from the machine string captured above: "CQ1"
			// gets the temperature controller entries, "CQ" gets EditCQVCommands, and every other
			// value gets the SS2K groups.
			if (emulatorMachine == "CQ1")
			{
				list.Add(new CmdResAct
				{
					MatchStr = "TC_CURRTEMP,1",
					ResStr = "27.0,0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_CURRTEMP,2",
					ResStr = "25.0,0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,1",
					ResStr = "45.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,2",
					ResStr = "46.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,3",
					ResStr = "47.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,4",
					ResStr = "48.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,5",
					ResStr = "49.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,6",
					ResStr = "50.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,7",
					ResStr = "51.0"
				});
				list.Add(new CmdResAct
				{
					MatchStr = "TC_ALMTEMP,8",
					ResStr = "52.0"
				});
				// Adds the remaining temperature controller commands after the fixed TC_CURRTEMP
				// and TC_ALMTEMP entries.
				AddTCCommands(emurateParams, list);
			}
			else if (emulatorMachine == "CQ")
			{
				// EditCQVCommands receives the list already holding all the common entries.
				EditCQVCommands(emurateParams, list);
			}
			else
			{
				// Both SS2K groups are added for any machine string other than "CQ1" and "CQ",
				// including "SS2000".
				AddSS2KTCCommands(emurateParams, list);
				AddSS2KCommands(emurateParams, list);
			}
			// List.Sort uses CmdResAct's default comparison, which must exist or Sort throws
			// InvalidOperationException. The sorted list is the one passed to RegisterCommands.
			list.Sort();
			emurateParams.RegisterCommands(list);
			// Defaults are filled only when null, so values already set on the params object are
			// kept.
			if (emurateParams.AttachmentTypes == null)
			{
				emurateParams.AttachmentTypes = ICMEmurateParams.GenDefAttachmentTypes();
			}
			if (emurateParams.AdditionalAttachmentTypes == null)
			{
				emurateParams.AdditionalAttachmentTypes = ICMEmurateParams.GenDefAdditionalAttachmentTypes();
			}
			// LaserState may be filled here after registration because getLaserState reads
			// emurateParams.LaserState each time a laser command runs, not when the delegate is
			// built.
			if (emurateParams.LaserState == null)
			{
				emurateParams.LaserState = ICMEmurateParams.GenDefLaserStates();
			}
		}

		/// <summary>
		/// Sets both position numbers unconditionally. A pulse string is rewritten only when
		/// xyzPosition2PulseDic holds an entry for (MachineName, axis, position); otherwise it
		/// keeps its previous value. Axis 1 is X and axis 2 is Y.
		/// </summary>
		public static void UpdateXYStagePostion(ICMEmurateParamsViewModel emurateParams, int xPos, int yPos)
		{
			emurateParams.StagePositionXPos = xPos;
			emurateParams.StagePositionYPos = yPos;
			int pulse;
			if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emurateParams.MachineName, 1, emurateParams.StagePositionXPos), out pulse))
			{
				emurateParams.StagePositionStrX = pulse.ToString();
			}
			if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emurateParams.MachineName, 2, emurateParams.StagePositionYPos), out pulse))
			{
				emurateParams.StagePositionStrY = pulse.ToString();
			}
		}

		/// <summary>
		/// Adds the two attachment-type queries. Neither has a write action or a fixed ResStr, so
		/// the reply always comes from the delegate.
		/// </summary>
		private static void AddATCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
		{

			cmdResActList.Add(new CmdResAct
			{
				MatchStr = "AT_TYPE,1",
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					string reply = string.Empty;
					bool result;
					// When the entry is flagged to fail, the reply is "32101" and the delegate
					// returns false. This check comes before the unloaded check.
					if (it.ReturnsError)
					{
						reply = "32101";
						result = false;
					}
					else if (emurateParams.IsAttachmentUnloaded)
					{
						// An unloaded main attachment reports "1" instead of AttachmentTypeNum.
						reply = "1";
						result = true;
					}
					else
					{
						reply = emurateParams.AttachmentTypeNum.ToString();
						result = true;
					}
					it.ResStr = reply;
					return result;
				}
			});
			cmdResActList.Add(new CmdResAct
			{
				MatchStr = "AT_TYPE,2",
				ActQuery = delegate(string[] prms, ICmdResAct it)
				{
					string reply = string.Empty;
					bool result;
					if (it.ReturnsError)
					{
						reply = "32101";
						result = false;
					}
					else if (emurateParams.IsAdditionalAttachmentUnloaded)
					{
						// An unloaded additional attachment reports "000000" instead of
						// AdditionalAttachmentTypeNum.
						reply = "000000";
						result = true;
					}
					else
					{
						reply = emurateParams.AdditionalAttachmentTypeNum.ToString();
						result = true;
					}
					it.ResStr = reply;
					return result;
				}
			});
		}

		/// <summary>
		/// Adds intensity, high-threshold and low-threshold commands for each of the four channels,
		/// plus the group from AddLSCommands for each channel.
		/// </summary>
		private static void AddLaserStateCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
		{
			int chnNum = 4;
			// Finds the LaserState whose ChannelNumber equals the channel string. Convert.ToInt32
			// throws on a non-numeric string, and Single throws InvalidOperationException when no
			// state or more than one state matches.
			Func<string, LaserState> getLaserState = (string channelNumber) => emurateParams.LaserState.Where((LaserState s) => s.ChannelNumber == Convert.ToInt32(channelNumber)).Single();
			for (int i = 1; i <= chnNum; i++)
			{
				cmdResActList.Add(new CmdResAct
				{
					MatchStr = "BC_INTENSITY," + i.ToString(),
					ResStr = "0",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						// The channel comes from prms[1] rather than i. A for-loop variable is one
						// shared variable, so delegates reading i would all see its final value of
						// 5.
						LaserState laserState = getLaserState(prms[1]);
						// Both parsing and formatting use InvariantCulture, so "12.5" is read and
						// written the same way in any locale.
						laserState.Intensity_percent = float.Parse(prms[2], System.Globalization.CultureInfo.InvariantCulture);
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						LaserState laserState = getLaserState(prms[1]);
						it.ResStr = laserState.Intensity_percent.ToString(System.Globalization.CultureInfo.InvariantCulture);
						return true;
					}
				});
				cmdResActList.Add(new CmdResAct
				{
					MatchStr = "BC_LASERTHRESHH," + i.ToString(),
					ResStr = "0",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						LaserState laserState = getLaserState(prms[1]);
						// int.Parse throws FormatException on a non-integer threshold, so nothing
						// is stored in that case.
						laserState.ThreshHi = int.Parse(prms[2]);
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						LaserState laserState = getLaserState(prms[1]);
						it.ResStr = laserState.ThreshHi.ToString();
						return true;
					}
				});
				cmdResActList.Add(new CmdResAct
				{
					MatchStr = "BC_LASERTHRESHL," + i.ToString(),
					ResStr = "0",
					ActWrite = delegate(string[] prms, ICmdResAct it)
					{
						LaserState laserState = getLaserState(prms[1]);
						// The low threshold follows the same pattern: prms[2] parsed as an integer
						// and stored on the channel's LaserState.
						laserState.ThreshLo = int.Parse(prms[2]);
						return !it.ReturnsError;
					},
					ActQuery = delegate(string[] prms, ICmdResAct it)
					{
						LaserState laserState = getLaserState(prms[1]);
						it.ResStr = laserState.ThreshLo.ToString();
						return true;
					}
				});
				// Adds the AddLSCommands group for channel i within the same loop.
				AddLSCommands(emurateParams, cmdResActList, i);
			}
		}
	}
}
