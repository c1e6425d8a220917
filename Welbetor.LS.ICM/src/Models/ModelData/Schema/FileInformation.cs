/*
 * Holds a file's name, version, creation and last-update stamps and a description, and converts
 * them to and from one XML element. GetElement writes attributes in the ICM namespace with the
 * description as element text. GetInstance reads them back through the private reader, so the
 * attribute names used in the two methods must stay paired.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class FileInformation : ICloneable
    {
        string name;
        ///<summary>ファイルの名前</summary>
        public string Name { set { name = value; } get { return name; } }

        string version;
        ///<summary>ファイルのバージョン</summary>
        public string Version { set { version = value; } get { return version; } }

        DateTimeOffset createTime;
        ///<summary>ファイルの作成日時</summary>
        public DateTimeOffset CreateTime { set { createTime = value; } get { return createTime; } }

        string createUser;
        ///<summary>ファイルの作成者</summary>

        public string CreateUser { set { createUser = value; } get { return createUser; } }

        /// <summary>
        /// Null means the file has not been updated. In that case GetElement writes no
        /// LastUpdateTime attribute and the reader leaves the value null.
        /// </summary>
        DateTimeOffset? lastUpdateTime = null;
        ///<summary>ファイルの最終更新日時</summary>
        public DateTimeOffset? LastUpdateTime { set { lastUpdateTime = value; } get { return lastUpdateTime; } }

        string lastUpdateUser = null;
        ///<summary>ファイルの最終更新者</summary>
        public string LastUpdateUser { set { lastUpdateUser = value; } get { return lastUpdateUser; } }


        /// <summary>
        /// Starts empty, and GetElement writes empty text when it is null.
        /// </summary>
        String description = "";
        ///<summary>解説</summary>
        public string Description { 
            set { description = value; }
            get {
                return description;
            } }

        public static FileInformation GetInstance(XElement element)
        {
            var result = new FileInformation();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>ファイル情報のXML要素を取得する</summary>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public XElement GetElement(string elementName)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + elementName);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Version", Version);
            element.SetAttributeValue(ns + "CreateTime", CreateTime);
            element.SetAttributeValue(ns + "CreateUser", CreateUser);

            if (LastUpdateTime != null)
            {
                element.SetAttributeValue(ns + "LastUpdateTime", LastUpdateTime);
            }
            if (LastUpdateUser != null)
            {
                element.SetAttributeValue(ns + "LastUpdateUser", LastUpdateUser);
            }
            element.Value = Description ?? "";
            return element;
        }

        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Version = (string)element.Attribute(ns + "Version");
            // The explicit cast throws when the attribute is missing, so a creation time is
            // required; the string casts yield null instead.
            this.CreateTime = (DateTimeOffset)element.Attribute(ns + "CreateTime");
            this.CreateUser = (string)element.Attribute(ns + "CreateUser");

            var lastUpdateTimeAttribute = element.Attribute(ns + "LastUpdateTime");
            if (lastUpdateTimeAttribute != null)
            {
                this.LastUpdateTime = (DateTimeOffset)lastUpdateTimeAttribute;
            }
            var lastUpdateUserAttribute = element.Attribute(ns + "LastUpdateUser");
            if (lastUpdateUserAttribute != null)
            {
                this.LastUpdateUser = (string)lastUpdateUserAttribute;
            }
            // Value joins all descendant text, which for an element written by GetElement is just
            // the description. An empty element reads as "".
            this.Description = element.Value;
        }

        public object Clone()
        {
            // A shallow copy is enough here because every field is a string or a DateTimeOffset
            // value, and none of them can be changed in place.
            return (FileInformation)this.MemberwiseClone();
        }
    }
}
