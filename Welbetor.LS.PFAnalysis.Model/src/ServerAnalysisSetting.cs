/*
 * Persists per-server state: a structure version, file metadata, and two lists of downloaded jobs,
 * one for analysis results and one for training results, both held as AnalysisResultJob. Load
 * reads a file through PFSchemaUtil and falls back to GenDefault on any exception. Save stamps the
 * file metadata before writing. GetElement and SetValuesFromXElement work with the list helpers at
 * the bottom, which write analysis jobs as AnalysisResultJob elements and training jobs as
 * TrainResultJob elements. Reading appends to the empty lists that the field initializers create.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    
    using Welbetor.LS.PF.ModelCommon;
    using System.Xml.Linq;

    [Serializable]
    public class ServerAnalysisSetting
    {
        #region [private copnst]

        private const string Struct_Version = "1.0";
        private const string Current_Version = "1.0";
        #endregion

        #region [public const]
        public const string Element_Name = "ServerAnalysisSetting";
        public const string File_Name_ServerAnalysisSetting = "ServerAnalysisSetting.basf";
        #endregion

        #region [public property]
        private string structVersion;
        private FileInformation fileInformation = new FileInformation();
        /// <summary>
        /// Both lists start empty, so reading can append to them without clearing first.
        /// </summary>
        private List<AnalysisResultJob> downloadedAnalysisJobList = new List<AnalysisResultJob>();
        private List<AnalysisResultJob> downloadedTrainJobList = new List<AnalysisResultJob>();
        #endregion

        #region [constructor]
        public ServerAnalysisSetting()
        {
            this.StructVersion = Current_Version;
        }
        #endregion

        #region [public method]

        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        public List<AnalysisResultJob> DownloadedAnalysisJobList
        {
            get { return this.downloadedAnalysisJobList; }
            set { this.downloadedAnalysisJobList = value; }
        }

        public List<AnalysisResultJob> DownloadedTrainJobList
        {
            get { return this.downloadedTrainJobList; }
            set { this.downloadedTrainJobList = value; }
        }

        //make from file
        public static ServerAnalysisSetting Load(string path)
        {
            ServerAnalysisSetting obj;

            // Any exception from loading or parsing, such as one caused by an absent list element,
            // is swallowed and a default object is returned. The caller therefore cannot tell a
            // loaded file from a fallback.
            try
            {
                XElement doc = PFSchemaUtil.Load(path, true);
                obj = ServerAnalysisSetting.GetInstance(doc);

                return obj;
            }
            catch
            {
                return ServerAnalysisSetting.GenDefault();
            }
        }

        //save as file
        public void Save(string path, string user)
        {
            // Create time and user are set only when the file does not exist yet. Later saves keep
            // the first creator, while update time and user change on every save.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }

            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;

            PFSchemaUtil.Save(path, this.GetElement());
        }

        //XML 읽어들이는 method
        public static ServerAnalysisSetting GetInstance(XElement element)
        {
            ServerAnalysisSetting ret = new ServerAnalysisSetting();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;
        }

        //XML 생성하는 method
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);
            ret.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // Children are written as FileInformation, then the analysis list, then the train
            // list. The reader finds them by name, so their order does not matter when reading.
            ret.Add(this.FileInformation.GetElement("FileInformation"));
            ret.Add(this.AnalysisResultJobListGetElement("DownloadedAnalysisJobList"));
            ret.Add(this.TrainResultJobListGetElement("DownloadedTrainJobList"));

            return ret;
        }

        //XML 설정하는 method
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // A missing list element passes null to the helper, whose loop then throws. Under
            // Load, that results in the default object.
            this.AnalysisResultJobListSetValuesFromXElement(element.Element(ns + "DownloadedAnalysisJobList"), PFSchemaUtil.NS);
            this.TrainResultJobListSetValuesFromXElement(element.Element(ns + "DownloadedTrainJobList"), PFSchemaUtil.NS);
        }

        public static ServerAnalysisSetting GenDefault()
        {
            // The constructor already sets StructVersion. The default differs from a plain new
            // object only in its FileInformation: named UserSetting, version 1.0, the current time
            // and an empty creator.
            ServerAnalysisSetting ret = new ServerAnalysisSetting();

            ret.StructVersion = Current_Version;
            ret.FileInformation = new FileInformation()
            {
                Name = "UserSetting",
                Version = "1.0",
                CreateTime = DateTimeOffset.Now,
                CreateUser = ""
            };

            return ret;
        }
        #endregion
        //XML 생성하는 method

        public XElement AnalysisResultJobListGetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + elementName);

            foreach (AnalysisResultJob element in this.DownloadedAnalysisJobList)
            {
                // false selects the AnalysisResultJob element name for each entry.
                ret.Add(element.GetElement(false));
            }

            return ret;
        }

        //XML 설정하는 method
        private void AnalysisResultJobListSetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child is read whatever its name, so an analysis entry inside the train list,
            // or the reverse, is still accepted.
            foreach (XElement listElement in element.Elements())
            {
                this.DownloadedAnalysisJobList.Add(AnalysisResultJob.GetInstance(listElement));
            }
        }


        public XElement TrainResultJobListGetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + elementName);

            foreach (AnalysisResultJob element in this.DownloadedTrainJobList)
            {
                // true selects the TrainResultJob element name, so this list holds TrainResultJob
                // children.
                ret.Add(element.GetElement(true));
            }

            return ret;
        }

        //XML 설정하는 method
        private void TrainResultJobListSetValuesFromXElement(XElement element, XNamespace ns)
        {
            foreach (XElement listElement in element.Elements())
            {
                this.DownloadedTrainJobList.Add(AnalysisResultJob.GetInstance(listElement));
            }
        }
    }
}
