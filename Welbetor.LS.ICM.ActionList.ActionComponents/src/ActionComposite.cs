/*
 * Runs a list of child actions once for each index, handing each child its index through the
 * static ExecAction. ExecAction keeps calling a child until its result settles, and the other
 * composites reuse it. A child that answers ReturnToSequenceTop makes Exec start the whole pass
 * again from index 0, and the cancel delegate is polled before every child. ExecNext does the same
 * work one index per call, keeping its position in iterator until ResetIterator sets it back to 0.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionComposite : ActionComponent
    {

        private int indexCount;

        /// <summary>
        /// 指定回数繰り返し実行する
        /// </summary>
        public int IndexCount
        {
            // A non-null GetIndexCountDelegate takes precedence over the stored value, so
            // assigning IndexCount has no visible effect while the delegate is set.
            get {
                if (GetIndexCountDelegate != null)
                {
                    return GetIndexCountDelegate();
                }
                return indexCount;
            }
            set { indexCount = value; }
        }

        /// <summary>
        /// イテレーター
        /// </summary>
        private int iterator;

        /// <summary>
        /// アクションリスト
        /// </summary>
        public List<ActionComponent> actionList;

        public Func<int> GetIndexCountDelegate { get; set; }

        /// <summary>
        /// アクションを必要回数以上繰り返す指標（次回起動位置をを制御できるよう）
        /// </summary>
        public int Iterator
        {
            get { return iterator; }
            private set { iterator = value; }
        }

        /// <summary>メジャリングの中止を監視する処理</summary>
        public Func<bool> IsCancelledPending
        {
            get { return isCancelledPending; }
            // Null is replaced by a delegate that never cancels, so Exec can call it without a
            // null check.
            set { isCancelledPending = value ?? (() => { return false; }); }
        }
        private Func<bool> isCancelledPending = () => { return false; };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionComposite()
        {
            IndexCount = 1;
            actionList = new List<ActionComponent>();
        }

        /// <summary>
        /// リストへの追加
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override ActionComponent Add(ActionComponent item)
        {
            actionList.Add(item);
            return this;
        }

        /// <summary>
        /// リストへの挿入
        /// </summary>
        /// <param name="index">挿入インデックス</param>
        /// <param name="item">挿入するアクション</param>
        /// <returns></returns>
        public override ActionComponent Insert(int index, ActionComponent item)
        {
            actionList.Insert(index, item);
            return this;
        }

        /// <summary>
        /// アクションリストの実行
        /// </summary>
        /// <returns></returns>
        public override ExecResult Exec()
        {
            ExecResult ret;
            bool restart;

            do
            {
                restart = false;
                ret = new ExecResult() { Result = EResult.Unadministered };
                // An empty list counts as success without polling for cancellation. With children
                // but a count of zero or less, the loop body never runs and the fresh
                // Unadministered result is returned.
                if (actionList.Count == 0)
                {
                    ret.Result = EResult.OK;
                    return ret;
                }

                bool iscancel = false;
                // IndexCount is read once per pass, so a delegate change takes effect only after a
                // restart. With a count of 2 and children [A, B], the calls run A(0), B(0), A(1),
                // B(1), and the last child's result is returned.
                int count = IndexCount;
                for (int i = 0; i < count && !iscancel && !restart; i++)
                {
                    foreach (var item in actionList)
                    {
                        // A cancel stops before the next child and reports OK instead of the
                        // previous child's result.
                        if (this.isCancelledPending())
                        {
                            iscancel = true;
                            ret.Result = EResult.OK;
                            break;
                        }

                        ret = ExecAction(i, item);
                        // Breaking here also ends the index loop through its !restart test, and
                        // the do-while then repeats from index 0.
                        if (ret.Result == EResult.ReturnToSequenceTop)
                        {
                            restart = true;
                            break;
                        }
                    }
                }
            } while (restart);

            return ret;
        }

        /// <summary>
        /// リトライ処理を含む単純実行
        /// </summary>
        /// <param name="act"></param>
        public static ExecResult ExecAction(int i, ActionComponent act)
        {
            // Switches on the child's own result. Unadministered and ExecRetry call Exec(i) again,
            // with no limit on repeats. ErrRetry passes ErrCode to ErrExec and switches on that
            // answer in turn, so ActionItem's default AbortSequence leads to the throw. OK and
            // ReturnToSequenceTop end the loop and are returned. AbortSequence throws
            // SequenceAbortException wrapping OccurredException.
            ExecResult res = new ExecResult() { Result = EResult.Unadministered };

            bool is_exit = false;
            while (!is_exit)
            {
                switch (res.Result)
                {
                    case EResult.Unadministered:
                        res = act.Exec(i);
                        break;
                    case EResult.OK:
                        is_exit = true;
                        break;
                    case EResult.ExecRetry:
                        res = act.Exec(i);
                        break;
                    case EResult.ErrRetry:
                        res = (act as ActionItem).ErrExec(res.ErrCode);
                        break;
                    case EResult.AbortSequence:
                        is_exit = true;
                        throw new SequenceAbortException(Resources.EXEC_ActionComposite_Abort, res.OccurredException);
                    case EResult.ReturnToSequenceTop:
                        is_exit = true;
                        break;
                }
            }
            return res;
        }

        public override ExecResult Exec(int index)
        {
            // The parent's index is ignored, so a nested composite runs its full pass at every
            // parent index.
            return Exec();
        }

        /// <summary>
        /// アクションを必要回数以上繰り返す
        /// マルチピンホールカメラ実行制御用メソッド
        /// </summary>
        /// <returns></returns>
        public bool ExecNext()
        {
            // Once iterator reaches IndexCount, calls run nothing and return false until
            // ResetIterator. Cancellation is not polled here.
            if (iterator >= IndexCount)
            {
                return false;
            }

            foreach (var item in actionList)
            {
                // A restart request skips the remaining children and rewinds to index 0. True is
                // returned so the caller keeps stepping.
                if (ExecAction(iterator, item).Result == EResult.ReturnToSequenceTop)
                {
                    ResetIterator();
                    return true;
                }
            }

            iterator++;
            // True means another index remains: with IndexCount 3, successive calls run indexes 0,
            // 1 and 2 and return true, true, false.
            return iterator < IndexCount ? true : false;
        }

        /// <summary>
        /// イテレータの値を0に初期化する
        /// マルチピンホールカメラ実行制御用メソッド
        /// </summary>
        public void ResetIterator()
        {
            iterator = 0;
        }

    }
}
