/*
 * Holds five analysis-system setting sections and moves them between objects and an XML file
 * through PFSchemaUtil. LoadOrCreate is the usual entry point. It reads an existing file through
 * Load and GetInstance, falls back to defaults when reading fails, and writes a default file when
 * none exists. GetInstance starts from GenDefault and replaces only the sections whose child
 * elements are present. GetElement writes all five sections in a fixed order, so a saved file
 * carries every section.
 */
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// The settings of the analysis system that the user settings start from.
    /// </summary>
    public class SystemSetting
    {
        public AutoAnalysisSetting AutoAnalysisSetting { get; set; }

        public DeepLearningEngineSetting DeepLearningEngineSetting { get; set; }

        public CurveFitSetting CurveFitSetting { get; set; }

        public PythonSetting PythonSetting { get; set; }

        public LogSetting LogSetting { get; set; }

        /// <summary>
        /// GetElement uses this as the root element name. GetInstance does not check the name of
        /// the element it is given.
        /// </summary>
        public const string Element_Name = "SystemSetting";

        /// <summary>
        /// 指定したファイルから読み込む。Any exception of PFSchemaUtil.Load or of parsing reaches the caller.
        /// </summary>
        public static SystemSetting Load(string path)
        {
            XElement element = PFSchemaUtil.Load(path, true);
            return GetInstance(element);
        }

        /// <summary>
        /// 指定したファイルへ保存
        /// </summary>
        public void Save(string path, string user)
        {
            PFSchemaUtil.Save(path, this.GetElement(), null);
        }

        /// <summary>
        /// 指定したファイルから読み込む。ファイルが無い場合は既定値で作成し、読めない場合は既定値を返す。
        /// </summary>
        public static SystemSetting LoadOrCreate(string path, string user)
        {
            if (File.Exists(path))
            {
                try
                {
                    // Any exception from reading or parsing is caught below, and the existing file
                    // is then left as it is rather than overwritten with defaults.
                    return Load(path);
                }
                catch
                {
                    return GenDefault();
                }
            }
            SystemSetting setting = GenDefault();
            // A default file is written only when no file exists, and a failure while saving here
            // reaches the caller.
            setting.Save(path, user);
            return setting;
        }

        /// <summary>
        /// Starts from GenDefault(), so a section absent from the XML keeps its default.
        /// </summary>
        public static SystemSetting GetInstance(XElement element)
        {
            XNamespace ns = PFSchemaUtil.NS;
            SystemSetting result = GenDefault();
            // Sections are matched by child element name in PFSchemaUtil.NS, so a section under
            // another namespace counts as absent and keeps its default.
            if (element.Element(ns + AutoAnalysisSetting.Element_Name) != null)
            {
                result.AutoAnalysisSetting = AutoAnalysisSetting.GetInstance(element.Element(ns + AutoAnalysisSetting.Element_Name));
            }
            if (element.Element(ns + DeepLearningEngineSetting.Element_Name) != null)
            {
                result.DeepLearningEngineSetting = DeepLearningEngineSetting.GetInstance(element.Element(ns + DeepLearningEngineSetting.Element_Name));
            }
            if (element.Element(ns + CurveFitSetting.Element_Name) != null)
            {
                result.CurveFitSetting = CurveFitSetting.GetInstance(element.Element(ns + CurveFitSetting.Element_Name));
            }
            if (element.Element(ns + PythonSetting.Element_Name) != null)
            {
                result.PythonSetting = PythonSetting.GetInstance(element.Element(ns + PythonSetting.Element_Name));
            }
            if (element.Element(ns + LogSetting.Element_Name) != null)
            {
                result.LogSetting = LogSetting.GetInstance(element.Element(ns + LogSetting.Element_Name));
            }
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Every section property must be non-null here, because the setters accept null and a
            // null section throws when its GetElement is called.
            element.Add(this.AutoAnalysisSetting.GetElement());
            element.Add(this.DeepLearningEngineSetting.GetElement());
            element.Add(this.CurveFitSetting.GetElement());
            element.Add(this.PythonSetting.GetElement());
            element.Add(this.LogSetting.GetElement());
            return element;
        }

        /// <summary>
        /// 設定クラスのデフォルト値定義
        /// </summary>
        public static SystemSetting GenDefault()
        {
            // Each section comes from its own GenDefault, so every property is set and GetElement
            // can run on the result.
            return new SystemSetting()
            {
                AutoAnalysisSetting = AutoAnalysisSetting.GenDefault(),
                DeepLearningEngineSetting = DeepLearningEngineSetting.GenDefault(),
                CurveFitSetting = CurveFitSetting.GenDefault(),
                PythonSetting = PythonSetting.GenDefault(),
                LogSetting = LogSetting.GenDefault(),
            };
        }
    }
}
