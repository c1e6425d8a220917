/*
 * Brings a list of imaging channels into line with the light sources, emission filters and camera
 * ports of one equipment configuration. An instance wraps that configuration. RemoveCh and
 * UpdateLaserParameter rebind light sources, and UpdateEmissionFilter picks filters through an
 * EmissionInfo index that GetEmissionInfo builds from the configured filters. The static
 * CheckAndUpdateChannels runs these steps together. It downgrades methods the hardware cannot do,
 * rebinds each channel's source, filter and camera key, drops channels it cannot satisfy, and then
 * renumbers and renames the rest. GetEmissionInfo has to run before GetEmissionFilterSetting,
 * because that method reads the index it builds.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ChannelUtil
    {
        private EquipmentConfiguration config;


        public ChannelUtil(EquipmentConfiguration config)
        {
            this.Config = config;

        }

        public EquipmentConfiguration Config { get => config; set => config = value; }
        /// <summary>
        /// Returns null when no configuration is set, and every public update method then returns
        /// without touching the list.
        /// </summary>
        public LightSourceList LightSourceList
        {
            get
            {
                if (config == null)
                    return null;
                return config.LightSourceList;
            }
        }

        public EmissionFilterList FilterList
        {
            get
            {
                if (config == null)
                    return null;
                return config.EmissionFilters;
            }

        }


        /// <summary>
        /// Remove除Channel
        /// </summary>
        /// <param name="chList"></param>
        public void RemoveCh(ChannelList chList)
        {
            // When there are no configured sources or no channels, the list is left exactly as
            // passed in.
            if (LightSourceList == null || LightSourceList.Count == 0 || chList == null || chList.Count == 0)
                return;

            // The first channel is captured before any removal so that, if every channel is
            // dropped, it can be reused as the single fallback channel.
            Channel template = chList.First();

            HashSet<int> ledNumberSet = new HashSet<int>(LightSourceList.Select(source => source.LightSourceIndex));
            // The loop walks a snapshot copy, so removing from chList inside it does not disturb
            // the enumeration.
            foreach (var ch in chList.ToArray())
            {
                // 保留可用光源
                if (ledNumberSet.Contains(ch.LightSource.LightSourceIndex))
                    continue;

                // 不可用光源移除
                chList.Remove(ch);
            }

            // The list is never left empty. The template keeps its power and exposure but takes
            // the first configured source and loses its filter, which a later filter update can
            // fill in.
            if (chList.Count == 0)
            {
                LightSourceParameter pl = LightSourceList.First().ToLightSourceParameter();
                pl.Power = template.LightSource.Power;
                pl.Exposure = template.LightSource.Exposure;

                template.LightSource = pl;
                template.Emission = null;

                chList.Add(template);
            }
        }

        /// <summary>
        /// Each channel that has a Target gets a fresh parameter built from that Target. The old
        /// parameter's power and exposure carry over, scaled by the calibration ratio between the
        /// old source and the new one.
        /// </summary>
        public void UpdateLaserParameter(ChannelList chList, LaserCalibrationList laserCalibrationList, int minPower = 5)
        {
            if (LightSourceList == null || LightSourceList.Count == 0 || chList == null || chList.Count == 0)
                return;

            foreach (var ch in chList.ToArray())
            {
                // A channel without a Target keeps its current light source and values unchanged.
                if (ch.LightSource.Target == null)
                    continue;

                LightSourceParameter srcParam = ch.LightSource;
                ch.LightSource = ch.LightSource.Target.ToLightSourceParameter();
                // Both multipliers start at 1. A calibration ratio replaces only one of them:
                // ratios above 1 scale exposure and ratios at or below 1 scale power.
                decimal bigMultiplier = 1M, smallMutiplyer = 1M;
                // The ratio is used only when the source actually changes and both names have
                // calibration entries. Otherwise both multipliers stay at 1, and power is only
                // rounded.
                if (srcParam.Name != ch.LightSource.Name &&
                    laserCalibrationList.ContainsKey(srcParam.Name) &&
                    laserCalibrationList.ContainsKey(ch.LightSource.Name))
                {
                    PowerCalibrationSetting srcSetting = laserCalibrationList[srcParam.Name];
                    PowerCalibrationSetting targetSetting = laserCalibrationList[ch.LightSource.Name];
                    // Ratio of the old source's calibration target to the new source's target. For
                    // example, 20/10 gives 2, so exposure doubles and power is kept.
                    var m = srcSetting.TargetValue / targetSetting.TargetValue;
                    if (m > 1M)
                        smallMutiplyer = m;
                    else
                        bigMultiplier = m;
                }

                // Power is rounded to the nearest multiple of 5, with halves going up. For
                // example, 23 × 0.5 = 11.5, and 11.5 / 5 = 2.3 rounds to 2, giving 10.
                var newPower = Math.Round(srcParam.Power * bigMultiplier / 5.0M, 0, MidpointRounding.AwayFromZero) * 5;
                // A result at or below minPower is raised to minPower, so with the default of 5 a
                // rounded 0 becomes 5.
                ch.LightSource.Power = newPower > minPower ? newPower : minPower;
                // The cast truncates toward zero, so 3 * 1.5 = 4.5 becomes an exposure of 4.
                ch.LightSource.Exposure = (int)(srcParam.Exposure * smallMutiplyer);
            }
        }


        public void UpdateEmissionFilter(ChannelList chList)
        {
            if (FilterList == null || FilterList.Count == 0 || chList == null || chList.Count == 0)
                return;



            // The filter index is built once and shared by every channel in the loop.
            EmissionInfo emissionInfo = GetEmissionInfo();

            foreach (var ch in chList.ToArray())
            {
                UpdateEmissionFilter(ch, emissionInfo);
            }
        }

        /// <summary>
        /// Picks the smallest filter wavelength that is at or above the source wavelength, or the
        /// largest one if the source is longer than all of them. With WaveList [460, 525, 617], a
        /// source at 488 gives 525 and a source at 700 gives 617. It needs at least one filter,
        /// because WaveList[0] is read unconditionally.
        /// </summary>
        public EmissionFilterSetting GetEmissionFilterSetting(Channel ch, EmissionInfo emissionInfo)
        {
            int wave = ch.LightSource.WaveLength;

            int waveResult = emissionInfo.WaveList[0];
            for (int i = 1; i < emissionInfo.WaveList.Count; ++i)
            {
                if (wave <= waveResult)
                    break;

                waveResult = emissionInfo.WaveList[i];
            }

            // Because of the sort in GetEmissionInfo, the first filter at a wavelength is the one
            // with the lowest wheel index and position.
            return emissionInfo.WaveToEmissionDic[waveResult].First().ToEmissionFilterSetting();
        }

        public EmissionInfo GetEmissionInfo()
        {
            // Filters are visited by wavelength, then wheel index, then wheel position. This keeps
            // WaveList ascending, which the search in GetEmissionFilterSetting relies on.
            EmissionInfo res = new EmissionInfo();
            //filterName="GFP"  wave longth ="525"  fillterIndex="0"  flagChange="1"  pinholeWheel_enable="0"  pinholeWheel="0"  emssionIndex="1"
            foreach (var filter in FilterList.OrderBy(filter => filter.WaveLength).ThenBy(filter => filter.FilterWheelIndex).ThenBy(filter => filter.FilterWheelPosition))
            {
                // Dictionary.Add throws on a repeated key, so each wheel index and name pair must
                // be unique among the configured filters.
                res.NameToEmissionDic.Add((filter.FilterWheelIndex, filter.Name), filter);
                if (!res.WaveToEmissionDic.ContainsKey(filter.WaveLength))
                {
                    res.WaveToEmissionDic.Add(filter.WaveLength, new List<EmissionFilter>());
                }
                res.WaveToEmissionDic[filter.WaveLength].Add(filter);
                // Each wavelength is added once, so WaveList holds distinct values in ascending
                // order.
                if (!res.WaveList.Contains(filter.WaveLength))
                {
                    res.WaveList.Add(filter.WaveLength);
                }
            }

            return res;
        }

        private void UpdateEmissionFilter(Channel ch, EmissionInfo emissionInfo)
        {
            // A filter that still exists under the same wheel index and name is kept but rebuilt
            // from the configuration. Any other filter, including none, is replaced by a match on
            // the source wavelength.
            if ((ch.Emission != null && emissionInfo.NameToEmissionDic.ContainsKey((ch.Emission.FilterWheelIndex.Value, ch.Emission.Name))))
            {
                ch.Emission = emissionInfo.NameToEmissionDic[(ch.Emission.FilterWheelIndex.Value, ch.Emission.Name)].ToEmissionFilterSetting();
                return;
            }
            ch.Emission = GetEmissionFilterSetting(ch, emissionInfo);

        }

        public void UpdateChNumber(ChannelList chList)
        {
            // Numbers run from 1 in list order.
            for (int i = 0; i < chList.Count; ++i)
            {
                chList[i].Number = i + 1;
            }
        }

        public void UpdateChName(ChannelList chList)
        {
            foreach (var item in chList)
            {
                item.Name = item.ToString();
            }
        }

        public MethodType GetDefaultLampMethod(bool isPhaseLampUnit, EMachineType machineType, EHandlingMachineType handlingMachineType)
        {
            MethodType res = MethodType.BrightField;
            // Phase contrast is the default only on a CQ1 (the ICM) with a phase lamp unit and a
            // handling type that is not SS2000. Every other case gets bright field.
            if (isPhaseLampUnit && machineType == EMachineType.ICM && !EnumExtendMethod.IsSS2000(handlingMachineType))
            {
                res = MethodType.PhaseContrast;
            }

            return res;
        }

        public void UpdatePinholeSpeed(PinholeDiskSetting setting, EMachineType machineType, EHandlingMachineType handlingMachineType)
        {
            // Outside the CQ series only Single gets a speed. Every other machine type keeps its
            // current speed.
            if (!EnumExtendMethod.IsCQSeries(machineType))
            {
                if (machineType == EMachineType.Single)
                    setting.Speed = 5000;
                return;
            }
            if (machineType == EMachineType.CQ2)
            {
                setting.Speed = 4000;
                return;
            }
            //CQ1

            if (handlingMachineType == EHandlingMachineType.MM || handlingMachineType == EHandlingMachineType.NoneMM)
            {
                // For other handling types, MM and NoneMM get 3600 and SS_Z gets 4000. Any
                // remaining type leaves the speed unchanged.
                setting.Speed = 3600;
                return;
            }

            if (handlingMachineType == EHandlingMachineType.SS_Z)
            {
                setting.Speed = 4000;
                return;
            }
        }

        /// <summary>
        /// After the method checks, each surviving channel's camera key is taken from the first
        /// camera port whose position equals the channel's filter wheel index. First throws if no
        /// port matches.
        /// </summary>
        public static ChannelList CheckAndUpdateChannels(ChannelList channels, EquipmentProvider equip, UserSetting setting)
        {
            ChannelUtil chUtil = new ChannelUtil(equip.Config);
            EmissionInfo emissionInfo = chUtil.GetEmissionInfo();
            // 明视野Channel处理
            List<int> removeChNumberList = new List<int>();
            // Channels to drop are collected by Number and removed after the loop, since removing
            // from channels while the foreach enumerates it is not allowed.
            foreach (var ch in channels)
            {
                if (ch.Method == MethodType.DIC)
                {
                    // A null IsUniformizer counts the same as false here.
                    if (equip.Config.OptionUnitsICM.IsUniformizer != true)
                    {
                        ch.Method = MethodType.FL;
                        ch.UseCSU = true;
                    }
                }

                if (ch.Method == MethodType.PhaseContrast)
                {
                    if (!equip.OptionUnits.IsPhaseLampUnit)
                    {
                        ch.Method = MethodType.BrightField;
                    }
                }

                if (ch.Method == MethodType.CEBrightField)
                {
                    if (!setting.OtherUserParameters.IsUsingCEBrightFieldEnabled)
                    {
                        ch.Method = MethodType.BrightField;
                    }
                }

                // Bright-field channels without a uniformizer are forced onto CSU.
                if (ch.Method == MethodType.BrightField || ch.Method == MethodType.CEBrightField)
                {
                    if (!ch.UseCSU)
                    {
                        if (equip.Config.OptionUnitsICM.IsUniformizer != true)
                        {
                            ch.UseCSU = true;
                        }
                    }
                }

                // This check comes after the method downgrades above, so a PhaseContrast or
                // CEBrightField channel that became BrightField is also dropped when there is no
                // bright-field lamp unit.
                if (ch.Method == MethodType.BrightField || ch.Method == MethodType.CEBrightField)
                {
                    if (!equip.OptionUnits.IsBrightFieldLampUnit)
                    {
                        removeChNumberList.Add(ch.Number);
                        continue;
                    }
                }

                // The source is looked up by name first. Failing that, a laser of the same
                // wavelength is used, and if neither exists the channel is dropped.
                LightSourceParameter param = equip.Config.LightSourceList.GetLightSource(ch.LightSource.Name)?.ToLightSourceParameter();
                if (param == null)
                {
                    param = equip.Config.LightSourceList.GetSameWaveLengthLaserSource(ch.LightSource.Name)?.ToLightSourceParameter();
                }

                if (param == null)
                {
                    removeChNumberList.Add(ch.Number);
                    continue;
                }

                // The fresh parameter from the configuration takes over the channel's own power
                // and exposure.
                param.Power = ch.LightSource.Power;
                param.Exposure = ch.LightSource.Exposure;
                ch.LightSource = param;
                ch.Emission = equip.Config.EmissionFilters.GetFilter(ch.Emission.Name, (int)ch.Emission.FilterWheelIndex)?.ToEmissionFilterSetting();
                // A filter that is not found, or has no Target, is replaced by a match on
                // wavelength. The channel is dropped only if that also yields null.
                if (ch.Emission?.Target == null)
                {
                    ch.Emission = chUtil.GetEmissionFilterSetting(ch, emissionInfo);
                    if (ch.Emission == null)
                    {
                        removeChNumberList.Add(ch.Number);
                        continue;
                    }
                }

                // workaround
                ch.CameraSetting.Key = equip.Config.CameraPortInfos.First(info => info.CameraParameter.CameraPosition.Position == ch.Emission.FilterWheelIndex.Value).CameraParameterKey;
            }

            // Removal goes by Number, so every channel that shares a listed number is removed.
            removeChNumberList.ForEach(index =>
            {
                channels.RemoveAll(ch => ch.Number == index);
            });

            // Renumbering after removal closes the gaps left by dropped channels.
            UpdateChannelsNumber(channels);

            return channels;
        }

        /// <summary>
        /// Does nothing for a null list. Otherwise each channel gets a number from 1 in order, and
        /// then its name from ToString.
        /// </summary>
        public static void UpdateChannelsNumber(ChannelList channels)
        {
            int index = 1;

            channels?.ForEach(item =>
            {
                item.Number = index++;
                item.Name = item.ToString();
            });
        }
    }

    /// <summary>
    /// Lookups built by ChannelUtil.GetEmissionInfo: the distinct ascending wavelengths, filters
    /// keyed by wheel index and name, and filters grouped by wavelength.
    /// </summary>
    public class EmissionInfo
    {
        private List<int> waveList = new List<int>();
        private Dictionary<(int, string), EmissionFilter> nameToEmissionDic = new Dictionary<(int, string), EmissionFilter>();
        private Dictionary<int, List<EmissionFilter>> waveToEmissionDic = new Dictionary<int, List<EmissionFilter>>();



        public List<int> WaveList { get => waveList; set => waveList = value; }
        public Dictionary<(int, string), EmissionFilter> NameToEmissionDic { get => nameToEmissionDic; set => nameToEmissionDic = value; }
        public Dictionary<int, List<EmissionFilter>> WaveToEmissionDic { get => waveToEmissionDic; set => waveToEmissionDic = value; }
    }
}
