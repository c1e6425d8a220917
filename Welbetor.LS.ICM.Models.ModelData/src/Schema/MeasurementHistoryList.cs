/*
 * Keeps an ordered list of measurement history records, together with a maximum count and file
 * metadata, and stores them as one XML file. Load reads a file through ICMSchemaUtil and
 * GetInstance; Save updates the FileInformation stamps and writes the tree built by GetElement.
 * That root element carries StructVersion and MaxCount attributes, a FileInformation child, and
 * one MeasurementHistory child per record, in list order. GenDefault gives an empty list with a
 * maximum of 10 entries.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 計測履歴リスト
    /// </summary>
    [Serializable]
    public class MeasurementHistoryList : List<MeasurementHistory>
    {
        private const string Struct_Version = "1.0";

        /// <summary>
        /// 現在のバージョン。
        /// </summary>
        private const string Current_Version = "1.0";

        /// <summary>
        /// XmlのElement名。
        /// </summary>
        public const string Element_Name = "MeasurementHistoryList";

        private string structVersion;

        /// <summary>
        /// Written and read as the MaxCount attribute; GenDefault sets it to 10, and a list made
        /// with new starts at 0.
        /// </summary>
        private int maxCount;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// 计测历史列表构造方法
        /// </summary>
        public MeasurementHistoryList()
        {
            // Gives every new list the "1.0" structure version before any XML is read;
            // SetValuesFromXElement overwrites it with the file's value, or with null when the
            // attribute is missing.
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// 計測履歴リストのバージョン
        /// </summary>
        public string StructVersion
        {
            get
            {
                return structVersion;
            }
            set
            {
                structVersion = value;
            }
        }

        /// <summary>
        /// 計測履歴リスト最大数
        /// </summary>
        public int MaxCount
        {
            get
            {
                return maxCount;
            }
            set
            {
                maxCount = value;
            }
        }

        /// <summary>
        /// ファイル情報を取得する
        /// </summary>
        public FileInformation FileInformation
        {
            get
            {
                return this.fileInformation;
            }
            set
            {
                fileInformation = value;
            }
        }

        #region I/Oメソッド

        /// <summary>
        /// XMLファイルより読み込む
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static MeasurementHistoryList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }


        /// <summary>
        /// XMLファイルに出力
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // Only a save to a path that does not yet exist sets the creation stamp, while every
            // save updates the last-update time and user. FileInformation must be assigned, as
            // GenDefault and Load do, or this throws NullReferenceException.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, GetElement());
        }

        /// <summary>
        /// XMLファイルよりインスタンスを作成します。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MeasurementHistoryList GetInstance(XElement element)
        {
            MeasurementHistoryList historyList = new MeasurementHistoryList();
            historyList.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return historyList;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + Element_Name);
            result.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            result.SetAttributeValue(ns + "MaxCount", this.MaxCount);
            result.Add(this.FileInformation.GetElement("FileInformation"));
            // Records are written in list order and read back in document order, so the order of
            // the list survives a save and load.
            for (int i = 0; i < this.Count; i++)
            {
                result.Add(this[i].GetElement());
            }

            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // MaxCount is required: a missing attribute makes the int cast throw
            // ArgumentNullException.
            this.MaxCount = (int)element.Attribute(ns + "MaxCount");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // Only children named MeasurementHistory in ns are read, so other child elements, such
            // as FileInformation, are skipped by this loop.
            foreach (XElement el in element.Elements(ns + MeasurementHistory.Element_Name))
            {
                this.Add(MeasurementHistory.GetInstance(el));
            }
        }

        #endregion

        /// <summary>
        /// インスタンスを生成
        /// </summary>
        /// <returns></returns>
        public static MeasurementHistoryList GenDefault()
        {
            // Struct_Version and Current_Version are both "1.0" here, and the record list starts
            // empty.
            MeasurementHistoryList historyList = new MeasurementHistoryList()
            {
                StructVersion = MeasurementHistoryList.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = MeasurementHistoryList.Element_Name,
                    Version = MeasurementHistoryList.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                MaxCount = 10
            };
            return historyList;
        }
    }
}
