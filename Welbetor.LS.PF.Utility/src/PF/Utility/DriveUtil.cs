/*
 * Queries the local file system for drive and directory facts. The extension methods total file
 * sizes recursively and detect directories inside a recycle bin folder. DriveUtil matches a path's
 * root, as Path.GetPathRoot gives it, against the drives from DriveInfo.GetDrives to report free
 * space, total size, whether the drive type is usable and whether the root is the system drive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welbetor.LS.PF.Utility
{
    public static class DirectoryInfoEnhancer
    {
        /// <summary>指定されたフォルダの合計バイト数を取得する。</summary>
        public static long GetDirectorySize(this DirectoryInfo dirInfo)
        {
            var size = (long)0;

            // A missing directory counts as 0 bytes instead of throwing.
            if (!dirInfo.Exists)
                return size;

            // Iterating a parallel query with foreach hands each result back to this thread, so
            // the running sum is only updated from one thread.
            foreach (var file in dirInfo.EnumerateFiles().AsParallel())
            {
                size += file.Length;
            }

            foreach (var dir in dirInfo.EnumerateDirectories().AsParallel())
            {
                size += GetDirectorySize(dir);
            }

            return size;
        }

        public static bool InRecycleBin(this DirectoryInfo dirInfo)
        {
            var recycleFolderName = "$RECYCLE.BIN";

            var result = false;
            // Walks from the directory itself up to the root and compares each folder name as a
            // case-sensitive string.
            for (var work = dirInfo; work != null; work = work.Parent)
            {
                if (work.Name == recycleFolderName)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }

    public class DriveUtil
    {
        /// <summary>
        /// A drive of any of these types makes IsOnTheValidDrive return false.
        /// </summary>
        private static List<DriveType> invalidDrvTypes = new List<DriveType>() { DriveType.CDRom, DriveType.NoRootDirectory, DriveType.Unknown };

        public static bool IsOnTheValidDrive(string folderPath)
        {
            var root = Path.GetPathRoot(folderPath);

            var drives = DriveInfo.GetDrives();
            // Roots compare as plain strings: "C:\" taken from "C:\data" matches the drive whose
            // root name is "C:\", while a relative path has an empty root and matches no drive.
            var drv = drives.SingleOrDefault(d => d.RootDirectory.Name == root);
            if (drv == null || invalidDrvTypes.Any(t => t == drv.DriveType))
                return false;

            return true;
        }

        /// <summary>該当パスを含むドライブの空き容量を取得する。</summary>
        public static long? GetDriveFreeBytes(string path)
        {
            var root = Path.GetPathRoot(path);

            var drives = DriveInfo.GetDrives();
            var drv = drives.SingleOrDefault(d => d.RootDirectory.Name == root);
            // Null means no drive in the list has the path's root.
            return drv != null ? drv.TotalFreeSpace : (long?)null;
        }

        /// <summary>該当パスを含むドライブの容量を取得する。</summary>
        public static long? GetDriveBytes(string path)
        {
            var root = Path.GetPathRoot(path);

            var drives = DriveInfo.GetDrives();
            var drv = drives.SingleOrDefault(d => d.RootDirectory.Name == root);
            return drv != null ? drv.TotalSize : (long?)null;
        }

        /// <summary>該当パスを含むドライブがシステムドライブかどうか</summary>
        public static bool IsSystemDrive(string path)
        {
            var root = Path.GetPathRoot(path);

            var drives = DriveInfo.GetDrives();
            var drv = drives.SingleOrDefault(d => d.RootDirectory.Name == root);

            // The root of the system folder stands for the OS drive; the result is a string
            // comparison of the two roots.
            var osroot = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));

            return root == osroot;
        }
    }
}
