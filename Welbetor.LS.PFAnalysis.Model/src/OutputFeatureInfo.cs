/*
 * Describes one output feature by its target object name, group function, name and target channel,
 * plus a flag for whether it is output. It reads and writes itself as attributes of a single XML
 * element, in which the group function, name and target channel may be absent. Equality and the
 * hash code compare only the four identifying values and leave IsOutput out. Clone returns a
 * shallow copy, which is enough because strings are immutable and the other fields are values.
 */
using System;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 出力する統計量情報
    /// </summary>
    [Serializable]
    public class OutputFeatureInfo : ICloneable, IEquatable<OutputFeatureInfo>
    {
        /// <summary>
        /// XMLのタグ名（OutputFeatureInfo）
        /// </summary>
        public const string Element_Name = "OutputFeatureInfo";

        /// <summary>
        /// 対象オブジェクト名
        /// </summary>
        private string targetObjectName;
        /// <summary>
        /// 対象オブジェクト名
        /// </summary>
        public string TargetObjectName
        {
            get
            {
                return this.targetObjectName;
            }
            set
            {
                this.targetObjectName = value;
            }
        }

        /// <summary>
        /// 集合関数
        /// </summary>
        private GroupFunctionType? groupFunction;
        /// <summary>
        /// 集合関数
        /// </summary>
        public GroupFunctionType? GroupFunction
        {
            get
            {
                return this.groupFunction;
            }
            set
            {
                this.groupFunction = value;
            }
        }

        /// <summary>
        /// 名前
        /// </summary>
        private string name;
        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// 対象チャネル
        /// </summary>
        private int? targetChannel;
        /// <summary>
        /// 対象チャネル
        /// </summary>
        public int? TargetChannel
        {
            get
            {
                return this.targetChannel;
            }
            set
            {
                this.targetChannel = value;
            }
        }

        /// <summary>
        /// 出力するかどうかのフラグ
        /// </summary>
        private bool isOutput = true;
        /// <summary>
        /// 出力するかどうかのフラグ
        /// </summary>
        public bool IsOutput
        {
            get
            {
                return this.isOutput;
            }
            set
            {
                this.isOutput = value;
            }
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static OutputFeatureInfo GetInstance(XElement element)
        {
            OutputFeatureInfo settingInfo = new OutputFeatureInfo();

            settingInfo.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return settingInfo;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns>XML要素データ</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement elementInformation = new XElement(ns + Element_Name);
            elementInformation.SetAttributeValue(ns + "TargetObjectName", this.TargetObjectName);
            // SetAttributeValue leaves out an attribute whose value is null. A null group
            // function, name or target channel is therefore not written, and reading the element
            // back leaves it null.
            elementInformation.SetAttributeValue(ns + "GroupFunction", this.GroupFunction);
            elementInformation.SetAttributeValue(ns + "Name", this.Name);
            elementInformation.SetAttributeValue(ns + "TargetChannel", this.TargetChannel);
            elementInformation.SetAttributeValue(ns + "IsOutput", this.IsOutput);

            return elementInformation;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing TargetObjectName attribute reads as null through the string cast instead
            // of throwing.
            this.TargetObjectName = (string)element.Attribute(ns + "TargetObjectName");
            // GroupFunction, Name and TargetChannel are optional and stay null when their
            // attributes are absent.
            if (element.Attribute(ns + "GroupFunction") != null)
            {
                this.GroupFunction = (GroupFunctionType)Enum.Parse(typeof(GroupFunctionType), element.Attribute(ns + "GroupFunction").Value);
            }
            if (element.Attribute(ns + "Name") != null)
            {
                this.Name = (string)element.Attribute(ns + "Name");
            }
            if (element.Attribute(ns + "TargetChannel") != null)
            {
                this.TargetChannel = (int)element.Attribute(ns + "TargetChannel");
            }
            // IsOutput is required, and the bool cast throws when the attribute is missing.
            this.IsOutput = (bool)element.Attribute(ns + "IsOutput");
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            return this.MemberwiseClone() as OutputFeatureInfo;
        }

        /// <summary>
        /// Combines the hash codes of the identifying values with XOR and skips null or empty
        /// strings and null nullable values, so IsOutput never affects the hash. For example, an
        /// info with only TargetChannel 3 set hashes to 3, because an int's hash is its own value.
        /// Null and empty strings both add nothing, and equal instances still get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 0;

            if (this.targetObjectName != null && this.targetObjectName != "")
            {
                hash ^= this.targetObjectName.GetHashCode();
            }
            if (this.name != null && this.name != "")
            {
                hash ^= this.name.GetHashCode();
            }
            if (this.groupFunction != null)
            {
                hash ^= this.groupFunction.Value.GetHashCode();
            }
            if (this.targetChannel != null)
            {
                hash ^= this.targetChannel.Value.GetHashCode();
            }

            return hash;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an OutputFeatureInfo, including null, compares unequal.
            return obj is OutputFeatureInfo && this.Equals((OutputFeatureInfo)obj);
        }

        /// <summary>
        /// Two infos that differ only in IsOutput are equal, so lookups such as List Contains or
        /// IndexOf find an entry whatever its output flag. Nullable fields compare equal when both
        /// are null.
        /// </summary>
        public bool Equals(OutputFeatureInfo other)
        {
            return this.targetObjectName == other.targetObjectName
                && this.name == other.name
                && this.groupFunction == other.groupFunction
                && this.targetChannel == other.targetChannel;
        }
    }
}
