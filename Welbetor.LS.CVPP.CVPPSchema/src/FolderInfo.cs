/*
 * Maps keys to configured folder paths and stores them as XML. Each FolderInfo becomes an element
 * whose Key attribute names it and whose text is the path. FolderInfoList wraps these elements in
 * one parent and rebuilds its dictionary from it. GetDefaultValue builds the two standard entries,
 * PostProcess and CorrectedMeasurementData, under a BTSData folder on drive D:, or on the system
 * drive when D: is not a usable disk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    /// <summary>
    /// Folder情報
    /// </summary>
    [Serializable()]
    public class FolderInfo
    {
        /// <summary>
        /// Schema名
        /// </summary> 
        public static readonly string Schema_Name = "FolderInfo";
        /// <summary>
        /// 後処理フォルダパス文字列
        /// </summary>
        public static readonly string PostProcessFolderKey = "PostProcess";
        /// <summary>
        /// 補正済み測定データのフォルダパス文字列
        /// </summary>
        public static readonly string CorrectedMeasurementDataFolderKey = "CorrectedMeasurementData";

        private string key;
        /// <summary>
        /// Key
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                key = value;
            }
        }

        private string provisionalFolder;
        /// <summary>
        /// Folder path
        /// </summary>
        public string ProvisionalFolder
        {
            get { return provisionalFolder; }
            set
            {
                provisionalFolder = value;
            }
        }

        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>要素</returns>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            element.SetAttributeValue(ns + "Key", Key);

            // The path is stored as element text rather than an attribute; SetValuesFromXElement
            // reads it back from element.Value.
            element.Value = ProvisionalFolder;

            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // An absent Key attribute yields null, and FolderInfoList's dic.Add then throws
            // ArgumentNullException for it.
            this.Key = (string)element.Attribute(ns + "Key");
            this.ProvisionalFolder = element.Value;
        }
    }

    /// <summary>
    /// FolderInfo情報のリスト
    /// </summary>
    [Serializable()]
    public class FolderInfoList
    {
        /// <summary>
        /// Schema名
        /// </summary> 
        public static readonly string Schema_Name = "FolderInfoList";
        /// <summary>
        /// Folder情報
        /// </summary>
        private Dictionary<string, FolderInfo> folderInfoDic;
        /// <summary>
        /// Folder情報
        /// </summary>
        public Dictionary<string, FolderInfo> FolderInfoDic
        {
            get { return folderInfoDic; }
            set { folderInfoDic = value; }
        }

        /// <summary>
        /// XElementの作成
        /// </summary>
        /// <param name="ns">名前空間</param>
        /// <returns>要素</returns>
        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);
            // Elements are written in the dictionary's enumeration order; the dictionary key is
            // not written separately, only each FolderInfo's own Key.
            foreach (var info in FolderInfoDic)
            {
                element.Add(info.Value.GetElement(ns));
            }

            return element;
        }

        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var dic = new Dictionary<string, FolderInfo>();

            // Every child is read as a FolderInfo whatever its name. The dictionary is keyed by
            // the Key attribute, so two children with the same Key make Add throw, and
            // FolderInfoDic is replaced only after all children load.
            foreach (var node in element.Elements())
            {
                var fi = new FolderInfo();
                fi.SetValuesFromXElement(node, ns);
                dic.Add(fi.Key, fi);
            }
            this.FolderInfoDic = dic;
        }

        /// <summary>
        /// 新しいインスタンスを取得する
        /// </summary>
        /// <returns>Folder情報リストのインスタンス</returns>
        public static FolderInfoList GetDefaultValue()
        {
            var result = new FolderInfoList();

            result.FolderInfoDic = new Dictionary<string, FolderInfo>();

            // Resolved once, so both default folders land on the same drive.
            string drive = GetDrive("D:");

            // The backslash is appended because Path.Combine inserts no separator after a bare
            // drive such as D:, which would give the drive-relative D:BTSData\PostProcess; with it
            // the result is D:\BTSData\PostProcess.
            result.FolderInfoDic.Add(FolderInfo.PostProcessFolderKey, new FolderInfo() { Key = FolderInfo.PostProcessFolderKey, ProvisionalFolder = Path.Combine(drive + @"\", @"BTSData\PostProcess") });
            result.FolderInfoDic.Add(FolderInfo.CorrectedMeasurementDataFolderKey, new FolderInfo() { Key = FolderInfo.CorrectedMeasurementDataFolderKey, ProvisionalFolder = Path.Combine(drive + @"\", @"BTSData\CorrectedMeasurementData") });

            return result;
        }

        /// <summary>
        /// Returns the given drive when it is a fixed, network or RAM drive, otherwise the drive
        /// holding the system folder: e.g. a system folder of C:\Windows\system32 gives
        /// DriveInfo.Name C:\ and, split on the separator, C:. Exceptions in either lookup are
        /// swallowed, and if the second one fails too, C: is returned.
        /// </summary>
        private static string GetDrive(string drive)
        {
            try
            {
                DriveInfo di = new DriveInfo(drive);
                if (di.DriveType == DriveType.Fixed || di.DriveType == DriveType.Network || di.DriveType == DriveType.Ram)
                {
                    return drive;
                }
            }
            catch
            {
                //pass
            }
            string newDrive = "C:";
            try
            {
                DriveInfo di = new DriveInfo(Environment.GetFolderPath(Environment.SpecialFolder.System));
                newDrive = di.Name.Split(Path.DirectorySeparatorChar)[0];
            }
            catch
            {
                //pass
            }
            return newDrive;
        }
    }
}
