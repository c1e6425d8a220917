/*
 * Holds the output flags that control how OME metadata and files are written, and maps each flag
 * to a child element of one XML element. GetElement always writes all six flags.
 * SetValuesFromXElement requires the first three and treats the last three as optional, keeping
 * the instance's initial values when they are absent. GenDefault gives a preset that differs from
 * a plain constructed object in two flags.
 */
using System;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class OMEOptions
    {
        public const string Element_Name = "OMEOptions";

        private bool writesOMEXMLToEachImageTag270;
        private bool usesModuloAlongT_TilingExpression;
        private bool includesOwnReferenceInMasterMetadata;
        private bool isSplitPlateAcquisition;
        private bool isOutputScreen;
        /// <summary>
        /// Initialized to true, so both a new object and a file lacking this element yield true,
        /// while the other flags default to false.
        /// </summary>
        private bool usePlateNameAsFileName = true;

        /// <summary>
        /// [false] UUID  [true]OME-XML
        /// </summary>
        public bool WritesOMEXMLToEachImageTag270
        {
            get { return this.writesOMEXMLToEachImageTag270; }
            set { this.writesOMEXMLToEachImageTag270 = value; }
        }
        /// <summary>
        /// [true] [t=modulo_t] [t=modulo_x]
        /// [false]  [t=unlimited]
        /// </summary>
        public bool UsesModuloAlongT_TilingExpression
        {
            get { return this.usesModuloAlongT_TilingExpression; }
            set { this.usesModuloAlongT_TilingExpression = value; }
        }
        public bool IncludesOwnReferenceInMasterMetadata
        {
            get { return this.includesOwnReferenceInMasterMetadata; }
            set { this.includesOwnReferenceInMasterMetadata = value; }
        }
        public bool IsSplitPlateAcquisition
        {
            get { return this.isSplitPlateAcquisition; }
            set { this.isSplitPlateAcquisition = value; }
        }

        public bool IsOutputScreen
        {
            get { return this.isOutputScreen; }
            set { this.isOutputScreen = value; }
        }

        /// <summary>
        /// 連続撮影動作終了の条件にしているプレートの名称を、OMEのPlate NameとWindowsフォルダ名に使用する
        /// FALSE：標準実装 True：CQ1に合わせて「Plate」
        /// </summary>
        public bool UsePlateNameAsFileName { get => usePlateNameAsFileName; set => usePlateNameAsFileName = value; }

        /// <summary>
        /// XELementから機能情報を取得する
        /// </summary>
        /// <param name="element">機能情報を格納したXElement</param>
        /// <returns>機能情報</returns>
        public static OMEOptions GetInstance(XElement element)
        {
            OMEOptions oMEOptions = new OMEOptions();
            oMEOptions.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return oMEOptions;
        }

         /// <summary>
         /// インスタンスからXElementを取得する
         /// </summary>
         /// <returns>ユーザー情報を格納したXElement</returns>
        public XElement GetElement()
         {
             // All six flags are written unconditionally, so a file produced here never relies on
             // the fallbacks used when reading.
             XNamespace ns = ICMSchemaUtil.NS;

             XElement owner = new XElement(ns + Element_Name);
             owner.Add(new XElement(ns + "WritesOMEXMLToEachImageTag270", this.WritesOMEXMLToEachImageTag270));
             owner.Add(new XElement(ns + "UsesModuloAlongT_TilingExpression", this.UsesModuloAlongT_TilingExpression));
             owner.Add(new XElement(ns + "IncludesOwnReferenceInMasterMetadata", this.IncludesOwnReferenceInMasterMetadata));
             owner.Add(new XElement(ns + "IsSplitPlateAcquisition", this.IsSplitPlateAcquisition));
             owner.Add(new XElement(ns + "IsOutputScreen", this.IsOutputScreen));
             owner.Add(new XElement(ns + "UsePlateNameAsFileName", this.UsePlateNameAsFileName));
             return owner;
         }

        /// <summary>
        /// ユーザー情報格納XElementからインスタンスの各プロパティに値を設定する
        /// </summary>
        /// <param name="element">機能情報を格納したXElement</param>
        /// <param name="ns">XMLのネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            //メンバ
            this.WritesOMEXMLToEachImageTag270 = (bool)element.Element(ns + "WritesOMEXMLToEachImageTag270");
            // The first three flags are required: the explicit bool conversion throws when an
            // element is missing, and it accepts XML boolean text such as true, false, 1 or 0.
            this.UsesModuloAlongT_TilingExpression = (bool)element.Element(ns + "UsesModuloAlongT_TilingExpression");
            this.IncludesOwnReferenceInMasterMetadata = (bool)element.Element(ns + "IncludesOwnReferenceInMasterMetadata");
            // When this element is absent, the flag keeps its initial false value.
            var splitPlateMode = element.Element(ns + "IsSplitPlateAcquisition");
            if (splitPlateMode != null)
            {
                this.IsSplitPlateAcquisition = (bool)splitPlateMode; //v3.0から追加
            }
            // When this element is absent, the flag keeps its initial false value.
            var outputScreenMode = element.Element(ns + "IsOutputScreen");
            if (outputScreenMode != null)
            {
                this.IsOutputScreen = (bool)outputScreenMode; //v3.0から追加
            }
            // When this element is absent, the flag keeps the true value set by the field
            // initializer.
            var usePlateNameAsFileName = element.Element(ns + "UsePlateNameAsFileName");
            if (usePlateNameAsFileName != null)
            {
                this.UsePlateNameAsFileName = (bool)usePlateNameAsFileName;
            }
        }

        /// <summary>
        /// デフォルトのOMEオプションを生成する
        /// </summary>
        /// <returns>デフォルトのOMEオプション</returns>
        public static OMEOptions GenDefault()
        {
            // Unlike a plain new OMEOptions, this preset turns on WritesOMEXMLToEachImageTag270
            // and IncludesOwnReferenceInMasterMetadata; the other four flags match the initial
            // values.
            return new OMEOptions
            {
                WritesOMEXMLToEachImageTag270 = true,
                UsesModuloAlongT_TilingExpression = false,
                IncludesOwnReferenceInMasterMetadata = true,
                IsSplitPlateAcquisition = false,
                IsOutputScreen = false,
                UsePlateNameAsFileName = true,
            };
        }
    }
}
