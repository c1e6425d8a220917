namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ピーク情報
    /// </summary>
    public class PeakInfo
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public PeakInfo()
        {

        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="p">ピーク位置</param>
        /// <param name="i">ピーク強度</param>
        public PeakInfo(int p, int i)
        {
            // N, Ix, IR, PosRel and Surface keep their defaults.
            P = p;
            I = i;
        }

        /// <summary>
        /// ピーク番号取得・設定
        /// </summary>
        /// <value>ピーク番号</value>
        public int N { get; set; }

        /// <summary>
        /// ピーク位置取得・設定
        /// </summary>
        /// <value>ピーク位置</value>
        public int P { get; set; }

        /// <summary>
        /// ピーク強度取得・設定
        /// </summary>
        /// <value>ピーク強度</value>
        public int I { get; set; }

        /// <summary>
        /// ピーク強度比取得・設定
        /// </summary>
        /// <value>ピーク強度比</value>
        public float IR { get; set; }

        /// <summary>
        /// ピークレベル
        /// </summary>
        /// <value>ピークレベル</value>
        public EPeakLevel PeakLevel { get; set; }

        /// <summary>
        /// ピーク順番
        /// </summary>
        /// <value>ピーク順番</value>
        public int Ix { get; set; }

        /// <summary>
        /// ピーク位置（相対）
        /// </summary>
        /// <value>ピーク位置（相対）</value>
        public int PosRel { get; set; }

        /// <summary>
        /// 面の表裏
        /// </summary>
        public ESurface Surface { get; set; }

        public override string ToString()
        {
            return "N" + N.ToString()
                + " P" + P.ToString()
                + " I" + I.ToString()
                + " PosIx" + Ix.ToString()
                + " PRel" + PosRel.ToString()
                + " IR" + IR.ToString();
        }

        /// <summary>
        /// コンストラクタ生成用
        /// </summary>
        public string ToConstructString()
        {
            // Produces C# object initializer text for MakeConstructString. Width 5 aligns the
            // columns, and IR gets six decimals with an f suffix so it compiles as float.
            var str = string.Format("N = {0}, P = {1, 5}, I = {2, 5}, Ix = {3}, IR = {4:F6}f, PosRel = {5, 5}",
                N, P, I, Ix, IR, PosRel);

            return "new PeakInfo{ " + str + "},";
        }
    }
}
