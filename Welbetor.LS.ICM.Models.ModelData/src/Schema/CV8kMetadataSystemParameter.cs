/*
 * Groups the metadata output settings: an output-target enum plus the output-condition and option
 * objects, which are stored as child elements. GetInstance reads OutputTarget by enum name and
 * hands each child to that class's own GetInstance, finding it by the class's Element_Name
 * constant. GetElement mirrors this by writing the attribute and appending the children's
 * elements. GenDefault combines the children's defaults with Measurement as the target.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>CV8kMetadataのシステムパラメータ</summary>
    [Serializable]
    public class CV8kMetadataSystemParameter
    {
        public const string Element_Name = "CVMetadataSystemParameter";

        #region パラメータ定義
        /// <summary> MetadataFileの出力先 </summary>
        private CVMetadataOutputTarget outputTarget;
        /// <summary> CVMetadataの出力条件 </summary>
        private CV8kMetadataOutputCondition condition;
        /// <summary> CVMetadataの検証オプション </summary>
        private CV8kMetadataOption option;
        #endregion

        #region プロパティ
        /// <summary>
        /// MetadataFileの出力先
        /// </summary>
        public CVMetadataOutputTarget OutputTarget
        {
            get { return this.outputTarget; }
            set { this.outputTarget = value; }
        }
        /// <summary>
        /// CVMetadataの出力条件
        /// </summary>
        public CV8kMetadataOutputCondition Condition
        {
            get { return this.condition; }
            set { this.condition = value; }
        }
        /// <summary>
        /// CVMetadataの検証オプション
        /// </summary>
        public CV8kMetadataOption Option
        {
            get { return this.option; }
            set { this.option = value; }
        }
        #endregion

        /// <summary>
        /// CVMetadataのシステムパラメーターのインスタンスを取得
        /// </summary>
        public static CV8kMetadataSystemParameter GetInstance(XElement element)
        {
            CV8kMetadataSystemParameter result = new CV8kMetadataSystemParameter();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// CV8kMetadataのシステムパラメーターの XELement を取得
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // The enum is written through its ToString, so Measurement becomes "Measurement",
            // which Enum.Parse reads back on load.
            element.SetAttributeValue(ns + "OutputTarget", this.OutputTarget);
            // Condition and Option must both be non-null here; a bare new instance has neither, so
            // build one with GenDefault or GetInstance.
            element.Add(this.Condition.GetElement());
            element.Add(this.Option.GetElement());

            return element;
        }

        /// <summary>XELementをもとに値を設定する。</summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing attribute makes .Value throw NullReferenceException. Enum.Parse is
            // case-sensitive and throws ArgumentException for an unknown name, though a numeric
            // string is also accepted.
            this.OutputTarget = (CVMetadataOutputTarget)Enum.Parse(typeof(CVMetadataOutputTarget), element.Attribute(ns + "OutputTarget").Value);
            // Children are found by element name, not by position, so their order in the file does
            // not matter.
            this.Condition = CV8kMetadataOutputCondition.GetInstance(element.Element(ns + CV8kMetadataOutputCondition.Element_Name));
            this.Option = CV8kMetadataOption.GetInstance(element.Element(ns + CV8kMetadataOption.Element_Name));

        }

        /// <summary>
        /// CV8kMetadataのシステムパラメーターの初期値を生成する
        /// </summary>
        public static CV8kMetadataSystemParameter GenDefault()
        {
            return new CV8kMetadataSystemParameter()
            {
                OutputTarget = CVMetadataOutputTarget.Measurement,
                Condition = CV8kMetadataOutputCondition.GenDefault(),
                Option = CV8kMetadataOption.GenDefault(),
            };
        }
    }
}
