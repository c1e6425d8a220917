/*
 * Generates ImageJ macro function definitions for montage and area processing, each returning a
 * value fixed when the text is built. These cover the priority string, montage rows and columns,
 * the current Z slice, well and field ranges, a stitch flag, a rectangle, the current area index,
 * and arrays of areas with their first and last field numbers. GetZStackModeFunc maps each
 * channel's Z-stack mode to "All", "Center" or "1slice" according to the active mode. It emits an
 * if/else-if chain over "C1", "C2" and so on in list order. The array generators write newArray(n)
 * followed by one assignment per element, and each element is a quoted string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImageJマクロスクリプトに挿入するモンタージュ処理に関わるチャンネルごとのフラグ定義処理
    /// </summary>
    public class ImagejMontageMacroLib
    {
        /// <summary>
        /// コードを生成する
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public static string GetMontageModeFunc(string priority)
        {
            // The priority text is placed verbatim inside the quoted literal returned by
            // cvGetPriority.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetPriority() {");
            builder.AppendLine("\treturn \"" + priority + "\";");
            builder.AppendLine("}");

            return builder.ToString();
        }


        /// <summary>
        /// モンタージュの行数を返却する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetMontageRowFunc(int row)
        {
            // Row count written as a numeric literal. GetRowCol in ImagejMacroFunctionLib yields a
            // matching row and column pair.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetMontageRow() {");
            builder.AppendLine("\treturn " + row.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }


        /// <summary>
        /// モンタージュの列数を返却する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetMontageColumnFunc(int col)
        {
            // Column count, written the same way as the row count.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetMontageColumn() {");
            builder.AppendLine("\treturn " + col.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }


        /// <summary>
        /// 指定されたチャンネルZ-Stack処理の設定情報からマクロに記載する処理を作る。
        /// </summary>
        /// <param name="chs">チャンネル設定</param>
        /// <param name="isZMontagemode">Zモンタージュモードかどうか</param>
        /// <param name="isArea3D4DRotationMode">Area 3D4D回転モードかどうか</param>
        /// <returns>チャンネルごとにZ処理を定義した文字列</returns>
        public static string GetZStackModeFunc(List<Channel> chs, bool isZMontagemode, bool isArea3D4DRotationMode)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetZStackMode(ch) {");

            // Every EChannelZStackMode value gets an entry holding exactly one keyword. The lookup
            // below therefore finds any defined mode, and Single() always sees a one-element list.
            Dictionary<EChannelZStackMode, List<string>> dic = new Dictionary<EChannelZStackMode, List<string>>();
            List<EChannelZStackMode> allzStackModes = new List<EChannelZStackMode>((EChannelZStackMode[])Enum.GetValues(typeof(EChannelZStackMode)));
            List<string> modeArray;
  
            // Area 3D/4D rotation takes precedence over Z montage: with both flags set, every mode
            // maps to "All".
            if (isArea3D4DRotationMode)
            {
                //一括処理になるので．．．
                allzStackModes.ForEach(zstkMode => dic.Add(zstkMode, new List<string>() { "All" }));
            }
            else if (isZMontagemode)
            {
                // In Z montage mode every mode maps to "All" except CenterNSlices, whose list is
                // cleared and refilled with "Center". TryGetValue hands back the list stored in
                // the dictionary, so editing it changes that entry.
                allzStackModes.ForEach(zstkMode => dic.Add(zstkMode, new List<string>() { "All" }));
                dic.TryGetValue(EChannelZStackMode.CenterNSlices, out modeArray);
                modeArray.Clear();
                modeArray.AddRange(new List<string>(){"Center"});
            }
            else
            {
                // With neither flag set, every channel gets "1slice", whatever its Z-stack mode;
                // this is the same as the default below.
                allzStackModes.ForEach(zstkMode => dic.Add(zstkMode, new List<string>() { "1slice" }));
            }

            // Default for a ch that matches no branch, including when chs is empty.
            builder.AppendLine("\tretStr = \"1slice\";");
            builder.Append("\t");
            for (int i = 0; i < chs.Count; i++)
            {
                // Looked up by the channel's ZParameter.ZStackMode. List position i labels the
                // channel "C(i+1)".
                dic.TryGetValue(chs[i].ZParameter.ZStackMode, out modeArray);
                if (i > 0) builder.Append("\telse ");
                builder.AppendLine("if(\"C" + (i + 1).ToString("D1") + "\" == ch){ retStr = \"" +
                            modeArray.Single() + "\"; }");
            }

            builder.AppendLine("\treturn retStr;");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// 現在のz番目を返却する処理
        /// </summary>
        /// <returns>macro script</returns>
        public static string GetCurrentZSliceNumFunc(int zSlice)
        {
            // Current Z slice written as a numeric literal.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetCurrentZSliceNum() {");
            builder.AppendLine("\treturn " + zSlice.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Well Range first
        /// </summary>
        /// <param name="first"></param>
        /// <returns></returns>
        public static string GetWellNumberFirstFunc(int first)
        {
            // The well range is split over two functions, cvGetWellNumberFirst and
            // cvGetWellNumberLast, and no order between the two values is checked.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetWellNumberFirst() {");
            builder.AppendLine("\treturn " + first.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Well Range last
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public static string GetWellNumberLastFunc(int last)
        {
            // Last well number, same pattern as the first.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetWellNumberLast() {");
            builder.AppendLine("\treturn " + last.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }
        /// <summary>
        /// GetFieldNumberFirstFunc
        /// </summary>
        /// <param name="first"></param>
        /// <returns></returns>
        public static string GetFieldNumberFirstFunc(int first)
        {
            // Start of the field range, numeric literal.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetFieldNumberFirst() {");
            builder.AppendLine("\treturn " + first.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// GetFieldNumberFirstFunc last
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public static string GetFieldNumberLastFunc(int last)
        {
            // End of the field range, emitted independently of the start.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetFieldNumberLast() {");
            builder.AppendLine("\treturn " + last.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// StitchEnabled Flag
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetStitchEnabledFlugFunc(bool val)
        {
            // Lowercased so the macro receives the literal true or false.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvIsStitchEnabled() {");
            builder.AppendLine("\treturn " + val.ToString().ToLower() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get Rect TopLeftX
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetRectTopLeftXFunc(int val)
        {
            // The rectangle is spread over four functions: top-left X, top-left Y, width and
            // height, each an integer literal.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetRectTopLeftX() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get Rect TopLeftY
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetRectTopLeftYFunc(int val)
        {
            // Top-left Y, same pattern as X.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetRectTopLeftY() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get Rect Width
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetRectWidthFunc(int val)
        {
            // Width in the same units as the top-left coordinates passed in.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetRectWidth() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get Rect Height
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetRectHeightFunc(int val)
        {
            // Height, same pattern as width.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetRectHeight() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get Current Area Index
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetCurrentAreaIndexFunc(int val)
        {
            // Index of the current area, as an integer literal.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetCurrentAreaIndex() {");
            builder.AppendLine("\treturn " + val.ToString() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Area配列取得処理
        /// </summary>
        /// <param name="areas">Area設定</param>
        /// <returns></returns>
        public static string GetAreaArrayFunc(List<Area> areas)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetAreaArray() {");
            // Elements are the 1-based positions as strings, and only the number of areas matters.
            // Three areas give a[0]="1", a[1]="2" and a[2]="3".
            builder.AppendLine("\ta = newArray(" + areas.Count.ToString() + ");");
            int counter = 0;
            areas.ForEach(ch =>
            {
                // counter is captured by the lambda and advances once per element, keeping array
                // index and value in step.
                builder.AppendLine("\ta[" + counter.ToString() + "] = \"" + (counter + 1) + "\";");
                counter++;
            });

            builder.AppendLine("\treturn a;");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Area First Field 配列取得処理
        /// </summary>
        /// <param name="firstFieldNums">AreaごとのFirst Field番号</param>
        /// <returns></returns>
        public static string GetAreaFirstFieldArrayFunc(List<int> firstFieldNums)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetAreaFirstFieldArray() {");
            // Each element is the quoted first field number of the area at that index. For
            // example, [1, 10] gives a[0]="1" and a[1]="10", so the macro sees strings, not
            // numbers.
            builder.AppendLine("\ta = newArray(" + firstFieldNums.Count.ToString() + ");");
            int counter = 0;
            firstFieldNums.ForEach(ch =>
            {
                builder.AppendLine("\ta[" + counter.ToString() + "] = \"" + firstFieldNums[counter] + "\";");
                counter++;
            });

            builder.AppendLine("\treturn a;");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Area Last Field 配列取得処理
        /// </summary>
        /// <param name="firstFieldNums">AreaごとのLast Field番号</param>
        /// <returns></returns>
        public static string GetAreaLastFieldArrayFunc(List<int> firstFieldNums)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetAreaLastFieldArray() {");
            // Same layout as the first-field array, filled from the list passed in, which holds
            // each area's last field number.
            builder.AppendLine("\ta = newArray(" + firstFieldNums.Count.ToString() + ");");
            int counter = 0;
            firstFieldNums.ForEach(ch =>
            {
                builder.AppendLine("\ta[" + counter.ToString() + "] = \"" + firstFieldNums[counter] + "\";");
                counter++;
            });

            builder.AppendLine("\treturn a;");
            builder.AppendLine("}");

            return builder.ToString();
        }
    }
}
