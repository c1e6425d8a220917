namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ゲート解析の適用方法
    /// </summary>
    public enum GateAnalysisType
    {
        /// <summary>
        /// Values start at 1, so a default value of 0 matches no analysis type.
        /// </summary>
        Linear = 1,
        /// <summary>
        /// ゲート画面の頂点情報（の枠内）を解析対象とする　四分木モード
        /// </summary>
        Quadtree = 2,
        /// <summary>
        /// ゲート画面の頂点情報（の枠内）を解析対象とする　四分木モード（ヒンジあり）
        /// </summary>
        QuadtreeWithHinge = 3,
        /// <summary>
        /// ゲート画面の頂点情報（の枠内）を解析対象とする　ポリゴンモード
        /// </summary>
        Polygon = 4,
        /// <summary>
        /// ゲート画面の頂点情報（の枠内）を解析対象とする　矩形モード
        /// </summary>
        Rectangle = 5,
        /// <summary>
        /// ゲート画面の頂点情報（の枠内）を解析対象とする　楕円モード
        /// </summary>
        Ellipse = 6,
        /// <summary>
        /// ゲート設定結果を用いたAND/OR/NOTの集計をした結果を抽出する
        /// </summary>
        LogicGate = 7,
        /// <summary>
        /// カーブフィット(特徴量)（ML学習）
        /// </summary>
        MLFeature = 8,
        /// <summary>
        /// カーブフィット(画像)（ML学習）
        /// </summary>
        MLImage = 9,
        /// <summary>
        /// カーブフィット(ディープラーニング学習)
        /// </summary>
        DeepImage = 10,
        DeepImageResponse = 11,
        ObjectSorting = 16,
    }
}
