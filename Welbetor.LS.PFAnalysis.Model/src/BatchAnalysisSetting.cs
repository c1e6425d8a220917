/*
 * Stores the batch analysis settings file: a struct version, file creation and update info, the
 * batch and auto-analysis parameters, and the waiting and processed job lists. Load reads the file
 * through PFSchemaUtil and GetInstance and falls back to GenDefault on any exception. Save stamps
 * creation info for a new file and update info every time, then writes GetElement. The reader
 * looks up each child by the names GetElement writes, so the two must change together, and Clone
 * replaces every nested part with its own clone.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// バッチ解析設定
    /// </summary>
    [Serializable]
    public class BatchAnalysisSetting : ICloneable
    {
        /// <summary>
        /// 構造バージョン。
        /// </summary>
        private string structVersion;
        /// <summary>
        /// 構造バージョン(初版の固定値)
        /// </summary>
        private const string Struct_Version = "2.0";

        /// <summary>
        /// 現行版バージョン
        /// </summary>
        private const string Current_Version = "2.0";

        /// <summary>
        /// バッチ解析設定
        /// </summary>
        public const string Element_Name = "BatchAnalysisSetting";

        /// <summary>
        /// BatchAnalysisSetting
        /// </summary>
        public const string File_Name_BatchAnalysisSetting = "BatchAnalysisSetting.basf";

        /// <summary>
        /// 構造バージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// ファイル作成情報
        /// </summary>
        private FileInformation fileInformation = new FileInformation();
        /// <summary>
        /// バッチ解析パラメータ
        /// </summary>
        private BatchAnalysisParameter batchAnalysisParameter = new BatchAnalysisParameter();

        /// <summary>
        /// 自動解析パラメータ
        /// </summary>
        private AutoAnalysisParameter autoAnalysisParameter = new AutoAnalysisParameter();
        /// <summary>
        /// 未処理進行状況一覧
        /// </summary>
        private AnalysisJobList waitingJobList = new AnalysisJobList();

        /// <summary>
        /// 処理済進行状況一覧
        /// </summary>
        private AnalysisJobList processedJobList = new AnalysisJobList();

        /// <summary>
        /// ファイル作成情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        /// <summary>
        /// バッチ解析パラメータ
        /// </summary>
        public BatchAnalysisParameter BatchAnalysisParameter
        {
            get { return batchAnalysisParameter; }
            set { batchAnalysisParameter = value; }
        }

        /// <summary>
        /// 自動解析パラメータ
        /// </summary>
        public AutoAnalysisParameter AutoAnalysisParameter
        {
            get { return autoAnalysisParameter; }
            set { autoAnalysisParameter = value; }
        }

        /// <summary>
        /// 未処理進行状況一覧
        /// </summary>
        public AnalysisJobList WaitingJobList
        {
            get { return waitingJobList; }
            set { waitingJobList = value; }
        }

        /// <summary>
        /// 処理済進行状況一覧
        /// </summary>
        public AnalysisJobList ProcessedJobList
        {
            get { return processedJobList; }
            set { processedJobList = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BatchAnalysisSetting()
        {
            // Field initializers give a new instance empty parts and empty job lists; only
            // GenDefault fills the parameters with their default values.
            StructVersion = Current_Version;
        }

        /// <summary>
        /// ファイルを読み込みます
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>読み込んだオブジェクト</returns>
        public static BatchAnalysisSetting Load(string path)
        {
            try
            {
                // A required child that is missing or malformed throws inside GetInstance, and the
                // catch turns that into a default object just as for a missing file.
                return GetInstance(PFSchemaUtil.Load(path, true));
            }
            catch
            {
                // ユーザー設定フォルダにファイルが無かった場合、もしくは読み込みに失敗した場合は、デフォルトオブジェクトを返す。
                return GenDefault();
            }
        }

        /// <summary>
        /// ファイルに保存します
        /// </summary>
        /// <param name="path">パス</param>
        public void Save(string path, string user)
        {
            // The existence check runs before writing, so CreateTime and CreateUser are set only
            // when no file exists yet at this path. Later saves keep the values this object
            // already holds.
            if (File.Exists(path) == false)
            {
                // バッチ解析設定が存在しない場合はCreateInfo記録
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = user;
            }
            // 更新者と時刻を記録
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            // Update time and user change on every save, and the object itself is modified before
            // the element is built.
            FileInformation.LastUpdateUser = user;
            // The file is written from the stamped object, so the saved FileInformation matches
            // what the caller now holds.
            PFSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static BatchAnalysisSetting GetInstance(XElement element)
        {
            var instance = new BatchAnalysisSetting();

            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <returns>要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            // All five parts are added without null checks, so each property must be non-null when
            // saving.
            var element = new XElement(ns + Element_Name);

            // 構造バージョン
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // ファイル作成情報
            element.Add(FileInformation.GetElement("FileInformation"));
            // バッチ解析パラメータ
            element.Add(BatchAnalysisParameter.GetElement());
            // 自動解析パラメータ
            element.Add(AutoAnalysisParameter.GetElement());
            // 未処理バッチ進捗状況一覧
            element.Add(WaitingJobList.GetElement("WaitingJobList"));
            // 処理済バッチ進捗状況一覧
            element.Add(ProcessedJobList.GetElement("ProcessedJobList"));
            // The job lists are written under the names WaitingJobList and ProcessedJobList, the
            // same names SetValuesFromXElement looks for.
            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 構造バージョン(必須)
            StructVersion = (string)element.Attribute(ns + "StructVersion");

            // Here FileInformation names the type, so its static GetInstance is called; the same
            // holds for the two parameter reads below. Children are found by name, so their order
            // in the file does not matter.
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // バッチ解析パラメータ(必須)
            BatchAnalysisParameter = BatchAnalysisParameter.GetInstance(element.Element(ns + "BatchAnalysisParameter"));

            // 自動解析パラメータ(必須)
            AutoAnalysisParameter = AutoAnalysisParameter.GetInstance(element.Element(ns + "AutoAnalysisParameter"));

            // 未処理バッチ進捗状況一覧(必須)
            WaitingJobList = AnalysisJobList.GetInstance(element.Element(ns + "WaitingJobList"));

            // 処理済バッチ進捗状況一覧(必須)
            ProcessedJobList = AnalysisJobList.GetInstance(element.Element(ns + "ProcessedJobList"));
        }

        /// <summary>
        /// デフォルトインスタンスを生成します
        /// </summary>
        /// <returns>デフォルトインスタンス</returns>
        public static BatchAnalysisSetting GenDefault()
        {
            // The file information is named UserSetting, versioned with Current_Version and
            // stamped with the current time. The first Save to a path where no file exists
            // overwrites CreateTime and CreateUser.
            return new BatchAnalysisSetting()
            {
                StructVersion = Current_Version,
                FileInformation = new FileInformation()
                {
                    Name = "UserSetting",
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "",
                },
                BatchAnalysisParameter = BatchAnalysisParameter.GenDefault(),
                AutoAnalysisParameter = AutoAnalysisParameter.GenDefault(),
                WaitingJobList = AnalysisJobList.GenDefault(),
                ProcessedJobList = AnalysisJobList.GenDefault()
            };
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The file information, the batch and auto parameters and both job lists are replaced
            // with clones, so that editing the copy does not change the source.
            var clone = this.MemberwiseClone() as BatchAnalysisSetting;
            // Every nested part must be non-null here, since Clone is called on each one without a
            // check.
            clone.FileInformation = this.FileInformation.Clone() as FileInformation;
            clone.BatchAnalysisParameter = this.BatchAnalysisParameter.Clone() as BatchAnalysisParameter;
            clone.AutoAnalysisParameter = this.AutoAnalysisParameter.Clone() as AutoAnalysisParameter;
            clone.WaitingJobList = this.WaitingJobList.Clone() as AnalysisJobList;
            clone.ProcessedJobList = this.ProcessedJobList.Clone() as AnalysisJobList;

            return clone;
        }

    }
}
