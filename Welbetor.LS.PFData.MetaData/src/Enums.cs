namespace Welbetor.LS.PFData.MetaData {
  /// <summary>
  /// 光源タイプ
  /// </summary>
  public enum LightSourceType {
    /// <summary>レーザ</summary>
    Laser,
    /// <summary>ランプ</summary>
    Lamp,
    /// <summary>UVランプ</summary>
    UVLamp,
  }

  /// <summary>
  /// 光学方式タイプ
  /// </summary>
  public enum OpticalMethodType : int {
    /// <summary>指定なし</summary>
    Unspecified,
    /// <summary>共焦点蛍光</summary>
    ConfocalFluorescence,
    /// <summary>落射蛍光</summary>
    EpiFluorescence,
    /// <summary>位相差</summary>
    PhaseContrast,
    /// <summary>明視野</summary>
    BrightField,
    /// <summary>暗視野</summary>
    DarkField,
    // Methods the analyzer's views name: differential interference contrast, polarized
    // light, RHO, and the AF568/AF647 real-time epi-fluorescence channels.
    DIC,
    PL,
    RHO,
    RT_Epi_AF568,
    RT_Epi_AF647,
  }

  /// <summary>液浸タイプ</summary>
  public enum ImmersionType {
    /// <summary>
    /// The values are implicit 0 through 4, so changing their order changes the meaning of stored
    /// integers.
    /// </summary>
    Dry,
    Water,
    Oil,
    Glycerin,
    Silicone,
  }

  /// <summary>タイル画像形状タイプ</summary>
  public enum ShapeType {
    /// <summary>丸型</summary>
    Round,
    /// <summary>角形</summary>
    Rectangle,
    /// <summary>no container shape known</summary>
    Generic,
  }

  /// <summary>計測ブロック種類</summary>
  public enum MeasurementBlockType {
    /// <summary>3次元（Z平面指定方式は一律）</summary>
    ThreeD_Same_Z = 1,
    /// <summary>3次元（Z平面指定方式は画像ごとに指定）</summary>
    ThreeD_Each_Z = 2,
    /// <summary>2次元</summary>
    TwoD = 3,
    /// <summary>no block (the analyzer's channel view without a measurement block)</summary>
    Unkown = 0,
  }

  /// <summary>画像形式</summary>
  public enum ImageType {
    /// <summary>TIFF 16ビット</summary>
    TIFF_Gray16,
    /// <summary>TIFF 8ビット</summary>
    TIFF_Gray8,
    /// <summary>BMP</summary>
    BMP = 4,
    /// <summary>JPG</summary>
    JPG,
    /// <summary>PNG</summary>
    PNG
  }

  /// <summary>射影方法</summary>
  enum ProjectionType {
    /// <summary>射影なし</summary>
    None,
    /// <summary>最大値射影</summary>
    MaxIP,
    /// <summary>最小値射影</summary>
    MinIP,
    /// <summary>平均値射影</summary>
    AveIP,
    /// <summary>中央値射影</summary>
    MedianIP,
    /// <summary>加算射影</summary>
    SumIP,
    /// <summary>DPC射影</summary>
    DPC,
    /// <summary>アドバンス射影</summary>
    Advance,
  }

  /// <summary>オートフォーカスタイプ</summary>
  public enum AutoFocusType {
    /// <summary>レーザーオートフォーカスタイプ</summary>
    Laser,
    /// <summary>ソフトウェアオートフォーカスタイプ</summary>
    Software
  }

  /// <summary>
  /// ログ種類
  /// </summary>
  public enum LogType {
    /// <summary>エラー</summary>
    Error,
    /// <summary>警告</summary>
    Warning,
    /// <summary>情報</summary>
    Information,
    /// <summary>吐出情報</summary>
    Dispense,
  }
}
