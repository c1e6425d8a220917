/*
 * Builds the emulator's table of command and response entries for laser power, two kinds of
 * temperature controller, a pen heater and the XYZ stage. Each entry pairs a match string with a
 * canned ResStr, an ErrCode and optional ActQuery or ActWrite delegates that fill it.ResStr or
 * change state. The Add methods append to a List<CmdResAct> supplied by the caller. Most delegates
 * read and write the shared ICMEmurateParamsViewModel, while some read other entries' ResStr
 * through CommandDictionary or captured references. makeTemperatureActWrite chains validation, the
 * copying of target temperatures into current-temperature entries and a follow-up action, and
 * turns exceptions into error codes; stage moves convert pulses and positions through
 * xyzPulse2PositionDic and xyzPosition2PulseDic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// ICM仮想コマンド作成クラス
    /// </summary>
    public partial class ICMEmuCommandsMaker
    {
        /// <summary>
        /// Adds the LS entries for one laser channel chNum: a power query computed from the lit
        /// laser's calibration samples, and two constant replies.
        /// </summary>
        static void AddLSCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList, int chNum)
        {
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "LS_POWER," + chNum,
                    ResStr = "0",
                    ActQuery = (prms, it) =>
                    {
                        // The catch returns true and leaves ResStr as it was, so a failure below
                        // answers with the previous reply instead of an error. Such failures
                        // include Single meeting two or more lasers above 0 %, or First meeting an
                        // empty TestSamplingData.
                        try
                        {
                            // Only lasers with a positive intensity count as on; Single below
                            // expects exactly one of them.
                            var ON = emurateParams.LaserState.Where(s => s.Intensity_percent > 0);
                            if (ON.Count() > 0)
                            {
                                var s = ON.Single();

                                // Distance from a sample's DAC reading to the DAC value the lit
                                // laser computes now.
                                Func<LaserState.DacMonitor, double> getMinValue = sample => Math.Abs(sample.Dac_adu - s.CalcDacVal());
                                // Keeps the samples at the smallest distance, and First takes the
                                // earliest of any tie. Example: CalcDacVal 100 with samples at 90
                                // and 105 gives distances 10 and 5, so the Power_mw of the 105
                                // sample is returned.
                                var samples = s.TestSamplingData.Select(data => new
                                {
                                    data,
                                    minval = s.TestSamplingData.Min(getMinValue)
                                })
                                .Where(e => e.minval == getMinValue(e.data))
                                .Select(e => e.data);

                                // Invariant formatting keeps '.' as the decimal separator in the
                                // reply.
                                it.ResStr = samples.First().Power_mw.ToString(CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // With no laser on, a fixed small power reading is returned.
                                it.ResStr = 0.017.ToString(CultureInfo.InvariantCulture);
                            }

                            return true;
                        }
                        catch
                        {
                            return true;
                        }
                    }
                });
            // Constant replies with no action; queries always return "1" and "0".
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "LS_FIXEDNUMA," + chNum,
                    ResStr = "1"
                });
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "LS_FIXEDNUMB," + chNum,
                    ResStr = "0"
                });
        }
        /// <summary>
        /// Adds the TC entries for the ICM temperature controller. Each thermo sensor gets a
        /// current-temperature query that echoes its SSR's target while that SSR is on. The method
        /// also adds default SSR settings and an offset query.
        /// </summary>
        static void AddTCCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            // Room-air reply: the temperature 25.0, then a second field kept at 0.
            string roomAirTemperatureStatus = "25.0," + 0;
            foreach (EICMThermoSensorChNum sensorCh in Enum.GetValues(typeof(EICMThermoSensorChNum)))
            {
                int channel = (int)sensorCh;
                // InHousing1 gets a fixed reply with no action, so it never follows a heater.
                if (sensorCh == EICMThermoSensorChNum.InHousing1)
                {
                    // 温度コントローラ室温の現在温度は常に25.0℃
                    cmdResActList.Add(
                        new CmdResAct
                        {
                            MatchStr = "TC_CURRTEMP," + channel,
                            ResStr = roomAirTemperatureStatus
                        });

                    continue;
                }

                // センサとSSRチャンネルの対応
                var sensorssrDic = new Dictionary<EICMThermoSensorChNum, EICMSsCtrlChNum>();
                // The map is rebuilt on each iteration and captured by that sensor's ActQuery.
                // Sensors not listed here have no SSR to follow.
                sensorssrDic.Add(EICMThermoSensorChNum.TopStageHeater1, EICMSsCtrlChNum.TopStageHeater1);
                sensorssrDic.Add(EICMThermoSensorChNum.TopStageHeater2, EICMSsCtrlChNum.TopStageHeater2);
                sensorssrDic.Add(EICMThermoSensorChNum.TopStageHeater3, EICMSsCtrlChNum.TopStageHeater3);
                sensorssrDic.Add(EICMThermoSensorChNum.LensChnager, EICMSsCtrlChNum.LensChnager);
                sensorssrDic.Add(EICMThermoSensorChNum.MiddleStageHeater1, EICMSsCtrlChNum.MiddleStageHeater1);
                sensorssrDic.Add(EICMThermoSensorChNum.MiddleStageHeater2, EICMSsCtrlChNum.MiddleStageHeater2);
                // Each query finds the linked SSR's TC_SSRCTRLON and TC_SSRTRGTTEMP entries by
                // match string in CommandDictionary and reads their current ResStr, so it reflects
                // whatever was last stored there.
                var cmdTargetTemp = new CmdResAct
                {
                    MatchStr = "TC_CURRTEMP," + channel,
                    ResStr = roomAirTemperatureStatus,
                    ActQuery = (prms, it) =>
                    {
                        bool isOn = false;
                        decimal targetTemp = 0;
                        string ssrctrlononStr = string.Empty;
                        string ssrtrgttempStr = string.Empty;
                        if (sensorssrDic.ContainsKey(sensorCh))
                        {
                            // ssrCtl is the SSR channel this sensor follows, and its number forms
                            // the match strings of that SSR's entries.
                            sensorssrDic.TryGetValue(sensorCh, out var ssrCtl);
                            ssrctrlononStr = "TC_SSRCTRLON," + (int)ssrCtl;
                            ssrtrgttempStr = "TC_SSRTRGTTEMP," + (int)ssrCtl;
                        }

                        if (emurateParams.CommandDictionary.ContainsKey(ssrctrlononStr))
                        {
                            // Only the exact reply "1" counts as on.
                            isOn = emurateParams.CommandDictionary[ssrctrlononStr].ResStr == "1";
                        }

                        if (emurateParams.CommandDictionary.ContainsKey(ssrtrgttempStr))
                        {
                            // TryParse leaves targetTemp at 0 when the stored target is not a
                            // number.
                            decimal.TryParse(emurateParams.CommandDictionary[ssrtrgttempStr].ResStr, NumberStyles.Number, CultureInfo.InvariantCulture, out targetTemp);
                        }

                        // temp[1] carries the second field of the current reply forward. Every
                        // value this code assigns to the reply contains one comma.
                        var temp = it.ResStr.Split(',');

                        // Example: TC_SSRCTRLON replying "1" and TC_SSRTRGTTEMP replying "60.5"
                        // turn the reply into "60.5,0". Switching the SSR back off restores
                        // "25.0,0".
                        if (isOn)
                        {
                            it.ResStr = targetTemp.ToString(CultureInfo.InvariantCulture) + "," + temp[1]; //チャンネル毎のターゲット温度を返す
                        }
                        else
                        {
                            it.ResStr = roomAirTemperatureStatus; //25.0℃を返す
                        }

                        // Succeeds unless the entry is flagged to return an error.
                        return !it.ReturnsError;
                    }
                };
                cmdResActList.Add(cmdTargetTemp);
            }

            // Defaults for each SSR channel. The TC_CURRTEMP queries above look up the
            // TC_SSRCTRLON and TC_SSRTRGTTEMP entries by match string.
            foreach (int ssrCh in Enum.GetValues(typeof(EICMSsCtrlChNum)))
            {
                // 仮想モード起動後、温度コントローラのチャンネルごとのON/OFFの初期値は
                // 温度コントローラ画面のON/OFFボタンで表現されてるとおり、OFFがデフォルト値
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRCTRLON," + ssrCh,
                        ResStr = "0"
                    });
                // PID gains start at "0" and have no action.
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRPARAMP," + ssrCh,
                        ResStr = "0"
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRPARAMI," + ssrCh,
                        ResStr = "0"
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRPARAMD," + ssrCh,
                        ResStr = "0"
                    });
                // ターゲット温度の初期値=0
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRTRGTTEMP," + ssrCh,
                        ResStr = "0"
                    });
            }

            // 温度コントローラに対するオフセット温度は0.5℃というのが初期値
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "TC_OFFSETTEMP,1",
                    ResStr = "0.5",
                    ActQuery = (prms, it) =>
                    {
                        // The "0.5" set above is replaced by SIOffset on every query.
                        it.ResStr = emurateParams.SIOffset.ToString(CultureInfo.InvariantCulture);
                        return !it.ReturnsError;
                    }
                });
        }

        /// <summary>
        /// Adds the TC entries for the SS2K controller, backed by SS2kEmuParams.TempController:
        /// sensor alarms, SSR heater settings and states, and board settings. It then adds the pen
        /// heater entries, whose writes are chained through makeTemperatureActWrite.
        /// </summary>
        static void AddSS2KTCCommands(ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            string roomAirTemperatureStatus = "25.0," + 0;
            foreach (ThermoSensorID sensorID in Enum.GetValues(typeof(ThermoSensorID)))
            {
                int chNo = (int)sensorID;
                // ResStr is built once from CurrentTemp when the list is made and has no action,
                // so later changes to CurrentTemp do not reach this reply.
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_CURRTEMP," + chNo,
                        ResStr = emurateParams.SS2kEmuParams.TempController.SensorDic[sensorID].CurrentTemp + ",0"
                    });

                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_ALMTEMP," + chNo,
                        ActWrite = (prms, self) =>
                        {
                            // prms[2] is the written value. float.Parse throws on non-numeric
                            // text, and this delegate does not catch it.
                            emurateParams.SS2kEmuParams.TempController.SensorDic[sensorID].AlarmTemp = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.SensorDic[sensorID].AlarmTemp.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
            }

            // Pre-action for PC_CTRLON that accepts only "0" or "1". It stores the value in the
            // entry's ResStr before makeTemperatureActWrite reads ctrlon.ResStr, so that check
            // already sees the new state.
            Action<string[], ICmdResAct> trgttmpPreAction = (prms, it) =>
            {
                // Any other value throws, which makeTemperatureActWrite turns into ErrCode "10004"
                // with nothing changed.
                if (!new string[] { "0", "1" }.Contains(prms[2]))
                    throw new Exception();

                it.ResStr = prms[2];
            };
            // Used for PC_TRGTTEMP. The value is stored with one decimal place plus ",0". For
            // example, "42" becomes "42.0,0". ResStr then holds that whole pair, and the ON branch
            // of makeTemperatureActWrite, like writeHolePreAction,
            // only uses the part before the first comma.
            Action<string[], ICmdResAct> currtempPreAction = (prms, it) =>
            {
                // Non-numeric input throws before ResStr changes, giving ErrCode "10004".
                if (decimal.TryParse(prms[2], NumberStyles.Number, CultureInfo.InvariantCulture, out var val) == false)
                    throw new Exception();

                it.ResStr = val.ToString("f1", CultureInfo.InvariantCulture) + ",0";
            };

            // Each SSR heater gets its own set of entries, and the closures capture that
            // iteration's ssr.
            foreach (SSRHeaterID ssr in Enum.GetValues(typeof(SSRHeaterID)))
            {
                int ch = (int)ssr;
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRPARAMP," + ch,
                        ActWrite = (prms, self) =>
                        {
                            // Writes parse prms[2] with the invariant culture into the heater
                            // record, and queries format it back the same way.
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].P = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].P.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRPARAMI," + ch,
                        ActWrite = (prms, self) =>
                        {
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].I = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].I.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRPARAMD," + ch,
                        ActWrite = (prms, self) =>
                        {

                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].D = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].D.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRCTRLON," + ch,
                        ActWrite = (prms, self) =>
                        {
                            // Only "1" turns auto control on, and it also forces manual control
                            // off. Any other value turns auto off and leaves manual as it is.
                            bool wk = prms[2] == "1" ? true : false;
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].AutoCtrl = wk ? OnOff.ON : OnOff.OFF;
                            if (wk)
                                emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].ManualCtrl = OnOff.OFF;

                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].AutoCtrl == OnOff.ON ? "1" : "0";
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRTRGTTEMP," + ch,
                        ActWrite = (prms, self) =>
                        {
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].TargetTemp = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].TargetTemp.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRTTONCTRL," + ch,
                        ActQuery = (prms, self) =>
                        {
                            // Query-only reply built from ActualTargetTemp.
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].ActualTargetTemp.ToString();
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRTTMAX," + ch,
                        ActWrite = (prms, self) =>
                        {
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].MaxTargetTemp = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].MaxTargetTemp.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRCTRLRATE," + ch,
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].CtrlRate.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRON," + ch,
                        ActWrite = (prms, self) =>
                        {
                            // Mirror of TC_SSRCTRLON: "1" turns manual on and auto off, so these
                            // two writes never leave both on.
                            bool wk = prms[2] == "1" ? true : false;
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].ManualCtrl = wk ? OnOff.ON : OnOff.OFF;
                            if (wk)
                                emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].AutoCtrl = OnOff.OFF;

                            return true;
                        },
                        ActQuery = (prms, self) =>
                        {
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].ManualCtrl == OnOff.ON ? "1" : "0";
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRBIT," + ch,
                        ActQuery = (prms, self) =>
                        {
                            // Query-only: "1" when Bit is ON, otherwise "0".
                            self.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].Bit == OnOff.ON ? "1" : "0";
                            return true;
                        }
                    });
                // PIDチューニング結果自動反映に必要
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRTTCOEFA," + ch,
                        ActWrite = (self, it) =>
                        {
                            // In these two delegates the first parameter, named self, holds the
                            // command fields, and it is the entry.
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].CoefA = float.Parse(self[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (self, it) =>
                        {
                            it.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].CoefA.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                // PIDチューニング結果自動反映に必要
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_SSRTTCOEFB," + ch,
                        ActWrite = (self, it) =>
                        {
                            emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].CoefB = float.Parse(self[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (self, it) =>
                        {
                            it.ResStr = emurateParams.SS2kEmuParams.TempController.HeaterDic[ssr].CoefB.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
            }

            // Per-board entries backed by BoardDic.
            foreach (ThermoBoardID boardID in Enum.GetValues(typeof(ThermoBoardID)))
            {
                int chNo = (int)boardID;
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_OFFSETTEMP," + chNo,
                        ActWrite = (prms, self) =>
                        {
                            emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].OffsetTemp = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            return true;
                        },
                        ActQuery = (prms, it) =>
                        {
                            it.ResStr =emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].OffsetTemp.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_RPROOF," + chNo,
                        ActWrite = (prms, self) =>
                        {
                            // Writing RProof also sets IntStdr to a new random value in [0, 1),
                            // which TC_INTSTDR then reports.
                            emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].RProof = float.Parse(prms[2], CultureInfo.InvariantCulture);
                            emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].IntStdr = (float)new Random().NextDouble();
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_INTSTDR," + chNo,
                        ActQuery = (prms, it) =>
                        {
                            it.ResStr =emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].IntStdr.ToString(CultureInfo.InvariantCulture);
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_OUTTEMPCH," + chNo,
                        ActWrite = (prms, self) =>
                        {
                            // ReferenceCh is parsed with int.Parse, which uses the current
                            // culture.
                            emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].ReferenceCh = int.Parse(prms[2]);
                            return true;
                        },
                        ActQuery = (prms, it) =>
                        {
                            it.ResStr =emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].ReferenceCh.ToString();
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_VER," + chNo,
                        ActQuery = (prms, it) =>
                        {
                            it.ResStr =emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].FirmVer;
                            return true;
                        }
                    });
                cmdResActList.Add(
                    new CmdResAct
                    {
                        MatchStr = "TC_BDREV," + chNo,
                        ActQuery = (prms, it) =>
                        {
                            // Reply is SlaveRev, then BoardRev, separated by a comma.
                            it.ResStr = string.Join(",", emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].SlaveRev, emurateParams.SS2kEmuParams.TempController.BoardDic[boardID].BoardRev);
                            return true;
                        }
                    });
            }

            // Penで使用される温度コントローラ
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "PC_STAT,1",
                    ResStr = "0"
                });
            // Kept in locals because the ActWrite delegates built at the end capture both pen
            // entries and read each other's ResStr.
            var pctrgttemp = new CmdResAct
            {
                MatchStr = "PC_TRGTTEMP,1",
                ResStr = "0"
            };
            cmdResActList.Add(pctrgttemp);
            // A ResStr of "1" here means the pen heater is on, and both pen writes check it.
            var pcctrlon = new CmdResAct
            {
                MatchStr = "PC_CTRLON,1",
                ResStr = "0",
            };
            cmdResActList.Add(pcctrlon);
            // Both TC_CURRTEMP entries are looked up among entries already in the list, and
            // FirstOrDefault takes the first match. If either is absent, the null makes every pen
            // write fail with ErrCode "10004".
            var pccurrtemp = cmdResActList.FirstOrDefault(x => x.MatchStr == "TC_CURRTEMP,11");
            var pccurrtempout = cmdResActList.FirstOrDefault(x => x.MatchStr == "TC_CURRTEMP,12");
            // Post-action for both pen writes: while the pen is on, channel 12 shows 50.0 minus
            // the target. Example: target reply "42.0,0" gives 50.0 - 42.0 = 8.0, stored as
            // "8.0,0". With the pen off, channel 12 shows "25.0,0".
            Action<string[], ICmdResAct> writeHolePreAction = (prms, it) =>
            {
                if (pcctrlon.ResStr == "1") // PenPC ON
                {
                    var pctarget = pctrgttemp.ResStr.Split(',').First();
                    var pctarget2 = 50.0m - decimal.Parse(pctarget, CultureInfo.InvariantCulture);
                    pccurrtempout.ResStr = pctarget2.ToString("f1", CultureInfo.InvariantCulture) + ",0";
                }
                else // PenPC OFF
                {
                    pccurrtempout.ResStr = roomAirTemperatureStatus;
                }
            };

            {
                // Both writes use the same channel wiring and differ only in their validating
                // pre-action. Each is assigned after both entries exist because each closure
                // refers to both.
                pcctrlon.ActWrite = makeTemperatureActWrite(pcctrlon, pctrgttemp, pccurrtemp, trgttmpPreAction, writeHolePreAction);
            }
            {
                pctrgttemp.ActWrite = makeTemperatureActWrite(pcctrlon, pctrgttemp, pccurrtemp, currtempPreAction, writeHolePreAction);
            }
        }
        /// <summary>
        /// Returns a write delegate that runs preAction first. It then copies the target, the text
        /// before the first comma, into currtemp as "&lt;target&gt;,0" when ctrlon replies "1", or
        /// writes the room-air reply otherwise. Finally it runs postAction. A failure in preAction
        /// stops before currtemp changes, while a failure in postAction comes after currtemp was
        /// updated.
        /// </summary>
        static Func<string[], ICmdResAct, bool> makeTemperatureActWrite
            (ICmdResAct ctrlon, ICmdResAct trgttmp, ICmdResAct currtemp,
            Action<string[], ICmdResAct> preAction = null, Action<string[], ICmdResAct> postAction = null)
        {
            string roomAirTemperatureStatus = "25.0," + 0;
            return (prms, it) =>
            {
                try
                {
                    preAction?.Invoke(prms, it);

                    if (ctrlon.ResStr == "1") // PenPC ON
                    {
                        // Example: a trgttmp reply of "42.0,0" yields "42.0", so currtemp becomes
                        // "42.0,0".
                        var pctarget = trgttmp.ResStr.Split(',').First();
                        var pctarget2 = pctarget + ",0";
                        currtemp.ResStr = pctarget2;
                    }
                    else // PenPC OFF
                    {
                        currtemp.ResStr = roomAirTemperatureStatus;
                    }

                    postAction?.Invoke(prms, it);

                    return true;
                }
                catch (RemoteDeviceBaseCommandException ex)
                {
                    it.ErrCode = ex.Result.ErrorCode.ToString();
                    return false;
                }
                catch
                {
                    it.ErrCode = "10004";
                    return false;
                }
            };
        }

        /// <summary>
        /// Adds the stage entries: absolute and relative pulse moves that also refresh positions,
        /// and a position write that maps back to pulses. X and Y pulses are held as strings in
        /// StagePositionStrX and StagePositionStrY, and Z goes through ZMMove or ZMMoveRel and
        /// ZPosition_pulse.
        /// </summary>
        static void AddXYZCommands(string emulatorMachine, ICMEmurateParamsViewModel emurateParams, List<CmdResAct> cmdResActList)
        {
            // ステージ位置座標（絶対座標）の移動
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "XYZ_MOVE,1",
                    ResStr = "630000,490000,2",
                    ErrCode = "12345",
                    ActWrite = (prms, it) =>
                    {
                        // prms[2] to prms[4] are the X, Y and Z pulses. X and Y are stored as
                        // given before they are parsed below.
                        emurateParams.StagePositionStrX = prms[2];
                        emurateParams.StagePositionStrY = prms[3];
                        emurateParams.ZMMove(prms[4]);

                        int pos;
                        // Positions are looked up under the "CQ" table key whatever
                        // emulatorMachine is. An unmapped nonzero pulse gives position -1.
                        UpdatePulse2Position("CQ", 1, int.Parse(emurateParams.StagePositionStrX), out pos);
                        emurateParams.StagePositionXPos = pos;
                        UpdatePulse2Position("CQ", 2, int.Parse(emurateParams.StagePositionStrY), out pos);
                        emurateParams.StagePositionYPos = pos;
                        UpdatePulse2Position("CQ", 3, emurateParams.ZPosition_pulse, out pos);
                        emurateParams.ZPosition = pos;

                        return !it.ReturnsError;
                    },
                    ActQuery = (prms, it) =>
                    {
                        // Reply is the current X, Y and Z pulses, comma-separated.
                        it.ResStr = emurateParams.StagePositionStrX + "," + emurateParams.StagePositionStrY + "," + emurateParams.ZPosition_pulse;
                        return !it.ReturnsError;
                    }
                });
            // ステージ位置座標（相対移動）の移動
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "XYZ_MOVE+,1",
                    ResStr = emurateParams.StagePositionStrX + "," + emurateParams.StagePositionStrY + "," + emurateParams.ZPosition_pulse,
                    ErrCode = "23456",
                    ActWrite = (prms, it) =>
                    {
                        // The deltas are added to the stored pulses; for example, X "1000" with
                        // prms[2] "-200" becomes "800", and Z moves by ZMMoveRel. This entry has
                        // no ActQuery, and its ResStr was taken from the stage state when the list
                        // was built.
                        int posX = int.Parse(emurateParams.StagePositionStrX);
                        int posY = int.Parse(emurateParams.StagePositionStrY);

                        var x = int.Parse(prms[2]);
                        var y = int.Parse(prms[3]);

                        emurateParams.StagePositionStrX = (posX + x).ToString();
                        emurateParams.StagePositionStrY = (posY + y).ToString();
                        emurateParams.ZMMoveRel(prms[4]);

                        int pos;
                        UpdatePulse2Position("CQ", 1, int.Parse(emurateParams.StagePositionStrX), out pos);
                        emurateParams.StagePositionXPos = pos;
                        UpdatePulse2Position("CQ", 2, int.Parse(emurateParams.StagePositionStrY), out pos);
                        emurateParams.StagePositionYPos = pos;
                        UpdatePulse2Position("CQ", 3, emurateParams.ZPosition_pulse, out pos);
                        emurateParams.ZPosition = pos;

                        return !it.ReturnsError;
                    }
                });
            // ステージ位置座標（絶対座標）の移動
            cmdResActList.Add(
                new CmdResAct
                {
                    MatchStr = "XYZ_POS,1",
                    ResStr = "1,2,3",
                    ErrCode = "34567",
                    ActWrite = (prms, it) =>
                    {
                        // Positions are set directly, then each axis is mapped back to a pulse
                        // through xyzPosition2PulseDic, keyed by emulatorMachine, axis and
                        // position. An axis with no entry keeps its previous pulse value.
                        emurateParams.StagePositionXPos = int.Parse(prms[2]);
                        emurateParams.StagePositionYPos = int.Parse(prms[3]);
                        emurateParams.ZPosition = int.Parse(prms[4]);

                        int pulse;
                        if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emulatorMachine, 1, emurateParams.StagePositionXPos), out pulse))
                        {
                            emurateParams.StagePositionStrX = pulse.ToString();
                        }
                        if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emulatorMachine, 2, emurateParams.StagePositionYPos), out pulse))
                        {
                            emurateParams.StagePositionStrY = pulse.ToString();
                        }
                        if (xyzPosition2PulseDic.TryGetValue(Tuple.Create(emulatorMachine, 3, emurateParams.ZPosition), out pulse))
                        {
                            emurateParams.ZMMove(pulse.ToString());
                        }

                        return !it.ReturnsError;
                    },
                    ActQuery = (prms, it) =>
                    {
                        // This reply gives positions, not pulses.
                        it.ResStr =
                            emurateParams.StagePositionXPos + "," +
                            emurateParams.StagePositionYPos + "," +
                            emurateParams.ZPosition;
                        return !it.ReturnsError;
                    }
                });
        }

        /// <summary>
        /// Maps a pulse to a position for one axis. Only machine "CQ" and axes 1 to 3 are
        /// converted; anything else leaves position at -1.
        /// </summary>
        static void UpdatePulse2Position(string emulatorMachine, int axis, int pulse, out int position)
        {
            position = -1;

            // ステージ位置 (pulse　ー＞　position)
            if (emulatorMachine == "CQ")
            {
                switch (axis)
                {
                    case 1:
                    case 2:
                    case 3:
                        break;

                    default:
                        return;
                }

                int pos;
                // A pulse missing from xyzPulse2PositionDic gives -1, except pulse 0, which maps
                // to 0 even without an entry. Example: with no entries, pulse 0 gives 0 and pulse
                // 500 gives -1.
                if (!xyzPulse2PositionDic.TryGetValue(Tuple.Create(emulatorMachine, axis, pulse), out pos))
                {
                    if (pulse == 0)
                    {
                        position = 0;
                    }
                }
                else
                {
                    position = pos;
                }
            }
        }
    }
}
