namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 文字列のユーティリティ
    /// Written from its caller (AnalysisProtocolNameManager), which renames an object inside the
    /// captions of the links built on it.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// 最初に現れる oldValue だけを newValue に置き換える。現れなければそのまま返す。
        /// 例: ("Cell_Cell", "Cell", "Nuc") は "Nuc_Cell"。
        /// </summary>
        public static string ReplaceFirstItem(string source, string oldValue, string newValue)
        {
            int index = source.IndexOf(oldValue, System.StringComparison.Ordinal);
            if (index < 0)
            {
                return source;
            }
            return source.Substring(0, index) + newValue + source.Substring(index + oldValue.Length);
        }
    }
}
