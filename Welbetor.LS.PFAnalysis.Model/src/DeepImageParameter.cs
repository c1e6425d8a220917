/*
 * Holds the settings of a deep-learning gate: a structure version string, a model structure type,
 * the input channel indices, the class list and, optionally, the trained model binary. It converts
 * to and from one XML element, in which the channel indices and class list become child elements
 * and the binary is handled by DeepParameterBinary. The lightDataMode flag is passed only to the
 * binary, which then writes or keeps a hash instead of the full data. Clone deep-copies the three
 * reference members, and Equals compares all five values, comparing the binary by its stored
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 深層学習処理パラメーターのベースクラス。
    /// </summary>
    [Serializable]
    public class DeepImageParameter : IGateParameter, ICloneable, IEquatable<IGateParameter>
    {
        /// <summary> エレメント名</summary>
        public const string Element_Name = "DeepImageParameter";
        /// <summary> モデルに入力するチャンネルの画像</summary>
        public const string InputChannelList_Element_Name = "InputChannelList";
        /// <summary> モデルに入力するチャンネルの画像</summary>
        public const string InputChannelListItem_Element_Name = "Value";
        /// <summary> 学習済みモデルのバイナリデータ</summary>
        public const string Binary_Element_Name = "DeepImageParameterBinary";
        /// <summary> 適用可能な学習済みモデルの構造種別の定義　</summary>
        public static HashSet<DeepLearningStructureType> StructureTypeParameter = new HashSet<DeepLearningStructureType>()
        {
            DeepLearningStructureType.VGG, DeepLearningStructureType.VGGW, DeepLearningStructureType.SLC
        };

        #region attribute field

        /// <summary> xml構造バージョン</summary>
        private string structVersion;
        /// <summary> 学習済みモデルの構造種別</summary>
        private DeepLearningStructureType structureType;
        /// <summary> モデルに入力するチャンネル情報</summary>
        private List<int> inputChannelList;
        /// <summary> 分類器で使用可能なクラスリスト</summary>
        private DeepImageClassList deepImageClassList = new DeepImageClassList();
        /// <summary> 学習済みモデルのバイナリデータ</summary>
        private DeepParameterBinary deepImageParameterBinary;
        #endregion
        #region attribute property

        /// <summary> xml構造バージョン</summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }
        /// <summary> 学習済みモデルの構造種別</summary>
        public DeepLearningStructureType StructureType
        {
            get { return structureType; }
            set { structureType = value; }
        }
        /// <summary> モデルに入力するチャンネル情報</summary>
        public List<int> InputChannelList
        {
            get { return inputChannelList; }
            set { inputChannelList = value; }
        }
        /// <summary> 分類器で使用可能なクラスリスト</summary>
        public DeepImageClassList DeepImageClassList
        {
            get { return deepImageClassList; }
            set { deepImageClassList = value; }
        }
        /// <summary> 学習済みモデルのバイナリデータ</summary>
        public DeepParameterBinary DeepImageParameterBinary
        {
            get { return deepImageParameterBinary; }
            set { deepImageParameterBinary = value; }
        }
        /// <summary> 未使用</summary>
        public GraphParameter GraphParameter
        {
            // Always returns null and discards any assigned value, so this type carries no graph
            // parameter through IGateParameter.
            get { return null; }
            set { }
        }
        #endregion

        /// <summary>
        /// xml要素からオブジェクトを取得する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <returns>オブジェクト</returns>
        public static DeepImageParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            DeepImageParameter imageMaskParameter = new DeepImageParameter();
            imageMaskParameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return imageMaskParameter;
        }

        /// <summary>
        /// xml要素を取得する。
        /// </summary>
        /// <returns>xml要素</returns>
        public virtual XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement xele = new XElement(ns + Element_Name);
            xele.SetAttributeValue(ns + "StructVersion", StructVersion);
            // The enum is written as its member name, which SetValuesFromXElement turns back into
            // a value with Enum.Parse.
            xele.SetAttributeValue(ns + "StructureType", StructureType);
            // モデルに入力するチャンネル画像
            xele.Add(GetElementInputChannelList(ns, InputChannelList));
            // 分類器で使用可能なクラスリスト
            xele.Add(this.DeepImageClassList.GetElement());
            // 学習済みモデルのバイナリデータ
            if (this.DeepImageParameterBinary != null)
            {
                // The binary element is written only when a binary exists, and reading XML without
                // it leaves the binary null.
                xele.Add(this.DeepImageParameterBinary.GetElement(Binary_Element_Name, lightDataMode));
            }
            return xele;
        }

        /// <summary>
        /// xml要素からオブジェクトの属性を設定する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <param name="ns">名前空間</param>
        public void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode = false)
        {
            // StructVersion is read with an explicit string cast, so a missing attribute yields
            // null; GetHashCode treats a null version as zero.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            // The StructureType attribute is required, because a missing attribute throws when its
            // Value is read. Enum.Parse is case-sensitive and throws for text that is neither a
            // member name nor a number.
            StructureType = (DeepLearningStructureType)Enum.Parse(typeof(DeepLearningStructureType), element.Attribute(ns + "StructureType").Value);
            // The InputChannelList element must be present, because the helper reads its children
            // directly.
            InputChannelList = GetInstanceInputChannelList(element.Element(ns + InputChannelList_Element_Name));
            // Inside this class, DeepImageClassList.GetInstance binds to the static method of the
            // type, not to the property with the same name. The class list element must also be
            // present.
            this.DeepImageClassList = DeepImageClassList.GetInstance(element.Element(ns + DeepImageClassList.Element_Name));

            var deepImageParameterBinaryEle = element.Element(ns + Binary_Element_Name);
            // Without a binary element the current value is kept, which is null for an instance
            // created by GetInstance.
            if (deepImageParameterBinaryEle != null)
            {
                DeepImageParameterBinary = DeepParameterBinary.GetInstance(deepImageParameterBinaryEle, lightDataMode);
            }
        }

        /// <summary>
        /// モデルに入力するチャンネルのxml要素を返す。
        /// </summary>
        /// <param name="ns"></param>
        /// <param name="inputChannelListParameter"></param>
        /// <returns></returns>
        public static XElement GetElementInputChannelList(XNamespace ns, List<int> inputChannelListParameter)
        {
            XElement eleList = new XElement(ns + InputChannelList_Element_Name);

            // リストの数だけエレメントを追加する
            for (int i = 0; i < inputChannelListParameter.Count; i++)
            {
                // Each index becomes a Value child element holding the number as text, in list
                // order. An empty list gives an empty container element.
                eleList.Add(new XElement(ns + InputChannelListItem_Element_Name, inputChannelListParameter[i]));
            }
            return eleList;
        }

        /// <summary>
        /// モデルに入力するチャンネルのリストを返す。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<int> GetInstanceInputChannelList(XElement element)
        {
            // Every child element is read whatever its name, and its text is converted with the
            // XElement int cast, which throws for non-numeric text. Order is kept, so [2, 0]
            // round-trips as [2, 0].
            List<int> inputChannelList = new List<int>();

            // エレメントのリストを走査する
            foreach (var eleItem in element.Elements())
            {
                // エレメントリストを1つずつ追加する。
                inputChannelList.Add((int)eleItem);
            }
            return inputChannelList;
        }

        /// <summary>
        /// オブジェクトを複製する。
        /// </summary>
        /// <returns>複製したオブジェクト</returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies the version and the structure type. The channel list, the
            // class list and the binary are then replaced with copies, so changes to the clone do
            // not reach this object.
            DeepImageParameter parameter = this.MemberwiseClone() as DeepImageParameter;
            parameter.inputChannelList = new List<int>(this.inputChannelList);
            parameter.deepImageClassList = this.deepImageClassList.Clone() as DeepImageClassList;
            if (this.DeepImageParameterBinary != null)
            {
                // The binary's clone shares its immutable strings, so the large Base64 text is not
                // duplicated.
                parameter.DeepImageParameterBinary = this.DeepImageParameterBinary.Clone() as DeepParameterBinary;
            }
            return parameter;
        }

        /// <summary>
        /// ハッシュコードを取得する。
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Uses only the channel count, not the channel values, and leaves the binary out, yet
            // objects that Equals treats as equal still get the same hash. Example: channel lists
            // [0, 2] and [1, 3] both contribute 2.
            return (this.StructVersion == null ? 0 : this.StructVersion.GetHashCode()) ^
                this.StructureType.GetHashCode() ^  
                (this.InputChannelList == null ? 0 : this.InputChannelList.Count) ^
                this.DeepImageClassList.GetHashCode();
        }

        /// <summary>
        /// 等価演算
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>判定結果</returns>
        public override bool Equals(object obj)
        {
            // Only DeepImageParameter instances, including subclasses, can compare equal, and
            // every such instance also passes the IGateParameter check.
            return obj != null &&
                obj is IGateParameter &&
                obj is DeepImageParameter &&
                this.Equals(obj as IGateParameter);
        }

        /// <summary>
        /// 等価演算
        /// </summary>
        /// <param name="other">オブジェクト</param>
        /// <returns>判定結果</returns>
        public bool Equals(IGateParameter other)
        {
            // withOther is null when other is of another type, but the is check comes first and
            // short-circuits before any member of withOther is read. Binaries match when both are
            // absent or when both store the same string. In light data mode that string is a hash,
            // so the comparison is by hash.
            var withOther = other as DeepImageParameter;
            return other is DeepImageParameter &&
                this.StructVersion == withOther.StructVersion &&
                this.StructureType == withOther.StructureType &&
                this.DeepImageClassList.Equals(withOther.DeepImageClassList) &&
                CheckList(this.InputChannelList, withOther.InputChannelList) &&
                ((this.DeepImageParameterBinary == null && withOther.DeepImageParameterBinary == null) ||
                (this.DeepImageParameterBinary != null && withOther.DeepImageParameterBinary != null && this.DeepImageParameterBinary.Base64Str == withOther.DeepImageParameterBinary.Base64Str));
        }


        /// <summary>
        /// 数値のリスト同士の比較
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns> true=一致</returns>
        public bool CheckList(List<int> item1, List<int> item2)
        {
            // Two null lists count as equal, and exactly one null list makes the pair unequal.
            if (item1 == null && item2 == null)
            {
                return true;
            }else if ((item1 != null && item2 == null) || (item1 == null && item2 != null))
            {
                return false;
            }

            // リストの件数
            if (item1.Count != item2.Count)
            { return false; }

            // リストの値
            bool retbool = true;
            for (int i = 0; i < item1.Count; i++)
            {
                // Values are compared by position, so [1, 2] and [2, 1] differ.
                if (item1[i] != item2[i])
                { retbool = false; break; }
            }

            return retbool;
        }
    }
}
