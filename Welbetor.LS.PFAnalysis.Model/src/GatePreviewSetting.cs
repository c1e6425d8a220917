/*
 * Wraps an optional DeepImageGatePreviewSetting with a StructVersion string and converts both to
 * and from XML. A new instance starts at Struct_Version, and reading replaces the version with the
 * attribute value. Clone copies the nested setting so the copy is independent.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    #region GatePreviewSetting
    /// <summary>
    /// ゲートプレビュー情報
    /// </summary>
    [Serializable]
    public class GatePreviewSetting : ICloneable
    {
        //要素名
        public const string Element_Name = "GatePreviewSetting";

        /// <summary>
        /// Both constants hold "1.0", so a version read back from data written by this class equals
        /// either of them.
        /// </summary>
        public const string Struct_Version = "1.0";
        public const string Struct_Version1 = "1.0";

        // プロパティ変数
        private string structVersion;
        private DeepImageGatePreviewSetting deepImageGatePreviewSetting;

        public GatePreviewSetting()
        {
            // When reading, this default is overwritten: a missing StructVersion attribute makes
            // the string cast give null.
            StructVersion = Struct_Version;
        }

        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// The property's name matches its type, so DeepImageGatePreviewSetting.GetInstance in
        /// SetValuesFromXElement binds to the type's static method.
        /// </summary>
        public DeepImageGatePreviewSetting DeepImageGatePreviewSetting
        {
            get { return deepImageGatePreviewSetting; }
            set { deepImageGatePreviewSetting = value; }
        }

        /// <summary>
        /// XMLからインスタンスを作る
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static GatePreviewSetting GetInstance(XElement element)
        {
            GatePreviewSetting instance = new GatePreviewSetting();
            // The nested element is looked up by name, so other children of the element are
            // ignored.
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return instance;
        }

        /// <summary>
        /// 関数 : XML要素を返す
        /// </summary>
        /// <returns>XML要素</returns>
        public XElement GetElement()
        {
            //名前空間
            XNamespace ns = PFSchemaUtil.NS;

            //要素
            XElement element = new XElement(ns + Element_Name);

            // The nested GetElement is called without arguments, so its lightDataMode is false.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            // DeepImageGatePreviewSetting is written only when it is set.
            if (DeepImageGatePreviewSetting != null)
                element.Add(DeepImageGatePreviewSetting.GetElement());

            return element;
        }

        /// <summary>
        /// XML要素から手にインスタンスを返す
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            //XML要素から属性値を返す
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            
            // When the child is absent the property stays null, and a later GetElement then
            // omits the child.
            if(element.Element(ns + "DeepImageGatePreviewSetting") != null)
                this.DeepImageGatePreviewSetting = DeepImageGatePreviewSetting.GetInstance(element.Element(ns + "DeepImageGatePreviewSetting"));
        }

        /// <summary>
        /// 自分のディープコピー
        /// </summary>
        /// <returns>コピー後のインスタンス</returns>
        public object Clone()
        {
            // MemberwiseClone copies StructVersion, an immutable string, and the nested reference.
            // That reference is then replaced by its own Clone or left null.
            GatePreviewSetting newInstance = MemberwiseClone() as GatePreviewSetting;
            newInstance.DeepImageGatePreviewSetting = (this.DeepImageGatePreviewSetting == null) ? null :
                this.DeepImageGatePreviewSetting.Clone() as DeepImageGatePreviewSetting;
            return newInstance;
        }
    }
    #endregion GatePreviewSetting
}
