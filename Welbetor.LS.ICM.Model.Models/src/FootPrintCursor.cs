/*
 * Tracks an acquisition position as indices for well, timepoint, area, field, Z, S and channel.
 * Each index has a nullable backing field, and an unset index reads as 1. The T, Z and channel
 * indices advance by cycling back to 1 past their counts. The cursor also holds references to the
 * current well, field, channel, settings and Z-movement matrix, which its Z-height methods read.
 * Clone gives the copy its own matrix, while CopyCommonItem moves only a subset of references onto
 * another cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 撮影カーソル
    /// </summary>
    public class FootPrintCursor : ICloneable
    {
        /// <summary>
        /// Reading returns 1 while the field is unset, so a cleared cursor reports the first well
        /// without a separate initial value.
        /// </summary>
        public int W
        {
            get { return w ?? 1; }
            set { this.w = value; }
        }
        /// <summary>
        /// Timepoint
        /// </summary>
        public int T
        {
            get { return t ?? 1; }
            set { this.t = value; }
        }
        /// <summary>
        /// Area
        /// </summary>
        public int A
        {
            get { return a ?? 1; }
            set { this.a = value; }
        }
        /// <summary>
        /// Field
        /// </summary>
        public int F
        {
            get { return f ?? 1; }
            set { this.f = value; }
        }
        /// <summary>
        /// Column = X軸（Z = Column とも呼称するが、原則Column（列）で統一する）
        /// </summary>
        public int Z
        {
            get { return z ?? 1; }
            set { this.z = value; }
        }
        /// <summary>
        /// Row = Y軸（原則Row（行）で統一する）
        /// </summary>
        public int S
        {
            get { return s ?? 1; }
            set { this.s = value; }
        }
        /// <summary>
        /// Channel
        /// </summary>
        public int C
        {
            get { return c ?? 1; }
            set { this.c = value; }
        }
        /// <summary>
        /// Channelリスト
        /// </summary>
        public List<int> Cs { get; set; }

        /// <summary>
        /// Row and Col are separate nullable values and are not tied to the S and Z index fields.
        /// </summary>
        public int? Row { get; set; }

        public int? Col { get; set; }

        /// <summary>
        /// Well
        /// </summary>
        private int? w;
        /// <summary>
        /// Timepoint
        /// </summary>
        private int? t;
        /// <summary>
        /// Area
        /// </summary>
        private int? a;
        /// <summary>
        /// Field
        /// </summary>
        private int? f;
        /// <summary>
        /// Z
        /// </summary>
        private int? z;
        /// <summary>
        /// S
        /// </summary>
        private int? s;
        /// <summary>
        /// Channel
        /// </summary>
        private int? c;

        /// <summary>
        /// Upper bounds used by the Inc methods to wrap. Only T, C and Z have incrementers here.
        /// </summary>
        public int W_Count { get; set; }
        public int A_Count { get; set; }
        public int T_Count { get; set; }
        public int F_Count { get; set; }
        public int Z_Count { get; set; }
        public int C_Count { get; set; }

        /// <summary>
        /// The first call after a reset only sets 1 without checking the count. Later calls wrap:
        /// with T_Count 3, t goes 3 to 4, exceeds the count and returns to 1.
        /// </summary>
        public void IncT()
        {
            if (t == null)
            {
                this.t = 1;
            }
            else
            {
                this.t++;
                if (this.t > T_Count)
                {
                    this.t = 1;
                }
            }
        }

        /// <summary>
        /// Same cycling as IncT over C_Count, so with C_Count 2 the sequence is 1, 2, 1, and so on.
        /// </summary>
        public void IncCh()
        {
            if (c == null)
            {
                this.c = 1;
            }
            else
            {
                this.c++;
                if (this.c > C_Count)
                {
                    this.c = 1;
                }
            }
        }
        /// <summary>
        /// Same cycling as IncT over Z_Count.
        /// </summary>
        public void IncZ()
        {
            if (z == null)
            {
                this.z = 1;
            }
            else
            {
                this.z++;
                if (this.z > Z_Count)
                {
                    this.z = 1;
                }
            }
        }

        /// <summary>
        /// 次元の順番
        /// </summary>
        public List<CursorDim> DimOrder { get; set; }

        public void InitToFirst()
        {
            // Every index is cleared here, so each reads as its first position after a restart.
            this.w = this.t = this.a = this.f = this.z = this.s = this.c = null;
        }

        /// <summary>
        /// Only the timepoint is cleared, so the other indices keep their place.
        /// </summary>
        public void ResetTimepoint()
        {
            this.t = null;
        }

        public bool IsSoftFocus { get; set; }

        /// <summary>
        /// 画像の書き込み先が同ファイルの場合や、ビュアー表示対象を強制的に置き換えるべき時はtureを設定する
        /// </summary>
        public bool IsForceImageUpdate { get; set; }

        /// <summary>
        /// ライブ画像取得か
        /// </summary>
        public bool IsLiveAcquisition { get; set; }

        public ObjectiveLens ObjectiveLens { get; set; }

        /// <summary>
        /// カレントWell
        /// </summary>
        public Well CurrentWell { get; set; }

        /// <summary>
        /// カレントArea
        /// </summary>
        public Area CurrentArea { get; set; }

        /// <summary>
        /// カレントField
        /// </summary>
        public Field CurrentField { get; set; }

        /// <summary>
        /// カレントZ位置
        /// </summary>
        public ZPosition CurrentZPosition { get; set; }

        /// <summary>
        /// カレントChannel
        /// </summary>
        public Channel CurrentChannel { get; set; }

        public List<Channel> CurrentChannels { get; set; }

        public AcquisitionSetting AcqSetting { get; set; }

        /// <summary>
        /// カレント測定設定サブ要素
        /// </summary>
        public MeasurementSettingSubItem CurrentMeasurementSettingSubItem { get; set; }

        /// <summary>
        /// 各要素の膨らみ情報
        /// </summary>
        public ZMovementMatrix ZMovementMatrix { get; set; }

        /// <summary>
        /// 測定設定サブ要素から取得する設定情報（ZMovementMatrixから取得できるよう依存を軽減）
        /// </summary>
        private ZSetting ZSetting => CurrentMeasurementSettingSubItem?.ZSetting ?? this.ZMovementMatrix?.ZSetting;

        /// <summary>
        /// The count is the highest SubCursor plus one, so a maximum of 4 gives 5. Z_Count is used
        /// when there is no matrix or it has no positions.
        /// </summary>
        public int GetIndexCount() => this.ZMovementMatrix?.Positions?.Max(x => x.SubCursor) + 1 ?? this.Z_Count;

        /// <summary>
        /// この処理対象か
        /// </summary>
        public bool IsProcessPosition(int index, int? channelNumber = null)
        {
            // With a matrix, a position is processed only if the matrix has an entry for it. The
            // channel defaults to CurrentChannel, which must then be set. Without a matrix every
            // index is processed.
            if (this.ZMovementMatrix != null)
            {
                return this.ZMovementMatrix.GetCurrentPosition(index, channelNumber ?? CurrentChannel.Number) != null;
            }
            return true;
        }

        public decimal GetZBottom(bool allChannels = false)
        {
            // Soft focus or a missing matrix puts the bottom at 0.
            if (IsSoftFocus || this.ZMovementMatrix == null)
            {
                return 0;
            }
            else
            {
                if (allChannels)
                {
                    return this.ZMovementMatrix.Positions.Min().Position;
                }
                else
                {
                    // Restricts to positions of the first channel in CurrentChannels, so that list
                    // must be non-empty here.
                    return this.ZMovementMatrix.Positions.Where(x => x.ChannelNumber == CurrentChannels.First().Number).Min().Position;
                }
            }
        }
        public decimal GetZBottomOnTheCurrentField(ZSetting zSetting = null)
        {
            if (IsSoftFocus)
            {
                return 0;
            }
            else
            {
                // This cursor's own ZSetting takes priority over the argument, which is only a
                // fallback.
                var setting = ZSetting ?? zSetting;
                // A single-slice setting is raised by half its range, so Range 10 adds 5 to the
                // lowest position across all channels.
                var start = setting.Slices == 1 ? setting.Range / 2.0M : 0;
                return GetZBottom(true) + start;
            }
        }

        public decimal GetZPosition(int index)
        {
            // Adds the same half-range offset for single slices unless soft focus is on. The
            // matrix and a ZSetting must both exist here.
            var start = !IsSoftFocus && ZSetting.Slices == 1 ? ZSetting.Range / 2.0M : 0;
            return this.ZMovementMatrix.GetPosition(index) + start;
        }

        public decimal GetOmeZPosition()
        {
            decimal zOffset = 0;
            // The channel's Z offset is removed only in Z-stacking-priority mode. Example: Z 12 µm
            // plus field bottom offset 3 µm minus channel offset 2 µm gives 13.
            if (this.ZMovementMatrix?.PriorityMode == EPriorityMode.ZStakingPriority)
            {
                zOffset = this.CurrentChannel.ZParameter.ZOffset;
            }
            return this.CurrentZPosition.Value_um + CurrentField.BottomOffset.Value_um - zOffset;
        }

        /// <summary>
        /// Copies six references onto the given cursor and returns it. Indices, counts, well, area
        /// and matrix are left unchanged on the target.
        /// </summary>
        public FootPrintCursor CopyCommonItem(FootPrintCursor cursor)
        {
            cursor.CurrentChannel = this.CurrentChannel;
            cursor.ObjectiveLens = this.ObjectiveLens;
            cursor.CurrentField = this.CurrentField;
            cursor.CurrentZPosition = this.CurrentZPosition;
            cursor.DimOrder = this.DimOrder;
            cursor.AcqSetting = this.AcqSetting;
            return cursor;
        }


        public object Clone()
        {
            // MemberwiseClone copies every field shallowly, so indices and counts are copied and
            // list properties such as Cs, DimOrder and CurrentChannels stay shared with the
            // original.
            var n = (FootPrintCursor)this.MemberwiseClone();
            n.CurrentChannel = this.CurrentChannel;
            n.CurrentField = this.CurrentField;
            n.CurrentZPosition = this.CurrentZPosition;
            n.CurrentArea = this.CurrentArea;
            n.CurrentWell = this.CurrentWell;
            // The clone gets a new matrix built around itself and passed to this cursor's matrix's
            // Copy, so the clone does not share this cursor's matrix object.
            if (this.ZMovementMatrix != null)
            {
                n.ZMovementMatrix = new ZMovementMatrix(n);
                ZMovementMatrix.Copy(n.ZMovementMatrix);
            }
            return n;
        }

        public override string ToString()
        {
            // W and A are read from the raw fields and print empty when unset, while T, F, Z and C
            // use the properties and print 1.
            return "W" + w.ToString() + ",A" + a.ToString() + ",T" + T.ToString() + ", F" + F.ToString() + ", Z" + Z.ToString() + ", Ch" + C.ToString();
        }

    }
}
