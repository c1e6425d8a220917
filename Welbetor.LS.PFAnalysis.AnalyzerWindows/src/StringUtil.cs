using System.Text;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 文字列のユーティリティ
    /// What the analyzer's analysis/batch windows call to fit a
    /// folder-name suffix into its limit (MaxSuffixByteCount, counted in UTF-8 bytes). In this namespace,
    /// beside its callers: in PFUtility's it would clash with Welbetor.LS.ICM.Util.StringUtil where both are imported.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// 先頭から、UTF-8 で maxByteCount バイトに収まるところまでを返す（文字の途中では切らない）。
        /// </summary>
        public static string Trimming(string text, int maxByteCount)
        {
            var builder = new StringBuilder();
            int byteCount = 0;
            for (int i = 0; i < text.Length; i++)
            {
                // A surrogate pair is one character of 4 bytes and is kept or dropped whole.
                int length = char.IsHighSurrogate(text[i]) && i + 1 < text.Length ? 2 : 1;
                int bytes = Encoding.UTF8.GetByteCount(text.ToCharArray(i, length));
                if (byteCount + bytes > maxByteCount)
                {
                    break;
                }
                builder.Append(text, i, length);
                byteCount += bytes;
                i += length - 1;
            }
            return builder.ToString();
        }
    }
}
