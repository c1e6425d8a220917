namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 計測データのフィールド条件
    /// </summary>
    public enum FieldTargetType
    {
        /// <summary>
        /// すべてのフィールド
        /// </summary>
        All,
        /// <summary>
        /// 選択中のフィールド
        /// </summary>
        Selection,
        Is = 2,
        IsInclude,
    }
}
