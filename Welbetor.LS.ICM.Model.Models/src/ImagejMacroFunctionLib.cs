/*
 * Supplies a grid-layout helper and general generators of ImageJ macro functions. Each generator
 * returns the text of one function definition that hard-codes a value known in C#, such as a
 * directory, a well, field, time or Z number, a resolution, or per-channel settings. The
 * per-channel generators share one shape. A default is assigned first. Then an if/else-if chain
 * compares the macro argument ch with "C1", "C2" and so on, so list position, not any channel
 * property, decides which label gets which setting. Paths are made to end in a separator and use
 * '/'.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImageJスクリプト処理に渡す挙動定義、チャンネルごとの挙動の定義処理
    /// </summary>
    public class ImagejMacroFunctionLib
    {
        /// <summary>
        /// 並べたい総数から列数と行数を求める
        /// </summary>
        /// <param name="totalTileNum">並べたい総数</param>
        /// <param name="column">列数</param>
        /// <param name="row">行数</param>
        public static void GetRowCol(int totalTileNum, out int column, out int row)
        {
            // The column count is the square root rounded to the nearest integer, and rows are
            // chosen so that column × row covers the total. For 5: sqrt 2.24 gives 2 columns, and
            // 5 > 4 gives 3 rows. For 7: 3 columns, and 7 ≤ 9 gives 3 rows. For 13: 4 columns and
            // 4 rows. Rounding keeps the total at most column × (column + 1), so one extra row is
            // always enough.
            column = Convert.ToInt32(Math.Round(Math.Sqrt(totalTileNum), 0));
            row = 1;
            // Only totals 1 and 2 round to one column, and they stack vertically, so 2 gives 1 ×
            // 2. A total of 0 gives 0 columns and, through the last line, 0 rows.
            if (column == 1)
            {
                row = totalTileNum;
                return;
            }

            if (totalTileNum > Math.Pow(column, 2))
            {
                row = column + 1;
                return;
            }
            row = column;
        }
        /// <summary>
        /// 保存先のディレクトリのファイルパスを返却する処理。
        /// ImageJのMacro関数にシンプルなものがすでに存在しているが、フルパスを指定して後続で扱うのも簡便に。
        /// 最後がディレクトリセパレータで終わっていなければ、ディレクトリセパレータを付与する
        /// </summary>
        /// <param name="path">Image名を含むフルパス</param>
        /// <returns>macro script</returns>
        public static string GetDirFunc(string path)
        {
            // Only the folder of the given file path is used, so "C:\data\img.tif" yields
            // "C:/data/". A root folder such as "C:\" already ends in a separator and is left as
            // it is.
            FileInfo info = new FileInfo(path);
            String dirName = info.DirectoryName;
            if (dirName.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) dirName = dirName + Path.DirectorySeparatorChar.ToString();

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetDir() {");
            builder.AppendLine("\treturn \"" + dirName.Replace(Path.DirectorySeparatorChar, '/') + "\";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// レポート下の保存先のディレクトリのファイルパスを返却する処理。
        /// ImageJのMacro関数にシンプルなものがすでに存在しているが、フルパスを指定して後続で扱うのも簡便に。
        /// 最後がディレクトリセパレータで終わっていなければ、ディレクトリセパレータを付与する
        /// </summary>
        /// <param name="path">保存先フォルダのパス</param>
        /// <returns>macro script</returns>
        public static string GetSaveFolderUnderReportFunc(string path)
        {
            // DirectoryInfo.FullName resolves a relative path against the current directory before
            // the separator is added and converted.
            DirectoryInfo info = new DirectoryInfo(path);
            String dirName = info.FullName;
            if (dirName.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) dirName = dirName + Path.DirectorySeparatorChar.ToString();

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetSaveFolderUnderReportFolder() {");
            builder.AppendLine("\treturn \"" + dirName.Replace(Path.DirectorySeparatorChar, '/') + "\";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// 現在のWell番号を取得する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetWellNumberFunc(int val)
        {
            // The int is written as a bare numeric literal, so the macro gets a number rather than
            // a string.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetWellNumber() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// 現在のField番号を取得する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetFieldNumberFunc(int val)
        {
            // Same pattern as cvGetWellNumber, for the field number.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetFieldNumber() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// 現在の時系列Time番目を取得する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetTimeNumberFunc(int val)
        {
            // Same pattern, for the time-point index.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetTimeNumber() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// 現在のZ番目を取得する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetZNumberFunc(int val)
        {
            // Same pattern, for the Z index.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetZNumber() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// XY Resolutionを取得する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetXYResolutionFunc(decimal val)
        {
            // "G4" keeps at most four significant digits, and InvariantCulture forces a '.'
            // decimal point whatever the system locale. For example, 0.32500m becomes 0.325 and
            // 1.23456m becomes 1.235.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetXYResolution_um() {");
            builder.AppendLine("\treturn " + val.ToString("G4", CultureInfo.InvariantCulture) + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get Z Resolution
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetZResolutionFunc(decimal val)
        {
            // Formatted like the XY resolution, so both values carry at most four significant
            // digits.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetZResolution_um() {");
            builder.AppendLine("\treturn " + val.ToString("G4", CultureInfo.InvariantCulture) + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// TimeInternalを取得する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetTimeIntervalFunc(int val)
        {
            // Written as an integer literal; any unit is set by what the caller passes.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetTimeInterval() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// チャンネルごとのminmaxの設定配列を取得する処理を記載する
        /// </summary>
        /// <param name="enabledChannelQuery">有効なチャンネルの設定</param>
        /// <returns>チャンネルごとの設定値を取得する処理の記述された文字列</returns>
        public static string GetMinMaxArrayFunc(List<ViewerRecChannelSet> enabledChannelQuery)
        {
            StringBuilder builder = new StringBuilder();
            // The returned array holds min at index 0 and max at index 1. A ch that matches no
            // channel gets the array as newArray(2) created it.
            builder.AppendLine("function cvGetMinMaxArray(ch) {");
            builder.AppendLine("\tretValArray = newArray(2);");
            builder.Append("\t");
            for (int i = 0; i < enabledChannelQuery.Count; i++)
            {
                // Contrast limits come from each entry's ViewChannel.ViewSetting. Entries are
                // labelled by position, so the first one answers "C1" whatever its original
                // channel number.
                int min = enabledChannelQuery[i].ViewChannel.ViewSetting.MinContrast;
                int max = enabledChannelQuery[i].ViewChannel.ViewSetting.MaxContrast;
                if (i > 0) builder.Append("\telse ");
                // "D1" sets a minimum of one digit only, so the tenth entry is labelled "C10".
                builder.AppendLine("if(\"C" + (i + 1).ToString("D1") + "\" == ch){ retValArray[0] = " + min + "; retValArray[1] = " + max + ";}");
            }
            builder.AppendLine("\treturn retValArray;");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// チャンネルごとの描画判定旗の取得を行う
        /// </summary>
        /// <param name="enabledFlugs">チャンネルごとの描画判定値</param>
        /// <returns>チャンネルごとの描画判定値を取得する処理の記述された文字列</returns>
        public static string GetGetViewerEnabledChannelFlugFunc(List<bool> enabledFlugs)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetViewerEnabledChannelFlug(ch) {");

            // retFlg starts false, so any ch beyond the list is reported as not enabled.
            builder.AppendLine("\tretFlg = false;");
            builder.Append("\t");

            for (int i = 0; i < enabledFlugs.Count; i++)
            {
                bool flg = enabledFlugs[i];
                if (i > 0) builder.Append("\telse ");
                // Each flag is lowercased into a macro boolean. List position i answers channel
                // "C(i+1)".
                builder.AppendLine("if(\"C" + (i + 1).ToString("D1") + "\" == ch){ retFlg = " + flg.ToString().ToLower() + "; }");
            }

            builder.AppendLine("\treturn retFlg;");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// チャンネルマージ用の色指定を行う行を作る処理
        /// </summary>
        /// <param name="enabledChannelQuery">有効なチャンネルの設定</param>
        /// <returns>チャンネルマージ用の色指定を行う行</returns>
        public static string GetMergeChannelColorFunc(List<ViewerRecChannelSet> enabledChannelQuery)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvMergeChannelColor(ch) {");
            // A ch beyond the list keeps the string "*None*".
            builder.AppendLine("\tretStr = \"*None*\";");
            builder.Append("\t");

            for (int i = 0; i < enabledChannelQuery.Count; i++)
            {
                // The colour name depends only on the list position; no field of the channel entry
                // is read.
                if (i > 0) builder.Append("\telse ");
                // The colour name is built from the channel position, for example "Welbetor Ch 2".
                // A lookup table with that name must be present in the ImageJ installation for the
                // merge to find it.
                builder.AppendLine("if(\"C" + (i + 1).ToString("D1") + "\" == ch){ retStr = \"Welbetor Ch " + (i + 1).ToString("D1") + "\"; }");
            }

            builder.AppendLine("\treturn retStr;");
            builder.AppendLine("}");

            return builder.ToString();
        }
    }
}
