/*
 * Reads the end time of the newest readable simple-diagnosis result during construction by
 * scanning the subfolders of the diagnosis folder, newest first. The value is kept in LastTime,
 * and IsGetLastTime records whether any result file loaded.
 */
using System;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class SimpleDiagnosisProvider
    {
        private DateTimeOffset? lastTime;

        public DateTimeOffset? LastTime
        {
            get { return lastTime; }
            set { lastTime = value; }
        }

        private bool isGetLastTime;

        public bool IsGetLastTime
        {
            get { return isGetLastTime; }
            set { isGetLastTime = value; }
        }

        public SimpleDiagnosisProvider()
        {
            // Construction does file-system I/O, and this scan sets IsGetLastTime before LastTime
            // is assigned.
            LastTime = GetSimpleDiagnosisLastTime();
        }

        /// <summary>
        /// シンプル簡易診断の最後の日時を取得します。
        /// 検索フォルダが見つからない、あるいはすべてのファイルを読み込み失敗した場合、nullを返します。
        /// 成功した場合、IsGetLastTimeはtrueにします。
        /// </summary>
        private DateTimeOffset? GetSimpleDiagnosisLastTime()
        {
            var path = Util.FolderUtil.GetSimpleDiagnosisFolder(isCreate: false);
            DateTimeOffset? lastTime = null;
            if (Directory.Exists(path))
            {
                var di = new DirectoryInfo(path);
                // Folders are ranked by creation time, not by the EndTime inside their files, so a
                // newer folder with an unreadable file falls back to the next older one.
                foreach (var item in di.GetDirectories().OrderByDescending(x => x.CreationTime).ToList())
                {
                    try
                    {
                        var data = SimpleDiagnosisResult.Load(Path.Combine(item.FullName, "SimpleDiagnosisResult.xml"));
                        lastTime = data.EndTime;
                        IsGetLastTime = true;
                        // Stop at the first successful load so older results are never read.
                        break;
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
            return lastTime;
        }
    }
}
