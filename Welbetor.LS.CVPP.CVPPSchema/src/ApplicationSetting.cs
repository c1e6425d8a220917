/*
 * Represents the application settings file: a version number, a file-verification flag and four
 * nested parameter objects, saved as one namespaced XML document and loaded back. Load starts from
 * GetDefaultValueApplicationSetting, then SetValuesFromXElement replaces each nested object with
 * one read from the file. Save and GetElement both build their content through
 * SetValuesToXElement. Save also declares the namespace prefix and creates the target folder
 * before writing. SetValuesToXElement needs all four nested objects to be non-null, which the
 * defaults provide.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPUtil;
using System.Windows;
using Welbetor.LS.CVPP.CVPPModel;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class ApplicationSetting
    {
        /// <summary>
        /// This is the lowest version accepted when reading; a file with a smaller SettingVersion
        /// is raised to this value.
        /// </summary>
        public static readonly decimal Setting_Version = 1.1M;
        public static readonly string Schema_Name = "ApplicationSetting";
        public static readonly string File_Name = "ApplicationSetting.xml";

        public decimal SettingVersion
        {
            get { return settingVersion; }
            set { settingVersion = value; }
        }
        private decimal settingVersion;

        /// <summary>
        /// JobControllerParameterを取得・設定します。
        /// </summary>
        public JobControllerParameter JobControllerParameter
        {
            get { return jobControllerParameter; }
            set { jobControllerParameter = value; }
        }
        private JobControllerParameter jobControllerParameter;

        /// <summary>
        /// SoftwareLogParameterを取得・設定します。
        /// </summary>
        public SoftwareLogParameter SoftwareLogParameter
        {
            get { return softwareLogParameter; }
            set { softwareLogParameter = value; }
        }
        private SoftwareLogParameter softwareLogParameter;

        /// <summary>
        /// ConditionParameterを取得・設定します。
        /// </summary>
        public ConditionParameter ConditionParameter
        {
            get { return conditionParameter; }
            set { conditionParameter = value; }
        }
        private ConditionParameter conditionParameter;

        /// <summary>
        /// FolderInfoListを取得・設定します。
        /// </summary>
        public FolderInfoList FolderInfoList
        {
            get { return folderInfoList; }
            set { folderInfoList = value; }
        }
        private FolderInfoList folderInfoList;

        public bool VerifyFiles
        {
            get { return verifyFiles; }
            set { verifyFiles = value; }
        }
        private bool verifyFiles;

        /// <summary>
        /// A missing file throws FileNotFoundException instead of returning defaults, unlike
        /// PostProcessWorkList.Load. Read and parse errors also reach the caller.
        /// </summary>
        public static ApplicationSetting Load(string path)
        {
            ApplicationSetting result = GetDefaultValueApplicationSetting();

            try
            {
                if (!File.Exists(path))
                    throw new FileNotFoundException(path);

                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        XDocument doc = XDocument.Load(sr);
                        // The namespace comes from the root element rather than being assumed.
                        // Attributes are looked up in it as well, which matches Save writing
                        // namespace-qualified attributes.
                        XNamespace ns = doc.Root.Name.Namespace;

                        result.SetValuesFromXElement(doc.Root, ns);

                        sr.Close();
                        sr.Dispose();
                    }
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        public void Save(string fileName)
        {
            XNamespace ns = CVPPSchemaBase.Default_Namespace;

            XDocument xmldoc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(ns + Schema_Name));

            XElement element = xmldoc.Root;

            // Declaring the prefix on the root makes the namespace-qualified elements and
            // attributes below it serialize with that prefix.
            element.SetAttributeValue(XNamespace.Xmlns + CVPPSchemaBase.Default_Namespace_Prefix, CVPPSchemaBase.Default_Namespace);

            this.SetValuesToXElement(element, ns);

            // フォルダを作成
            string dir = Path.GetDirectoryName(fileName);
            // Any missing folders in the path are created, so saving into a folder that does not
            // exist yet succeeds.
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

        /// <summary>
        /// Writes the version and the flag as attributes, then the four nested elements in a fixed
        /// order. Each nested object must be non-null or a NullReferenceException is thrown.
        /// </summary>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.SetAttributeValue(ns + "SettingVersion", this.SettingVersion);
            element.SetAttributeValue(ns + "VerifyFiles", this.VerifyFiles);

            element.Add(JobControllerParameter.GetElement(ns));
            element.Add(SoftwareLogParameter.GetElement(ns));
            element.Add(ConditionParameter.GetElement(ns));
            element.Add(FolderInfoList.GetElement(ns));
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit decimal conversion throws if the attribute is missing, so
            // SettingVersion is required. For example, "1.0" is raised to 1.1 while "1.2" is kept.
            this.SettingVersion = (decimal)element.Attribute(ns + "SettingVersion");
            if (this.SettingVersion < Setting_Version)
            {
                this.SettingVersion = Setting_Version;
            }

            XAttribute xAttrib = element.Attribute(ns + "VerifyFiles");
            // VerifyFiles is optional and defaults to false. The bool conversion accepts "true",
            // "false", "1" and "0".
            this.VerifyFiles = ((xAttrib != null) ? (bool)xAttrib : false);

            // Each nested object is rebuilt from its own child element, found by schema name, so
            // child order in the file does not matter. A missing child passes null to its reader,
            // which throws for JobControllerParameter and SoftwareLogParameter.
            this.jobControllerParameter = new JobControllerParameter();
            this.jobControllerParameter.SetValuesFromXElement(element.Element(ns + Welbetor.LS.CVPP.CVPPSchema.JobControllerParameter.Schema_Name), ns);

            this.softwareLogParameter = new SoftwareLogParameter();
            this.softwareLogParameter.SetValuesFromXElement(element.Element(ns + Welbetor.LS.CVPP.CVPPSchema.SoftwareLogParameter.Schema_Name), ns);

            this.conditionParameter = new ConditionParameter();               
            this.conditionParameter.SetValuesFromXElement(element.Element(ns + Welbetor.LS.CVPP.CVPPSchema.ConditionParameter.Schema_Name), ns);

            this.folderInfoList = new FolderInfoList();
            this.folderInfoList.SetValuesFromXElement(element.Element(ns + Welbetor.LS.CVPP.CVPPSchema.FolderInfoList.Schema_Name), ns);
        }

        /// <summary>
        /// Defaults are the current version, verification off, and each nested object from its own
        /// GetDefaultValue.
        /// </summary>
        public static ApplicationSetting GetDefaultValueApplicationSetting()
        {
            ApplicationSetting value = new ApplicationSetting();
            value.SettingVersion = ApplicationSetting.Setting_Version;
            value.VerifyFiles = false;
            value.JobControllerParameter = Welbetor.LS.CVPP.CVPPSchema.JobControllerParameter.GetDefaultValue();
            value.SoftwareLogParameter = Welbetor.LS.CVPP.CVPPSchema.SoftwareLogParameter.GetDefaultValue();
            value.ConditionParameter = Welbetor.LS.CVPP.CVPPSchema.ConditionParameter.GetDefaultValue();
            value.FolderInfoList = Welbetor.LS.CVPP.CVPPSchema.FolderInfoList.GetDefaultValue();

            return value;
        }

        /// <summary>
        /// Gets a deep copy of yourself.
        /// </summary>
        public ApplicationSetting DeepCopy()
        {
            return Clone.DeepCopy(this);
        }

    }
}
