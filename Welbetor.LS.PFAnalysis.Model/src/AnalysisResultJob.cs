/*
 * Holds one job record as plain strings and maps it to and from an XML element whose attributes
 * all sit in the PFSchemaUtil.NS namespace. GetInstance makes an empty object and fills it through
 * SetValuesFromXElement. GetElement writes the same ten attributes back, so a new persisted field
 * has to be added to both methods. Analysis jobs and training jobs share this type: only the
 * element name differs, chosen by the flag passed to GetElement, and the reader does not check
 * that name. IsSelected and Description are not written or read by the XML methods, so they exist
 * only in memory.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;

    using Welbetor.LS.PF.ModelCommon;

    [Serializable()]
    public class AnalysisResultJob
    {
        public const string Element_Name = "AnalysisResultJob";
        public const string Element_Name_Train = "TrainResultJob";

        /// <summary>
        /// GetElement sets this on each call, so it holds the element name used by the latest call.
        /// It stays null until GetElement first runs.
        /// </summary>
        public string Element_N;

        private bool isSelected;
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.isSelected = value; }
        }

        private string iD;
        public string ID
        {
            get { return this.iD; }
            set { this.iD = value; }
        }

        private string status;
        public string Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        private string keyword;
        public string Keyword
        {
            get { return this.keyword; }
            set { this.keyword = value; }
        }

        private string createTime;
        public string CreateTime
        {
            get { return this.createTime; }
            set { this.createTime = value; }
        }

        private string startTime;
        public string StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }

        private string endTime;
        public string EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        private string resultStatus;
        public string ResultStatus
        {
            get { return this.resultStatus; }
            set { this.resultStatus = value; }
        }

        private string userOriginalPath;
        public string UserOriginalPath
        {
            get { return this.userOriginalPath; }
            set { this.userOriginalPath = value; }
        }

        private string userMachineID;
        public string UserMachineID
        {
            get { return this.userMachineID; }
            set { this.userMachineID = value; }
        }

        private string downloadLocation;
        public string DownloadLocation
        {
            get { return this.downloadLocation; }
            set { this.downloadLocation = value; }
        }

        private string description;
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public static AnalysisResultJob GetInstance(XElement element)
        {
            AnalysisResultJob ret = new AnalysisResultJob();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;
        }

        /// <summary>
        /// TrainFlag false gives an AnalysisResultJob element and true gives a TrainResultJob
        /// element; ServerAnalysisSetting passes true for its train list. A null property adds no
        /// attribute, because SetAttributeValue with a null value leaves the attribute out. The
        /// string cast in SetValuesFromXElement turns that absent attribute back into null, so
        /// nulls survive a round trip.
        /// </summary>
        public XElement GetElement(bool TrainFlag)
        {
            XNamespace ns = PFSchemaUtil.NS;
            if (!TrainFlag)
            {
                Element_N = AnalysisResultJob.Element_Name;
            }
            else
            {
                Element_N = AnalysisResultJob.Element_Name_Train;
            }
            XElement ret = new XElement(ns + Element_N);

            ret.SetAttributeValue(ns + "ID", this.ID);
            ret.SetAttributeValue(ns + "Status", this.Status);
            ret.SetAttributeValue(ns + "Keyword", this.Keyword);
            ret.SetAttributeValue(ns + "CreateTime", this.CreateTime);
            ret.SetAttributeValue(ns + "StartTime", this.StartTime);
            ret.SetAttributeValue(ns + "EndTime", this.EndTime);
            ret.SetAttributeValue(ns + "ResultStatus", this.ResultStatus);
            ret.SetAttributeValue(ns + "UserOriginalPath", this.UserOriginalPath);
            ret.SetAttributeValue(ns + "UserMachineID", this.UserMachineID);
            ret.SetAttributeValue(ns + "DownloadLocation", this.DownloadLocation);

            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each field is read through the explicit string cast, which yields null instead of
            // throwing when the attribute is absent. An attribute written without the namespace is
            // not matched and also reads as null.
            this.ID = (string)element.Attribute(ns + "ID");
            this.Status = (string)element.Attribute(ns + "Status");
            this.Keyword = (string)element.Attribute(ns + "Keyword");
            this.CreateTime = (string)element.Attribute(ns + "CreateTime");
            this.StartTime = (string)element.Attribute(ns + "StartTime");
            this.EndTime = (string)element.Attribute(ns + "EndTime");
            this.ResultStatus = (string)element.Attribute(ns + "ResultStatus");
            this.UserOriginalPath = (string)element.Attribute(ns + "UserOriginalPath");
            this.UserMachineID = (string)element.Attribute(ns + "UserMachineID");
            this.DownloadLocation = (string)element.Attribute(ns + "DownloadLocation");
        }
    }
}
