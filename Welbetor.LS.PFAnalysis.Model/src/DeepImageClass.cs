/*
 * Represents one class used by a deep-learning classifier: an integer label, a name, a caption and
 * a validity flag. It converts to and from XML attributes, supports value equality and can be
 * cloned. GetInstance creates an empty object and fills it through SetValuesFromXElement, and
 * GetElement writes the same four attributes under the schema namespace, so the reader and writer
 * must be changed together when a field is added. Equals and GetHashCode use the same four values,
 * so equal objects hash alike in lists and hash sets.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 深層学習用クラスを管理するクラス。
    /// </summary>
    [Serializable]
    public class DeepImageClass : ICloneable, IEquatable<DeepImageClass>
    {
        /// <summary> エレメント名</summary>
        public const string Element_Name = "DeepImageClass";

        #region attribute field
        /// <summary>クラスラベル</summary>
        private int label;
        /// <summary>クラス名称</summary>
        private string name;
        /// <summary>クラス説明</summary>
        private string caption;
        /// <summary>有効</summary>
        private bool isValid;
        #endregion

        #region attribute property
        /// <summary>クラスラベル</summary>
        public int Label
        {
            get { return label; }
            set { label = value; }
        }
        /// <summary>クラス名称</summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>クラス説明</summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>有効</summary>
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }
        #endregion

        /// <summary>
        /// xml要素からオブジェクトを取得する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <returns>オブジェクト</returns>
        public static DeepImageClass GetInstance(XElement element)
        {
            DeepImageClass deepImageClass = new DeepImageClass();
            deepImageClass.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return deepImageClass;
        }

        /// <summary>
        /// xml要素を取得する。
        /// </summary>
        /// <returns>xml要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            // Attributes are created in the schema namespace rather than unqualified, so the
            // reader must look them up with that same namespace. A null Name or Caption is not
            // written, because SetAttributeValue with a null value removes the attribute, and
            // reading it back then yields null again.
            XElement xele = new XElement(ns + Element_Name);
            xele.SetAttributeValue(ns + "Label", Label);
            xele.SetAttributeValue(ns + "Name", Name);
            xele.SetAttributeValue(ns + "Caption", Caption);
            xele.SetAttributeValue(ns + "IsValid", IsValid);
            return xele;
        }

        /// <summary>
        /// xml要素からオブジェクトの属性を設定する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int and bool casts throw when the attribute is missing, so Label and IsValid are
            // required. The string casts return null for a missing Name or Caption. The bool cast
            // accepts the lowercase true or false text that GetElement writes.
            Label = (int)element.Attribute(ns + "Label");
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            IsValid = (bool)element.Attribute(ns + "IsValid");
        }

        /// <summary>
        /// オブジェクトを複製する。
        /// </summary>
        /// <returns>複製したオブジェクト</returns>
        public object Clone()
        {
            // MemberwiseClone copies all four fields. The two strings are shared but immutable, so
            // the copy can be changed without affecting the source.
            return this.MemberwiseClone() as DeepImageClass;
        }

        /// <summary>
        /// ハッシュコードを取得する。
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Name or Caption may be null, as after reading XML without those attributes.
            return this.Label.GetHashCode() ^
                (this.Name == null ? 0 : this.Name.GetHashCode()) ^
                (this.Caption == null ? 0 : this.Caption.GetHashCode()) ^
                this.IsValid.GetHashCode();
        }

        /// <summary>
        /// 等価演算
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>判定結果</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a DeepImageClass compares unequal, and matching objects go on
            // to the typed Equals.
            return obj != null &&
                obj is DeepImageClass &&
                this.Equals(obj as DeepImageClass);
        }

        /// <summary>
        /// 等価演算
        /// </summary>
        /// <param name="other">オブジェクト</param>
        /// <returns>判定結果</returns>
        public bool Equals(DeepImageClass other)
        {
            // Strings are compared with ==, which compares by ordinal value and treats two nulls
            // as equal.
            return other != null &&
                this.Label == other.Label &&
                this.Name == other.Name &&
                this.Caption == other.Caption &&
                this.IsValid == other.IsValid ;
        }
    }
}
