/*
 * Holds the launch and analysis settings for an external analysis program and converts them to and
 * from one XML element in the ICMSchemaUtil.NS namespace. GetInstance builds a new object and
 * fills it from an element, and GetElement writes the same names back, so values survive a round
 * trip. The four analysis fields travel in a nested child element that a private pair of helpers
 * builds and reads. GetPath turns a stored PathData into a full file-system path. GenDefault and
 * GenDefaultCQV supply ready-made settings, and the second starts from the first, replacing only
 * the program-specific values.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>CellPathfinder設定情報</summary>
    [Serializable]
    public class CellPathfinderSetting
    {
        /// <summary>エレメント名</summary>
        public const string Element_Name = "CellPathfinderSetting";
        /// <summary>解析パラメータエレメント名</summary>
        public const string Analysis_Info_Element_Name = "CellPathfinderAnalysisInfo";
        /// <summary>解析開始ファイル名</summary>
        public const string Analysis_Result_Begin_File_Name = "AnalysisResultBegin.arf";
        /// <summary>解析結果ファイル名</summary>
        public const string Analysis_Result_File_Name = "*AnalysisResultEnd*.arf";

        /// <summary>プロセス名</summary>
        public string ProcessName { get; set; }
        /// <summary>ソフトID</summary>
        public string SoftwareID { get; set; }
        /// <summary>ビジー状態となるID</summary>
        public string BusyStateID { get; set;}
        /// <summary>実行ファイルの格納先</summary>
        public PathData ExePath { get; set; }
        /// <summary>ユーザー用プロトコルの格納先(登録・検索・差込用)</summary>
        public PathData UserProtocolPath { get; set; }
        /// <summary>AllUser用プロトコルの格納先(検索用)</summary>
        public PathData AllUserProtocolPath{ get; set; }
        /// <summary>プロトコル拡張子</summary>
        public string ProtocolExtension { get; set; }
        /// <summary>解析結果の格納先（親フォルダ名)</summary>
        public string ParentFolder { get; set; }
        /// <summary>解析結果の格納ファイル名</summary>
        public string DatabaseName { get; set; }
        /// <summary>解析タイプ</summary>
        public string AnslysisText { get; set; }
        /// <summary>多点解析の時はTrue</summary>
        public bool IsMultiMode { get; set; }
        /// <summary>追加引数</summary>
        public string AddArgs { get; set; }
        /// <summary>解析結果ファイル</summary>
        public string AnalysisResultFile { get; set; } = Analysis_Result_File_Name;

        /// <summary>PathDataから完全なパスを取得</summary>
        public static string GetPath( PathData pathdata)
        {
            // pathdata must not be null, because its Value is read first; a null or empty Value
            // gives a null result, so callers must accept a null path.
            string path = null;
            if (string.IsNullOrEmpty(pathdata.Value))
            { return path; }
            if (string.IsNullOrEmpty(pathdata.Value))
            { return path; }
            // CommonAppData and Roaming prefix the matching special folder, so Roaming with
            // Welbetor\CellPathfinder\Protocol becomes that path under the current user's
            // ApplicationData folder; Absolute returns Value unchanged, and any other Target
            // throws NotImplementedException. Path.Combine returns Value itself when Value is
            // already rooted.
            if (pathdata.Target == ETargetFolder.CommonAppData)
            { path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), pathdata.Value); }
            else if (pathdata.Target == ETargetFolder.Roaming)
            { path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), pathdata.Value); }
            else if (pathdata.Target == ETargetFolder.Absolute)
            { path = pathdata.Value; }
            else { throw new NotImplementedException(); }

            return path;
        }

        /// <summary>XElementインスタンスを取得</summary>
        public static CellPathfinderSetting GetInstance(XElement element)
        {
            // The new object starts with its property initializers, so AnalysisResultFile holds
            // the wildcard pattern until the element supplies its own value.
            CellPathfinderSetting retobj = new CellPathfinderSetting();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            // Every attribute and child name is qualified with the schema namespace, matching the
            // names SetValuesFromXElement looks up.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retelem = new XElement(ns + CellPathfinderSetting.Element_Name);
            // SetAttributeValue with a null value leaves the attribute out, so a null ProcessName
            // is not written and reads back as null.
            retelem.SetAttributeValue(ns + "ProcessName", this.ProcessName);
            // The bool is written in XmlConvert form (true/false), which is the form the (bool)
            // cast accepts on reading.
            retelem.SetAttributeValue(ns + "IsMultiMode", this.IsMultiMode);
            if (this.AddArgs != null) { 
                retelem.SetAttributeValue(ns + "AddArgs", this.AddArgs); }
            // SoftwareID and BusyStateID become child elements rather than attributes; a null
            // value yields an empty element, which reads back as an empty string, not null.
            retelem.Add(new XElement(ns + "SoftwareID", this.SoftwareID));
            retelem.Add(new XElement(ns + "BusyStateID", this.BusyStateID));
            retelem.Add(GetEelementAnalysisInfo(ns));
            // ExePath, UserProtocolPath and AllUserProtocolPath must be set before calling,
            // because GetElement is called on each of them; each is written under its own child
            // name.
            retelem.Add(ExePath.GetElement("ExePath"));
            retelem.Add(UserProtocolPath.GetElement("UserProtocolPath"));
            retelem.Add(AllUserProtocolPath.GetElement("AllUserProtocolPath"));
            // Leaving the attribute out when AnalysisResultFile is null lets a later read keep the
            // default pattern from the property initializer.
            if (AnalysisResultFile != null)
            { retelem.SetAttributeValue(ns + "AnalysisResultFile", this.AnalysisResultFile); }
            return retelem;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing ProcessName attribute yields null, but IsMultiMode is required: casting a
            // missing attribute to bool throws ArgumentNullException.
            this.ProcessName = (string)element.Attribute(ns + "ProcessName");
            this.IsMultiMode = (bool)element.Attribute(ns + "IsMultiMode");
            // AddArgs is assigned only when the attribute is present, so without it AddArgs keeps
            // its initial null.
            XAttribute attrAddArgs = element.Attribute(ns + "AddArgs");
            if (attrAddArgs != null)
            { this.AddArgs = (string)attrAddArgs; }
            // The SoftwareID and BusyStateID child elements are required, because reading Value of
            // a missing element throws NullReferenceException.
            this.SoftwareID = element.Element(ns + "SoftwareID").Value;
            this.BusyStateID = element.Element(ns + "BusyStateID").Value;
            // The analysis child must also exist, since SetValuesFromXElementAnalysisInfo reads
            // attributes from it without a check.
            this.SetValuesFromXElementAnalysisInfo(element.Element(ns + CellPathfinderSetting.Analysis_Info_Element_Name), ns);
            this.ExePath = PathData.GetInstance(element.Element(ns + "ExePath"));
            this.UserProtocolPath = PathData.GetInstance(element.Element(ns + "UserProtocolPath"));
            this.AllUserProtocolPath = PathData.GetInstance(element.Element(ns + "AllUserProtocolPath"));
            // When this attribute is absent, AnalysisResultFile keeps the wildcard default it got
            // at construction.
            XAttribute attrAnalysisResultFile = element.Attribute(ns + "AnalysisResultFile");
            if (attrAnalysisResultFile != null)
            { this.AnalysisResultFile = (string)attrAnalysisResultFile; }
        }
        /// <summary>
        /// Builds the nested analysis element; each null property is left out as an attribute and
        /// reads back as null through the string casts in SetValuesFromXElementAnalysisInfo.
        /// </summary>
        private XElement GetEelementAnalysisInfo(XNamespace ns)
        {
            XElement retelem = new XElement(ns +CellPathfinderSetting.Analysis_Info_Element_Name);
            retelem.SetAttributeValue(ns + "ProtocolExtension", this.ProtocolExtension);
            retelem.SetAttributeValue(ns + "ParentFolder", this.ParentFolder);
            retelem.SetAttributeValue(ns + "DatabaseName", this.DatabaseName);
            retelem.SetAttributeValue(ns + "AnslysisText", this.AnslysisText);
            return retelem;
        }
        private void SetValuesFromXElementAnalysisInfo(XElement element, XNamespace ns)
        {
            this.ProtocolExtension = (string)element.Attribute(ns + "ProtocolExtension");
            this.ParentFolder = (string)element.Attribute(ns + "ParentFolder");
            this.DatabaseName = (string)element.Attribute(ns + "DatabaseName");
            this.AnslysisText = (string)element.Attribute(ns + "AnslysisText");
        }
        /// <summary>デフォルトパラメータ生成</summary>
        public static CellPathfinderSetting GenDefault()
        {
            // The program path and the shared protocol folder are absolute, and the user protocol
            // folder is relative to the roaming ApplicationData folder, so GetPath resolves all
            // three without reaching NotImplementedException.
            return new CellPathfinderSetting()
            {
                ProcessName = "CellPathfinder",
                SoftwareID = "D8F639E0-F7FF-48DB-B5C8-F7868DF4FB68",
                BusyStateID = "DF47AA3F-8F6A-435F-8BA9-8A49A09E605F",
                ExePath = new PathData()
                { Target = ETargetFolder.Absolute, Value = @"C:\Program Files\Welbetor\CellPathfinder\CellPathfinder.exe" },
                UserProtocolPath = new PathData()
                { Target = ETargetFolder.Roaming, Value = @"Welbetor\CellPathfinder\Protocol" },
                AllUserProtocolPath = new PathData()
                { Target = ETargetFolder.Absolute, Value = @"C:\PFAnalysisShare\Protocol" },
                ProtocolExtension = ".ptl",
                ParentFolder = "PFAnalysis",
                DatabaseName = "Feature.fdb",
                AnslysisText = "CellSearch",
                IsMultiMode = true,
                AddArgs = "-resetrange",
                AnalysisResultFile = Analysis_Result_File_Name
            };
        }
        /// <summary>デフォルトパラメータ生成</summary>
        public static CellPathfinderSetting GenDefaultCQV()
        {
            // Starting from GenDefault keeps the IDs, ProtocolExtension, ParentFolder,
            // DatabaseName, IsMultiMode, AddArgs and AnalysisResultFile; only the process name,
            // the three paths and AnslysisText change.
            var Ret = GenDefault();
            Ret.ProcessName = "CQAnalysis";
            Ret.ExePath = new PathData()
            { Target = ETargetFolder.Absolute, Value = @"C:\Program Files\Welbetor\CQ Analysis\CQAnalysis.exe" };
            Ret.UserProtocolPath = new PathData()
            { Target = ETargetFolder.Roaming, Value = @"Welbetor\CQ Analysis\Protocol" };
            Ret.AllUserProtocolPath = new PathData()
            { Target = ETargetFolder.Absolute, Value = @"C:\CQAnalysisShare\Protocol" };
            // AnslysisText becomes an empty string rather than null, so GetElement still writes
            // the attribute, with an empty value.
            Ret.AnslysisText = "";
            return Ret;
        }
    }
}
