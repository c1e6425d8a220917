/*
 * Extends the shared conversion parameters with a choice of where the imaging time comes from,
 * either the file's last-modified date or its image description. GenDefault builds an instance and
 * fills in the base defaults through SetDefault.
 */
namespace Welbetor.LS.PFData.MetaData.CQ1 {

  /// <summary>
  /// 変換パラメータ
  /// </summary>
  public class CQ1MetaDataConvertParameter : MetaDataConvertParameter {

    /// <summary>
    /// CQ1MetaDataConvertor.CreateParameter casts convParam[0] straight to this enum, so the
    /// numeric values 0 and 1 are what callers pass.
    /// </summary>
    public enum ImagingTimeMode : int {
      LastModifiedDate = 0,
      ImageDescription = 1,
    }

    private ImagingTimeMode timeMode;
    public ImagingTimeMode TimeMode {
      get { return this.timeMode; }
      set { this.timeMode = value; }
    }

    internal static CQ1MetaDataConvertParameter GenDefault() {
      CQ1MetaDataConvertParameter parameter = new CQ1MetaDataConvertParameter();
      SetDefault(parameter);
      return parameter;
    }
  }
}
