namespace Welbetor.LS.PFData.MetaData.Manual {
  /// <summary>Image Key enum</summary>
  public enum ImageKeys {
    /// <summary>Column</summary>
    Column,
    /// <summary>Row</summary>
    Row,
    /// <summary>Timepoint</summary>
    Timepoint,
    /// <summary>Field</summary>
    Field,
    /// <summary>Z</summary>
    Z,
    /// <summary>Ch</summary>
    Ch
  }
}
