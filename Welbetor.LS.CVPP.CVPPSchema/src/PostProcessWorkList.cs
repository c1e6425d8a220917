/*
 * Persists the list of target folders as one namespaced XML file, together with a version and a
 * LastUsingKey value. Load writes and returns the defaults when the file is absent, and otherwise
 * parses the file. Save and GetElement share SetValuesToXElement, and Save also declares the
 * namespace prefix and creates the folder. SetValuesFromXElement builds the new folder list
 * separately and assigns it in one step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPUtil;
using System.Windows;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class PostProcessWorkList
    {
        public static readonly decimal Setting_Version = 1.0M;
        public static readonly string Schema_Name = "PostProcessWorkList";
        public static readonly string File_Name = "WorkList.ppl";
        /// <summary>
        /// The list is initialised here, so a new instance, including one from GetDefaultValue,
        /// never starts with a null list. The setter can still assign null, after which
        /// SetValuesToXElement throws.
        /// </summary>
        private List<TargetFolder> targetFolderList = new List<TargetFolder>();

        public decimal SettingVersion
        {
            get { return settingVersion; }
            set { settingVersion = value; }
        }
        private decimal settingVersion;

        public int LastUsingKey
        {
            get { return lastUsingKey; }
            set { lastUsingKey = value; }
        }
        private int lastUsingKey;

        public List<TargetFolder> TargetFolderList
        {
            get { return targetFolderList; }
            set { targetFolderList = value; }
        }

        /// <summary>
        /// When the file is missing, the defaults (version 1.0, LastUsingKey 0, no folders) are
        /// saved to the path and returned, so the next Load finds a file. Errors while reading an
        /// existing file are not caught and reach the caller.
        /// </summary>
        public static PostProcessWorkList Load(string path)
        {
            PostProcessWorkList result = GetDefaultValue();
            try
            {
                if (!File.Exists(path))
                {
                    result.Save(path);
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    XDocument doc = XDocument.Load(sr);
                    // The namespace is taken from the root, and attributes are looked up in it,
                    // matching the namespace-qualified attributes that Save writes.
                    XNamespace ns = doc.Root.Name.Namespace;

                    result.SetValuesFromXElement(doc.Root, ns);

                    sr.Close();
                    sr.Dispose();
                }
                fs.Close();
                fs.Dispose();
            }
            return result;
        }

        public void Save(string fileName)
        {
            XNamespace ns = CVPPSchemaBase.Default_Namespace;

            XDocument xmldoc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(ns + Schema_Name));

            XElement element = xmldoc.Root;

            element.SetAttributeValue(XNamespace.Xmlns + CVPPSchemaBase.Default_Namespace_Prefix, CVPPSchemaBase.Default_Namespace);

            this.SetValuesToXElement(element, ns);

            // フォルダを作成
            string dir = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            XMLUtil.SerializeXML(fileName, element);
        }

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);

            this.SetValuesToXElement(element, ns);
            return element;
        }

        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.SetAttributeValue(ns + "SettingVersion", SettingVersion);
            element.SetAttributeValue(ns + "LastUsingKey", LastUsingKey);

            // Folders are written in list order, each as a TargetFolder child element.
            for (int i = 0; i < TargetFolderList.Count; i++)
            {
                element.Add(TargetFolderList[i].GetElement(ns));
            }
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required, because the explicit conversions throw if either is
            // missing. A negative LastUsingKey such as -3 is stored as 0. SettingVersion is kept
            // as read, with no lower bound, unlike in ApplicationSetting.
            this.SettingVersion = (decimal)element.Attribute(ns + "SettingVersion");
            this.LastUsingKey = (int)element.Attribute(ns + "LastUsingKey");

            if (this.LastUsingKey < 0) LastUsingKey = 0;

            List<TargetFolder> work = new List<TargetFolder>();

            // Every child element is read as a TargetFolder whatever its name, so any other child
            // under the root is parsed the same way and throws if it lacks Key, DateTime or
            // Status.
            foreach (XElement targetElement in element.Elements())
            {
                TargetFolder target = new TargetFolder();
                target.SetValuesFromXElement(targetElement, ns);
                work.Add(target);
            }
            // The list is replaced only after every child has parsed. If one throws, the previous
            // TargetFolderList remains, though SettingVersion and LastUsingKey have already been
            // updated.
            TargetFolderList = work;
        }

        public static PostProcessWorkList GetDefaultValue()
        {
            PostProcessWorkList result = new PostProcessWorkList();
            result.SettingVersion = PostProcessWorkList.Setting_Version;
            return result;
        }
    }

}
