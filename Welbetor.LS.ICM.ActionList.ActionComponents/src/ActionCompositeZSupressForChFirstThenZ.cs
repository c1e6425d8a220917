/*
 * Handles one slice index per Exec(int) call, walking the acquisition list in order and running
 * the child actions for a channel only at the slices its Z stack mode selects. Per-channel state
 * lives in fields and carries over between calls: the computed slice sequence and how far each
 * channel has got through it. The parent therefore has to call with index 0 first and then with
 * rising indexes. Children receive the acquisition list position, not the slice index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Model;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionCompositeZSupressForChFirstThenZ : ActionComponent
    {

        /// <summary>
        /// チャンネル毎の実行済みフォーカス回数
        /// </summary>
        int[] numOfEachCh;

        /// <summary>
        /// 有効なチャンネルリスト
        /// </summary>
        private List<Channel> enabledChannels;

        /// <summary>
        /// Per enabled channel, the 1-based slice numbers at which it runs its children. It is
        /// filled when the slice counter is 1.
        /// </summary>
        int[][] expressedSequence;

        /// <summary>
        /// Used only when no measurement sub item is current.
        /// </summary>
        public List<Channel> EnabledChannels
        {
            get { return enabledChannels; }
            set { enabledChannels = value; }
        }

        public FootPrintCursor FootPrintCursor
        {
            get;
            set;
        }

        /// <summary>
        /// Slice count from the current sub item's ZSetting, falling back to NumberOfSlices when
        /// there is none.
        /// </summary>
        private int fiexedNumberOfSlices
        {
            get
            {
                return FootPrintCursor.CurrentMeasurementSettingSubItem != null ? FootPrintCursor.CurrentMeasurementSettingSubItem.ZSetting.Slices : NumberOfSlices;
            }
        }

        /// <summary>
        ///現在の繰り返し回数
        /// </summary>
        private int numberOfSlices;

        /// <summary>
        ///繰り返し回数
        /// </summary>
        public int NumberOfSlices
        {
            get { return numberOfSlices; }
            set { numberOfSlices = value; }
        }

        /// <summary>
        /// Middle slice, 1-based: 5 slices give 5 / 2 + 1 = 3, and 4 slices also give 3 through
        /// integer division.
        /// </summary>
        private int Center1SliceNum
        {
            get
            {
                return fiexedNumberOfSlices / 2 + 1;
            }
        }

        /// <summary>
        /// 取得設定
        /// </summary>
        public AcquisitionSetting AcqSetting
        {
            get;
            set;
        }

        /// <summary>
        /// アクションリスト
        /// </summary>
        public List<ActionComponent> actionList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionCompositeZSupressForChFirstThenZ()
        {
            NumberOfSlices = 1;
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

        public override ExecResult Exec(int index)
        {
            List<Channel> enabledChs;
            if (FootPrintCursor.CurrentMeasurementSettingSubItem != null)
            {
                // Only enabled channels are kept, and AcquisitionList CurrentNumber values index
                // this filtered list.
                enabledChs = FootPrintCursor.CurrentMeasurementSettingSubItem.Channels.Where(c => c.IsEnabled).ToList();
            }
            else
            {
                enabledChs = this.EnabledChannels;
            }


            // Both arrays are sized to the enabled channel count and rebuilt on the first call and
            // whenever index is 0, which starts a new round.
            if (numOfEachCh == null || index == 0)
            {
                numOfEachCh = new int[enabledChs.Count];
                expressedSequence = new int[enabledChs.Count][];
            }
            
            ExecResult ret = new ExecResult() { Result = EResult.Unadministered };

            // 1-based slice number compared with the sequences: index 0 is slice 1.
            int cameraCounter = index + 1;

            //取得設定の順序で実行
            for (int i = 0; i < AcqSetting.AcquisitionList.Count; i++)
            {
                // CurrentNumber is 1-based: an entry with CurrentNumber 2 uses enabledChs[1].
                int arrayIndex = AcqSetting.AcquisitionList[i].CurrentNumber - 1;

                var zcm = enabledChs[arrayIndex].ZParameter.ZStackMode;
                switch (zcm)
                {
                    case EChannelZStackMode.All:
                        //Zの動作位置か1次元配列をつくり、カッコ内が1のときにフォーカス。Indexを回数分カウントし終わったら取得。
                        if (!FootPrintCursor.IsProcessPosition(index: index, channelNumber: enabledChs[arrayIndex].Number))
                        {
                            continue;
                        }
                        // When a movement matrix exists, the cursor's Z is moved to this channel's
                        // position for the index before the children run. Skipped channels leave
                        // ret as an earlier channel set it.
                        if (FootPrintCursor.ZMovementMatrix != null)
                        {
                            FootPrintCursor.Z = FootPrintCursor.ZMovementMatrix.GetCurrentPosition(index, enabledChs[arrayIndex].Number).Cursor;
                        }
                        foreach (var item in actionList)
                        {
                            ret = ActionComposite.ExecAction(i, item);
                        }
                        break;
                    case EChannelZStackMode.Center1:
                        //スライスが中心スライスであった場合フォーカスを動作させる
                        if (cameraCounter == Center1SliceNum)
                        {
                            // With 5 slices the children run only at index 2; every other index
                            // reports OK.
                            foreach (var item in actionList)
                            {
                                ret = ActionComposite.ExecAction(i, item);
                            }
                        }
                        else
                        {///スライスが中心スライスでない場合回数分取得
                            ret = ExecResult.OK;
                        }
                        break;
                    case EChannelZStackMode.NSlices:
                        if (cameraCounter == 1)
                        {//Indexが1の場合、スライス番号を求める
                            // The sequence is built only at slice 1, so the comparison below needs
                            // the index-0 call of the same round to have run.
                            expressedSequence[arrayIndex] = NumericSequence.GetExpressedSequence(fiexedNumberOfSlices, enabledChs[arrayIndex].ZParameter.ZSliceNumber);
                        }
                        //設定スライス番号ならば、フォーカス動作をさせる
                        if (cameraCounter == expressedSequence[arrayIndex][numOfEachCh[arrayIndex]])
                        {
                            foreach (var item in actionList)
                            {
                                ret = ActionComposite.ExecAction(i, item);
                            }
                            // The pointer advances after each match but stops at the last entry.
                            // If the sequence were [1, 3, 5], matches occur at indexes 0, 2 and 4,
                            // and the pointer ends at 2.
                            if (numOfEachCh[arrayIndex] < expressedSequence[arrayIndex].Length-1)
                            {
                                numOfEachCh[arrayIndex]++;
                            }
                        }//設定スライス番号でなく、かつフォーカス回数が１回全て取得しているならば、取得動作させる
                        else if (expressedSequence.Count() < 2)
                        {
                            // Count() counts rows, one per enabled channel. A non-matching slice
                            // reports OK only with a single enabled channel; otherwise ret keeps
                            // its earlier value.
                            ret = ExecResult.OK;
                        }
                        break;
                    case EChannelZStackMode.CenterNSlices:
                        if (cameraCounter == 1)
                        {//Indexが1の場合、スライス番号を求める
                            // Same handling as NSlices, with the sequence taken from
                            // GetCenterNSequence.
                            expressedSequence[arrayIndex] = NumericSequence.GetCenterNSequence(fiexedNumberOfSlices, enabledChs[arrayIndex].ZParameter.ZSliceNumber);
                        }

                        //設定スライス番号ならば、フォーカス動作をさせる
                        if (cameraCounter == expressedSequence[arrayIndex][numOfEachCh[arrayIndex]])
                        {
                            foreach (var item in actionList)
                            {
                                ret = ActionComposite.ExecAction(i, item);
                            }
                            if (numOfEachCh[arrayIndex] < expressedSequence[arrayIndex].Length-1)
                            {
                                numOfEachCh[arrayIndex]++;
                            }
                        }//設定スライス番号でなく、かつフォーカス回数が１回全て取得しているならば、取得動作させる
                        else if (expressedSequence.Count() < 2)
                        {
                            ret = ExecResult.OK;
                        }
                        break;
                }


              
            }
            // An index at which no channel runs (a plane that only another slice mode lists) is
            // done, so ExecAction does not run it again.
            return ret.Result == EResult.Unadministered ? ExecResult.OK : ret;
        }
    }
}
