using System;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Attributes;
using Welbetor.LS.ICM.Models.ModelData.Primitive;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary>カバーガラス潜沈型ガスケット（※注6）</summary>
  [Serializable]
  public class CoverGlassChamberGasket : HolderInfo
  {
    #region 属性

    /// <summary>ガスケットタイプ（※注14）</summary>
    public EGasketType GasketType { get; set; }

    /// <summary>試料保持時の試料保持位置の床面からの高さ</summary>
    public decimal SampleHoldingSurfaceFromBottom_mm { get; set; }
    #endregion
  }
}
