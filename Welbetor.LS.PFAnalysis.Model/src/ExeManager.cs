/*
 * Keeps a list of process records in an XML file and adds to it under a named mutex, so separate
 * processes do not overwrite each other's updates. The public Append takes the lock, loads the
 * file or starts empty, adds one entry, writes the whole list back and then releases the lock.
 * Lock and UnLock share one static mutex field, so each successful Lock must be paired with one
 * UnLock on the thread that took it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    /// <summary>
    /// A set of exe for manage.
    /// </summary>
    [Serializable]
    public class ExeManager
    {
        public static string FILE_NAME = "ExeManager.xml";
        const string Write_File_ID = "F6221D26-4173-4467-A578-EBF225574458";
        static System.Threading.Mutex mutexObject = null;

        /// <summary>
        /// Load a setting file. If not exist a new setting will be created.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static ExeManager Load(string fileName)
        {
            // A missing file gives a new manager whose ExeInfo is still null, which is why Append
            // checks for null before adding.
            if (System.IO.File.Exists(fileName) == false)
            {
                return new ExeManager();
            }
            else
            {
                return Welbetor.LS.ICM.Util.Serializer<ExeManager>.Load(fileName);
            }
        }

        /// <summary>
        /// Save current setting to the given file.
        /// </summary>
        public void Save(string fileName)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ExeManager));

            // The file is overwritten rather than appended to, and it is written as UTF-8 without
            // a byte order mark.
            StreamWriter sw = new StreamWriter(fileName, false, new UTF8Encoding(false));
            serializer.Serialize(sw, this);                         //シリアル化し、XMLファイルに保存
            sw.Close();
        }

        /// <summary>
        /// Append a process to setting.
        /// </summary>
        /// <param name="process"></param>
        public static void Append(System.Diagnostics.Process process)
        {
            // Lock makes up to 10 tries and sleeps 100 ms after each failure, about one second at
            // most. If the lock is not obtained, the process is simply not recorded.
            if (ExeManager.Lock(10, 100))
            {
                Append( System.IO.Path.Combine(FolderUtil.UserSettingFolder, ExeManager.FILE_NAME), process);
                ExeManager.UnLock();
            }
        }

        private static void Append(string fileName, System.Diagnostics.Process process)
        {
            var exeManager = ExeManager.Load(fileName);
            if (exeManager.ExeInfo == null)
            {
                exeManager.ExeInfo = new List<Exe>();
            }
            // StartTime is stored as text through ToString, so its format follows the current
            // culture. CurrentProcessID records which process wrote the entry.
            exeManager.ExeInfo.Add(new Exe()
            {
                ID = process.Id, 
                ProcessName = process.ProcessName, 
                StartTime = process.StartTime.ToString(),
                CurrentProcessID = Process.GetCurrentProcess().Id
            });
            exeManager.Save(fileName);
        }

        /// <summary>
        /// XmlElement makes each list item a repeated Exe element directly under the root, with no
        /// wrapper element around them.
        /// </summary>
        [XmlElement("Exe")]
        public List<Exe> ExeInfo { get; set; }

        /// <summary>
        ///Mutex will lock the resource until is unlock().
        /// </summary>
        /// <param name="retry">Retry number</param>
        /// <param name="wait_ms">Wait time for each mutex retry</param>
        /// <returns></returns>
        static public bool Lock(int retry = 10, int wait_ms = 100)
        {
            for (int i = 0; i < retry; i++)
            {
                // The name makes this a named mutex shared by every process that uses the same
                // string. WaitOne(0) tests it without blocking.
                System.Threading.Mutex m = new System.Threading.Mutex(false, Write_File_ID);

                if (m.WaitOne(0, false))
                {
                    mutexObject = m;
                    break;
                }
                else
                {
                    // A handle that did not get ownership is disposed before the next try, so
                    // handles do not pile up.
                    m.Dispose();
                    System.Threading.Thread.Sleep(wait_ms);
                }
            }
            return mutexObject != null;
        }

        /// <summary>
        /// Mutex will unlock the resource.
        /// </summary>
        static public void UnLock()
        {

            if (mutexObject != null)
            {
                mutexObject.ReleaseMutex();
                mutexObject.Dispose();
                mutexObject = null;
            }
        }

        [Serializable]
        public class Exe
        {
            [XmlAttribute("ProcessName")]
            public string ProcessName { get; set; }

            [XmlAttribute("ID")]
            public int ID { get; set; }
            [XmlAttribute("StartTime")]
            public string StartTime { get; set; }
            [XmlAttribute("CurrentProcessID")]
            public int CurrentProcessID { get; set; }
        }
    }
}
