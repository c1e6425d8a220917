using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ActionList.AnalysisComponent
{
    /// <summary>
    /// 분석 시퀀스 객체.
    /// <para>분석 컴포넌트를 시퀀스화한 객체로 인덱스에 따라 객체를 실행한다.</para>
    /// </summary>
    public class AnalysisComposite : AnalysisComponent
    {
        /// <summary>
        /// Used only when GetIndexCountDelegate is null.
        /// </summary>
        int indexCount;
        int iterator;
        /// <summary>
        /// 분석 시퀀스 개수
        /// </summary>
        public int IndexCount
        {
            get
            {
                // The delegate, when set, overrides the stored count on every read, so the count
                // may change between reads.
                if (GetIndexCountDelegate != null)
                    return GetIndexCountDelegate.Invoke();
                return indexCount;
            }
            set
            {
                indexCount = value;
            }
        }
        /// <summary>
        /// 분석 시퀀스 개수를 구하는 딜리게이트 함수.
        /// </summary>
        public Func<int> GetIndexCountDelegate { get; set; }
        /// <summary>
        /// 시퀀스 객체.
        /// <para>[시간 인덱스 수][실제 실행할 객체]</para>
        /// </summary>
        public List<AnalysisComponent> actionList;

        /// <summary>
        /// Integration 단위로 반복 실행할 때, 반복한 수.
        /// </summary>
        public int Iterator
        {
            get { return iterator; }
            private set { iterator = value; }
        }
        /// <summary>
        /// 분석 취소가 예정되었는지 판단하여 반환합니다.
        /// </summary>
        public Func<bool> IsCancelledPending
        {
            get { return isCancelledPending; }
            set
            {
                if (value == null)
                {
                    // Null becomes a never-cancel function so Exec can call it without a check.
                    value = new Func<bool>(() => { return false; });
                }
                isCancelledPending = value;
            }
        }
        private Func<bool> isCancelledPending = new Func<bool>(() => { return false; });

        /// <summary>
        /// 분석 시퀀스 생성자.
        /// </summary>
        public AnalysisComposite()
        {
            // With one index by default, Exec runs every action once.
            IndexCount = 1;
            actionList = new List<AnalysisComponent>();
        }
        
        /// <summary>
        /// 분석 시퀀스에서 실제로 실행할 객체를 추가한다.
        /// </summary>
        /// <param name="item">실행할 객체</param>
        /// <returns></returns>
        public override AnalysisComponent Add(AnalysisComponent item)
        {
            actionList.Add(item);
            return this;
        }

        /// <summary>
        /// 분석 시퀀스 실행.
        /// </summary>
        /// <returns></returns>
        public override ExecAnalysisResult Exec()
        {
            // If there are no actions or IndexCount is 0 or less, this Unadministered value is
            // returned unchanged.
            ExecAnalysisResult resultInfo = new ExecAnalysisResult() { Result = EAnalysisResult.Unadministered };
            // The count is read once before looping. With 3 indices and 2 actions, Exec(int) is
            // called for (0,a),(0,b),(1,a),(1,b),(2,a),(2,b).
            for (int i = IndexCount, f = 0; f < i; f++)
            {
                foreach (var act in actionList)
                {
                    // Cancellation is checked before each action and reported as OK, not
                    // AbortSequence, unless an earlier action already failed.
                    if (isCancelledPending())
                    {
                        if (resultInfo.Result == EAnalysisResult.Unadministered)
                            resultInfo.Result = EAnalysisResult.OK;
                        return resultInfo;
                    }
                    
                    // Each result replaces the previous one until an action fails; the first
                    // failure is kept and returned. Error results do not stop the loop.
                    var result = ExecAction(f, act);
                    if (resultInfo.Result == EAnalysisResult.OK || resultInfo.Result == EAnalysisResult.Unadministered)
                        resultInfo = result;
                }
            }
            return resultInfo;
        }

        /// <summary>
        /// 분석 시퀀스 실행.
        /// </summary>
        /// <param name="i">인덱스</param>
        /// <param name="act">분석 시퀀스</param>
        /// <returns></returns>
        public static ExecAnalysisResult ExecAction(int i, AnalysisComponent act)
        {
            ExecAnalysisResult resultInfo = new ExecAnalysisResult();
            resultInfo.Result = EAnalysisResult.Unadministered;
            // The local result is discarded; the child's own result is returned.
            return act.Exec(i);
        }

        /// <summary>
        /// 분석 시퀀스에서 주어진 인덱스에 해당하는 객체를 실행한다.
        /// </summary>
        /// <param name="index">분석 시퀀스 인덱스</param>
        /// <returns></returns>
        public override ExecAnalysisResult Exec(int index)
        {
            // The index is ignored; the whole sequence runs over all its indices.
            return Exec();
        }

        /// <summary>
        /// Iterator 속성에 지정된 index에 따라서 모든 시퀀스를 실행한다.
        /// </summary>
        /// <returns></returns>
        public bool ExecNext()
        {
            // Runs one index per call. Returns true while more indices remain, so a loop on the
            // return value stops after the final index. Child results are discarded.
            if (iterator >= IndexCount)
                return false;
            foreach (var act in actionList)
            {
                ExecAction(iterator, act);
            }
            iterator++;
            return iterator < IndexCount;
        }

        /// <summary>
        /// 분석 시퀀스의 인덱스 상태를 초기화한다.
        /// </summary>
        public void ResetIterator()
        {
            // Needed before ExecNext can run the sequence again; no other code shown resets the
            // iterator.
            iterator = 0;
        }
    }
    /// <summary>
    /// 분석 시퀀스 인덱스 반복 실행.
    /// </summary>
    public interface IAnalysisIterator
    {
        /// <summary>
        /// 시퀀스 인덱스별로 실행.
        /// </summary>
        /// <param name="index">인덱스.</param>
        bool ExecNext(int index);
        /// <summary>
        /// 시퀀스 인덱스 개수.
        /// </summary>
        int IndexCount { get; set; }
    }
}
