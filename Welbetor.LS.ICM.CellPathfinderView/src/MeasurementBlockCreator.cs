/*
 * Turns a measurement protocol and equipment configuration into the list of metadata channels
 * stored in a CPF file. CreateCpfChannelList first builds four lookups of objective lenses,
 * cameras, light sources and emission filters, giving their entries 1-based IDs. It then builds
 * one MetaChannelWrapper per enabled channel, which points into those lookups by key. The
 * per-channel builder maps the method to its database value, chooses MIP and SUM projections from
 * the saved-image flags and fills in the Z-stack values. When the analysis protocol expects more
 * channels than are imaged, dummy channels cloned from the first imaged one pad the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using ModelSchema = Welbetor.LS.ICM.Models.ModelData.Schema;
using Camera = Welbetor.LS.PFData.MetaData.Camera;
using Channel = Welbetor.LS.PFData.MetaData.Channel;
using EmissionFilter = Welbetor.LS.PFData.MetaData.EmissionFilter;
using ImmersionType = Welbetor.LS.PFData.MetaData.ImmersionType;
using Laser = Welbetor.LS.ICM.Models.ModelData.Schema.Laser;
using LightSource = Welbetor.LS.PFData.MetaData.LightSource;
using LightSourceType = Welbetor.LS.PFData.MetaData.LightSourceType;
using ObjectiveLens = Welbetor.LS.PFData.MetaData.ObjectiveLens;
using ProjectionType = Welbetor.LS.PFAnalysis.Model.ProjectionType;

namespace Welbetor.LS.ICM.CellPathfinderView
{
    /// <summary>
    /// Has only static members and holds no state, so each call rebuilds its lookups from the
    /// protocol and equipment it is given.
    /// </summary>
    public class MeasurementBlockCreator
    {
        /// <summary>
        /// CPFに保存するChannelInfoを生成するために必要な情報を出力
        /// </summary>
        /// <param name="protocol">現在の測定プロトコル</param>
        /// <param name="equip">現在の機器構成情報</param>
        /// <param name="analysisProtocol">解析プロトコル</param>
        /// <param name="useCSUSuffix">CSUというサフィックス文言</param>
        /// <returns></returns>
        public static List<Channel> CreateCpfChannelList(MeasurementProtocol protocol, EquipmentConfiguration equip, AnalysisProtocol analysisProtocol, string useCSUSuffix)
        {
            List<Channel> channelInfos = new List<Channel>();

            // The lookups are built from every enabled channel first, so each per-channel build
            // can index them directly.
            var lensDic = GetObjectiveLens(protocol);
            var cameraDic = GetCamera(protocol);
            var lightSourceDic = GetLightSource(protocol, equip);
            var filterDic = GetEmissionFilter(protocol, equip);

            // Channel IDs start at 1 and follow the order of EnabledChannels; after the loop, id
            // is one past the last imaged channel, which is where the padding loop below resumes.
            var id = 1;
            // The channels are materialised once, so the count check and First below see the same
            // sequence the loop used.
            var chs = protocol.ImagingProtocol.EnabledChannels.ToList();
            foreach (var ch in chs)
            {
                channelInfos.Add(CreateMetaChForView(id, protocol, ch, lensDic, cameraDic, lightSourceDic, filterDic, useCSUSuffix));
                id++;
            }

            // 解析側で使用されるダミーチャンネルがあれば埋める
            // n/m 試験の場合、n＜mの状態で時系列削除されると発生するケースあり。
            if (chs.Count > 0)
            {
                // The ?. makes a null ChannelSetting compare false, so no padding happens.
                if (analysisProtocol.ChannelSetting?.Count > channelInfos.Count)
                {
                    // Padding copies the first imaged channel and then blanks its filter and light
                    // source; with 2 imaged and 4 analysis channels, IDs 3 and 4 are added.
                    var templateCh = chs.First();
                    // The bound is inclusive, so the last added ID equals the analysis channel
                    // count.
                    for (var loop = id; loop <= analysisProtocol.ChannelSetting?.Count; loop++)
                    {
                        // The as cast cannot give null, because CreateMetaChForView always builds
                        // a MetaChannelWrapper.
                        var ch = CreateMetaChForView(loop, protocol, templateCh, lensDic, cameraDic, lightSourceDic, filterDic, useCSUSuffix) as MetaChannelWrapper;
                        ch.SetDummyParameter();
                        channelInfos.Add(ch);
                    }
                }
            }

            return channelInfos;
        }

        // ChannelのViewに詰めるための設定を作成する
        private static Channel CreateMetaChForView(int id, MeasurementProtocol protocol, ModelSchema.Channel channel,
                                                Dictionary<int, ObjectiveLens> lensDic,
                                                Dictionary<int, Camera> cameraDic,
                                                Dictionary<int, LightSource> lightSourceDic,
                                                Dictionary<string, EmissionFilter> filterDic,
                                                string useCSUSuffix)
        {
            // A Z stack (Slices above 1) stores step height, range and bottom position; a single
            // slice stores step 0, a null range and the centre position as the bottom offset, so
            // with Slices = 1 ZBottomOffset is CenterAbs_um.
            var z = protocol.ImagingProtocol.ZSetting;
            // Each dictionary index in the initializer throws KeyNotFoundException if its key is
            // absent; camera, light source and filter keys come from the same enabled channels the
            // lookups were built from, while ObjectiveIndex must be a valid 0-based position in
            // ObjectiveList.
            var save = protocol.ImagingProtocol.ImageFileInfo;

            // Index equals ID, which is the key GetCanUseChannel matches against ReferenceChannel.
            var ch = new MetaChannelWrapper
            {
                ID = id,
                Index = id,
                BlockID = 1,
                ObjectiveLensID = lensDic[channel.ObjectiveIndex].ID,
                ObjectiveLens = lensDic[channel.ObjectiveIndex],
                CameraID = cameraDic[channel.CameraSetting.Number].ID,
                Camera = cameraDic[channel.CameraSetting.Number],
                EmissionFilterID = filterDic[channel.Emission.Name].ID,

                EmissionFilter = filterDic[channel.Emission.Name],
                OpticalMethod = GetOpticalMethodType(channel),
                ExposureTime = channel.LightSource.Exposure,
                Binning = channel.CameraSetting.Binning,
                Gain = channel.CameraSetting.Gain.ToString(),
                OffsetValue = 0,
                HasOriginalData = save.ExistsSlice,
                ZScliceCount = z.Slices,
                ZStep = z.Slices > 1 ? z.StepHeight_um : 0.0,
                ZRange = z.Slices > 1 ? (double?)z.Range : null,
                ZBottomOffset = z.Slices > 1 ? z.BottomAbs_um : z.CenterAbs_um,
                IsAutoContrast = channel.ViewSetting.IsAuto,
                Color = channel.ViewSetting.Color,
                MinContrast = channel.ViewSetting.MinContrast,
                MaxContrast = channel.ViewSetting.MaxContrast,
                BaseMethod = channel.Method,
                DPCParameter = channel.DPCParameter
            };

            // CSU（共焦点）利用時は、用紙に記載する際にWFとCSUの区別をつけたいので
            // 名称にサフィックスを付与したものをセットする
            if (channel.IsConfocalPathWithLampMethod())
            {
                // The suffix is appended as passed, so a null or empty suffix leaves the caption
                // equal to the plain method name.
                ch.MethodCaption = channel.Method.ToString() + useCSUSuffix;
            }
            else
            {
                ch.MethodCaption = channel.Method.ToString();
            }

            // The enhancement flag is protocol-wide and set only for laser channels; other sources
            // keep it null.
            var enhancement = (channel.LightSource.Type == ModelSchema.LightSourceType.Laser) ? protocol.ImagingProtocol.ChannelList.DoLaserEnhancement : (bool?)null;
            // ChannelID ties these parameters back to this channel, and LightSourceID is the
            // 1-based ID given in GetLightSource, not the equipment's light source index.
            var lightSource = new LightSourceParameter
            {
                ChannelID = ch.ID,
                LightSourceID = lightSourceDic[channel.LightSource.LightSourceIndex].ID,
                Power = channel.LightSource.Power,
                LaserEnhancement = enhancement
            };
            // Each channel gets exactly one pair of shared light source model and per-channel
            // parameters.
            var light = new Tuple<LightSource, LightSourceParameter>(lightSourceDic[channel.LightSource.LightSourceIndex], lightSource);
            ch.LightSourceList.Add(light);

            if (save.ExistsMIP)
            {
                // One MIP entry per channel whose min or max kind depends on the method.
                var pro = GetMinOrMaxProjectionType(channel);
                // Name and ProjectionType both hold the same enum name string; if SUM is also
                // saved, it is added after this MIP entry.
                var projection = new Projection { ChannelID = ch.ID, Name = pro, ProjectionType = pro };
                ch.ProjectionList.Add(projection);
            }

            // 個別で指定できない仕様のため、保存されているのであれば、SUMを追加
            if (save.ExistsSUM)
            {
                var projection = new Projection { ChannelID = ch.ID, Name = ProjectionType.SUMIP.ToString(), ProjectionType = ProjectionType.SUMIP.ToString() };
                ch.ProjectionList.Add(projection);
            }

            return ch;
        }

        // ModelDataの表記からDB上の表記に変換
        private static OpticalMethodType GetOpticalMethodType(ModelSchema.Channel ch)
        {
            // HF has no DB value of its own and is stored as DF; unlisted methods become None.
            switch (ch.Method)
            {
                case MethodType.BF: return OpticalMethodType.BF;
                case MethodType.DF: return OpticalMethodType.DF;
                case MethodType.DIC: return OpticalMethodType.DIC;
                case MethodType.FL: return OpticalMethodType.FL;
                case MethodType.HF: return OpticalMethodType.DF;
                default: return OpticalMethodType.None;
            }
        }

        /// <summary>
        /// 最大値もしくは最小値の投影方法を取得する
        /// </summary>
        /// <param name="ch">測定チャンネル</param>
        /// <returns>メソッドによって最小値もしくは最大値を返す</returns>
        private static string GetMinOrMaxProjectionType(ModelSchema.Channel ch)
        {
            // BFおよびFLのみMIP=Maximumそれ以外=Miniumとする
            if (ch.Method == MethodType.DF || ch.Method == MethodType.DIC || ch.Method == MethodType.HF)
            {
                // DF, DIC and HF take the minimum projection.
                return ProjectionType.MinIP.ToString();
            }
            // Every other method, BF and FL included, as well as any method not tested above,
            // falls through to the maximum projection.
            return ProjectionType.MAXIP.ToString();
        }

        // 測定プロトコルの対物レンズを抽出
        private static Dictionary<int, ObjectiveLens> GetObjectiveLens(MeasurementProtocol protocol, double magnificationRatio = 0.0)
        {
            // Keys are 0-based list positions while IDs are 1-based, so the objective at position
            // 0 gets ID 1 and is found by a channel whose ObjectiveIndex is 0.
            var dic = new Dictionary<int, ObjectiveLens>();
            var lens = protocol.ImagingProtocol.ObjectiveList;
            for (int loop = 0; loop < lens.Count; loop++)
            {
                var objective = lens[loop];
                // MagnificationRatio is whatever the caller passed, and CreateCpfChannelList
                // passes none, so it is 0.0 there. Immersion is converted by enum name, so
                // Enum.Parse throws ArgumentException if the model's immersion name has no member
                // of that name in the metadata enum.
                var model = new ObjectiveLens
                {
                    ID = dic.Count + 1,
                    Name = objective.ProductInformation.Name,
                    Manufacturer = objective.ProductInformation.Manufacturer,
                    Magnification = objective.Magnification,
                    MagnificationRatio = magnificationRatio,
                    Immersion = (ImmersionType)Enum.Parse(typeof(ImmersionType), objective.Immersion.ToString()),
                    ImmersionRefractiveIndex = RefractiveIndexes.GetImmersionRefractiveIndex(objective.Immersion),
                    NA = objective.NA,
                    WorkingDistance = objective.WorkingDistance,
                    FN = objective.FN
                };
                // dic.Count equals loop at this point because exactly one entry is added per pass.
                dic.Add(dic.Count, model);
            }
            return dic;
        }
        // Channelで使用されているカメラを抽出
        private static Dictionary<int, Camera> GetCamera(MeasurementProtocol protocol)
        {
            // Keyed by camera number; the first enabled channel using a number supplies that
            // camera's settings and ID, so channels using cameras 2, 1, 2 give camera 2 ID 1 and
            // camera 1 ID 2.
            var dic = new Dictionary<int, Camera>();

            foreach (var ch in protocol.ImagingProtocol.EnabledChannels)
            {
                if (!dic.ContainsKey(ch.CameraSetting.Number))
                {
                    // Manufacturer is left empty and BitDepth is fixed at 16 whatever the camera
                    // settings are; pixel counts and cell sizes come from the camera device data.
                    var model = new Camera
                    {
                        ID = dic.Count + 1,
                        Name = ch.CameraSetting.Name,
                        Type = ch.CameraSetting.Caption,
                        Manufacturer = "",
                        PixelWidth = ch.CameraSetting.Camera.DeviceEffectiveHorizontalPixels_pixel,
                        PixelHeight = ch.CameraSetting.Camera.DeviceEffectiveVerticalPixels_pixel,
                        CameraPixelSizeX = ch.CameraSetting.Camera.HorizonalCellSize_um,
                        CameraPixelSizeY = ch.CameraSetting.Camera.VerticalCellSize_um,
                        BitDepth = 16
                    };
                    dic.Add(ch.CameraSetting.Number, model);
                }
            }
            return dic;
        }

        // Channelのみで使用されている光源を抽出
        private static Dictionary<int, LightSource> GetLightSource(MeasurementProtocol protocol, EquipmentConfiguration equip)
        {
            // Keyed by the channel's light source index, with IDs given in order of first use, as
            // with cameras; later channels sharing an index reuse the first model.
            var dic = new Dictionary<int, LightSource>();

            foreach (var ch in protocol.ImagingProtocol.EnabledChannels)
            {
                if (!dic.ContainsKey(ch.LightSource.LightSourceIndex))
                {
                    // Only light sources used by enabled channels are read from the equipment
                    // list.
                    var light = equip.LightSourceList.GetLightSource(ch.LightSource.LightSourceIndex);
                    // Any light source that is not a Laser is recorded as Incandescent with a null
                    // wavelength.
                    var model = new LightSource
                    {
                        ID = dic.Count + 1,
                        Name = light.Name,
                        Manufacturer = "",
                        Type = light is Laser ? LightSourceType.Laser : LightSourceType.Incandescent,
                        WaveLength = (light is Laser) ? ((Laser)light).WaveLength : (int?)null
                    };
                    dic.Add(ch.LightSource.LightSourceIndex, model);
                }
            }
            return dic;
        }

        // Channelでのみ使用されている蛍光フィルタを抽出
        private static Dictionary<string, EmissionFilter> GetEmissionFilter(MeasurementProtocol protocol, EquipmentConfiguration equip)
        {
            // Keyed by emission filter name, with IDs given in order of first use; the filter
            // details come from the equipment's filter list.
            var dic = new Dictionary<string, EmissionFilter>();

            foreach (var ch in protocol.ImagingProtocol.EnabledChannels)
            {
                if (!dic.ContainsKey(ch.Emission.Name))
                {
                    var filter = equip.EmissionFilters.GetFilter(ch.Emission.Name);
                    // A filter named Through gets no band center. BandRange is parsed from the
                    // name, so BP460/50 gets 50 and names without the BP prefix get null.
                    var model = new EmissionFilter
                    {
                        ID = dic.Count + 1,
                        Name = filter.Name,
                        Manufacturer = "",
                        BandCaption = filter.Name,
                        BandCenter = filter.Name == "Through" ? (int?)null : filter.WaveLength,
                        BandRange = GetBandRange(filter.Name)
                    };
                    dic.Add(ch.Emission.Name, model);
                }
            }
            return dic;
        }

        /// <summary>
        /// Takes the digits after the slash of a name like BP460/50, giving 50; names not starting
        /// with BP digits slash give null.
        /// </summary>
        private static int? GetBandRange(string str)
        {
            int? result = null;
            // Because [0-9]* allows zero digits, a name such as BP/ also passes this check; the
            // later parse then finds no digits and the result stays null.
            var reg = new Regex("^BP[0-9]*/[0-9]*");
            if (reg.IsMatch(str))
            {
                // Right-to-left, this finds the trailing digit run; when the name ends in other
                // text the match can be empty, TryParse fails and the result stays null.
                var reg2 = new Regex("[0-9]*", RegexOptions.RightToLeft);
                // int.TryParse also fails on a digit run too long for an int, which likewise
                // leaves the result null.
                if (int.TryParse(reg2.Match(str).Value, out int val2))
                {
                    result = val2;
                }
            }
            return result;
        }
    }
}
