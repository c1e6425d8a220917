/*
 * Holds one deep-learning parameter set (structure version, structure type, output channel count
 * and an optional binary payload) and converts it to and from an XML element in the PFSchemaUtil
 * namespace. GetInstance builds an empty object and fills it through SetValuesFromXElement, while
 * GetElement writes the same attributes and child element back, so the attribute names in the two
 * methods must stay in step. Two static tables decide which structure types are allowed for an
 * analysis method, and GetStructureNameBasicDeepParameter looks them up in a fixed order.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [System.Serializable]
    public class DeepParameter : System.ICloneable
    {

        /// <summary>
        /// 解析メソッド名に対応した構造名の候補の定義、deepParameterのみ
        /// </summary>
        public static Dictionary<AnalysisMethodName, HashSet<DeepLearningStructureType>> MethodNameToStructureNameDeepParameterDic = new Dictionary<AnalysisMethodName, HashSet<DeepLearningStructureType>>
        {
            { AnalysisMethodName.DeepAreaFinder, new HashSet<DeepLearningStructureType> { DeepLearningStructureType.FCN} },
            { AnalysisMethodName.DeepCellDetector, new HashSet<DeepLearningStructureType> { DeepLearningStructureType.YSD} },
            { AnalysisMethodName.DeepSegmentRegion, new HashSet<DeepLearningStructureType> { DeepLearningStructureType.FCN} },
            { AnalysisMethodName.DeepLearningTool, new HashSet<DeepLearningStructureType> { DeepLearningStructureType.Segmentation} },
            { AnalysisMethodName.DeepLearningBox, new HashSet<DeepLearningStructureType> { DeepLearningStructureType.BoundingBoxSingleImage, DeepLearningStructureType.BoundingBoxSequenceImage} },
        };
        /// <summary>
        /// 解析メソッド名に対応した構造名の候補の定義、Basic&DeepParameterのみ
        /// </summary>
        public static Dictionary<System.Tuple<AnalysisMethodName, string>, HashSet<DeepLearningStructureType>> MethodNameToStructureNameBasicDeepParameterDic = new Dictionary<System.Tuple<AnalysisMethodName, string>, HashSet<DeepLearningStructureType>>
        {
            { new System.Tuple<AnalysisMethodName,string>(AnalysisMethodName.Nuclear, "D1"), new HashSet < DeepLearningStructureType> { DeepLearningStructureType.FCN} },
            { new System.Tuple<AnalysisMethodName,string>(AnalysisMethodName.Nuclear, "D2"), new HashSet < DeepLearningStructureType> { DeepLearningStructureType.FCN} },
            { new System.Tuple<AnalysisMethodName,string>(AnalysisMethodName.Nuclear, "D3"), new HashSet < DeepLearningStructureType> { DeepLearningStructureType.YSD} },

            { new System.Tuple<AnalysisMethodName,string>(AnalysisMethodName.Cell, "D1"), new HashSet < DeepLearningStructureType> { DeepLearningStructureType.FCN} },
            { new System.Tuple<AnalysisMethodName,string>(AnalysisMethodName.Cell, "D2"), new HashSet < DeepLearningStructureType> { DeepLearningStructureType.FCN} },

            { new System.Tuple<AnalysisMethodName,string>(AnalysisMethodName.Neurite, "D1"), new HashSet < DeepLearningStructureType> { DeepLearningStructureType.FCN} },
        };

        /// <summary>
        /// 解析メソッド名に対応した構造名の候補を取得
        /// </summary>
        /// <param name="method"></param>
        /// <param name="basicMode"></param>
        /// <returns></returns>
        public static HashSet<DeepLearningStructureType> GetStructureNameBasicDeepParameter(AnalysisMethodName method, string basicMode)
        {
            // The method-only table is checked first, so a method listed there ignores basicMode
            // entirely: DeepLearningBox with any mode returns the two bounding-box types.
            if(MethodNameToStructureNameDeepParameterDic.ContainsKey(method))
            {
                // The shared static set is returned as is, so a caller that adds to or removes
                // from it changes the mapping for every later lookup.
                return MethodNameToStructureNameDeepParameterDic[method];
            }
            // Tuple compares by value, so a freshly built key finds the entry added with equal
            // parts: (Nuclear, "D3") returns the set holding YSD, while (Nuclear, "D4") matches
            // nothing and falls through to null.
            var key = new System.Tuple<AnalysisMethodName, string>(method, basicMode);
            if(MethodNameToStructureNameBasicDeepParameterDic.ContainsKey(key))
            {
                return MethodNameToStructureNameBasicDeepParameterDic[key];
            }
            // Null, not an empty set, marks a method and mode with no defined structure types, so
            // callers must check for it.
            return null;
        }

        /// <summary>
        /// 解析メソッド用ngpファイルなどを分析解析で使用する際の拡張子を定義
        /// </summary>
        public const string fileExtension = ".dlp";
        /// <summary>
        /// GetElement writes the binary child under this name and SetValuesFromXElement looks for
        /// it, so both sides depend on this one constant.
        /// </summary>
        public const string Binary_Element_Name = "DeepParameterBinary";

        private string structVersion;
        public string StructVersion { get => structVersion; set => structVersion = value; }

        private DeepLearningStructureType structureType;
        public DeepLearningStructureType StructureType { get => structureType; set => structureType = value; }

        private int outputChannel;
        public int OutputChannel { get => outputChannel; set => outputChannel = value; }

        private DeepParameterBinary deepParameterBinary;
        public DeepParameterBinary DeepParameterBinary { get => deepParameterBinary; set => deepParameterBinary = value; }

        /// <summary>
        /// XMLデータからインスタンス化
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DeepParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            var res = new DeepParameter();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return res;
        }
        /// <summary>
        /// XMLデータを取得
        /// </summary>
        /// <returns></returns>
        public virtual XElement GetElement(string name, bool lightDataMode = false)
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + name);
            res.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // The enum is stored by its name, which is the text Enum.Parse expects when the
            // element is read back.
            res.SetAttributeValue(ns + "StructureType", this.StructureType);
            res.SetAttributeValue(ns + "OutputChannel", this.OutputChannel);
            // The binary child is optional: it is written only when present, and on reading the
            // property stays null if the element has no such child.
            if (this.DeepParameterBinary != null)
                res.Add(this.DeepParameterBinary.GetElement(Binary_Element_Name,lightDataMode));
            return res;
        }
        /// <summary>
        /// XMLデータからパラメーターをセット
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // StructureType and OutputChannel are required: a missing StructureType attribute
            // fails on .Value, and casting a missing OutputChannel attribute to int throws, so a
            // partial element is not filled with defaults.
            this.StructureType = (DeepLearningStructureType)System.Enum.Parse(typeof(DeepLearningStructureType), element.Attribute(ns + "StructureType").Value);
            this.OutputChannel = (int)element.Attribute(ns + "OutputChannel");
            var binaryXElement = element.Element(ns + Binary_Element_Name);
            if (binaryXElement != null)
                this.DeepParameterBinary = DeepParameterBinary.GetInstance(binaryXElement, lightDataMode);
        }
        /// <summary>
        /// ディープラーニングパラメーターのCloneメソッド
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The ICloneable form gives the shallow copy, in which the clone and the original
            // share one DeepParameterBinary instance.
            return Clone(false);
        }
        /// <summary>
        /// ディープラーニングパラメーターのCloneメソッド
        /// </summary>
        /// <returns></returns>
        public DeepParameter Clone(bool fullcopy)
        {
            // MemberwiseClone copies the three value fields and the binary reference; only with
            // fullcopy is the binary replaced by its own clone, so changes to the clone's binary
            // then no longer reach the original.
            var res = this.MemberwiseClone() as DeepParameter;
            if (fullcopy && this.DeepParameterBinary != null)
            {
                res.DeepParameterBinary = this.DeepParameterBinary.Clone() as DeepParameterBinary;
            }
            return res;
        }

    }
}
