/*
 * Holds the data gathered for one channel: a Channel record, a schema Channel, and lists of light
 * source parameters and projections. Both lists start as empty lists rather than null, so
 * CQ1MeasurementBlockInfo can loop over them without a null check unless a setter replaces them.
 */
namespace Welbetor.LS.PFData.MetaData.CQ1 {
  using System.Collections.Generic;

  /// <summary>
  /// チャンネル情報を格納するクラス
  /// </summary>
  internal class CQ1ChannelInfo {

    private Channel channel;
    /// <summary>
    /// チャンネル情報
    /// </summary>
    public Channel Channel {
      get { return this.channel; }
      set { this.channel = value; }
    }

    private ICM.Models.ModelData.Schema.Channel baseChannel;
    /// <summary>
    /// チャンネル情報
    /// </summary>
    public ICM.Models.ModelData.Schema.Channel BaseChannel {
      get { return this.baseChannel; }
      set { this.baseChannel = value; }
    }

    /// <summary>
    /// Created empty, so a channel with no light source parameters adds nothing when
    /// CQ1MeasurementBlockInfo flattens the lists.
    /// </summary>
    private List<LightSourceParameter> lightSourceParameterList = new List<LightSourceParameter>();
    /// <summary>
    /// 光源パラメーター
    /// </summary>
    public List<LightSourceParameter> LightSourceParameter {
      get { return this.lightSourceParameterList; }
      set { this.lightSourceParameterList = value; }
    }

    private List<Projection> projection = new List<Projection>();
    /// <summary>
    /// 投影情報
    /// </summary>
    public List<Projection> Projection {
      get { return this.projection; }
      set { this.projection = value; }
    }
  }
}
