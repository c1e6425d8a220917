/*
 * Holds file metadata (name, version, creation and last-update time and user, and a free-text
 * description) shared by several definition files. It maps this data to and from one XML element.
 * Name, version, creation time and creation user are always written as attributes. The last-update
 * pair is written only when set, and the description is stored as the element's text content.
 * Reading mirrors this: creation time is required, the last-update fields stay null when absent,
 * and Description takes the element text. The parent object chooses the element name when writing.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.PF.ModelCommon
{
    /// <summary>
    /// WorkData, ImageInfo, ExperimentInfoで使用する、
    /// 各定義ファイルのファイル名やバージョンを管理するクラス
    /// </summary>
    [Serializable]
    public class FileInformation : ICloneable
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        private string name;
        /// <summary>
        /// バージョン
        /// </summary>
        private string version;
        /// <summary>
        /// ファイル作成時刻
        /// </summary>
        private DateTimeOffset createTime;
        /// <summary>
        /// ファイル作成ユーザ名
        /// </summary>
        private string createUser;
        /// <summary>
        /// ファイル最終更新時刻
        /// </summary>
        private DateTimeOffset? lastUpdateTime;
        /// <summary>
        /// ファイル最終更新ユーザ名
        /// </summary>
        private string lastUpdateUser;
        /// <summary>
        /// ファイルの説明
        /// </summary>
        private string description = "";

        //  --------------------------------------------------------------------

        /// <summary>
        /// ファイル名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// ファイル作成時刻
        /// </summary>
        public DateTimeOffset CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        /// <summary>
        /// ファイル作成ユーザ名
        /// </summary>
        public string CreateUser
        {
            get { return createUser; }
            set { createUser = value; }
        }

        /// <summary>
        /// ファイル最終更新時刻
        /// </summary>
        public DateTimeOffset? LastUpdateTime
        {
            get { return lastUpdateTime; }
            set { lastUpdateTime = value; }
        }

        /// <summary>
        /// ファイル最終更新ユーザ名
        /// </summary>
        public string LastUpdateUser
        {
            get { return lastUpdateUser; }
            set { lastUpdateUser = value; }
        }

        /// <summary>
        /// ファイルの説明
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// XElementからのインスタンス生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static FileInformation GetInstance(XElement element)
        {
            var instance = new FileInformation();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// The caller supplies the element name. ExperimentInfo passes "FileInformation", and
        /// reading finds the element by that same name in the parent.
        /// </summary>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;

            XElement element = new XElement(ns + elementName);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Version", Version);
            // CreateTime is a non-nullable DateTimeOffset and is always written. An instance that
            // was never stamped writes DateTimeOffset's default value.
            element.SetAttributeValue(ns + "CreateTime", CreateTime);
            element.SetAttributeValue(ns + "CreateUser", CreateUser);

            // The LastUpdate attributes are omitted rather than written empty, so a null value
            // survives a save and load round trip.
            if (LastUpdateTime != null)
            {
                element.SetAttributeValue(ns + "LastUpdateTime", LastUpdateTime);
            }

            if (LastUpdateUser != null)
            {
                element.SetAttributeValue(ns + "LastUpdateUser", LastUpdateUser);
            }

            // A null Description is written as empty text. After reloading, Description is
            // therefore "" and never null.
            element.Value = Description == null ? "" : Description;
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Name = (string)element.Attribute(ns + "Name");
            Version = (string)element.Attribute(ns + "Version");
            // This cast throws if CreateTime is missing or is not a valid date-time string. That
            // makes CreateTime a required attribute when reading.
            CreateTime = (DateTimeOffset)element.Attribute(ns + "CreateTime");
            CreateUser = (string)element.Attribute(ns + "CreateUser");

            var ltimeAttribute = element.Attribute(ns + "LastUpdateTime");
            // When the attribute is absent, LastUpdateTime keeps its prior value, which is null on
            // a fresh instance from GetInstance.
            if (ltimeAttribute != null) { LastUpdateTime = (DateTimeOffset)ltimeAttribute; }

            var luserAttribute = element.Attribute(ns + "LastUpdateUser");
            if (luserAttribute != null) { LastUpdateUser = (string)luserAttribute; }


            // Value concatenates all descendant text. With only text content, as GetElement
            // writes, this is exactly the saved description.
            Description = element.Value;
        }

        public object Clone()
        {
            // A shallow copy gives an independent object, because the fields are strings, a
            // DateTimeOffset and a nullable DateTimeOffset.
            return (FileInformation)this.MemberwiseClone();
        }
    }
}
