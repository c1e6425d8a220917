/*
 * Collects everything built for one measurement block: the block record, per-channel info keyed by
 * an int, wells, lookup dictionaries for wells, lenses, cameras, light sources and filters, image
 * file info, the channel list and the timelapse setting. The Get…List methods flatten the
 * per-channel info into lazy sequences in the dictionary's enumeration order. GetTimelapsList
 * turns the timelapse setting into Timelaps records tagged with the block's ID. Block and
 * TimelapsSetting must both be set before GetTimelapsList is called, because both are dereferenced
 * there.
 */
namespace Welbetor.LS.PFData.MetaData.CQ1 {

  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// MeasurementBlock情報
  /// </summary>
  internal class CQ1MeasurementBlockInfo {

    private MeasurementBlock block;
    /// <summary>
    /// MeasurementBlock情報
    /// </summary>
    public MeasurementBlock Block {
      get { return this.block; }
      set { this.block = value; }
    }

    /// <summary>
    /// チャンネル情報
    /// </summary>
    private Dictionary<int, CQ1ChannelInfo> channelInfoDic = new Dictionary<int, CQ1ChannelInfo>();
    /// <summary>
    /// Getter : チャンネル情報
    /// </summary>
    internal Dictionary<int, CQ1ChannelInfo> ChannelInfoDic {
      get { return this.channelInfoDic; }
      set { this.channelInfoDic = value; }
    }

    private List<MeasurementWell> measurementWellList = new List<MeasurementWell>();
    /// <summary>
    /// ウェルリスト
    /// </summary>
    public List<MeasurementWell> MeasurementWellList {
      get { return this.measurementWellList; }
      set { this.measurementWellList = value; }
    }

    /// <summary>
    /// 画像ファイル情報
    /// </summary>
    private ICM.Models.ModelData.Schema.SaveImageFileInfo imageFileInfo;
    /// <summary>
    /// Getter : 画像ファイル情報
    /// </summary>
    public ICM.Models.ModelData.Schema.SaveImageFileInfo ImageFileInfo {
      get { return this.imageFileInfo; }
      set { this.imageFileInfo = value; }
    }

    /// <summary>
    /// チャンネルリスト
    /// </summary>
    private IEnumerable<ICM.Models.ModelData.Schema.Channel> channelList;
    /// <summary>
    /// Getter : チャンネルリスト
    /// </summary>
    public IEnumerable<ICM.Models.ModelData.Schema.Channel> ChannelList {
      get { return this.channelList; }
      set { this.channelList = value; }
    }

    /// <summary>
    /// ウェルの辞書
    /// </summary>
    private Dictionary<WellKey, Well> wellDic;
    public Dictionary<WellKey, Well> WellDic {
      get { return this.wellDic; }
      set { this.wellDic = value; }
    }

    /// <summary>
    /// 対物レンズの辞書
    /// </summary>
    private Dictionary<int, ObjectiveLens> objectiveLensDic;
    /// <summary>
    /// Getter : 対物レンズの辞書
    /// </summary>
    public Dictionary<int, ObjectiveLens> ObjectiveLensDic {
      get { return this.objectiveLensDic; }
      set { this.objectiveLensDic = value; }
    }

    /// <summary>
    /// カメラの辞書
    /// </summary>
    private Dictionary<int, Camera> cameraDic;
    /// <summary>
    /// Getter : カメラの辞書
    /// </summary>
    public Dictionary<int, Camera> CameraDic {
      get { return this.cameraDic; }
      set { this.cameraDic = value; }
    }

    /// <summary>
    /// 光源の辞書
    /// </summary>
    private Dictionary<int, LightSource> lightSourceDic;
    /// <summary>
    /// Getter : 光源の辞書
    /// </summary>
    public Dictionary<int, LightSource> LightSourceDic {
      get { return this.lightSourceDic; }
      set { this.lightSourceDic = value; }
    }

    /// <summary>
    /// フィルターの辞書
    /// </summary>
    private Dictionary<string, EmissionFilter> filterDic;
    /// <summary>
    /// Getter : フィルターの辞書
    /// </summary>
    public Dictionary<string, EmissionFilter> FilterDic {
      get { return this.filterDic; }
      set { this.filterDic = value; }
    }

    /// <summary>
    /// タイムラプス
    /// </summary>
    private ICM.Models.ModelData.Schema.R104.TimelapsSetting timelapsSetting;
    /// <summary>
    /// Getter : タイムラプス
    /// </summary>
    public ICM.Models.ModelData.Schema.R104.TimelapsSetting TimelapsSetting {
      get { return this.timelapsSetting; }
      set { this.timelapsSetting = value; }
    }

