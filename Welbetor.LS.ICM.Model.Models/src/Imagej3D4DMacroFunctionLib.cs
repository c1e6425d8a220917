/*
 * Produces ImageJ macro function definitions for 3D/4D processing; each function returns a fixed
 * value taken from C#. Two functions return boolean flags, one returns a working directory and one
 * returns an array of file paths. Booleans are written as lowercase literals. Paths have their
 * separators turned into '/' before being quoted, so no backslash escapes appear in the macro
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Imagej 3D4Dスクリプト用 function群 マクロで記載可能な処理化されたもの
    /// </summary>
    public class Imagej3D4DMacroFunctionLib
    {
        /// <summary>
        /// Set is4D Flag
        /// </summary>
        /// <param name="val">flag</param>
        /// <returns>macro script</returns>
        public static string GetIs4DFunc(bool val)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetIs4D() {");
            // bool.ToString() gives "True" or "False"; lowercasing turns these into the macro
            // literals true and false.
            builder.AppendLine("\treturn " + val.ToString().ToLower() + ";");
            builder.AppendLine("}");
            return builder.ToString();
        }

        /// <summary>
        /// Set isArea flug
        /// </summary>
        /// <param name="val">flag</param>
        /// <returns>macro script</returns>
        public static string GetIsAreaFunc(bool val)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetIsArea() {");
            builder.AppendLine("\treturn " + val.ToString().ToLower() + ";");
            builder.AppendLine("}");
            return builder.ToString();
        }

        /// <summary>
        /// Set WorkingDir function
        /// </summary>
        /// <param name="path">output directory</param>
        /// <returns>macro script</returns>
        public static string GetWorkingDirFunc(string path)
        {
            // A trailing separator is added when missing, so "C:\out" becomes "C:/out/" and the
            // returned string always ends in '/'.
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) path = path + Path.DirectorySeparatorChar.ToString();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetWorkingDir() {");
            builder.AppendLine("\treturn \"" + path.Replace(Path.DirectorySeparatorChar, '/') + "\";");
            builder.AppendLine("}");

            return builder.ToString();
        }

        /// <summary>
        /// Get deletefile list function
        /// </summary>
        /// <param name="paths">files' full path</param>
        /// <returns>macro script</returns>
        public static string GetDeleteFileListFunc(List<string> paths)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("function cvGetDeleteFileList() {");
            // The array is sized to the list count, then one element is assigned per path in list
            // order. Two paths give a[0] and a[1]; an empty list gives newArray(0) and no
            // assignments.
            builder.AppendLine("\ta = newArray(" + paths.Count.ToString() + ");");
            int counter = 0;
            paths.ForEach(path =>
            {
                builder.AppendLine("\ta[" + counter.ToString() + "] = \"" + path.Replace(Path.DirectorySeparatorChar, '/') + "\";");
                counter++;
            });

            builder.AppendLine("\treturn a;");
            builder.AppendLine("}");

            return builder.ToString();
        }
    }
}
