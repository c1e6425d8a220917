/*
 * Runs every child for each index through ActionComposite.ExecAction, after giving FootPrintCursor
 * the slice count: the current sub item's ZSetting.Slices, or IndexCount when there is none. The
 * number of indexes then comes from the cursor's GetIndexCount. Cancellation is polled once per
 * index, and the last child's result is returned.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionCompositeZSupressBasic : ActionComponent
    {

        /// <summary>
        /// 指定回数繰り返し実行する
        /// </summary>
        private int fixedIndexCount
        {
            get
            {
                return this.FootPrintCursor.CurrentMeasurementSettingSubItem == null ?
                            this.IndexCount : this.FootPrintCursor.CurrentMeasurementSettingSubItem.ZSetting.Slices;
            }
        }

        /// <summary>
        /// 指定回数繰り返し実行する
        /// </summary>
        private int indexCount;

        /// <summary>
        /// 指定回数繰り返し実行する
        /// </summary>
        public int IndexCount
        {
            get { return indexCount; }
            set { indexCount = value; }
        }

        public FootPrintCursor FootPrintCursor { get; set; }

        /// <summary>
        /// アクションリスト
        /// </summary>
        public List<ActionComponent> actionList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionCompositeZSupressBasic()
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

        /// <summary>メジャリングの中止を監視する処理</summary>
        public Func<bool> IsCancelledPending { get; set; }
        /// <summary>
        /// アクションリストの実行
        /// </summary>
        /// <returns></returns>
        public override ExecResult Exec()
        {
            // Z_Count is assigned before GetIndexCount is called. The loop bound is the cursor's
            // answer, read once into offsetCount, rather than the slice count itself.
            this.FootPrintCursor.Z_Count = this.fixedIndexCount;

            int offsetCount = this.FootPrintCursor.GetIndexCount();

            ExecResult ret = new ExecResult() { Result = EResult.Unadministered };
            for (int i = 0; i < offsetCount; i++)
            {
                // A null IsCancelledPending means the run cannot be cancelled. A cancel returns OK
                // instead of the last child's result.
                if (this.IsCancelledPending != null && this.IsCancelledPending())
                {
                    ret.Result = EResult.OK;
                    break;
                }

                foreach (var item in actionList)
                {
                    // ExecAction returns a ReturnToSequenceTop from a child, but it does not
                    // restart this loop; with zero indexes the Unadministered result is returned.
                    ret = ActionComposite.ExecAction(i, item);
                }

            }
            return ret;
        }

        public override ExecResult Exec(int index)
        {
            // The index is ignored; every call runs the full loop.
            return Exec();
        }
    }
}
