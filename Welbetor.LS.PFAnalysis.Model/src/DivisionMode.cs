namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 分割方法：以下の4種類から選択。
    /// </summary>
    public enum DivisionMode
    {
        /// <summary>
        /// R1: オブジェクト面積(XY)を基準に分割
        /// </summary>
        R1,
        /// <summary>
        /// R2: オブジェクト体積を基準に分割
        /// </summary>
        R2,
        /// <summary>
        /// R3: オブジェクト面積(XY)(Zスライド含む)を基準に分割
        /// </summary>
        R3,
        /// <summary>
        /// I1: オブジェクトの核輝度の積算を基準に分割
        /// </summary>
        I1 = 4,
        /// <summary>
        /// N: 分割無し
        /// </summary>
        None,
        R5,
        R6,
        CalcRegion,
        CalcRegionMorphologically,
        ExpandRegion,
        Rough3,
        Rough5,
    }
}
