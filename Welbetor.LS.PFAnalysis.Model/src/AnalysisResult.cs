/*
 * Models an analysis result file and converts it to and from XML in the PFSchemaUtil namespace.
 * AnalysisResult is the root: Load reads a file through PFSchemaUtil and builds the object with
 * GetInstance. Save stamps FileInformation with times and the user, then writes the element built
 * by GetElement. ResultInfo holds the run's begin and end times, its outcome and its file-name
 * values, each stored as ValueData<string> and serialized as a child element. Both classes offer
 * GenDefault to produce a fresh started result.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ResultFile情報.
    /// </summary>
    [Serializable]
    public class AnalysisResult
    {
        #region Const

        /// <summary>
        /// 構造バージョン.
        /// </summary>
        private const String Struct_Version = "2.0";
        private const String Struct_Version_1 = "1.0";
        private const String Struct_Version_2 = "2.0";

        /// <summary>
        /// 現在のファイルバージョン.
        /// </summary>
        private const String Current_Version = "2.0";

        public const String Element_Name = "AnalysisResult";

        public const String File_Name_Analysis_Begin = "AnalysisResultBegin.arf";

        public const String File_Name_Analysis_End = "AnalysisResultEnd.arf";

        #endregion

        #region Property

        /// <summary>
        /// ファイルの構造情報バージョンを参照.
        /// </summary>
        public String StructVersion { get { return this.structVersion; } set { this.structVersion = value; } }
        private String structVersion;
        /// <summary>
        /// ファイル情報を参照.
        /// </summary>
        public FileInformation FileInformation { get { return this.fileInformation; } set { this.fileInformation = value; } }
        private FileInformation fileInformation;
        /// <summary>
        /// 結果情報を参照.
        /// </summary>
        public ResultInfo ResultInfo { get; set; }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public AnalysisResult()
        {
            // New instances are stamped with the current structure version, and reading from XML
            // overwrites it with whatever the file holds.
            this.StructVersion = Current_Version;
        }

        #region Public methods

        /// <summary>
        /// 読込.
        /// </summary>
        /// <param name="path"></param>
        public static AnalysisResult Load(string path)
        {
            // Reads the file into an XElement with PFSchemaUtil.Load and builds the result from
            // that element through GetInstance.
            return AnalysisResult.GetInstance(PFSchemaUtil.Load(path, true));
        }


        /// <summary>
        /// 保存する.
        /// </summary>
        public void Save(string path, string user)
        {
            // Creation time and user are stamped only when the target file does not exist yet, so
            // saving over an existing file keeps the creation fields already held in
            // FileInformation. FileInformation must be non-null before calling.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }
            // Last-update fields are set on every save, before the element is built, so they end
            // up in the written file.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;
            PFSchemaUtil.Save(path, this.GetElement(), null);
        }

        #region XElement
        /// <summary>
        /// 情報取得.
        /// </summary>
        /// <returns></returns>
        public static AnalysisResult GetInstance(XElement element)
        {
            var newInstance = new AnalysisResult();
            newInstance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return newInstance;
        }

        /// <summary>
        /// 要素情報を取得.
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            // Attributes are namespace-qualified with the same namespace as the elements, and
            // SetValuesFromXElement reads them with the same ns prefix, so the two sides must
            // change together.
            XElement element = new XElement(ns + AnalysisResult.Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // FileInformation and ResultInfo must both be set here. They are written as child
            // elements named FileInformation and ResultInfo, matching the names read back in
            // SetValuesFromXElement.
            element.Add(this.FileInformation.GetElement("FileInformation"));
            element.Add(this.ResultInfo.GetElement());
            return element;
        }

        /// <summary>
        /// 要素情報を設定.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit string conversion yields null when the StructVersion attribute is
            // missing, so a file without it replaces the constructor's version with null.
            this.StructVersion = ((string)(element.Attribute(ns + "StructVersion")));
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.ResultInfo = ResultInfo.GetInstance(element.Element(ns + "ResultInfo"));
        }
        #endregion
        /// <summary>
        /// デフォルト値インスタンスの生成.
        /// </summary>
        /// <returns>デフォルト値インスタンス</returns>
        public static AnalysisResult GenDefault()
        {
            // Builds a ready-to-save result whose structure and file versions are the current
            // version and whose ResultInfo is a new started run beginning now.
            return new AnalysisResult()
            {
                StructVersion = Current_Version,
                FileInformation = new FileInformation()
                {
                    Name = "UserSetting",
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser=""
                },
                ResultInfo = ResultInfo.GenDefault()                
            };
        }
        #endregion
    }

    /// <summary>
    /// 結果情報.
    /// </summary>
    [Serializable]
    public class ResultInfo : ICloneable
    {
        /// <summary>
        /// Const.
        /// </summary>
        #region Const

        /// <summary>
        /// 要素名.
        /// </summary>
        public const string Element_Name = "ResultInfo";

        #endregion

        /// <summary>
        /// 開始時間
        /// </summary>
        public DateTimeOffset BeginTime { get { return this.beginTime; } set { this.beginTime = value; } }
        private DateTimeOffset beginTime;

        /// <summary>
        /// 終了時間
        /// </summary>
        public DateTimeOffset? EndTime { get { return this.endTime; } set { this.endTime = value; } }
        private Nullable<DateTimeOffset> endTime;

        /// <summary>
        /// 結果
        /// </summary>
        public ResultType Result { get { return this.result; } set { this.result = value; } }
        private ResultType result;

        /// <summary>
        /// Protocol Path
        /// </summary>
        public ValueData<string> ProtocolPath { get { return this.protocolPath; } set { this.protocolPath = value; } }
        private ValueData<string> protocolPath = new ValueData<string>();

        /// <summary>
        /// メタデータファイル名.
        /// </summary>
        public ValueData<string> MetaDataName { get { return this.metaDataName; } set { this.metaDataName = value; } }
        private ValueData<string> metaDataName = new ValueData<string>();   

          /// <summary>
        /// 情報取得.
        /// </summary>
        /// <returns></returns>
        public static ResultInfo GetInstance(XElement element)
        {
            var newInstance = new ResultInfo();
            newInstance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return newInstance;
        }

        /// <summary>
        /// 要素情報を取得.
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + ResultInfo.Element_Name);
            // The DateTimeOffset is written with XAttribute's XML formatting, which the explicit
            // DateTimeOffset cast in SetValuesFromXElement reads back, so both the time and the
            // offset round-trip.
            element.SetAttributeValue(ns + "BeginTime", this.BeginTime);
            // EndTime is optional: while the run has no end time the attribute is left out, and on
            // reading a missing attribute leaves EndTime null.
            if (this.EndTime.HasValue)
            {
                element.SetAttributeValue(ns + "EndTime", this.EndTime.Value);
            }

            // The enum is written by its member name, which Enum.Parse turns back into the value
            // when reading. Renaming a ResultType member therefore makes existing files
            // unreadable.
            element.SetAttributeValue(ns + "Result", this.Result);

            element.Add(this.ProtocolPath.GetElement("ProtocolPath"));
            element.Add(this.MetaDataName.GetElement("MetaDataName"));

            // ExMetaDataName starts out null and is written only once it is set. ProtocolPath and
            // MetaDataName are always added, since both start as empty ValueData instances.
            if (exMetaDataName != null)
            {
                element.Add(this.ExMetaDataName.GetElement("ExMetaDataName"));
            }

            return element;
        }


        /// <summary>
        /// 要素情報を設定.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // BeginTime and Result are required: the explicit cast throws when BeginTime is
            // absent, and reading .Value on a missing Result attribute throws a
            // NullReferenceException.
            this.BeginTime = ((DateTimeOffset)(element.Attribute(ns + "BeginTime")));
            var endTimeAtt = element.Attribute(ns + "EndTime");
            if (endTimeAtt != null)
            {
                this.EndTime = ((DateTimeOffset)(endTimeAtt));
            }
            this.Result = (ResultType)Enum.Parse(typeof(ResultType), element.Attribute(ns + "Result").Value);
            this.ProtocolPath = ValueData<string>.GetInstance(element.Element(ns + "ProtocolPath"));
            // A missing MetaDataName element keeps the empty ValueData created by the field
            // initializer instead of null.
            var mdEle = element.Element(ns + "MetaDataName");
            if (mdEle != null)
            {
                this.MetaDataName = ValueData<string>.GetInstance(mdEle);
            }
            var exMdEle = element.Element(ns + "ExMetaDataName");
            if (exMdEle != null)
            {
                this.ExMetaDataName = ValueData<string>.GetInstance(exMdEle);
            }
        }

        /// <summary>
        /// デフォルト値インスタンスの生成.
        /// </summary>
        /// <returns>デフォルト値インスタンス</returns>
        public static ResultInfo GenDefault()
        {
            // Only BeginTime and Result are set. EndTime stays null, ProtocolPath and MetaDataName
            // are empty ValueData instances, and ExMetaDataName stays null.
            return new ResultInfo()
            {
                BeginTime = DateTimeOffset.Now,                
                Result=ResultType.Started,
            };
        }

        #region ICloneable メンバ

        /// <summary>
        /// 複製を取得.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone shares every reference field, and only ProtocolPath is replaced with
            // its own copy. The clone and the original therefore still share the MetaDataName and
            // ExMetaDataName objects.
            var newInstance = base.MemberwiseClone() as ResultInfo;
            if (this.protocolPath != null)
            {
                newInstance.ProtocolPath = this.ProtocolPath.Clone() as ValueData<string>;
            }

            return newInstance;
        }

        #endregion


        /// <summary>
        /// 外部メタデータファイル名.
        /// </summary>
        public ValueData<string> ExMetaDataName { get { return this.exMetaDataName; } set { this.exMetaDataName = value; } }
        private ValueData<string> exMetaDataName;

    }
}
