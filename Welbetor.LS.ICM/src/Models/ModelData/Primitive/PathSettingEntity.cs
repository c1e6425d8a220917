/*
 * Describes a stored path and the folder it is anchored to, and converts it to and from XML.
 * PathData pairs a path value with an ETargetFolder target and an optional name, data version and
 * data hash. GetFolderPath turns it into a full path. GetElement and GetInstance write and read it
 * as an element whose attributes sit in ICMSchemaUtil.NS and whose text is the path.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 解析フォルダの配置対象
    /// </summary>
    public enum ETargetFolder
    {
        Client, Server,
        // The targets the settings and providers name (SameFolder..Absolute as in Primitive/Enumerations.cs)
        SameFolder, System, User, Absolute, CommonAppData, Roaming, Both,
        // The targets the instrument model (044) names: the all-users folder and the experiment folder.
        AllUsers, ExperimentFolder,
        // The target 051's CQ1 reader gives a container read from a measurement folder: no settings folder.
        None,
    }    

    /// <summary>
    /// 一つ法のIPパスの情報
    /// </summary>
    public class PathData : ICloneable//Hashで検索したいので
    {

        private string name;//nullもある
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private ETargetFolder target;

        public ETargetFolder Target
        {
            get { return target; }
            set { target = value; }
        }

        private string value;
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        private string dataVersion;//nullもある

        public string DataVersion
        {
            get { return dataVersion; }
            set { dataVersion = value; }
        }


        private string dataHash;//nullもある　//古い互換性もあるので。。

        public string DataHash
        {
            get { return dataHash; }
            set { dataHash = value; }
        }


        public override string ToString()
        {
            return "Name" + name + " Target" + target + " Path" + value.ToString();
        }

        /// <summary>
        /// The hash comes from ToString, so it covers Name, Target and Value only; two instances
        /// that differ just in DataVersion or DataHash hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }


        /// <summary>
        /// 完全なパスを取得する。Absolute はそのまま、CommonAppData / Roaming はその特殊フォルダの下、
        /// それ以外（SameFolder など）は指定フォルダの下のパス。
        /// </summary>
        /// <param name="pathData">パス情報</param>
        /// <param name="folder">相対パスの基準フォルダ</param>
        public static string GetFolderPath(PathData pathData, string folder)
        {
            // Client, Server and every other target without a case fall to the default branch.
            // Example: Target SameFolder, Value "sub\a.xml" and folder "D:\Exp" give
            // "D:\Exp\sub\a.xml". Path.Combine returns Value unchanged when Value is itself
            // rooted.
            switch (pathData.Target)
            {
                case ETargetFolder.Absolute:
                    return pathData.Value;
                case ETargetFolder.CommonAppData:
                    return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), pathData.Value);
                case ETargetFolder.Roaming:
                    return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), pathData.Value);
                default:
                    return System.IO.Path.Combine(folder, pathData.Value);
            }
        }

        /// <summary>
        /// XElementからインスタンスを取得する
        /// </summary>
        /// <param name="element"></param>
        public static PathData GetInstance(XElement element)
        {
            PathData result = new PathData();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }


        /// <summary>
        /// 名前をつけてXMLタグ取得
        /// </summary>
        /// <param name="elementName"></param>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + elementName);

            // Null members are left out as attributes, which is what SetValuesFromXElement
            // expects: a missing attribute leaves the member null.
            if (name != null)
            {
                result.SetAttributeValue(ns + "Name", Name);
            }

            // Target is always written, as the enum member name, because reading requires it.
            result.SetAttributeValue(ns + "Target", Target);

            if (dataVersion != null)
            {
                result.SetAttributeValue(ns + "DataVersion", DataVersion);
            }

            if (dataHash != null)
            {
                result.SetAttributeValue(ns + "DataHash", DataHash);
            }


            result.Value = value.ToString();

            return result;
        }

        /// <summary>
        /// Attributes are looked up in ns; an attribute without that namespace is not found, and
        /// its member stays unset.
        /// </summary>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var nameAttr = element.Attribute(ns + "Name");
            if (nameAttr != null)//無いもある
            {
                Name = (string)nameAttr;
            }

            // Target is required. A missing attribute throws NullReferenceException, and a name
            // that is not an ETargetFolder member makes Enum.Parse throw ArgumentException.
            Target = (ETargetFolder)Enum.Parse(typeof(ETargetFolder), element.Attribute(ns + "Target").Value);

            var dataVersionAttr = element.Attribute(ns + "DataVersion");
            if (dataVersionAttr != null)//無いもある
            {
                DataVersion = (string)dataVersionAttr;
            }

            var dataHashAttr = element.Attribute(ns + "DataHash");
            if (dataHashAttr != null)//無いもある (古いプロトコルにそなえて)
            {
                DataHash = (string)dataHashAttr;
            }

            // The element text becomes the path, matching the text that GetElement writes.
            Value = element.Value;
        }

        public object Clone()
        {
            // Every field is a string or an enum, so the member-wise copy shares nothing mutable
            // with the source.
            return this.MemberwiseClone();
        }
    }
}
