/*
 * Holds three on/off options for writing OME metadata and converts them to and from XML.
 * GetElement writes each flag as a namespaced child element. SetValuesFromXElement reads all three
 * back and requires each of them. GenDefault turns on the per-image tag 270 and master reference
 * options and leaves Modulo along T off.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// OMEオプション
    /// </summary>
    [Serializable]
    public class OMEOptions
    {
        /// <summary>要素名</summary>
        public const string Element_Name = "OMEOptions";

        /// <summary>
        /// Tag 270で、各画像のメタンデータにOME-XMLを書き込む
        /// </summary>
        private bool writesOMEXMLToEachImageTag270;
        /// <summary>
        /// Tag 270で、各画像のメタンデータにOME-XMLを書き込む
        /// </summary>
        public bool WritesOMEXMLToEachImageTag270
        {
            get { return this.writesOMEXMLToEachImageTag270; }
            set { this.writesOMEXMLToEachImageTag270 = value; }
        }


        /// <summary>
        /// Tiling expressionのT（時間方向）にModuloを使用する
        /// </summary>
        private bool usesModuloAlongT_TilingExpression;
        /// <summary>
        /// Tiling expressionのT（時間方向）にModuloを使用する
        /// </summary>
        public bool UsesModuloAlongT_TilingExpression
        {
            get { return this.usesModuloAlongT_TilingExpression; }
            set { this.usesModuloAlongT_TilingExpression = value; }
        }


        /// <summary>
        /// マスターメタデータにすべての画像の参照を含める
        /// </summary>
        private bool includesOwnReferenceInMasterMetadata;
        /// <summary>
        /// マスターメタデータにすべての画像の参照を含める
        /// </summary>
        public bool IncludesOwnReferenceInMasterMetadata
        {
            get { return this.includesOwnReferenceInMasterMetadata; }
            set { this.includesOwnReferenceInMasterMetadata = value; }
        }


        /// <summary>
        /// XElement情報から、OMEOptions型のオブジェクトを生成する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>OMEOptions型のオブジェクト</returns>
        public static OMEOptions GetInstance(XElement element)
        {
            var ret = new OMEOptions();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// 自分自身をXElementにして返す。
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + OMEOptions.Element_Name);

            // Bool content is written as the XML text true or false, the form the bool casts in
            // SetValuesFromXElement parse back.
            element.Add(new XElement(ns + "WritesOMEXMLToEachImageTag270",
                this.WritesOMEXMLToEachImageTag270));                // xml:Tag 270で、各画像のメタンデータにOME-XMLを書き込む

            element.Add(new XElement(ns + "UsesModuloAlongT_TilingExpression",
                this.UsesModuloAlongT_TilingExpression));            // xml:Tiling expressionのT（時間方向）にModuloを使用する

            element.Add(new XElement(ns + "IncludesOwnReferenceInMasterMetadata",
                this.IncludesOwnReferenceInMasterMetadata));         // xml:マスターメタデータにすべての画像の参照を含める

            return element;
        }

        /// <summary>
        /// XElement情報から、自身情報を設定する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XML namespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The bool cast throws if a child is missing, because a null element cannot convert to
            // bool. It accepts the XML boolean forms true, false, 1 and 0, so any other text such
            // as yes also throws.
            this.WritesOMEXMLToEachImageTag270 = (bool)element.Element(ns + "WritesOMEXMLToEachImageTag270");
            this.UsesModuloAlongT_TilingExpression = (bool)element.Element(ns + "UsesModuloAlongT_TilingExpression");
            this.IncludesOwnReferenceInMasterMetadata = (bool)element.Element(ns + "IncludesOwnReferenceInMasterMetadata");
        }

        /// <summary>
        /// デフォルトのOMEOptions型のオブジェクトを生成する
        /// </summary>
        public static OMEOptions GenDefault()
        {
            // All three flags are given explicitly, even the false one, so the defaults do not
            // depend on field initial values.
            var ret = new OMEOptions()
            {
                WritesOMEXMLToEachImageTag270 = true,
                UsesModuloAlongT_TilingExpression = false,
                IncludesOwnReferenceInMasterMetadata = true
            };
            return ret;
        }
    }
}
