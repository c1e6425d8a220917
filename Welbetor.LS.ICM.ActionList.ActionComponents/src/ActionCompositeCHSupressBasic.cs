/*
 * Runs every child for each index in turn through ActionComposite.ExecAction. The number of
 * indexes is the length of FootPrintCursor's acquisition list when a sub item is current and
 * IsMutiColor is set, and IndexCount otherwise. Cancellation is polled once per index, and the
 * result of the last child run is returned.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionCompositeCHSupressBasic : ActionComponent
    {

        /// <summary>
        /// 指定回数繰り返し実行する
        /// </summary>
        private int fixedIndexCount
        {
            get
            {
                // FootPrintCursor must be set before Exec, because it is read first even when
                // IsMutiColor is false.
                return this.FootPrintCursor.CurrentMeasurementSettingSubItem != null && this.IsMutiColor
                    ? this.FootPrintCursor.AcqSetting.AcquisitionList.Count : this.IndexCount;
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
        /// 測定モード(多色)の有無
        /// </summary>
        public bool IsMutiColor { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionCompositeCHSupressBasic()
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
            ExecResult ret = new ExecResult() { Result = EResult.Unadministered };
            // The bound is re-read on every loop test, so a change to the cursor's settings during
            // the run alters the count. With a count of zero, the Unadministered result is
            // returned.
            for (int i = 0; i < fixedIndexCount; i++)
            {
                if (this.IsCancelledPending != null && this.IsCancelledPending())
                {
                    ret.Result = EResult.OK;
                    break;
                }

                foreach (var item in actionList)
                {
                    // A ReturnToSequenceTop from a child ends only that child's ExecAction; this
                    // loop carries on with the next child and index.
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
