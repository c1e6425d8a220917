/*
 * Holds a projection parameter for the detailed setting and converts it to and from an XML element
 * in the PFSchemaUtil.NS namespace. The element written has no attributes or children, and reading
 * restores nothing. An instance built by GetInstance therefore keeps its field defaults, including
 * the default ParameterTarget value.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    #region AdvanceParameter
    /// <summary>
    /// 詳細設定用の投影画像取得パラメータ情報
    /// </summary>
    [Serializable]
    public class AdvanceParameter : IProjectionParameter
    {
        //要素名
        public const string Element_Name = "AdvanceParameter";

        // プロパティ変数
        private ParameterTarget target;

        /// <summary>一般投影の対象(Stitching/Deep/TimeLapse)</summary>
        public ParameterTarget Target
        {
            get { return target; }
            set { target = value; }
        }

        private bool isPriorityToFile = false;

        /// <summary>ファイルの情報を優先する</summary>
        public bool IsPriorityToFile
        {
            // The getter returns false whatever the setter stored, so callers always read false.
            get { return false; }
            set { isPriorityToFile = value; }
        }

        /// <summary>
        /// XMLからインスタンスを作る
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static AdvanceParameter GetInstance(XElement element)
        {
            AdvanceParameter instance = new AdvanceParameter();
            // SetValuesFromXElement reads nothing, so the element's content has no effect on the
            // result.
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

            return element;
        }

        /// <summary>
        /// XML要素から手にインスタンスを返す
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
        }

        /// <summary>
        /// 自分のディープコピー
        /// </summary>
        /// <returns>コピー後のインスタンス</returns>
        public object Clone()
        {
            // Both fields are value types, so the memberwise copy shares nothing with the
            // original.
            return MemberwiseClone() as AdvanceParameter;
        }
    }
    #endregion AdvanceParameter
}
