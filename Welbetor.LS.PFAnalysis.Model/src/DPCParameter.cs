/*
 * Holds the DPC settings for one target: a filter name, the Alpha, Beta, contrast and scale
 * values, a Simple or Multi mode and, for Multi, a nested multi-difference parameter. GetInstance
 * builds an instance from XML, and GetElement writes it back as attributes plus an optional
 * DPCMultiParameter child. Clone also copies the nested parameter. GetAlphaType returns "Fluor"
 * when Alpha is below 4.0 and "Phase" otherwise, so the default 3.0 gives Fluor and 4.0 gives
 * Phase.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    #region DPCParameter
    /// <summary>
    /// 時系列用の投影画像取得パラメータ情報
    /// </summary>
    [Serializable]
    public class DPCParameter : IProjectionParameter
    {
        //要素名
        public const string Element_Name = "DPCParameter";

        // プロパティ変数
        private ParameterTarget target;

        /// <summary>DPCの対象(Map/TimeLapse)</summary> 
        public ParameterTarget Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// The defaults below apply to a new instance. Reading from XML replaces all of them except
        /// DPCMultiParameter, which is replaced only when its child element exists.
        /// </summary>
        private bool isPriorityToFile = true;

        /// <summary>ファイルの情報を優先する</summary> 
        public bool IsPriorityToFile
        {
            get { return isPriorityToFile; }
            set { isPriorityToFile = value; }
        }

        private string filter = "S";

        /// <summary>群抽出フィルター</summary>
        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        private float alpha = 3.0f;

        /// <summary>自家蛍光カットパラメータ</summary>
        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        private float beta = 10.0f;

        /// <summary>平滑化サイズパラメータ</summary>
        public float Beta
        {
            get { return beta; }
            set { beta = value; }
        }

        private float contrastAbsValue = 1.0f;

        /// <summary>多重画像差絶対値</summary>
        public float ContrastAbsValue
        {
            get { return contrastAbsValue; }
            set { contrastAbsValue = value; }
        }

        private int scale = 14;

        /// <summary>スケールパラメータ</summary>
        public int Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        private DPCModeType dpcMode = DPCModeType.Simple;

        /// <summary>DPCモード</summary>
        public DPCModeType DPCMode
        {
            get { return dpcMode; }
            set { dpcMode = value; }
        }

        /// <summary>
        /// Starts non-null at construction, so Clone, and GetElement in Multi mode, can call into
        /// it on an instance that never set it.
        /// </summary>
        private DPCMultiParameter dpcMultiParameter = new DPCMultiParameter();

        //多重差分合成パラメータ
        public DPCMultiParameter DPCMultiParameter
        {
            get { return dpcMultiParameter; }
            set { dpcMultiParameter = value; }
        }

        /// <summary>
        /// DPCのAlphaタイプ
        /// </summary>
        /// <returns></returns>
        public string GetAlphaType()
        {
            //Alphaが4以上ならフェーズ
            if (alpha < 4.0f)
                return "Fluor";
            else
                return "Phase";
        }

        /// <summary>
        /// XMLからインスタンスを作る
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DPCParameter GetInstance(XElement element)
        {
            DPCParameter instance = new DPCParameter();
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

            //XMLに属性値(同じく属性)を組み込む
            element.SetAttributeValue(ns + "Target", this.Target);
            // Bool and float attributes are written in XmlConvert form, which the (bool) and
            // (float) casts in SetValuesFromXElement read back regardless of culture. Enums are
            // written by name for Enum.Parse.
            element.SetAttributeValue(ns + "IsPriorityToFile", this.IsPriorityToFile);

            element.SetAttributeValue(ns + "Filter", this.Filter);

            element.SetAttributeValue(ns + "Alpha", this.Alpha);
            element.SetAttributeValue(ns + "Beta", this.Beta);
            element.SetAttributeValue(ns + "ContrastAbsValue", this.ContrastAbsValue);
            element.SetAttributeValue(ns + "Scale", this.Scale);
            element.SetAttributeValue(ns + "DPCMode", this.DPCMode);
            // The multi-difference child is written only in Multi mode. In Simple mode, any values
            // held in DPCMultiParameter are not saved.
            if (DPCMode == DPCModeType.Multi)
                element.Add(this.DPCMultiParameter.GetElement());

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
            Target = (ParameterTarget)(Enum.Parse(typeof(ParameterTarget), element.Attribute(ns + "Target").Value));

            // Each of these casts throws when its attribute is missing, except the string cast for
            // Filter, which yields null.
            IsPriorityToFile = (bool)element.Attribute(ns + "IsPriorityToFile");

            Filter = (string)element.Attribute(ns + "Filter");

            Alpha = (float)element.Attribute(ns + "Alpha");
            Beta = (float)element.Attribute(ns + "Beta");
            ContrastAbsValue = (float)element.Attribute(ns + "ContrastAbsValue");
            Scale = (int)element.Attribute(ns + "Scale");
            // Target and DPCMode must each name a member of their enum; a missing attribute fails
            // on .Value.
            DPCMode = (DPCModeType)(Enum.Parse(typeof(DPCModeType), element.Attribute(ns + "DPCMode").Value));

            var dpcMultiParameterElement = element.Element(ns + "DPCMultiParameter");
            // Without the child, the default DPCMultiParameter from construction is kept, as
            // happens for Simple-mode data written by GetElement.
            if (dpcMultiParameterElement != null)
                DPCMultiParameter = PFAnalysis.Model.DPCMultiParameter.GetInstance(dpcMultiParameterElement);
        }

        /// <summary>
        /// 自分のディープコピー
        /// </summary>
        /// <returns>コピー後のインスタンス</returns>
        public object Clone()
        {
            DPCParameter newInstance = MemberwiseClone() as DPCParameter;
            // MemberwiseClone already copied the value fields and the Filter string, which is
            // immutable. Only DPCMultiParameter is a mutable reference and needs its own Clone.
            newInstance.DPCMultiParameter = (DPCMultiParameter)DPCMultiParameter.Clone();
            return newInstance;
        }
    }
    #endregion DPCParameter
}
