/*
 * Emits one ImageJ macro function, cvGetMultiSeriesFilePath, that returns the given path as a
 * quoted literal. Directory separators are turned into '/' first, so on Windows no backslash
 * reaches the macro string, where it would act as an escape.
 */
using System;
using System.Text;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Imagej Stitching用マクロスクリプトに定義する関数群 
    /// </summary>
    public class FijiStitichingMacroFunctionLib
    {
        /// <summary>
        /// マルチシリーズファイルのパス取得
        /// </summary>
        /// <param name="path">パス文字列</param>
        /// <returns>出力用マクロ文字列</returns>
        public static string GetMultiSeriesFileFunc(string path)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetMultiSeriesFilePath() {");
            builder.AppendLine("\treturn \"" + path.Replace(Path.DirectorySeparatorChar, '/') + "\";");
            builder.AppendLine("}");
            return builder.ToString();
        }
    }
}
