/*
 * Collects the feature output settings as list items and adds output options for the list as a
 * whole. These options are the timing, which formats to write, folder handling, the output path,
 * and nested statistics, ICE parameter and exclusion settings. GetInstance reads the flags from
 * attributes, then each OutputFeatureSetting child as an item, then the three nested settings, and
 * GetElement writes the same parts in that order. Because the class is itself a List, Clone builds
 * a new instance and copies each field and item by hand instead of using MemberwiseClone.
 * PostProcess owns one instance of this list.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 出力特徴量の設定
    /// </summary>
    [Serializable]
    public class OutputFeatureSettingList : List<OutputFeatureSetting>, ICloneable
    {
        /// <summary>
        /// XMLのタグ名（OutputFeatureSettingList）
        /// </summary>
        public const string Element_Name = "OutputFeatureSettingList";

        /// <summary>
        /// 抽出統計量に基づく出力タイミング
        /// </summary>
        private TimePointType timePoint;
        /// <summary>
        /// 抽出統計量に基づく出力タイミング
        /// </summary>
        public TimePointType TimePoint
        {
            get
            {
                return this.timePoint;
            }
            set
            {
                this.timePoint = value;
            }
        }
        
        /// <summary>
        /// プレート名を含めるかどうかのフラグ
        /// </summary>
        private bool isIncludePlateName;
        /// <summary>
        /// プレート名を含めるかどうかのフラグ
        /// </summary>
        public bool IsIncludePlateName
        {
            get 
            {
                return this.isIncludePlateName;
            }
            set 
            {
                this.isIncludePlateName = value;
            }
        }

        /// <summary>
        /// CSV出力フラグ
        /// </summary>
        private bool isOutputCSV;
        /// <summary>
        /// CSV出力フラグ
        /// </summary>
        public bool IsOutputCSV
        {
            get
            {
                return this.isOutputCSV;
            }
            set
            {
                this.isOutputCSV = value;
            }
        }

        /// <summary>
        /// FCS出力フラグ
        /// </summary>
        private bool isOutputFCS;
        /// <summary>
        /// FCS出力フラグ
        /// </summary>
        public bool IsOutputFCS
        {
            get
            {
                return this.isOutputFCS;
            }
            set
            {
                this.isOutputFCS = value;
            }
        }

        /// <summary>
        /// ICE出力フラグ
        /// </summary>
        private bool isOutputICE;
        /// <summary>
        /// ICE出力フラグ
        /// </summary>
        public bool IsOutputICE
        {
            get
            {
                return this.isOutputICE;
            }
            set
            {
                this.isOutputICE = value;
            }
        }

        /// <summary>
        /// 解析フォルダ出力フラグ
        /// </summary>
        private bool isAnalysisFolder;
        /// <summary>
        /// 解析フォルダ出力フラグ
        /// </summary>
        public bool IsAnalysisFolder
        {
            get
            {
                return this.isAnalysisFolder;
            }
            set
            {
                this.isAnalysisFolder = value;
            }
        }

        /// <summary>
        /// 出力フォルダ名変更フラグ
        /// </summary>
        private bool isChangeOutputFolderName;
        /// <summary>
        /// 出力フォルダ名変更フラグ
        /// </summary>
        public bool IsChangeOutputFolderName
        {
            get
            {
                return this.isChangeOutputFolderName;
            }
            set
            {
                this.isChangeOutputFolderName = value;
            }
        }

        /// <summary>
        /// 解析結果の出力パス
        /// </summary>
        private string outputPath;
        /// <summary>
        /// 解析結果の出力パス
        /// </summary>
        public string OutputPath
        {
            get
            {
                return this.outputPath;
            }
            set
            {
                this.outputPath = value;
            }
        }

        /// <summary>
        /// 統計量出力の設定
        /// </summary>
        public OutputStatisticsSetting OutputStatisticsSetting
        {
            get { return this.outputStatisticsSetting; }
            set { this.outputStatisticsSetting = value; }
        }
        /// <summary>
        /// The three nested settings are created with the instance, so GetElement and Clone, which
        /// dereference them, work on an instance made with new.
        /// </summary>
        private OutputStatisticsSetting outputStatisticsSetting = new OutputStatisticsSetting();

        /// <summary>
        /// ICEパラメータ設定
        /// </summary>
        public ICEParameter ICEParameter
        {
            get { return this.iceParameter; }
            set { this.iceParameter = value; }
        }
        private ICEParameter iceParameter = new ICEParameter();

        public OutputExcludeSetting OutputExcludeSetting
        {
            get { return this.outputExcludeSetting; }
            set { this.outputExcludeSetting = value; }
        }
        private OutputExcludeSetting outputExcludeSetting = new OutputExcludeSetting();

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static OutputFeatureSettingList GetInstance(XElement element)
        {
            OutputFeatureSettingList setting = new OutputFeatureSettingList();

            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return setting;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The enum is written by member name for Enum.Parse, and the bool flags are written as
            // XML true or false.
            element.SetAttributeValue(ns + "TimePoint", this.TimePoint);
            element.SetAttributeValue(ns + "IsIncludePlateName", this.IsIncludePlateName);
            element.SetAttributeValue(ns + "IsOutputCSV", this.IsOutputCSV);
            element.SetAttributeValue(ns + "IsOutputFCS", this.IsOutputFCS);
            element.SetAttributeValue(ns + "IsOutputICE", this.IsOutputICE);
            element.SetAttributeValue(ns + "IsAnalysisFolder", this.IsAnalysisFolder);
            element.SetAttributeValue(ns + "IsChangeOutputFolderName", this.IsChangeOutputFolderName);
            // A null OutputPath is left out of the element and reads back as null.
            element.SetAttributeValue(ns + "OutputPath", this.OutputPath);

            // Each item becomes an OutputFeatureSetting child in list order, ahead of the nested
            // settings.
            foreach (OutputFeatureSetting setting in this)
            {
                element.Add(setting.GetElement());
            }

            element.Add(this.OutputStatisticsSetting.GetElement());   // 統計量出力設定
            element.Add(this.ICEParameter.GetElement());    // ICEパラメータ設定
            element.Add(this.OutputExcludeSetting.GetElement());   // 出力除外設定

            return element;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // TimePoint is required, because Enum.Parse cannot run without its value.
            this.TimePoint = (TimePointType)Enum.Parse(typeof(TimePointType), element.Attribute(ns + "TimePoint").Value);
            // IsIncludePlateName is optional, and an element without it keeps the default false.
            if (element.Attribute(ns + "IsIncludePlateName") != null)
            {
                this.IsIncludePlateName = (bool)element.Attribute(ns + "IsIncludePlateName");
            }
            // The CSV, FCS, ICE and analysis folder flags are required, and the bool cast throws
            // if any one of them is missing.
            this.IsOutputCSV = (bool)element.Attribute(ns + "IsOutputCSV");
            this.IsOutputFCS = (bool)element.Attribute(ns + "IsOutputFCS");
            this.IsOutputICE = (bool)element.Attribute(ns + "IsOutputICE");

            this.IsAnalysisFolder = (bool)element.Attribute(ns + "IsAnalysisFolder");
            // IsChangeOutputFolderName is optional and stays false when absent. PFSchemaUtil.NS on
            // the next line is the same namespace that GetInstance passes in as ns.
            if (element.Attribute(ns + "IsChangeOutputFolderName") != null)
            {
                this.IsChangeOutputFolderName = (bool)element.Attribute(PFSchemaUtil.NS + "IsChangeOutputFolderName");
            }
            // OutputPath is optional; the string cast gives null when the attribute is missing.
            this.OutputPath = (string)element.Attribute(ns + "OutputPath");

            // Each OutputFeatureSetting child is appended as an item in document order, which
            // relies on the new instance from GetInstance starting empty.
            foreach (XElement outputFeatureElement in element.Elements(ns + OutputFeatureSetting.Element_Name))
            {
                this.Add(OutputFeatureSetting.GetInstance(outputFeatureElement));
            }

            // The loaded nested settings replace the defaults from the field initializers. The
            // statistics and exclusion children must be present, because their readers enumerate
            // the children of the element they are given.
            this.OutputStatisticsSetting = OutputStatisticsSetting.GetInstance(element.Element(PFSchemaUtil.NS + OutputStatisticsSetting.Element_Name));
            this.ICEParameter = ICEParameter.GetInstance(element.Element(PFSchemaUtil.NS + "ICEParameter"));
            this.OutputExcludeSetting = OutputExcludeSetting.GetInstance(element.Element(PFSchemaUtil.NS + OutputExcludeSetting.Element_Name));
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            // A new instance is used because MemberwiseClone on a List subclass would leave the
            // copy sharing the same item storage. Every field is therefore copied by name, and a
            // field added to the class must also be added here, or the copy keeps its default.
            OutputFeatureSettingList setting = new OutputFeatureSettingList();
            setting.TimePoint = this.TimePoint;
            setting.IsOutputCSV = this.IsOutputCSV;
            setting.IsOutputFCS = this.IsOutputFCS;
            setting.IsOutputICE = this.IsOutputICE;
            setting.IsIncludePlateName = this.IsIncludePlateName;
            setting.IsChangeOutputFolderName = this.IsChangeOutputFolderName;
            setting.IsAnalysisFolder = this.IsAnalysisFolder;
            setting.OutputPath = this.OutputPath;
            // Items are cloned one by one, so the copy's settings and their info lists are
            // independent of the original.
            foreach (OutputFeatureSetting outputSetting in this)
            {
                setting.Add(outputSetting.Clone() as OutputFeatureSetting);
            }

            // The nested settings are cloned as well and replace the default instances that the
            // new list was created with.
            setting.OutputStatisticsSetting = this.OutputStatisticsSetting.Clone() as OutputStatisticsSetting;
            setting.ICEParameter = this.ICEParameter.Clone() as ICEParameter;
            setting.OutputExcludeSetting = this.OutputExcludeSetting.Clone() as OutputExcludeSetting;

            return setting;
        }
    }
}
