/*
 * Picks one of four execution patterns from the current channel's Z stack mode and runs the child
 * actions across the slices. In the middle-slice and sequence patterns, ActionItemZRel children
 * run at every slice, while other children run only at the selected slices. The full-stack pattern
 * instead follows the positions FootPrintCursor accepts. Cancellation is polled once per slice,
 * and the result of the last child run is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionCompositeZSupressForZPriority : ActionComponent
    {

        /// <summary>
        /// 指定回数繰り返し実行する
        /// </summary>
        private int fixedIndexCount
        {
            get
            {
                // Slice count from the sub item's ZSetting.Slices, or IndexCount when there is
                // none. It is re-read on every loop test that uses it.
                return FootPrintCursor.CurrentMeasurementSettingSubItem == null ?
                            IndexCount : FootPrintCursor.CurrentMeasurementSettingSubItem.ZSetting.Slices;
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

        private SelectedChannelModel channelModel;
        public SelectedChannelModel ChannelModel
        {
            get { return channelModel; }
            set { channelModel = value; }
        }
        public FootPrintCursor FootPrintCursor { get; set; }

        /// <summary>
        /// アクションリスト
        /// </summary>
        public List<ActionComponent> actionList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionCompositeZSupressForZPriority()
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
            // ChannelModel and its CurrentChannel must be set. A mode outside the four cases
            // returns the Unadministered result without running anything.
            switch (ChannelModel.CurrentChannel.ZParameter.ZStackMode)
            {
                case EChannelZStackMode.All:
                    ret = ExecZStack();
                    break;
                case EChannelZStackMode.Center1:
                    ret = ExecSingleSlice();
                    break;
                case EChannelZStackMode.NSlices:
                    ret = ExecSeveralSlices();
                    break;
                case EChannelZStackMode.CenterNSlices:
                    ret = ExecCenterNSlices();
                    break;
            }
            return ret;
        }

        /// <summary>
        ///取得スライス毎に所定の回数を必ず含むようにフォーカスを実行する。
        /// </summary>
        private ExecResult ExecSeveralSlices()
        {
            // The sequence holds 1-based slice numbers and is computed once, before the loop in
            // ExecNSlices.
            int[] expressedSequence = NumericSequence.GetExpressedSequence(fixedIndexCount, ChannelModel.CurrentChannel.ZParameter.ZSliceNumber);

            return ExecNSlices(expressedSequence);
        }

        /// <summary>
        /// 中央にあたるスライス番号から等間隔にN枚の位置のフォーカスを実行する。
        /// </summary>
        private ExecResult ExecCenterNSlices()
        {
            int[] expressedSequence = NumericSequence.GetCenterNSequence(fixedIndexCount, ChannelModel.CurrentChannel.ZParameter.ZSliceNumber);

            return ExecNSlices(expressedSequence);
        }
        /// <summary>
        ///指定されたフォーカス位置のみ、フォーカスを実行する
        /// </summary>
        private ExecResult ExecNSlices(int[] expressedSequence)
        {
            ExecResult ret = new ExecResult() { Result = EResult.Unadministered };
            for (int i = 0; i < fixedIndexCount; i++)
            {
                // A cancel ends the loop and reports OK in place of the last child's result.
                if (this.IsCancelledPending != null && this.IsCancelledPending())
                {
                    ret.Result= EResult.OK;
                    break;
                }

                int cameraCounter = i + 1;

                // With 5 slices and a sequence containing 1 and 4, non-ZRel children run at i 0
                // and 3, while ActionItemZRel children run at all five.
                var isInSequence = expressedSequence.Contains(cameraCounter);

                foreach (var item in actionList)
                {
                    if (item is ActionItemZRel)
                    {
                        ret = ActionComposite.ExecAction(i, item);

                    }
                    else if (isInSequence)
                    {
                        ret = ActionComposite.ExecAction(i, item);
                    }
                }
            }

            // If no child runs at the last index, ret keeps the result from an earlier index or
            // stays Unadministered.
            return ret;
        }

        /// <summary>
        /// 中央のスライスでフォーカスを実行する。
        /// </summary>
        private ExecResult ExecSingleSlice()
        {
            // The cursor is given one Z position, while the loop still visits every slice so that
            // ZRel children run at each one.
            FootPrintCursor.Z_Count = 1;

            ExecResult ret = new ExecResult() { Result = EResult.Unadministered };
            for (int i = 0; i < fixedIndexCount; i++)
            {
                if (this.IsCancelledPending != null && this.IsCancelledPending())
                {
                    ret.Result = EResult.OK;
                    break;
                }
                foreach (var item in actionList)
                {
                    if (item is ActionItemZRel)
                    {
                        ret = ActionComposite.ExecAction(i, item);
                    }
                    else if (i == fixedIndexCount / 2)
                    {
                        // Middle slice by integer division: 5 slices and 4 slices both select i 2,
                        // the third slice, matching Center1SliceNum in the channel-first
                        // composite.
                        ret = ActionComposite.ExecAction(i, item);
                    }
                }
            }


            return ret;
        }

        /// <summary>
        /// フォーカスの位置を１スライス吸わせながら、フォーカスを実行する。
        /// </summary>
        private ExecResult ExecZStack()
        {
            // Z_Count is assigned before GetIndexCount, whose answer is read once and bounds the
            // loop. Positions the cursor rejects are skipped entirely, ZRel children included.
            FootPrintCursor.Z_Count = fixedIndexCount;

            int offsetCount = FootPrintCursor.GetIndexCount();

            ExecResult ret = new ExecResult() { Result = EResult.Unadministered };
            for (int i = 0; i < offsetCount; i++)
            {
                if (this.IsCancelledPending != null && this.IsCancelledPending())
                {
                    ret.Result = EResult.OK;
                    break;
                }

                if (FootPrintCursor.IsProcessPosition(i))
                {
                    if (FootPrintCursor.ZMovementMatrix != null)
                    {
                        // When a movement matrix exists, Z is taken from it for this position
                        // before the children run.
                        FootPrintCursor.Z = FootPrintCursor.ZMovementMatrix.GetCurrentPosition(i).Cursor;
                    }

                    foreach (var item in actionList)
                    {
                        ret = ActionComposite.ExecAction(i, item);
                    }
                }
            }
            return ret;
        }


        public override ExecResult Exec(int index)
        {
            // The index is ignored; each call dispatches on the current channel's mode again.
            return Exec();
        }
    }
}
