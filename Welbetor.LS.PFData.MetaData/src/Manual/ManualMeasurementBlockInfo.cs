/*
 * Holds what is gathered for one measurement block: the block itself, optional begin and end
 * times, the wells to image keyed by WellKey, and int-keyed lookups and lists for wells, objective
 * lenses, cameras, light sources, their parameters, emission filters and channels. Only the
 * measurement-well dictionary and the channel list start as empty collections; every other
 * collection is null until assigned, so code that reads them must set them first or check for
 * null. The properties hand out the stored references, so changes made through them affect this
 * object.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    class ManualMeasurementBlockInfo
    {
        MeasurementBlock block;
        /// <summary>
        /// Nullable, so a block with no recorded time keeps null rather than a default date.
        /// </summary>
        DateTimeOffset? beginTime;
        DateTimeOffset? endTime;

        /// <summary>
        /// Target wells for imaging in this block
        /// </summary>
        Dictionary<WellKey, MeasurementWell> measurementWellDic = new Dictionary<WellKey, MeasurementWell>();

        /// <summary>
        /// The int keys of this dictionary and of the lens and camera dictionaries are chosen by
        /// whoever assigns them; nothing in this class ties them to WellKey.
        /// </summary>
        Dictionary<int, Well> wellDic;
        Dictionary<int, ObjectiveLens> objectiveLensDic;
        Dictionary<int, Camera> cameraDic;
        List<LightSource> lightSourceList;
        List<LightSourceParameter> lightSourceParameterList;
        List<EmissionFilter> filterList;
        List<Channel> channelList = new List<Channel>();

        public MeasurementBlock Block
        {
            get { return block; }
            set { block = value; }
        }

        public Dictionary<WellKey, MeasurementWell> MeasurementWellDic
        {
            get { return measurementWellDic; }
            set { measurementWellDic = value; }
        }

        public DateTimeOffset? BeginTime
        {
            get { return beginTime; }
            set { beginTime = value; }
        }

        public DateTimeOffset? EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public Dictionary<int, Well> WellDic
        {
            get { return wellDic; }
            set { wellDic = value; }
        }

        public Dictionary<int, ObjectiveLens> ObjectiveLensDic
        {
            get { return objectiveLensDic; }
            set { objectiveLensDic = value; }
        }

        public Dictionary<int, Camera> CameraDic
        {
            get { return cameraDic; }
            set { cameraDic = value; }
        }

        public List<LightSource> LightSourceList
        {
            get { return lightSourceList; }
            set { lightSourceList = value; }
        }

        public List<LightSourceParameter> LightSourceParameterList
        {
            get { return lightSourceParameterList; }
            set { lightSourceParameterList = value; }
        }

        public List<EmissionFilter> FilterList
        {
            get { return filterList; }
            set { filterList = value; }
        }

        public List<Channel> ChannelList
        {
            get { return channelList; }
            set { channelList = value; }
        }

    }
}
