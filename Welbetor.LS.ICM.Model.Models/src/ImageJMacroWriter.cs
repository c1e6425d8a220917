/*
 * Writes macro lines to a UTF-8 text file, replacing any file already at that path, and returns
 * the path it wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImageJ用ファイル作成クラス．出力ファイルはfijiが出力しているやつと同じフォーマットで．
    /// </summary>
    public class ImageJMacroWriter
    {
        /// <summary>
        /// テキストファイルの文字コードはImageJマクロの標準であるUTF-8で固定．
        /// そして、上書き保存する。作るのだ、、、毎回。
        /// </summary>
        /// <param name="lines">出力する行リスト</param>
        /// <param name="outputFolder">出力フォルダパス</param>
        /// <param name="macroFilename">出力ファイル名</param>
        /// <returns>出力結果ファイルパス</returns>
        public String Write(List<String> lines, string outputFolder, String macroFilename)
        {
            if (Directory.Exists(outputFolder) == false) Directory.CreateDirectory(outputFolder);
            // outputFolder is only created when missing. The file location comes from
            // macroFilename alone, so macroFilename must already include the folder for the file
            // to land there.
            File.WriteAllLines(macroFilename, lines.ToArray(), System.Text.Encoding.UTF8);
            return macroFilename;
        }
    }
}
