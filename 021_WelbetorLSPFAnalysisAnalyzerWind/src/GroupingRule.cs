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
        /// A static field that is not readonly, so any code can replace the rule set. The last rule
        /// groups two shading methods under one count limit.
        /// </summary>
        public static IEnumerable<GroupingRule> Default = new[]
        {
            new GroupingRule(1, 1, AnalysisObjectType.Original,
                AnalysisMethodType.DotFileInput),
            new GroupingRule(1, 1, AnalysisObjectType.Original,
                AnalysisMethodType.DetectDustParticle),
            new GroupingRule(1, 1, AnalysisObjectType.Original,
                AnalysisMethodType.DetectScratch),
            new GroupingRule(1, Infinity, AnalysisObjectType.Original,
                AnalysisMethodType.DetectionFilter),
            new GroupingRule(1, 1, AnalysisObjectType.BackgroundCorrected,
                AnalysisMethodType.ShadingReduction,
                AnalysisMethodType.ShadingReductionBK),
        };


        public static IEnumerable<GroupingRule> BasicDefault = new[]
        {
            new GroupingRule(1, 1, AnalysisObjectType.Original,
                AnalysisMethodType.DotFileInput),
            new GroupingRule(1, 1, AnalysisObjectType.Original,
                AnalysisMethodType.DetectScratch),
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