    /// <summary>
    /// Runs lazily through the current dictionary values each time the result is enumerated, so
    /// channels added between calls are included. Changing channelInfoDic while a sequence is being
    /// enumerated makes the Dictionary enumerator throw.
    /// </summary>
    public IEnumerable<Channel> GetChannelList() {
      foreach (CQ1ChannelInfo channelInfo in this.channelInfoDic.Values) {
        yield return channelInfo.Channel;
      }
    }

    /// <summary>
    /// Concatenates each channel's LightSourceParameter list, keeping the list order within each
    /// channel and the dictionary order across channels.
    /// </summary>
    public IEnumerable<LightSourceParameter> GetLightSourceParameterList() {
      foreach (CQ1ChannelInfo channelInfo in this.channelInfoDic.Values) {
        foreach (LightSourceParameter lightSourceParameter in channelInfo.LightSourceParameter) {
          yield return lightSourceParameter;
        }
      }
    }

    /// <summary>
    /// Flattens the per-channel Projection lists the same way as GetLightSourceParameterList.
    /// </summary>
    public IEnumerable<Projection> GetProjectionList() {
      foreach (CQ1ChannelInfo channelInfo in this.channelInfoDic.Values) {
        foreach (Projection projection in channelInfo.Projection) {
          yield return projection;
        }
      }
    }

    /// <summary>
    /// Only ETimelapseSelectType.Normal takes the event-based path. Every other value takes fast
    /// mode, which ignores lastTimepoint.
    /// </summary>
    public List<Timelaps> GetTimelapsList(int lastTimepoint) {
      if (this.timelapsSetting.TimelapseSelectType == ICM.Models.ModelData.Schema.R104.ETimelapseSelectType.Normal) {
        return this.GetTimelapsListNormalMode(lastTimepoint);
      }
      else {
        return this.GetTimelapsListFastMode();
      }
    }

    /// <summary>
    /// Keeps only events whose NumberTrigger falls in 1..lastTimepoint and sorts them ascending.
    /// For example, with lastTimepoint 10 and triggers 0, 5, 3 and 12, the kept triggers are 3 and
    /// 5, and the result is (1, base Interval), (3, its ChangingInterval), (5, its
    /// ChangingInterval). Events that share a trigger each produce their own record.
    /// </summary>
    private List<Timelaps> GetTimelapsListNormalMode(int lastTimepoint) {
      List<Timelaps> timelapsList = new List<Timelaps>();

      List<ICM.Models.ModelData.Schema.TimelapsEvent> events = this.timelapsSetting.TimelapsEventList.Where(
        timelapsEvent => (timelapsEvent.NumberTrigger > 0 && timelapsEvent.NumberTrigger <= lastTimepoint)
        ).OrderBy(
          timelapsEvent => timelapsEvent.NumberTrigger
        ).ToList();

      // Timepoint 1 must always have an interval. The base setting's Interval supplies it unless
      // an event already triggers at 1, in which case that event's ChangingInterval covers
      // timepoint 1.
      if (events.Count == 0 || events.First().NumberTrigger > 1) {
        Timelaps timelaps = new Timelaps() {
          BlockID = this.block.ID,
          Timepoint = 1,
          Interval = this.timelapsSetting.Interval,
          FromSetting = true,
        };
        timelapsList.Add(timelaps);
      }

      foreach (ICM.Models.ModelData.Schema.TimelapsEvent timelapsEvent in events) {
        Timelaps timelaps = new Timelaps() {
          BlockID = this.block.ID,
          Timepoint = timelapsEvent.NumberTrigger,
          Interval = timelapsEvent.ChangingInterval,
          FromSetting = true,
        };
        timelapsList.Add(timelaps);
      }

      return timelapsList;
    }

    private List<Timelaps> GetTimelapsListFastMode() {
      // One second is 10,000,000 ticks, so dividing by FPS gives the ticks per frame. FPS 4 gives
      // 2,500,000 ticks (0.25 s). FPS 3 gives 3,333,333.33…, which the long cast truncates to
      // 3,333,333. An FPS of 0 makes the decimal division throw DivideByZeroException.
      decimal fastIntervalTicks = (decimal)new TimeSpan(0, 0, 1).Ticks / this.timelapsSetting.FPS;
      Timelaps timelaps = new Timelaps() {
        BlockID = this.block.ID,
        Timepoint = 1,
        Interval = new TimeSpan((long)fastIntervalTicks),
        FromSetting = true,
      };

      // Fast mode produces a single record starting at timepoint 1 that covers the whole block.
      return new List<Timelaps>() { timelaps };
    }
  }
}
