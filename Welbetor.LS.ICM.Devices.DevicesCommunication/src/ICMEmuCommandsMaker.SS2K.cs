/*
 * Builds the SS2K emulator's command table as lists of CmdResAct entries, each pairing a match
 * string with a handler that takes the split command parameters and the entry itself. Setter
 * handlers parse a parameter into the shared ICMEmurateParamsViewModel. Getter handlers write a
 * stored value into the entry's ResStr as the reply. Entries share state only through that view
 * model and a few captured helper entries. GetEmuCommands joins the device groups into one list
 * and appends a catch-all entry that raises the interlock flag before falling back to an optional
 * base query. The group methods are lazy iterators, so each enumeration builds new entries.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceInterface.SystemUtility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public partial class ICMEmuCommandsMaker
    {
        #region Ss2k

        /// <summary>
        /// Cover door entries for one channel. Each entry is handed the cached list and the
        /// constructed object is otherwise discarded, so the returned list holds exactly what the
        /// CmdResAct constructor records there. Several entries share a match string ("I" twice,
        /// "EP" three times, "ER" and "EI" twice), differing only in whether they set, read or add,
        /// and CmdResAct matching decides among them. Values come from prms[2] through int.Parse,
        /// which throws on non-numeric text.
        /// </summary>
        public static List<CmdResAct> GetCoverDoorEmuCommands(ICMEmurateParamsViewModel emurateParams, CoverDoorCh ch)
        {
            List<CmdResAct> cached = new List<CmdResAct>();
            new CmdResAct(cached, "I", (prms, self) =>
            {
                emurateParams.SS2kEmuParams.CoverDoor[ch].Position = int.Parse(prms[2]);
                return true;
            });
            new CmdResAct(cached, "I", (prms, self) =>
            {
                self.ResStr = emurateParams.SS2kEmuParams.CoverDoor[ch].Position.ToString();
                return true;
            });
            new CmdResAct(cached, "EP", (prms, self) =>
            {
                emurateParams.SS2kEmuParams.CoverDoor[ch].Pulse = int.Parse(prms[2]);
                return true;
            });
            new CmdResAct(cached, "EP", (prms, self) =>
            {
                self.ResStr = emurateParams.SS2kEmuParams.CoverDoor[ch].Pulse.ToString();
                return true;
            });
            // Relative move: the pulse count grows by prms[2] (300 plus 50 gives 350). Position
            // becomes -1, a value that the "EN" reply below does not cover.
            new CmdResAct(cached, "EP", (prms, self) =>
            {
                emurateParams.SS2kEmuParams.CoverDoor[ch].Pulse += int.Parse(prms[2]);
                emurateParams.SS2kEmuParams.CoverDoor[ch].Position = -1;
                return true;
            });
            new CmdResAct(cached, "ER", (prms, self) =>
            {
                emurateParams.SS2kEmuParams.CoverDoor[ch].Speed = int.Parse(prms[2]);
                return true;
            });
            new CmdResAct(cached, "ER", (prms, self) =>
            {
                self.ResStr = emurateParams.SS2kEmuParams.CoverDoor[ch].Speed.ToString();
                return true;
            });
            new CmdResAct(cached, "EI", (prms, self) =>
            {
                emurateParams.SS2kEmuParams.CoverDoor[ch].Coff = int.Parse(prms[2]);
                return true;
            });
            new CmdResAct(cached, "EI", (prms, self) =>
            {
                self.ResStr = emurateParams.SS2kEmuParams.CoverDoor[ch].Coff.ToString();
                return true;
            });
            // Positions 0 and 1 both answer "OR:1,S:0", and position 2 answers "OR:0,S:1". Any
            // other position, such as the -1 left by a relative move, leaves ResStr as it was.
            new CmdResAct(cached, "EN", (prms, self) =>
            {
                int pos = emurateParams.SS2kEmuParams.CoverDoor[ch].Position;
                if (pos == 0 || pos == 1)
                {
                    self.ResStr = "OR:1,S:0";
                }
                else if (pos == 2)
                {
                    self.ResStr = "OR:0,S:1";
                }
                return true;
            });
            // Stores prms[2] as the door version text without parsing.
            new CmdResAct(cached, "D03", (prms, self) =>
            {
                emurateParams.SS2kEmuParams.CoverDoor[ch].Version = prms[2];
                return true;
            });
            return cached;
        }

        /// <summary>
        /// Slider channels are offset by 10 from the cover door channel whose position they read,
        /// so a channel whose value is 12 reads CoverDoor[(CoverDoorCh)2]. Positions 0 and 1 answer
        /// "0", and anything else, including -1, answers "1".
        /// </summary>
        public static List<CmdResAct> GetSlider1CoverDoorEmuCommands(ICMEmurateParamsViewModel emurateParams, CoverDoorCh ch)
        {
            List<CmdResAct>  cached = new List<CmdResAct>();
            new CmdResAct(cached, "EN", (prms, self) =>
            {
                int pos = emurateParams.SS2kEmuParams.CoverDoor[(CoverDoorCh)((int)ch - 10)].Position;
                self.ResStr = pos == 0 || pos == 1 ? "0" : "1";
                return true;
            });
            return cached;

        }

        /// <summary>
        /// Adds a set and a get entry for one valve; the lambdas capture ch, so both entries write
        /// and read SolenoidValve[ch] of the shared view model.
        /// </summary>
        public static List<CmdResAct> GetSolenoidValveEmuCommands(ICMEmurateParamsViewModel emurateParams, SolenoidValveCh ch)
        {
            List<CmdResAct> cached = new List<CmdResAct>();
            SS2KSolenoidValveStateEmu(cached, emurateParams, x => emurateParams.SS2kEmuParams.SolenoidValve[ch] = x
                                , () => emurateParams.SS2kEmuParams.SolenoidValve[ch]);
            return cached;
        }

        /// <summary>
        /// Same as the three-argument overload with no base query, so the trailing catch-all entry
        /// always reports false.
        /// </summary>
        public static List<CmdResAct> GetEmuCommands(SS2K _, ICMEmurateParamsViewModel emurateParams)
        {
            return GetEmuCommands(_, emurateParams, null);
        }
        /// <summary>
        /// ToList enumerates each lazy group exactly once, so helper entries captured inside a
        /// group (such as the "D30" entry updated by "D51") are the same objects that end up in the
        /// list.
        /// </summary>
        public static List<CmdResAct> GetEmuCommands(SS2K _, ICMEmurateParamsViewModel emurateParams, Func<string[], ICmdResAct, bool> baseQuery)
        {
            var commands = GetEmuSyringeCommands(emurateParams).Concat(GetEmuLaserSensorCommands(emurateParams))
                .Concat(GetEmuWaterSupplierCommands(emurateParams)).Concat(GetEmuObjectiveLenses(emurateParams))
                .Concat(GetStageCommands(emurateParams))
                .Concat(GetIndicatorCommands(emurateParams))
                .Concat(GetInterlockedCommands(emurateParams))
                .ToList();
            // Interlock sensors match as their integer value in text, and legacy sensors get a "0"
            // appended: a legacy sensor with value 12 becomes "120". The sequence is lazy and is
            // re-evaluated on each Contains call below.
            var interlockSensorsMatchStr = SystemUtilityConst.InterlockSensors
                .Select(x => $"{(int)x}")
                .Concat(SystemUtilityConst.InterlockLegacySensors
                            .Select(x => $"{(int)x}0"));
            // Snapshot taken before the catch-all is added, so the catch-all never inspects
            // itself.
            var interlockSensorCommands = commands.Where(x => interlockSensorsMatchStr.Contains(x.MatchStr)).ToList();
            // Appended last with no match strings and false as the third argument. The handler
            // sets IsInterlocked to true as soon as any interlock sensor entry currently replies
            // "1", and nothing here sets it back to false. Its result is baseQuery's, or false
            // when baseQuery is null.
            commands.Add(new CmdResAct(Enumerable.Empty<string>(), (prms, self) =>
            {
                if (interlockSensorCommands.Any(x => x.ResStr == "1"))
                {
                    emurateParams.IsInterlocked = true;
                }
                return baseQuery?.Invoke(prms, self) ?? false;
            }, false));
            return commands;
        }

        /// <summary>
        /// Syringe, tip and pressure regulator entries. The q list exists only while this iterator
        /// runs and is passed to each entry but never returned. Syringe commands take their value
        /// from prms[3], and the others mostly from prms[2].
        /// </summary>
        static IEnumerable<CmdResAct> GetEmuSyringeCommands(ICMEmurateParamsViewModel emurateParams)
        {
            var q = new List<CmdResAct>();
            {
                yield return new CmdResAct(q, "SSP",(prms, self) =>
                    {
                    self.ResStr = $"{emurateParams.SS2kEmuParams.SyringePulse}";
                    return true;
                    });
            }
            {
                // Adds the requested pulses to SyringePulse and marks the position unknown with
                // -1, so "S6O" reports "OR:0" until something sets SyringePos back to 0.
                yield return new CmdResAct(q, "SSG", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SyringePulse += int.Parse(prms[3]);
                    emurateParams.SS2kEmuParams.SyringePos = -1;
                    return true;
                });
            }
            {
                // Speed and coefficient are written by "SSS" and "SSC" and read back by "SSE" and
                // "SSW".
                yield return new CmdResAct(q, "SSS", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SyringeSpeed = int.Parse(prms[3]);
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "SSE", (prms, self) =>
                  {
                      self.ResStr = $"{emurateParams.SS2kEmuParams.SyringeSpeed}";
                      return true;
                  });
            }
            {
                yield return new CmdResAct(q, "SSC", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SyringeCoff = int.Parse(prms[3]);
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "SSW", (prms, self) =>
                {
                    self.ResStr = $"{emurateParams.SS2kEmuParams.SyringeCoff}";
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "S6O", (prms, self) =>
                {
                    self.ResStr = emurateParams.SS2kEmuParams.SyringePos == 0 ? "OR:1" : "OR:0";
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "D03", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SyringeVer = prms[3];
                    return true;
                });
            }
            {
                // Three entries share "050": a tip state read, a tip release when prms[2] is "1",
                // and a regulator pressure read. Any other prms[2] leaves the tip state as it is.
                yield return new CmdResAct(q, "050", (prms, self) =>
                {
                    self.ResStr = emurateParams.SS2kEmuParams.IsTipSet ? "1" : "0";
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "050", (prms, self) =>
                {
                    if (prms[2] == "1") { emurateParams.SS2kEmuParams.IsTipSet = false; }
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "060", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.IsTipSet = true;
                    return true;
                });
            }
            {
                // Removing the tip also switches the regulator off, so a following "037" read
                // falls back to "20.0" and the last "050" read to "0.0".
                yield return new CmdResAct(q, "070", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.IsTipSet = false;
                    emurateParams.SS2kEmuParams.UseRegulator = false;
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "037", (prms, self) =>
                {
                    // The value is scaled by 100/4095, so 4095 gives 100 and 2048 gives about
                    // 50.01. A failed parse leaves val at 0, so TipPressure becomes 0.
                    float.TryParse(prms[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float val);
                    emurateParams.SS2kEmuParams.TipPressure = 100 * val / 4095;
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "038", (prms, self) =>
                {
                    // Only the exact text "1" turns the regulator on; anything else turns it off.
                    emurateParams.SS2kEmuParams.UseRegulator = prms[2] == "1" ? true : false;
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "038", (prms, self) =>
                {
                    self.ResStr = emurateParams.SS2kEmuParams.UseRegulator ? "1" : "0";
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "037", (prms, self) =>
                {
                    var ss2KEmu = emurateParams.SS2kEmuParams;
                    // With the regulator on, the stored pressure is formatted with two decimals in
                    // invariant culture (50.0123 gives "50.01"). With it off, the reply is the
                    // fixed "20.0".
                    self.ResStr = ss2KEmu.UseRegulator ? ss2KEmu.TipPressure.ToString("F2", CultureInfo.InvariantCulture) : "20.0";
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "050", (prms, self) =>
                {
                    var ss2KEmu = emurateParams.SS2kEmuParams;

                    self.ResStr = ss2KEmu.UseRegulator ? "150.0" : "0.0";
                    return true;
                });
            }
            {
                // Reads by register number in prms[2]. "131" returns the stored laser direction,
                // the other listed numbers return fixed strings, and any unknown number returns
                // "0".
                yield return new CmdResAct(q, "D00", (prms, self) =>
                {
                    switch (prms[2])
                    {
                        case "037":
                            self.ResStr = $"2.50";
                            break;
                        case "038":
                            self.ResStr = $"2.50";
                            break;
                        case "050":
                            self.ResStr = $"0";
                            break;
                        case "131":
                            self.ResStr = $"{emurateParams.SS2kEmuParams.LaserSensorDirection}";
                            break;
                        default:
                            self.ResStr = $"0";
                            break;
                    }
                    return true;
                });
            }
            {
                // Stores prms[3] as laser power for "100" or as direction for "131"; other
                // register numbers are accepted and ignored. "D11" below does the same, and "D10"
                // reads both back, reporting power for "050" as well as "100".
                yield return new CmdResAct(q, "D01", (prms, self) =>
                 {
                    switch (prms[2])
                    {
                        case "100":
                            emurateParams.SS2kEmuParams.LaserSensorPower = prms[3];
                            break;
                        case "131":
                            emurateParams.SS2kEmuParams.LaserSensorDirection = prms[3];
                            break;
                        default:
                            break;
                    }
                    return true;
                 });

            }
            {
                yield return new CmdResAct(q, "D10", (prms, self) =>
                {
                    switch (prms[2])
                    {
                        case "037":
                            self.ResStr = "0.00";
                            break;
                        case "038":
                            self.ResStr = "0.00";
                            break;
                        case "050":
                            self.ResStr = $"{emurateParams.SS2kEmuParams.LaserSensorPower}";
                            break;
                        case "100":
                            self.ResStr = $"{emurateParams.SS2kEmuParams.LaserSensorPower}";
                            break;
                        case "131":
                            self.ResStr = $"{emurateParams.SS2kEmuParams.LaserSensorDirection}";
                            break;
                        case "193":
                            self.ResStr = $"4022";
                            break;
                        default:
                            self.ResStr = $"0";
                            break;
                    }
                    return true;
                });
            }
            {
                yield return new CmdResAct(q, "D11", (prms, self) =>
                {
                    switch (prms[2])
                    {
                        case "100":
                            emurateParams.SS2kEmuParams.LaserSensorPower = prms[3];
                            break;
                        case "131":
                            emurateParams.SS2kEmuParams.LaserSensorDirection = prms[3];
                            break;
                        default:
                            break;
                    }
                    return true;
                });
            }
        }

        /// <summary>
        /// Laser sensor and water supplier entries. Four helper entries are built on q with
        /// handlers that do nothing. Only sensor_airbubble1 is yielded; the others serve as ResStr
        /// holders read by "D51" and "D64". The yielded "D54" and "D55" entries are separate
        /// objects from gmFixedNumB and gmFixedNumA.
        /// </summary>
        static IEnumerable<CmdResAct> GetEmuLaserSensorCommands(ICMEmurateParamsViewModel emuratePrms)
        {
            var q = new List<CmdResAct>();
            var sensor_airbubble1 = new CmdResAct(q, "D30", (prms, self) => { return true; });
            var pump_out_route = new CmdResAct(q, "D13", (prms, self) => { return true; });
            var gmFixedNumA = new CmdResAct(q, "D55", (prms, self) => { return true; });
            var gmFixedNumB = new CmdResAct(q, "D54", (prms, self) => { return true; });
            // Fixed replies: "D20" always answers "true" and "D21" always answers "false".
            yield return new CmdResAct(q, "D20", (prms, self) =>
              {
                  self.ResStr = $"true";
                  return true;
              });
            yield return new CmdResAct(q, "D21", (prms, self) =>
              {
                  self.ResStr = $"false";
                  return true;
              });
            
            yield return sensor_airbubble1;

            yield return new CmdResAct(q, "D50", (prms, self) =>
            {
                self.ResStr = emuratePrms.SS2kEmuParams.WaterSupplier.WsPumpOn ? "1" : "0";
                return true;
            });
            // Turning the pump on copies the pump_out_route helper's reply into the yielded "D30"
            // entry, so later "D30" commands answer with it. Turning the pump off leaves "D30"
            // unchanged.
            yield return new CmdResAct(q, "D51", (prms, self) =>
            {
                emuratePrms.SS2kEmuParams.WaterSupplier.WsPumpOn = prms[2] == "1" ? true : false;
                if (emuratePrms.SS2kEmuParams.WaterSupplier.WsPumpOn)
                {
                    sensor_airbubble1.ResStr = pump_out_route.ResStr;
                }
                return true;
            });
            yield return new CmdResAct(q, "D52", (prms, self) =>
            {
                self.ResStr = emuratePrms.SS2kEmuParams.WaterSupplier.WsAutoCtrl ? "1" : "0";
                return true;
            });
            yield return new CmdResAct(q, "D53", (prms, self) =>
            {
                emuratePrms.SS2kEmuParams.WaterSupplier.WsAutoCtrl = prms[2] == "1" ? true : false;
                return true;
            });
            yield return new CmdResAct(q, "D54", (prms, self) =>
            {
                self.ResStr = $"{emuratePrms.SS2kEmuParams.WaterSupplier.Interval}";
                return true;
            });
            yield return new CmdResAct(q, "D55", (prms, self) =>
            {
                emuratePrms.SS2kEmuParams.WaterSupplier.Interval = int.Parse(prms[2]);
                return true;
            });
            yield return new CmdResAct(q, "D57", (prms, self) =>
            {
                self.ResStr = $"{emuratePrms.SS2kEmuParams.WaterSupplier.IncTime}";
                return true;
            });
            yield return new CmdResAct(q, "D56", (prms, self) =>
            {
                emuratePrms.SS2kEmuParams.WaterSupplier.IncTime = int.Parse(prms[2]);
                return true;
            });
            yield return new CmdResAct(q, "D63", (prms, self) =>
            {
                self.ResStr = $"{emuratePrms.SS2kEmuParams.WaterSupplier.SampleTime}";
                return true;
            });
            yield return new CmdResAct(q, "D62", (prms, self) =>
            {
                emuratePrms.SS2kEmuParams.WaterSupplier.SampleTime = int.Parse(prms[2]);
                return true;
            });
            // The measured value is the second-to-last parameter. It is converted with factors A
            // and B read from the helper entries, which default to 1 and 0 when their ResStr does
            // not parse. A reading of 0 maps straight to 0.
            yield return new CmdResAct(q, "D64", (prms, self) =>
            {
                string strVal = prms.ElementAt(prms.Length - 2);
                if (decimal.TryParse(strVal, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal mv_result))
                {
                    var num_a = decimal.TryParse(gmFixedNumA.ResStr, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal na) ? na : 1;
                    var num_b = decimal.TryParse(gmFixedNumB.ResStr, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal nb) ? nb : 0;
                    var target = mv_result == 0 ? 0 : (mv_result - num_b) / num_a;
                    // The first reply is offset by 2 from the target, and a background task
                    // replaces it with the exact target after 10 seconds. Reading 100 with A=1 and
                    // B=0 replies "102" then "100"; reading 7 replies "5" then "7". Non-numeric
                    // input is echoed unchanged.
                    self.ResStr = (target + (target % 2 == 0 ? 2 : -2)).ToString(CultureInfo.InvariantCulture);
                    Task _ = Task.Run(async () =>
                     {
                         await Task.Delay(10000);
                         self.ResStr = target.ToString(CultureInfo.InvariantCulture);
                     });
                }
                else
                {
                    self.ResStr = strVal;
                }
                return true;
            });
            // Sets indicator colour and pattern by casting prms[2] and prms[3] to the enums; "D60"
            // does the same.
            yield return new CmdResAct(q, "D66", (prms, self) =>
            {
                 emuratePrms.IndicatorColor = (IndicatorColor)int.Parse(prms[2]);
                 emuratePrms.IndicatorPattern = (IndicatorPattern)int.Parse(prms[3]);
                 return true;
             });
        }

        /// <summary>
        /// Yields nothing; the water supplier state is handled by the "D50" to "D63" entries of the
        /// laser sensor group.
        /// </summary>
        static IEnumerable<CmdResAct> GetEmuWaterSupplierCommands(ICMEmurateParamsViewModel emurateParams)
        {
            yield break;
        }

        /// <summary>
        /// Objective lens entries. "D91" follows the same conversion and delayed reply as "D64",
        /// with its factors held by the "D93" and "D92" helper entries.
        /// </summary>
        static IEnumerable<CmdResAct> GetEmuObjectiveLenses(ICMEmurateParamsViewModel emurateParams)
        {
            var q = new List<CmdResAct>();
            // lensNum stays 0, so "D90" always looks up lens 0 and leaves ResStr unchanged when
            // objLensType has no such key.
            int lensNum = 0;
            var gmFixedNumA = new CmdResAct(q, "D93", (prms, self) => { return true; });
            var gmFixedNumB = new CmdResAct(q, "D92", (prms, self) => { return true; });
            yield return new CmdResAct(q, "D90", (prms, self) =>
              {
                  if (emurateParams.CQVEnumParams.SystemUtility.objLensType.TryGetValue(lensNum, out ObjType value))
                  {
                      self.ResStr = $"{Convert.ToInt32(value)}";
                  }
                  return true;
              });
            yield return new CmdResAct(q, "D91", (prms, self) =>
            {
                string strVal = prms.ElementAt(prms.Length - 2);
                if (decimal.TryParse(strVal, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal mv_result))
                {
                    var num_a = decimal.TryParse(gmFixedNumA.ResStr, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal na) ? na : 1;
                    var num_b = decimal.TryParse(gmFixedNumB.ResStr, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal nb) ? nb : 0;
                    var target = mv_result == 0 ? 0 : (mv_result - num_b) / num_a;
                    self.ResStr = (target + (target % 2 == 0 ? 2 : -2)).ToString(CultureInfo.InvariantCulture);
                    Task _ = Task.Run(async () =>
                    {
                        await Task.Delay(10000);
                        self.ResStr = target.ToString(CultureInfo.InvariantCulture);
                    });
                }
                else
                {
                    self.ResStr = strVal;
                }
                return true;
            }
            );
        }

        /// <summary>
        /// Stage valve entries, built without a list. Each block pairs a set command, which turns
        /// the valve on only when prms[2] is exactly "1", with a read command answering "1" or "0".
        /// Valve3 uses "D70"/"D71", Valve2 "D74"/"D75", SV_9 "D78"/"D79" and SV_6 "D7D"/"D7E".
        /// </summary>
        static IEnumerable<CmdResAct> GetStageCommands(ICMEmurateParamsViewModel emurateParams)
        {
            {
                var ch = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SolenoidValveCh.Valve3;
                yield return new CmdResAct("D70", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SolenoidValve[ch] = (prms[2] == "1") ? OnOff.ON : OnOff.OFF;
                    return true;
                });
                yield return new CmdResAct("D71", (prms, self) =>
                {
                    self.ResStr = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SS2KEnumParametersExtentions.ToBool(emurateParams.SS2kEmuParams.SolenoidValve[ch]) ? "1" : "0";
                    return true;
                });
            }
            {
                var ch = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SolenoidValveCh.Valve2;
                yield return new CmdResAct("D74", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SolenoidValve[ch] = (prms[2] == "1") ? OnOff.ON : OnOff.OFF;
                    return true;
                });
                yield return new CmdResAct("D75", (prms, self) =>
                {
                    self.ResStr = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SS2KEnumParametersExtentions.ToBool(emurateParams.SS2kEmuParams.SolenoidValve[ch]) ? "1" : "0";
                    return true;
                });
            }
            {
                var ch = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SolenoidValveCh.SV_9;
                yield return new CmdResAct("D78", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SolenoidValve[ch] = (prms[2] == "1") ? OnOff.ON : OnOff.OFF;
                    return true;
                });
                yield return new CmdResAct("D79", (prms, self) =>
                {
                    self.ResStr = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SS2KEnumParametersExtentions.ToBool(emurateParams.SS2kEmuParams.SolenoidValve[ch]) ? "1" : "0";
                    return true;
                });
            }
            {
                var ch = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SolenoidValveCh.SV_6;
                yield return new CmdResAct("D7D", (prms, self) =>
                {
                    emurateParams.SS2kEmuParams.SolenoidValve[ch] = (prms[2] == "1") ? OnOff.ON : OnOff.OFF;
                    return true;
                });
                yield return new CmdResAct("D7E", (prms, self) =>
                {
                    self.ResStr = Welbetor.LS.ICM.Devices.DeviceInterface.SS2K.SS2KEnumParametersExtentions.ToBool(emurateParams.SS2kEmuParams.SolenoidValve[ch]) ? "1" : "0";
                    return true;
                });
            }
        }

        /// <summary>
        /// Single entry that sets the indicator colour and pattern from prms[2] and prms[3];
        /// int.Parse throws on non-numeric text.
        /// </summary>
        static IEnumerable<CmdResAct> GetIndicatorCommands(ICMEmurateParamsViewModel emurateParams)
        {
            yield return new CmdResAct("D60", (prms, self) =>
            {
                emurateParams.IndicatorColor = (IndicatorColor)int.Parse(prms[2]);
                emurateParams.IndicatorPattern = (IndicatorPattern)int.Parse(prms[3]);
                return true;
            });   
        }

        /// <summary>
        /// Interlock, serial number and system state entries. The same sensor match strings built
        /// in GetEmuCommands are given to the "SIO" entry.
        /// </summary>
        static IEnumerable<CmdResAct> GetInterlockedCommands(ICMEmurateParamsViewModel emurateParams)
        {
            var interlockSensorsMatchStr = SystemUtilityConst.InterlockSensors
                .Select(x => $"{(int)x}")
                .Concat(SystemUtilityConst.InterlockLegacySensors
                            .Select(x => $"{(int)x}0"));
            yield return new CmdResAct(interlockSensorsMatchStr, "SIO",
                (prms, it) =>
                {
                    // Answers "1,0" while IsInterlocked is true and "0,1" otherwise.
                    it.ResStr = emurateParams.IsInterlocked ? $"1,0" : $"0,1";
                    return true;
                });
            // Two SACVER entries: one stores prms[2] as the serial number, and the other replies
            // with it.
            yield return new CmdResAct(SystemUtilityConst.SACVER,
                (prms, it)=>
                {
                    emurateParams.CQVEnumParams.SystemUtility.serialNumber = prms[2];
                    return true;
                });
            yield return new CmdResAct(SystemUtilityConst.SACVER,
                (prms, it)=>
                {
                    it.ResStr = emurateParams.CQVEnumParams.SystemUtility.serialNumber;
                    return true;
                }); 
            // Replies with the system state as its integer value.
            yield return new CmdResAct(SystemUtilityConst.SER, (prms, it) => {
                it.ResStr = $"{(int)emurateParams.CQVEnumParams.SystemUtility.SystemState}";
                return true;
            });
        }

        #endregion SS2K

        #region SS2K Solenoid Valve
        // 各電磁弁の状態確認・変更用
        static CmdResAct SS2KSolenoidValveStateEmu(List<CmdResAct> _, ICMEmurateParamsViewModel emuratePrms, Action<OnOff> setter, Func<OnOff> getter)
        {
            // Builds the set and get entries on the caller's list, then adds a third entry with an
            // empty match string whose handler only returns true. That third entry is also the
            // return value.
            SS2KSolenoidValveStateEmu_Set(_, emuratePrms, setter);
            SS2KSolenoidValveStateEmu_Get(_, emuratePrms, getter);
            return new CmdResAct(_, "", (prms, self) =>
            {
                return true;
            });
        }
        static CmdResAct SS2KSolenoidValveStateEmu_Set(List<CmdResAct> _, ICMEmurateParamsViewModel emuratePrms, Action<OnOff> setter)
        {
            // One match string lists four commands separated by commas, and CmdResAct matching
            // handles them. Any prms[2] other than "1" switches the valve off.
            return new CmdResAct(_, "SDA,SDB,SDD,SDF", (prms, self) =>
            {
                var onOff = (prms[2] == "1") ? OnOff.ON : OnOff.OFF;
                setter(onOff);
                return true;
            });
        }
        static CmdResAct SS2KSolenoidValveStateEmu_Get(List<CmdResAct> _, ICMEmurateParamsViewModel emuratePrms, Func<OnOff> getter)
        {
            return new CmdResAct(_, "SDC,SDE,SDG,SDH", (prms, self) =>
            {
                // Reads through the getter, so the reply reflects the channel captured by the
                // caller.
                self.ResStr = (getter().ToBool()) ? "1" : "0";
                return true;
            });
        }
        #endregion SS2K Solenoid Valve
    }
}
