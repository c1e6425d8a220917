/*
 * Stores the list of measurement histories as an XML file. The class is itself a List of
 * MeasurementHistory entries, plus a struct version, a maximum count and file metadata. Load
 * parses a file and builds the list through GetInstance, which reads the attributes, the
 * FileInformation child and every MeasurementHistory child in document order. Save stamps the file
 * metadata with the current time and user and writes the result of GetElement. FileInformation
 * must be set, as by GenDefault or Load, before Save or GetElement is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class MeasurementHistoryList:
        List<MeasurementHistory>
    {
        private const string Struct_Version = "1.0";

        /// <summary>
        /// Configファイルのバージョン
        /// </summary>
        private const string Current_Version = "1.0";

        public const string Element_Name = "MeasurementHistoryList";

        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;

        /// <summary>
        /// 最大登録数
        /// </summary>
        private int maxCount;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// GetInstance builds through this constructor, so StructVersion is preset here but then
        /// replaced by the file's attribute, becoming null if the file has none.
        /// </summary>
        public MeasurementHistoryList()
        {
            this.StructVersion = Struct_Version;
        }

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
        /// 最大登録数
        /// </summary>
        public int MaxCount
        {
            // The count is stored and written back as is; nothing in this class trims the list to
            // it.
            get
            {
                return this.maxCount;
            }

            set
            {
                this.maxCount = value;
            }
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation
        {
            get
            {
                return this.fileInformation;
            }

            set
            {
                this.fileInformation = value;
            }
        }

        /// <summary>
        /// 設定値の読み込み
        /// </summary>
        /// <param name="path">XMLファイルパス</param>
        /// <returns>設定値</returns>
        public static MeasurementHistoryList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            // Creation time and user are stamped only when no file exists at the path yet, so
            // overwriting a file keeps the creation data that was loaded.
            if (!File.Exists(path))
            {
                // 存在していない場合は作成日時を入力する。
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            // 最終更新日時を入力する
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;

            // GetElement runs after the stamps, so the written file carries the new update time
            // and user.
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        public static MeasurementHistoryList GetInstance(XElement element)
        {
            var value = new MeasurementHistoryList();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // For example, a default list with two entries writes MaxCount="10", then a
            // FileInformation child, then two MeasurementHistory children in list order.
            element.SetAttributeValue(ns + "MaxCount", MaxCount);

            // ファイル情報
            element.Add(this.FileInformation.GetElement("FileInformation"));

            // 内容
            for (var i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            // This cast throws if MaxCount is missing. The file information is looked up by name,
            // so child order in the file does not matter.
            this.MaxCount = (int)element.Attribute(ns + "MaxCount");

            // ファイル情報
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // 内容
            foreach (var item in element.Elements(ns + MeasurementHistory.Element_Name))
            {
                // Only children in ICMSchemaUtil.NS named MeasurementHistory are added; any other
                // children are skipped.
                this.Add(MeasurementHistory.GetInstance(item));
            }
        }

        /// <summary>
        /// デフォルト構成情報
        /// </summary>
        /// <returns>デフォルト値</returns>
        public static MeasurementHistoryList GenDefault()
        {
            // Unlike UserSetting.GenDefault, the creator here is a fixed string rather than
            // Environment.UserName. The list starts empty.
            var ret = new MeasurementHistoryList()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },

                MaxCount = 10,
            };

            return ret;
        }
    }
}
