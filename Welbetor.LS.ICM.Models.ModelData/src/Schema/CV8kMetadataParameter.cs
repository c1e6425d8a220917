/*
 * Holds the single flag that decides whether a measurement metadata file is written, and converts
 * it to and from an XML element named CVMetadataParameter whose IsOutput attribute lives in the
 * ICMSchemaUtil.NS namespace. GetInstance reads an existing element, GetElement writes one back,
 * and GenDefault gives a fresh instance with output turned off.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// CVの計測メタデータファイルに関する設定
    /// </summary>
    [Serializable]
    public class CV8kMetadataParameter
    {
        /// <summary> XMLファイルの要素名 </summary>
        public const string Element_Name = "CVMetadataParameter";

        /// <summary> 計測メタデータファイルを出力するかどうか </summary>
        private bool isOutput;

        /// <summary>
        /// 計測メタデータファイルを出力するかどうか
        /// </summary>
        public bool IsOutput
        {
            get
            {
                return isOutput;
            }
            set
            {
                isOutput = value;
            }
        }

        #region I/Oメソッド
        /// <summary>
        /// XMLファイルよりインスタンスを作成します。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static CV8kMetadataParameter GetInstance(XElement element)
        {
            CV8kMetadataParameter param = new CV8kMetadataParameter();
            param.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return param;
        }

        /// <summary>
        /// XML要素を作る
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + Element_Name);
            // The bool is written as the text "true" or "false", which is the form the explicit
            // bool cast in SetValuesFromXElement parses back.
            result.SetAttributeValue(ns + "IsOutput", this.IsOutput);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is required: a missing IsOutput attribute yields a null XAttribute,
            // and the bool cast then throws ArgumentNullException.
            this.IsOutput = (bool)element.Attribute(ns + "IsOutput");
        }
        #endregion

        /// <summary>
        /// 引数：なし、戻り値：CV8kMetadataParameterの新しい要素
        /// </summary>
        /// <returns></returns>
        public static CV8kMetadataParameter GenDefault()
        {
            CV8kMetadataParameter result = new CV8kMetadataParameter()
            {
                IsOutput = false
            };

            return result;
        }
    }
}
