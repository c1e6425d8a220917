/*
 * Writes a zip archive from PackContent entries, each naming a source file, its path inside the
 * archive and a media type; CreatePackage does not write the media type anywhere. Each file is
 * copied into its own entry while progress moves from 80 to 100 percent, and cancellation is
 * polled before every file. A failing file is logged with its package path and skipped, so the
 * rest are still archived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Xsl;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class PackContent
    {
        public string SourceFileNameAbs { get; set; }

        public string PackageFileNameRelative { get; set; }

        public string MediaTypeName { get; set; }
    }

    public class PackageWriter2
    {
        public static void CreatePackage(string packageName, WaitProgressWindow progressWindow, params PackContent[] fileInfos)
        {
            // With zero entries the loop never runs, so the progress division by progCount never
            // sees zero.
            var progCount = fileInfos.Count();

            // File.Create replaces an existing archive of the same name; entry names are encoded
            // as UTF-8.
            using (FileStream writeFileStream = File.Create(packageName))
            {
                // Zip Archive
                using (ZipArchive zipArchive = new ZipArchive(writeFileStream, ZipArchiveMode.Create, false, Encoding.UTF8))
                {
                    // ファイル追加
                    int fileCount = 0;
                    foreach (var file in fileInfos)
                    {
                        try
                        {
                            if (progressWindow.GetBackgroundWorkerCancellationPending())
                            {
                                // Returning inside the using blocks still disposes the archive, so
                                // the zip keeps the entries written so far.
                                return;
                            }

                            // 80 - 100
                            Application.Current.Dispatcher.Invoke(() => { progressWindow.Percentage = 80 + ((fileCount * 20) / progCount); });

                            var name = file.PackageFileNameRelative;
                            // Names made only of characters U+0001 to U+007F are kept as they are;
                            // any other name is percent-escaped as a URI string, with its slashes
                            // left in place.
                            var normalized = Regex.IsMatch(name, @"^[\u0001-\u007F]*$") ? name : Uri.EscapeUriString(name);

                            // The entry is created before the source is opened, so a source that
                            // cannot be opened leaves an empty entry with this name.
                            ZipArchiveEntry entry = zipArchive.CreateEntry(normalized);
                            // FileShare.ReadWrite allows reading a file that another handle still
                            // has open for writing.
                            using (FileStream readFileStream = new FileStream(file.SourceFileNameAbs, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (Stream entryStream = entry.Open())
                            {
                                readFileStream.CopyTo(entryStream);
                            }

                            fileCount++;
                        }
                        catch (UnauthorizedAccessException un)
                        {
                            // エントリにファイル名を追加
                            var ret = AlarmInfoDictionary.GetLogObject(LogDefineEnum.SYSLOG_UNAUTHORIZED_ACCESS_EXCEPTION, un);
                            ((HandledException)ret).Information = ((HandledException)ret).Information + file.PackageFileNameRelative;
                            // Each catch logs its alarm with the package path appended and moves
                            // on to the next file.
                            AppProvider.Current.Logger.Write(null, ret);
                        }
                        catch (FileNotFoundException nf)
                        {
                            // エントリにファイル名を追加
                            var ret = AlarmInfoDictionary.GetLogObject(LogDefineEnum.SYSLOG_FILE_NOT_FOUND_EXCEPTION, nf);
                            ((HandledException)ret).Information = ((HandledException)ret).Information + file.PackageFileNameRelative;
                            AppProvider.Current.Logger.Write(null, ret);
                        }
                        catch (Exception ex)
                        {
                            // エントリにファイル名を追加
                            var ret = AlarmInfoDictionary.GetLogObject(LogDefineEnum.SYSLOG_EXCEPTION, ex);
                            ((HandledException)ret).Information = ((HandledException)ret).Information + file.PackageFileNameRelative;
                            AppProvider.Current.Logger.Write(null, ret);
                        }
                    }
                }
            }
        }
    }
}
