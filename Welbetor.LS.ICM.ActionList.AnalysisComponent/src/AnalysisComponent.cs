using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.ImageLib;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.AnalysisComponent
{
    /// <summary>
    /// 분석 결과.
    /// </summary>
    public enum EAnalysisResult
    {
        /// <summary>
        /// 정상.
        /// </summary>
        OK,
        /// <summary>
        /// 기타 에러.
        /// </summary>
        Eroor,
        /// <summary>
        /// 분석 종료.
        /// </summary>
        AbortSequence,
        /// <summary>
        /// 결과 설정 안됨. Composite에서 체크하여 이 값이 나오면 OK값으로 바꿔줘야함.
        /// </summary>
        Unadministered,
    }

    /// <summary>
    /// 분석 결과 정보.
    /// </summary>
    public class ExecAnalysisResult
    {
        /// <summary>
        /// 분석 결과.
        /// </summary>
        public EAnalysisResult Result { get; set; }
        /// <summary>
        /// 에러 코드.
        /// </summary>
        public int ErrCode { get; set; }
        /// <summary>
        /// 발생한 예외.
        /// </summary>
        public Exception OccurredException { get; set; }

        /// <summary>
        /// 분석 결과 생성자.
        /// </summary>
        public ExecAnalysisResult()
        {
        }

        /// <summary>
        /// 정상을 나타내는 분석 결과.
        /// </summary>
        public static readonly ExecAnalysisResult OK = new ExecAnalysisResult() { Result = EAnalysisResult.OK };
    }

    /// <summary>
    /// 분석 컴포넌트.
    /// </summary>
    public class AnalysisComponent
    {
        /// <summary>
        /// 아이템을 추가한다.
        /// </summary>
        /// <param name="item">추가할 객체</param>
        /// <returns>자신</returns>
        public virtual AnalysisComponent Add(AnalysisComponent item)
        {
            // The base is a leaf: Add ignores the item and returns itself so calls can still be
            // chained.
            return this;
        }

        /// <summary>
        /// 시퀀스 컴포넌트를 실행한다.
        /// </summary>
        /// <returns></returns>
        public virtual ExecAnalysisResult Exec()
        {
            // Both overloads succeed and do nothing by default, so subclasses that do not override
            // them report OK.
            return ExecAnalysisResult.OK;
        }

        /// <summary>
        /// 시퀀스 컴포넌트를 실행한다.
        /// </summary>
        public virtual ExecAnalysisResult Exec(int index)
        {
            // The index is ignored in the base.
            return ExecAnalysisResult.OK;
        }
    }
}
