/*
 * Holds a Target and an IsPriorityToFile flag for general projection, and converts them to and
 * from an XML element with one attribute for each. Unlike AdvanceParameter, both values are
 * written and read, so a Channel gets these entries back under their saved targets.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    #region ProjectionParameter
    /// <summary>
    /// 一般の投影画像取得パラメータ情報
    /// </summary>
    [Serializable]
    public class ProjectionParameter : IProjectionParameter
    {
        //要素名
        public const string Element_Name = "ProjectionParameter";

        // プロパティ変数
        private ParameterTarget target;

        /// <summary>一般投影の対象(Custom/Map)</summary> 
        public ParameterTarget Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// True for a new instance; the saved value replaces it when read from XML.
        /// </summary>
        private bool isPriorityToFile = true;

        /// <summary>ファイルの情報を優先する</summary> 
        public bool IsPriorityToFile
        {
            get { return isPriorityToFile; }
            set { isPriorityToFile = value; }
        }

        /// <summary>
        /// XMLからインスタンスを作る
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ProjectionParameter GetInstance(XElement element)
        {
            ProjectionParameter instance = new ProjectionParameter();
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
            // The bool is written in XmlConvert form, true or false, which the (bool) cast below
            // reads back.
            element.SetAttributeValue(ns + "IsPriorityToFile", this.IsPriorityToFile);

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

            // Both attributes are required: a missing Target fails on .Value, and a missing
            // IsPriorityToFile makes the bool cast throw.
            IsPriorityToFile = (bool)element.Attribute(ns + "IsPriorityToFile");
        }

        /// <summary>
        /// 自分のディープコピー
        /// </summary>
        /// <returns>コピー後のインスタンス</returns>
        public object Clone()
        {
            // Both fields are value types, so the memberwise copy shares nothing with the
            // original.
            return MemberwiseClone() as ProjectionParameter;
        }
    }
    #endregion ProjectionParameter
}
