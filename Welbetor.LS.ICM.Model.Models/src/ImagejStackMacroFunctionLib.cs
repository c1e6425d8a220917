/*
 * Generates ImageJ macro functions about stacks. Two functions return boolean flags as lowercase
 * literals. cvGetStackTitle maps a channel label to a title through an if/else-if chain in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImageJスクリプト生成用スタックの処理関数群
    /// </summary>
    public class ImagejStackMacroFunctionLib
    {
        /// <summary>
        /// ImageJスクリプト内スタック数描画判定
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetIsHyperStackFunc(bool val)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetIsHyperStack() {");
            // bool.ToString() is lowercased to give the macro literal true or false.
            builder.AppendLine("\treturn " + val.ToString().ToLower() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// ImageJスクリプト内描画判定
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string GetIsMergeFunc(bool val)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetIsMerge() {");
            builder.AppendLine("\treturn " + val.ToString().ToLower() + ";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// ImageJスクリプト内タイトル作成処理
        /// </summary>
        /// <param name="titles">スタックのタイトル</param>
        /// <returns></returns>
        public static string GetStackTitleFunc(List<string> titles)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetStackTitle(ch) {");
            // An empty string is returned for a ch not covered by the list, including when the
            // list is empty.
            builder.AppendLine("\tretStr = \"\";");
            builder.Append("\t");
            for (int i = 0; i < titles.Count; i++)
            {
                string title = titles[i];
                if (i > 0) builder.Append("\telse ");
                // Titles are inserted verbatim between quotes, and the i-th title answers
                // "C(i+1)". For example, titles ["A", "B"] make "C2" return "B".
                builder.AppendLine("if(\"C" + (i + 1).ToString("D1") + "\" == ch){ retStr = \"" + title + "\"; }");
            }
            builder.AppendLine("\treturn retStr;");
            builder.AppendLine("}");

            return builder.ToString();
        }
    }
}
