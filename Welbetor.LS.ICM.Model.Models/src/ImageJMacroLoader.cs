/*
 * Reads an ImageJ macro from a stream as UTF-8 text and returns its lines in order, dropping only
 * lines of zero length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImageJマクロ用ストリームローディング処理
    /// </summary>
    public class ImageJMacroLoader
    {
        /// <summary>
        /// コメントマーク指定 標準値『//』
        /// </summary>
        public static readonly string DefCommentMark = @"//";

        /// <summary>
        /// コメントマーク指定 標準値『//』
        /// </summary>
        private string commentMark = DefCommentMark;

        /// <summary>
        /// コメントマーク指定 標準値『//』
        /// </summary>
        public string CommentMark
        {
            get { return commentMark; }
            set { commentMark = value; }
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="stream">読み込むストリーム</param>
        /// <returns>空行を除いた行リスト</returns>
        public List<String> ReadMacroLinesFromStream(Stream stream)
        {
            List<String> retList = new List<String>();
            // handle empty line.

            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
            {
                // The using block around the reader also closes the caller's stream on exit, so
                // the stream cannot be read again after this call.
                while (sr.EndOfStream != true)
                {
                    var lin = sr.ReadLine();
                    // Only empty lines are skipped. Lines made of spaces or tabs pass this check
                    // and are kept.
                    if (lin.Length > 0) retList.Add(lin);
                }
            }
            return retList;
        }
    }
}
