/*
 * Turns measurement settings and measurement records into database metadata for one measurement
 * block: channels, light-source parameters, projections, images, focus values, logs and a
 * timelapse entry. MetaChannelInfo wraps an ActionChannel, which ties one timeline action to its
 * channel descriptions, and builds one M.Channel from it. It then builds the light-source and
 * projection rows that point at that channel's ID, so GenDBCh has to run before the other two Gen
 * methods. MeasurementBlockInfo holds the block, its channels and the caller-filled lookup tables.
 * It keeps state across records: well entries, timepoint renumbering, first-seen times and last
 * time spans. CreateChannelFromActionIndexDic and UpdateConvertTimepoint prepare that state before
 * CreateImageInfo reads it, and images are converted one record at a time in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.PFData.MetaData.Model;

using MC = Welbetor.LS.BTS.Measurement.Data;
using M = Welbetor.LS.PFData.MetaData;
using PFU = Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
    /// <summary>
    /// One database channel built from one ActionChannel; its generated light-source and projection
    /// rows are kept beside the channel they refer to.
    /// </summary>
    internal class MetaChannelInfo
    {
        /// <summary>
        /// Null until GenDBCh runs; GenDBLightSourceParameter, GenProjection and
        /// MeasurementBlockInfo all read it afterwards.
        /// </summary>
        public M.Channel Ch_DB { get; set; }
        public List<M.LightSourceParameter> LightSourceParameterList
        {
            get { return lightSourceParameterList; }
            set { lightSourceParameterList = value; }
        }
        public List<M.Projection> ProjectionList
        {
            get { return projectionList; }
            set { projectionList = value; }
        }

        #region 追加

        internal ActionChannel AC
        {
            get { return ac; }
            set { ac = value; }
        }
        /// <summary>
        /// Each entry pairs a projection type with the ActionChannel whose images form it.
        /// GenProjection makes one row per entry, and GetAllReferenceData yields one extra tuple
        /// per entry for each timeline.
        /// </summary>
        internal Dictionary<ProjectionType, ActionChannel> ProjectionDic
        {
            get { return projectionDic; }
            set { projectionDic = value; }
        }

        /// <summary>
        /// Index is this instance's 1-based position in info.ChannelList, so the channel must
        /// already be in that list; otherwise IndexOf returns -1 and Index becomes 0. The
        /// objective, camera and filter lookups throw KeyNotFoundException for keys the caller has
        /// not registered.
        /// </summary>
        public void GenDBCh(MeasurementBlockInfo info, PFU.IDGenerator chIDGenerator)
        {
            // A non-positive InputLevel falls back to 65535 as the full-scale value. MinLevel and
            // MaxLevel are multiplied by it, so with InputLevel 0 a MaxLevel of 1 gives a
            // MaxContrast of 65535.
            var layerClolDepthInBit = ac.Ch_MRF.InputLevel > 0 ? ac.Ch_MRF.InputLevel : 65535;

            Ch_DB = new M.Channel()
            {
                ID = chIDGenerator.Create(),
                Index = info.ChannelList.IndexOf(this) + 1,
                BlockID = info.Block.ID,
                ObjectiveLensID = info.ObjectiveLensDic[ac.Ch_MES.ObjectiveID].ID,
                CameraID = info.CameraDic[ac.Ch_MRF.CameraNumber].ID,
                EmissionFilterID = info.FilterDic[ac.Ch_MES.Acquisition].ID,
                ExposureTime = ac.Ch_MES.ExposureTime,
                OpticalMethod = GetOpticalMethodType(),
                Binning = ac.Ch_MES.Binning,
                Gain = GetGain(),
                OffsetValue = 0,
                HasOriginalData = GetHasOriginalData(info.Block),
                IsAutoContrast = true,
                Color = ac.Ch_MES.ColorValue,
                MinContrast = ac.Ch_MES.MinLevel * layerClolDepthInBit,
                MaxContrast = ac.Ch_MES.MaxLevel * layerClolDepthInBit,
                Description = string.Format("Timeline:{0} Ch:{1} Action:{2}", ac.TimelineIndex, ac.Ch_MES.Ch, ac.ActionIndex),
            };

            // Runs after the initializer because it writes its Z fields into the new Ch_DB.
            SetChZParameter();
        }

        /// <summary>
        /// Matches the Kind string exactly. "DPC" is stored as bright field, and any unlisted or
        /// null kind becomes Unspecified.
        /// </summary>
        private OpticalMethodType GetOpticalMethodType()
        {
            switch (ac.Ch_MES.Kind)
            {
                case "ConfocalFluorescence": return OpticalMethodType.ConfocalFluorescence;
                case "Brightfield":
                case "DPC": return OpticalMethodType.BrightField;
                case "PhaseContrast": return OpticalMethodType.PhaseContrast;
                case "Epifluorescence": return OpticalMethodType.EpiFluorescence;
                default: return OpticalMethodType.Unspecified;
            }
        }

        /// <summary>
        /// Gives the EM gain as text when the camera type is missing or "CameraLink" and EMGain has
        /// a value. For "Andor" it gives the Andor parameter string unchanged. In every other case,
        /// including a CameraLink camera with no EMGain, it gives null.
        /// </summary>
        private string GetGain()
        {
            if ((ac.Ch_MES.CameraType == null || ac.Ch_MES.CameraType == "CameraLink")
                 && ac.Ch_MES.EMGain != null)
            {
                return ac.Ch_MES.EMGain.Value.ToString();
            }
            else if (ac.Ch_MES.CameraType == "Andor")
            {
                return ac.Ch_MES.AndorParameter;
            }

            return null;
        }

        /// <summary>
        /// In a 2D block, non-3D actions and 3D actions written as 3D have original data, DPC does
        /// not, and other 3D actions have it only when they take a single Z slice. In both kinds of
        /// 3D block, only a 3D action written as 3D has it.
        /// </summary>
        private bool GetHasOriginalData(MeasurementBlock block)
        {
            if (block.Type == MeasurementBlockType.TwoD)
            {
                // The last branch casts with 'as', so it relies on every non-DPC 3D action
                // implementing IActionAcquire3D; otherwise GetZSliceCount is called on null.
                if (!ac.Action.IsAction3D) return true;
                else if (ac.Action.IsWirte3D) return true;
                else if (ac.Action is MC.ActionAcquireDPC) return false;
                else return (ac.Action as MC.IActionAcquire3D).GetZSliceCount() == 1;
            }
            else if (block.Type == MeasurementBlockType.ThreeD_Same_Z)
            {
                return ac.Action.IsAction3D && ac.Action.IsWirte3D;
            }
            else
            {
                return ac.Action.IsAction3D && ac.Action.IsWirte3D;
            }
        }

        /// <summary>
        /// DPC always gets two slices, with step and range both 2×DeltaZ (DeltaZ 1.5 gives 3 and
        /// 3). Other 3D actions take the slice count from the action, SliceLength as the step, and
        /// Top−Bottom as the range (10 and 2 give 8). Everything else gets one slice, step 0 and no
        /// range. The bottom offset comes from the action in all cases.
        /// </summary>
        private void SetChZParameter()
        {
            // DPC is tested first, so it gets its own two-slice values even if it also matches the
            // 3D interface.
            if (ac.Action is MC.ActionAcquireDPC)
            {
                var act = ac.Action as MC.ActionAcquireDPC;
                Ch_DB.ZScliceCount = 2;
                Ch_DB.ZStep = act.DeltaZ * 2;
                Ch_DB.ZRange = act.DeltaZ * 2;
            }
            else if (ac.Action is MC.IActionAcquire3D)
            {
                var act = ac.Action as MC.IActionAcquire3D;
                Ch_DB.ZScliceCount = act.GetZSliceCount();
                Ch_DB.ZStep = act.SliceLength;
                Ch_DB.ZRange = act.TopDistance - act.BottomDistance;
            }
            else
            {
                Ch_DB.ZScliceCount = 1;
                Ch_DB.ZStep = 0;
                Ch_DB.ZRange = null;
            }

            Ch_DB.ZBottomOffset = ac.Action.GetZOffset();
        }

        /// <summary>
        /// Clearing first lets repeated calls rebuild the list without duplicates. Every
        /// light-source name must be a key in both LightSourceDic and LightSourcePowerDic, and a
        /// name listed twice gives two rows.
        /// </summary>
        public void GenDBLightSourceParameter(MeasurementBlockInfo info)
        {
            lightSourceParameterList.Clear();
            foreach (var sourceName in ac.Ch_MES.LightSourceName)
            {
                var param = new M.LightSourceParameter()
                {
                    ChannelID = Ch_DB.ID,
                    LightSourceID = info.LightSourceDic[sourceName].ID,
                    Power = info.LightSourcePowerDic[sourceName],
                    LaserEnhancement = false,
                };
                LightSourceParameterList.Add(param);
            }
        }

        /// <summary>
        /// Rebuilt from scratch on each call; both Name and ProjectionType hold the enum member's
        /// name.
        /// </summary>
        public void GenProjection()
        {
            projectionList.Clear();
            foreach (var projection in projectionDic)
            {
                var param = new M.Projection()
                {
                    ChannelID = Ch_DB.ID,
                    Name = projection.Key.ToString(),
                    ProjectionType = projection.Key.ToString(),
                };
                projectionList.Add(param);
            }
        }

        /// <summary>
        /// For each merged timeline, yields the channel's own ActionChannel with a null projection,
        /// then one tuple per projection entry. Two timelines and one projection give four tuples.
        /// Evaluation is lazy, so later changes to the dictionaries show up in enumerations that
        /// have not run yet.
        /// </summary>
        public IEnumerable<Tuple<int, MC.Timeline, ActionChannel, ProjectionType?>> GetAllReferenceData()
        {
            foreach (var timeline in AC.MargedTimeline)
            {
                yield return new Tuple<int, MC.Timeline, ActionChannel, ProjectionType?>(timeline.Key, timeline.Value, ac, null);
                foreach (var projection in ProjectionDic)
                {
                    yield return new Tuple<int, MC.Timeline, ActionChannel, ProjectionType?>(timeline.Key, timeline.Value, projection.Value, projection.Key);
                }
            }
        }

        /// <summary>
        /// No initializer, so it stays null until AC is assigned; every Gen method and the Get
        /// helpers dereference it.
        /// </summary>
        ActionChannel ac;
        List<M.LightSourceParameter> lightSourceParameterList = new List<M.LightSourceParameter>();
        List<M.Projection> projectionList = new List<M.Projection>();
        Dictionary<ProjectionType, ActionChannel> projectionDic = new Dictionary<ProjectionType, ActionChannel>();

        #endregion
    }

    /// <summary>
    /// Ties one action of a timeline (with its indices) to the Ch_MES and Ch_MRF channel
    /// descriptions that MetaChannelInfo reads.
    /// </summary>
    internal class ActionChannel
    {
        public int TimelineIndex { get; set; }
        public MC.Timeline Timeline { get; set; }
        /// <summary>
        /// Keyed by timeline index; the key travels with the timeline into reference tuples and
        /// GetRefTimelineList.
        /// </summary>
        public Dictionary<int, MC.Timeline> MargedTimeline { get; set; }
        public int ActionIndex { get; set; }
        public MC.ActionItem Action { get; set; }
        public MC.Channel Ch_MES { get; set; }
        public MC.MeasurementChannel Ch_MRF { get; set; }
        /// <summary>
        /// Reflects only whether the action writes 3D data, not whether it acquires in 3D.
        /// </summary>
        public bool Is3DChannel { get { return Action.IsWirte3D; } }

        /// <summary>
        /// Only 3D actions that are not written as 3D produce a projection. Types are compared
        /// exactly, so a subclass of a listed action returns null. A true MIP flag wins over
        /// ImageProcessing; MIP null with ImageProcessing "Average" gives AveIP.
        /// </summary>
        public ProjectionType? GetProjection()
        {
            if (Action.IsAction3D && !Action.IsWirte3D)
            {
                if (Action.GetType() == typeof(MC.ActionAcquire3D))
                {
                    var action = Action as MC.ActionAcquire3D;
                    // The 'is bool' test lets MIP be null or a non-bool without throwing; both
                    // fall through to ImageProcessing.
                    if (action.MIP is bool && (bool)action.MIP)
                    {
                        return ProjectionType.MaxIP;
                    }
                    return GetProjection(action.ImageProcessing);
                }
                else if (Action.GetType() == typeof(MC.ActionAcquireBF3D))
                {
                    var action = Action as MC.ActionAcquireBF3D;
                    return GetProjection(action.ImageProcessing);
                }
                else if (Action.GetType() == typeof(MC.ActionAcquireDPC))
                {
                    return ProjectionType.DPC;
                }
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match; an unlisted string returns null, just like a null input.
        /// </summary>
        private ProjectionType? GetProjection(string type)
        {
            if (type == null) return null;

            var proj = (ProjectionType?)null;
            switch (type)
            {
                case "Maximum": proj = ProjectionType.MaxIP; break;
                case "Minimum": proj = ProjectionType.MinIP; break;
                case "Average": proj = ProjectionType.AveIP; break;
                case "Sum": proj = ProjectionType.SumIP; break;
            }

            return proj;
        }
    }

    /// <summary>
    /// Per-block working state, shared by every record converted for that block.
    /// </summary>
    internal class MeasurementBlockInfo
    {
        public MeasurementBlock Block { get; set; }
        public List<MetaChannelInfo> ChannelList
        {
            get
            {
                return channelList;
            }
            set
            {
                channelList = value;
            }
        }
        /// <summary>
        /// Stays null until CreateChannelFromActionIndexDic runs; GetTime indexes it for connected
        /// images.
        /// </summary>
        public Dictionary<int, MetaChannelInfo> ChannelFromActionIndexDic
        {
            get
            {
                return channelFromActionIndexDic;
            }
            set
            {
                channelFromActionIndexDic = value;
            }
        }
        public Dictionary<WellKey, M.MeasurementWell> MeasurementWellDic
        {
            get
            {
                return measurementWellDic;
            }
            set
            {
                measurementWellDic = value;
            }
        }
        /// <summary>
        /// Set by UpdateConvertTimepoint. When true, records keep their own timepoints and the
        /// conversion table is not consulted.
        /// </summary>
        public bool UseRecordTimepoint
        {
            get
            {
                return useRecordTimepoint;
            }
            set
            {
                useRecordTimepoint = value;
            }
        }

        /// <summary>
        /// Maps (timeline index, record timepoint) to the timepoint written out. The caller fills
        /// the keys, and UpdateConvertTimepoint assigns the values.
        /// </summary>
        public Dictionary<TimepointConvertKey, int> TimepointConvertDic
        {
            get { return timepointConvertDic; }
            set { timepointConvertDic = value; }
        }
        /// <summary>
        /// The first time seen for each image position and channel. The key has a null timepoint,
        /// so one entry covers all timepoints.
        /// </summary>
        public Dictionary<ImageKey, DateTimeOffset> FirstMeasurementTime
        {
            get { return firstMeasurementTimeDic; }
            set { firstMeasurementTimeDic = value; }
        }
        /// <summary>
        /// The most recent span computed per key, which GetTime reads when it offsets connected
        /// images.
        /// </summary>
        public Dictionary<ImageKey, TimeSpan> LastMeasurementTimeSpanDic
        {
            get { return lastMeasurementTimeSpanDic; }
            set { lastMeasurementTimeSpanDic = value; }
        }
        /// <summary>
        /// The caller fills these lookup tables; indexing them with an absent key throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<WellKey, M.Well> WellDic { get; set; }
        public Dictionary<int, M.ObjectiveLens> ObjectiveLensDic { get; set; }
        public Dictionary<int, M.Camera> CameraDic { get; set; }
        public Dictionary<string, M.LightSource> LightSourceDic { get; set; }
        public Dictionary<string, int> LightSourcePowerDic { get; set; }
        public Dictionary<string, M.EmissionFilter> FilterDic { get; set; }

        /// <summary>
        /// Used for records outside any block, so the timepoint is kept raw and " (unconverted)" is
        /// appended whenever one is present. For example, no well, field 3, timepoint 2 and channel
        /// 1 gives " F3 T2 C1 (unconverted)".
        /// </summary>
        public static M.MeasurementLog CreateMeasurementLogNoBlock(
            Dictionary<WellKey, M.Well> wellDic,
            PFU.WellNameConvertor.ConvertMode wellNameMode,
            MC.MeasurementRecord record)
        {
            string converteedWellName = null;

            var log = CreateMeasurementLogBase(wellDic, wellNameMode, record, out converteedWellName);
            log.TimePoint = record.TimePoint;
            log.Ch = record.Ch;

            var unconvert = "";
            if (record.TimePoint != null)
            {
                unconvert = " (unconverted)";
            }
            log.Message = CreateLogMessage(converteedWellName, log) + unconvert;

            return log;
        }

        /// <summary>
        /// AreaIndex prefers the partial tile index over the field index. The well is set only when
        /// both column and row exist, and then the well must be in wellDic; otherwise wellName
        /// stays null.
        /// </summary>
        public static M.MeasurementLog CreateMeasurementLogBase(Dictionary<WellKey, M.Well> wellDic, PFU.WellNameConvertor.ConvertMode wellNameMode, MC.MeasurementRecord record, out string wellName)
        {
            var log = new M.MeasurementLog()
            {
                Type = GetLogType(record.Type),
                Time = record.Time,
                AreaIndex = record.PartialTileIndex ?? record.FieldIndex,
                FieldIndex = record.FieldIndex,
                ZIndex = record.ZIndex,
                X = record.X,
                Y = record.Y,
                Z = record.Z,
                DetailMessage = record.Value,
            };

            wellName = null;

            if (record.Column != null && record.Row != null)
            {
                var key = new WellKey(record.Column.Value, record.Row.Value);
                log.WellID = wellDic[key].ID;
                wellName = PFU.WellNameConvertor.ColRowToWellName(record.Column.Value, record.Row.Value, wellNameMode, ".");
            }

            return log;
        }

        /// <summary>
        /// Case-sensitive: only "ERR" and "WARN" are recognised, and anything else, null included,
        /// is Information.
        /// </summary>
        private static M.LogType GetLogType(string val)
        {
            var logTypeKey = "ERR";
            var logTypeWarning = "WARN";
            M.LogType logType;
            if (val == logTypeKey)
            {
                logType = M.LogType.Error;
            }
            else if (val == logTypeWarning)
            {
                logType = M.LogType.Warning;
            }
            else
            {
                logType = M.LogType.Information;
            }

            return logType;
        }

        /// <summary>
        /// Adds the parts in the order well, F, T, Z, C, each only when present, so a message with
        /// no well starts with a space. If nothing applies, the log type's name (e.g. "Error") is
        /// used instead.
        /// </summary>
        private static string CreateLogMessage(string wellName, M.MeasurementLog log)
        {
            var message = new StringBuilder();
            if (wellName != null)
            {
                message.Append(wellName);
            }
            if (log.FieldIndex != null)
            {
                message.Append($" F{log.FieldIndex.Value}");
            }
            if (log.TimePoint != null)
            {
                message.Append($" T{log.TimePoint.Value}");
            }
            if (log.ZIndex != null)
            {
                message.Append($" Z{log.ZIndex.Value}");
            }
            if (log.Ch != null)
            {
                message.Append($" C{log.Ch.Value}");
            }
            if (message.Length <= 0)
            {
                return log.Type.ToString();
            }

            return message.ToString();
        }

        /// <summary>
        /// Every channel must already have Ch_DB. For each action index it keeps the channel with
        /// the smallest Index, so channels 2 and 4 on action 7 leave 2, whatever their list order.
        /// </summary>
        public void CreateChannelFromActionIndexDic()
        {
            channelFromActionIndexDic = new Dictionary<int, MetaChannelInfo>();
            foreach (var ch in channelList)
            {
                if (!channelFromActionIndexDic.ContainsKey(ch.AC.ActionIndex) || ch.Ch_DB.Index < channelFromActionIndexDic[ch.AC.ActionIndex].Ch_DB.Index)
                {
                    channelFromActionIndexDic[ch.AC.ActionIndex] = ch;
                }
            }
        }

        /// <summary>
        /// Lazy; each enumeration reflects the channel list as it is at that moment.
        /// </summary>
        public IEnumerable<M.Channel> GetChannelList()
        {
            foreach (var ch in channelList)
            {
                yield return ch.Ch_DB;
            }
        }

        public IEnumerable<M.LightSourceParameter> GetLightSourceParameterList()
        {
            foreach (var ch in channelList)
            {
                foreach (var lightSourceParameter in ch.LightSourceParameterList)
                {
                    yield return lightSourceParameter;
                }
            }
        }

        public IEnumerable<M.Projection> GetProjectionList()
        {
            foreach (var ch in channelList)
            {
                foreach (var projection in ch.ProjectionList)
                {
                    yield return projection;
                }
            }
        }

        /// <summary>
        /// Keeps one entry per timeline object; the key kept is the first one met while walking
        /// channels in list order. The same timeline under keys 1 and 3 yields only (1, timeline)
        /// if key 1 comes first.
        /// </summary>
        public HashSet<Tuple<int, MC.Timeline>> GetRefTimelineList()
        {
            List<MC.Timeline> refTimelines = new List<MC.Timeline>();
            HashSet<Tuple<int, MC.Timeline>> margedRefTimelines = new HashSet<Tuple<int, MC.Timeline>>();
            foreach (var ch in ChannelList)
            {
                foreach (var margedTimeline in ch.AC.MargedTimeline)
                {
                    if (!refTimelines.Contains(margedTimeline.Value))
                    {
                        refTimelines.Add(margedTimeline.Value);
                        margedRefTimelines.Add(new Tuple<int, MC.Timeline>(margedTimeline.Key, margedTimeline.Value));
                    }
                }
            }

            return margedRefTimelines;
        }

        /// <summary>
        /// When any channel has a live option, record timepoints are used as they are. Otherwise
        /// keys are renumbered from 1 by record timepoint, regardless of timeline index: (1,5),
        /// (2,2), (1,9) become 2, 1, 3. ToArray copies the keys, since writing values while
        /// enumerating the dictionary would throw.
        /// </summary>
        public void UpdateConvertTimepoint()
        {
            useRecordTimepoint = (GetLiveActionChannel() != null);

            if (!useRecordTimepoint)
            {
                int timepoint = 1;
                foreach (var item in timepointConvertDic.OrderBy((item) => item.Key.Timepoint).Select((item) => item.Key).ToArray())
                {
                    timepointConvertDic[item] = timepoint;
                    timepoint++;
                }
            }
        }

        /// <summary>
        /// Returns the first channel in list order whose action has a live option, or null.
        /// </summary>
        public ActionChannel GetLiveActionChannel()
        {
            foreach (var ch in ChannelList)
            {
                if (ch.AC.Action.HasLiveOption)
                {
                    return ch.AC;
                }
            }

            return null;
        }

        /// <summary>
        /// No initializer; ChannelList must be set before any method that walks the channels.
        /// </summary>
        List<MetaChannelInfo> channelList;
        Dictionary<int, MetaChannelInfo> channelFromActionIndexDic;
        bool useRecordTimepoint;
        Dictionary<WellKey, M.MeasurementWell> measurementWellDic = new Dictionary<WellKey, M.MeasurementWell>();
        Dictionary<TimepointConvertKey, int> timepointConvertDic = new Dictionary<TimepointConvertKey, int>();
        Dictionary<ImageKey, DateTimeOffset> firstMeasurementTimeDic = new Dictionary<ImageKey, DateTimeOffset>();
        Dictionary<ImageKey, TimeSpan> lastMeasurementTimeSpanDic = new Dictionary<ImageKey, TimeSpan>();

        /// <summary>
        /// Returns null unless column, row, field, Z index and timepoint are all present. Area is
        /// the partial tile index if present, else 1 on a "TiledPosition" timeline, else the field.
        /// Projection images always get Z 0. Time must be set before GetTimeSpan, which reads it.
        /// </summary>
        public M.ImageInfo CreateImageInfo(MC.MeasurementRecord record, MetaChannelInfo ch, MC.Timeline timeline, int sizeID, ProjectionType? projection)
        {
            if (record.Column == null || record.Row == null || record.FieldIndex == null || record.ZIndex == null || record.TimePoint == null)
            {
                return null;
            }

            var measurementWell = GetMeasurementWell(record.Column.Value, record.Row.Value);
            int area;
            if (record.PartialTileIndex != null)
            {
                area = record.PartialTileIndex.Value;
            }
            else if (timeline.PointSequence.Method == "TiledPosition")
            {
                area = 1;
            }
            else
            {
                area = record.FieldIndex.Value;
            }

            var image = new M.ImageInfo()
            {
                BlockID = Block.ID,
                WellID = measurementWell.WellID,
                Column = record.Column.Value,
                Row = record.Row.Value,
                AreaIndex = area,
                FieldIndex = record.FieldIndex.Value,
                ZIndex = projection == null ? record.ZIndex.Value : 0,
                Ch = ch.Ch_DB.Index,
                ImageType = ImageType.TIFF_Gray16,
                IsProjection = (projection != null),
                ProjectionType = (projection == null ? null : projection.Value.ToString()),
                SizeID = sizeID,
                Path = record.Value,
            };

            if (record.X != null)
            {
                image.X = record.X.Value;
            }
            if (record.Y != null)
            {
                image.Y = record.Y.Value;
            }
            if (record.Z != null)
            {
                image.Z = record.Z.Value;
            }

            // If the (timeline, timepoint) pair is absent from the conversion table, GetTimepoint
            // returns null and .Value throws InvalidOperationException.
            image.TimePoint = (GetTimepoint(record)).Value;
            // The DateTime converts implicitly to DateTimeOffset; local and unspecified kinds take
            // the local time-zone offset.
            image.Time = (DateTimeOffset)GetTime(record, image, ch, channelFromActionIndexDic);
            image.TimeSpan = GetTimeSpan(image);

            // Block maxima and well counts only grow, so they end at the largest values among all
            // converted images.
            UpdateMeasurementBlock(Block, image.AreaIndex, image.FieldIndex, image.TimePoint, image.ZIndex);
            UpdateMeasurementWell(measurementWell, image.AreaIndex, image.FieldIndex);

            return image;
        }

        /// <summary>
        /// Creates the well entry on first use with counts of 1; UpdateMeasurementWell raises them
        /// later.
        /// </summary>
        private M.MeasurementWell GetMeasurementWell(int col, int row)
        {
            var key = new WellKey(col, row);

            if (!measurementWellDic.ContainsKey(key))
            {
                var well = new M.MeasurementWell()
                {
                    BlockID = Block.ID,
                    WellID = WellDic[key].ID,
                    FieldCount = 1,
                    AreaCount = 1,
                };
                measurementWellDic.Add(key, well);
            }

            return measurementWellDic[key];
        }

        /// <summary>
        /// In record mode, TimePoint must be non-null. In conversion mode, both TimelineIndex and
        /// TimePoint must be non-null, and an unknown pair returns null instead of throwing.
        /// </summary>
        private int? GetTimepoint(MC.MeasurementRecord record)
        {
            int? timepoint;
            if (useRecordTimepoint)
            {
                timepoint = record.TimePoint;
                return timepoint.Value;
            }
            else
            {
                timepoint = record.TimelineIndex;
                var timelineIndex = timepoint.Value;
                timepoint = record.TimePoint;
                var key = new TimepointConvertKey(timelineIndex, timepoint.Value);
                if (!timepointConvertDic.ContainsKey(key))
                {
                    timepoint = null;
                    return timepoint;
                }
                return timepointConvertDic[key];
            }
        }

        /// <summary>
        /// For a connected image, adds the last span recorded for the connected action's channel at
        /// the same column, row, field and Z. A 10:00:00 record with a stored 00:00:05 becomes
        /// 10:00:05. With no stored span the time is unchanged. The connected action index must be
        /// in the dictionary.
        /// </summary>
        private DateTime GetTime(MC.MeasurementRecord record, M.ImageInfo imageInfo, MetaChannelInfo ch, Dictionary<int, MetaChannelInfo> channelFromActionIndexDic)
        {
            var time = record.Time;
            if (record.IsConnectedImage)
            {
                var connectedActionIndex = ch.AC.Action.GetConnectedAction();
                var connectedCh = channelFromActionIndexDic[connectedActionIndex].Ch_DB.Index;
                var key = new ImageKey(imageInfo.Column, imageInfo.Row, imageInfo.FieldIndex, imageInfo.ZIndex, null, connectedCh);
                if (lastMeasurementTimeSpanDic.ContainsKey(key))
                {
                    time = time + lastMeasurementTimeSpanDic[key];
                }
            }

            return time;
        }

        /// <summary>
        /// The first image per key stores its time and gets zero. Later images get their distance
        /// from it, clamped at zero: first 10:00 and this 10:02 give 2 minutes. The result is also
        /// kept as the key's last span for GetTime.
        /// </summary>
        private TimeSpan? GetTimeSpan(M.ImageInfo imageInfo)
        {
            if (imageInfo.Time == null) return null;

            var key = new ImageKey(imageInfo.Column, imageInfo.Row, imageInfo.FieldIndex, imageInfo.ZIndex, null, imageInfo.Ch);
            var timeSpan = TimeSpan.Zero;
            if (firstMeasurementTimeDic.ContainsKey(key))
            {
                var firstTime = firstMeasurementTimeDic[key];
                timeSpan = imageInfo.Time.Value > firstTime ? imageInfo.Time.Value - firstTime : TimeSpan.Zero;
            }
            else
            {
                firstMeasurementTimeDic.Add(key, imageInfo.Time.Value);
            }

            lastMeasurementTimeSpanDic[key] = timeSpan;

            return timeSpan;
        }

        /// <summary>
        /// Raises the block's area, field, timepoint and Z maxima to the given values where they
        /// are larger.
        /// </summary>
        private void UpdateMeasurementBlock(MeasurementBlock block, int area, int field, int timepoint, int zIndex)
        {
            if (block.AMax < area) { block.AMax = area; }
            if (block.FMax < field) { block.FMax = field; }
            if (block.TMax < timepoint) { block.TMax = timepoint; }
            if (block.ZMax < zIndex) { block.ZMax = zIndex; }
        }

        private void UpdateMeasurementWell(M.MeasurementWell well, int area, int field)
        {
            if (well.AreaCount < area) { well.AreaCount = area; }
            if (well.FieldCount < field) { well.FieldCount = field; }
        }

        /// <summary>
        /// Returns null when a position part is missing or Value is not an integer. TimePoint can
        /// still be null if the pair is not in the conversion table.
        /// </summary>
        public M.FocusValue CreateFocusValue(MC.MeasurementRecord record)
        {
            int val;

            if (record.Column == null || record.Row == null || record.FieldIndex == null || record.ZIndex == null || record.TimePoint == null)
            {
                return null;
            }
            if (!int.TryParse(record.Value, out val))
            {
                return null;
            }

            WellKey wellKey = new WellKey(record.Column.Value, record.Row.Value);

            var focus = new M.FocusValue()
            {
                Type = M.AutoFocusType.Software,
                Time = record.Time,
                BlockID = Block.ID,
                WellID = WellDic[wellKey].ID,
                AreaIndex = record.PartialTileIndex ?? record.FieldIndex,
                FieldIndex = record.FieldIndex,
                TimePoint = GetTimepoint(record),
                X = record.X,
                Y = record.Y,
                Value = val,
            };

            return focus;
        }


        /// <summary>
        /// Unlike the no-block log, the timepoint goes through GetTimepoint, and the channel is the
        /// database channel index.
        /// </summary>
        public M.MeasurementLog CreateMeasurementLog(PFU.WellNameConvertor.ConvertMode wellNameMode, MC.MeasurementRecord record, MetaChannelInfo ch)
        {
            string converteedWellName = null;

            var log = CreateMeasurementLogBase(WellDic, wellNameMode, record, out converteedWellName);
            log.BlockID = Block.ID;
            log.TimePoint = record.TimePoint == null ? (int?)null : GetTimepoint(record);
            log.Ch = ch.Ch_DB.Index;
            log.Message = CreateLogMessage(converteedWellName, log);

            return log;
        }

        /// <summary>
        /// With no live channel, uses the first reference timeline's Interval as seconds (30 gives
        /// 30 s). With a live channel, uses the live option's Interval as milliseconds (500 gives
        /// 0.5 s). First() throws if no channel has any timeline.
        /// </summary>
        public M.Timelaps GetTimelaps()
        {
            // if（LiveImaging)ならLiveOptionから、それ以外ならUIのTimelapsの値を使う。
            var interval = TimeSpan.Zero;
            var liveCh = GetLiveActionChannel();
            if (liveCh == null)
            {
                var timeline = GetRefTimelineList().First().Item2;
                interval = new TimeSpan(0, 0, timeline.Interval);
            }
            else
            {
                var liveOption = liveCh.Action.GetLiveOption();
                interval = new TimeSpan(0, 0, 0, 0, liveOption.Interval);
            }

            return new M.Timelaps()
            {
                BlockID = Block.ID,
                Timepoint = 1,
                Interval = interval,
                FromSetting = true,
            };
        }
    }
}
