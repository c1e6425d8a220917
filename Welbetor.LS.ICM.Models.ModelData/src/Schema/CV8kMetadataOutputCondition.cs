/*
 * Holds three metadata output flags (divided-folder output, single capture per area and variable
 * time-lapse) and maps them one-to-one to attributes of one XML element. GetInstance builds an
 * instance and fills it from the element, GetElement writes the same attributes back, and
 * GenDefault supplies the starting values.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>CV8kMetadataの出力条件</summary>
    [Serializable]
    public class CV8kMetadataOutputCondition
    {
        /// <summary>
        /// The element name is looked up by CV8kMetadataSystemParameter through this constant, so
        /// it must match the files being read.
        /// </summary>
        public const string Element_Name = "CVMetadataOutputCondition";

        #region パラメータ定義
        /// <summary> 分割フォルダ出力 </summary>
        private bool isEnableDivideFolderMode;
        /// <summary> ウェル・ステージ位置ごとの単一撮影 </summary>
        private bool isEnableEachArea;
        /// <summary> タイムラプス撮影が可変 </summary>
        private bool isEnableVariableTimelapse;
        #endregion

        #region プロパティ
        /// <summary>
        /// 分割フォルダ出力
        /// </summary>
        public bool IsEnableDivideFolderMode
        {
            get { return this.isEnableDivideFolderMode; }
            set { this.isEnableDivideFolderMode = value; }
        }
        /// <summary>
        /// ウェル・ステージ位置ごとの単一撮影
        /// </summary>
        public bool IsEnableEachArea
        {
            get { return this.isEnableEachArea; }
            set { this.isEnableEachArea = value; }
        }
        /// <summary>
        /// タイムラプス撮影が可変
        /// </summary>
        public bool IsEnableVariableTimelapse
        {
            get { return this.isEnableVariableTimelapse; }
            set { this.isEnableVariableTimelapse = value; }
        }
        #endregion

        /// <summary>
        /// CVMetadataの出力条件のインスタンスを取得
        /// </summary>
        public static CV8kMetadataOutputCondition GetInstance(XElement element)
        {
            CV8kMetadataOutputCondition result = new CV8kMetadataOutputCondition();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// CVMetadataの出力条件の XELement を取得
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // Attribute names must match those read in SetValuesFromXElement; bools are written as
            // "true" or "false".
            element.SetAttributeValue(ns + "IsEnableDivideFolderMode", this.IsEnableDivideFolderMode);
            element.SetAttributeValue(ns + "IsEnableEachArea", this.IsEnableEachArea);
            element.SetAttributeValue(ns + "IsEnableVariableTimelapse", this.IsEnableVariableTimelapse);

            return element;
        }

        /// <summary>XELementをもとに値を設定する。</summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All three attributes are required, and unlike CV8kMetadataOption there is no
            // fallback: a missing one makes the explicit bool conversion throw
            // ArgumentNullException.
            this.IsEnableDivideFolderMode = (bool)element.Attribute(ns + "IsEnableDivideFolderMode");
            this.IsEnableEachArea = (bool)element.Attribute(ns + "IsEnableEachArea");
            this.IsEnableVariableTimelapse = (bool)element.Attribute(ns + "IsEnableVariableTimelapse");
        }

        /// <summary>
        /// CVMetadataの出力条件の初期値を生成する
        /// </summary>
        public static CV8kMetadataOutputCondition GenDefault()
        {
            // A plain new instance has all three flags false, while GenDefault turns two of them
            // on. GetInstance is not affected, because it overwrites all three from the element.
            return new CV8kMetadataOutputCondition()
            {
                IsEnableDivideFolderMode = false,
                IsEnableEachArea = true,
                IsEnableVariableTimelapse = true,
            };
        }
    }
}
