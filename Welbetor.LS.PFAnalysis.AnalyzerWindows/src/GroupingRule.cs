using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class GroupingRule
    {
        /// <summary>
        /// Marks MaxOccurs as unbounded. Code that compares counts against MaxOccurs has to treat
        /// -1 as a special value, not as a real upper limit.
        /// </summary>
        public static readonly int Infinity = -1;

        /// <summary>
        /// Every method type a protocol's method carries: those of the method-info tables (but the
        /// converter's own supplement steps and the link methods, Func_PFA_INHERITANCE_PARENTNODE,
        /// whose parameters have no value info here: the link step offers and edits them) and those
        /// the classifier informations give their steps.
        /// The group is named after the last one.
        /// </summary>
        private static readonly AnalysisMethodType[] MethodTypes =
        {
            AnalysisMethodType.Func_IM_FILTER, AnalysisMethodType.Func_IM_BINARIZE, AnalysisMethodType.Func_IM_BINARYMORPHOLOGY,
            AnalysisMethodType.Func_IM_LABELCONVERSION, AnalysisMethodType.Func_IM_REGIONMANIPULATION,
            AnalysisMethodType.Func_PFA_INHERITANCE_ARITHMETIC, AnalysisMethodType.Func_PFA_INHERITANCE_BINARY,
            AnalysisMethodType.Func_PFA_INHERITANCE_PROGRAM, AnalysisMethodType.Func_PFA_INHERITANCE_MANUALREGION,
            AnalysisMethodType.Division,
            AnalysisMethodType.Smoothing, AnalysisMethodType.DeepLearning, AnalysisMethodType.MorphologyGradation,
            AnalysisMethodType.Binarization, AnalysisMethodType.Labeling, AnalysisMethodType.ObjectMeasuring,
            AnalysisMethodType.BasicRobustThreshold, AnalysisMethodType.Classification, AnalysisMethodType.BASIC_CLASSIFIER,
            AnalysisMethodType.Classifier, AnalysisMethodType.Abstraction, AnalysisMethodType.Detecting_subjects,
            AnalysisMethodType.Nuclear, AnalysisMethodType.Multi, AnalysisMethodType.HighFunc, AnalysisMethodType.Morphology,
            AnalysisMethodType.Filter, AnalysisMethodType.Mask, AnalysisMethodType.Detection,
        };

        /// <summary>
        /// A static field that is not readonly, so any code can replace the rule set. Its one rule
        /// holds the whole algorithm, so the group keeps the algorithm's order.
        /// </summary>
        public static IEnumerable<GroupingRule> Default = new[]
        {
            new GroupingRule(1, Infinity, AnalysisObjectType.All, MethodTypes),
        };


        public static IEnumerable<GroupingRule> BasicDefault = new[]
        {
            new GroupingRule(1, Infinity, AnalysisObjectType.All, MethodTypes),
        };



        /// <summary>
        /// The params array is stored without being copied. The order matters because consumers
        /// take the last type as the group name.
        /// </summary>
        public GroupingRule(
            int minOccurs, 
            int maxOccurs, 
            AnalysisObjectType outputType, 
            params AnalysisMethodType[] analysisMethodTypes)
        {
            this.MinOccurs = minOccurs;
            this.MaxOccurs = maxOccurs;
            this.OutputType = outputType;
            this.AnalysisMethodTypes = analysisMethodTypes;
        }


        /// <summary>
        /// 最小出現回数。
        /// </summary>
        public int MinOccurs { get; set; }

        /// <summary>
        /// 最大出現回数。無限回ならInfinity(-1)をセット。
        /// </summary>
        public int MaxOccurs { get; set; }

        /// <summary>
        /// 対象とする手法集合。
        /// </summary>
        public IEnumerable<AnalysisMethodType> AnalysisMethodTypes { get; set; }

        /// <summary>
        /// 出力する画像の型。
        /// </summary>
        public AnalysisObjectType OutputType { get; set; }


    }
}
