using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;

namespace Welbetor.LS.ICM.ActionList.AnalysisComponent
{
    /// <summary>
    /// 분석 통계 컴포넌트.
    /// </summary>
    public class AnalysisStatistic : AnalysisComponent
    {
        /// <summary>
        /// 이미지 분석기.
        /// </summary>
        public ImageAnalyzer ImageAnalyzer { get; set; }

        /// <summary>
        /// 통계 분류를 분류하여 실행 분석을 준비한다.
        /// </summary>
        /// <param name="index">분석 인덱스.</param>
        /// <returns></returns>
        public override ExecAnalysisResult Exec(int index)
        {
            // Calls the parameterless base Exec, so the index is ignored and OK is always
            // returned.
            return base.Exec();
        }
    }
}
