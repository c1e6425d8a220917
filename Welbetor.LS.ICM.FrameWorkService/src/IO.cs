/*
 * Recursively copies a directory tree, optionally copying only files newer than the destination
 * copy. It can also delete destination files and folders that are absent from the source, level by
 * level.
 */
using System.IO;

namespace Welbetor.LS.ICM.FrameWorkService
{
    public class IO
    {
        public static void CopyDirectory(string sourceDirName, string destDirName, bool newerOnly, bool sync)
        {
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
                // A newly created destination folder takes the source folder's attributes, such as
                // hidden or read-only; an existing one keeps its own.
                File.SetAttributes(destDirName, File.GetAttributes(sourceDirName));
            }

            // If directory name doesn't terminate with "\", append "\".
            if (destDirName[destDirName.Length - 1] != Path.DirectorySeparatorChar)
                destDirName = destDirName + Path.DirectorySeparatorChar;

            // Copy files.
            string[] fileNames = Directory.GetFiles(sourceDirName);
            foreach (string filename in fileNames)
            {
                string destFileName = destDirName + Path.GetFileName(filename);
                // Copies when newerOnly is off, the destination file is missing, or its last write
                // time is earlier. A destination file written later than the source is left as is.
                if (newerOnly == false || !File.Exists(destFileName) || File.GetLastWriteTime(destFileName) < File.GetLastWriteTime(filename))
                {
                    File.Copy(filename, destFileName, true);
                }
            }

            // Delete not exist files (syncronize)
            if (sync)
            {
                // Runs per level; each recursive call repeats it for its own subfolder.
                DeleteNotExistFiles(sourceDirName, destDirName);
            }

            // Copy sub-directories by recursive call (Recursive processing).
            string[] dirNames = Directory.GetDirectories(sourceDirName);
            foreach (string dirName in dirNames)
            {
                CopyDirectory(dirName, destDirName + Path.GetFileName(dirName), newerOnly, sync);
            }
        }

        private static void DeleteNotExistFiles(string sourceDirName, string destDirName)
        {
            // If directory name doesn't terminate with "\", append "\".
            if (sourceDirName[sourceDirName.Length - 1] != Path.DirectorySeparatorChar)
                sourceDirName = sourceDirName + Path.DirectorySeparatorChar;

            // Delete files

            string[] fileNames = Directory.GetFiles(destDirName);
            foreach (string filename in fileNames)
            {
                // Source and destination entries are matched by name only, without comparing
                // content.
                if (!File.Exists(sourceDirName + Path.GetFileName(filename)))
                {
                    File.Delete(filename);
                }
            }

            // Delete sub-directories (Recursive processing).
            string[] dirNames = Directory.GetDirectories(destDirName);
            foreach (string dirName in dirNames)
            {
                if (!Directory.Exists(sourceDirName + Path.GetFileName(dirName)))
                {
                    // Deletes the whole subtree of a folder that is absent from the source.
                    Directory.Delete(dirName, true);
                }
            }
        }
    }
}
