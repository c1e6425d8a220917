/*
 * Stores per-position autofocus results and stage state for a microscope stage, and converts
 * autofocus retry settings into motor pulse counts. AF results are kept in dictionaries keyed by
 * stage XY pulses snapped to a grid whose spacing comes from AfSameposDiameter_um, so nearby
 * positions share one entry. Lookups return either an exact grid cell or the nearest reliable
 * entry within a distance limit, optionally restricted to one time index. When the objective lens
 * changes, CoordAFOfssetDicCopy moves the current results into a second dictionary and tracks the
 * previous and current magnification. The distance and Z-difference properties read AutoFocusRetry
 * and ObjectiveLens, so both must be assigned before those properties are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// ステージ関係のデータを管理するクラス
    /// </summary>
    public class StageModel
    {
        private Welbetor.LS.ICM.Models.ModelData.Schema.Field currentField;
        private double beforeLensMag;
        private double currentLensMag;

        /// <summary>
        /// Starts with an empty handler, so the CurrentField setter can raise it without a null
        /// check.
        /// </summary>
        public event EventHandler CurrentFieldChanged = (sender, arg) => { };

        #region FindFocus 座標とオフセットデータ
        public Welbetor.LS.ICM.Models.ModelData.Schema.Field CurrentField
        {
            // Raises CurrentFieldChanged on every assignment, including when the same field is
            // assigned again.
            set
            {
                this.currentField = value;
                this.CurrentFieldChanged(this, EventArgs.Empty);
            }
            get { return currentField; }
        }

        /// <summary>
        /// CoordはStageXY_pulse
        /// </summary>
        private Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Schema.AutoFocusData> coordAFOffsetDic = new Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Schema.AutoFocusData>();
        public Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Schema.AutoFocusData> CoordAFOffsetDic
        {
            set { this.coordAFOffsetDic = value; }
            get { return coordAFOffsetDic; }
        }

        /// <summary>
        /// 対物交換前の補正幅
        /// </summary>
        private Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Schema.AutoFocusData> coordAFOffsetDicBeforeObjectiveLens = new Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Schema.AutoFocusData>();
        public Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Schema.AutoFocusData> CoordAFOffsetDicBeforeObjectiveLens
        {
            set { this.coordAFOffsetDicBeforeObjectiveLens = value; }
            get { return coordAFOffsetDicBeforeObjectiveLens; }
        }

        /// <summary>
        /// CoordはStageXY_pulse
        /// </summary>
        private Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Primitive.ZPosition> coordSoftFocusOffsetDic = new Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Primitive.ZPosition>();
        public Dictionary<Models.ModelData.Primitive.Coord<int>, Models.ModelData.Primitive.ZPosition> CoordSoftFocusOffsetDic
        {
            set { this.coordSoftFocusOffsetDic = value; }
            get { return coordSoftFocusOffsetDic; }
        }

        /// <summary>
        /// Clears the current and pre-lens-change AF results; the soft focus offsets survive only
        /// when the argument is false. Lens magnification tracking is left unchanged.
        /// </summary>
        public void CoordAFOffsetDicClear(bool isResetSoftFocusOffsetDic = true)
        {
            this.CoordAFOffsetDic.Clear();
            this.CoordAFOffsetDicBeforeObjectiveLens.Clear();
            if (isResetSoftFocusOffsetDic)
            {
                this.CoordSoftFocusOffsetDic.Clear();
            }
        }
        /// <summary>
        /// Also resets magnification tracking: beforeLensMag becomes 0 and mag becomes the current
        /// magnification, so the next CoordAFOfssetDicCopy compares against this value.
        /// </summary>
        public void CoordAFOffsetDicClear(double mag)
        {
            this.beforeLensMag = 0;
            this.currentLensMag = mag;
            this.CoordAFOffsetDic.Clear();
            this.CoordAFOffsetDicBeforeObjectiveLens.Clear();
            this.CoordSoftFocusOffsetDic.Clear();
        }
        /// <summary>
        /// Merges the current results into the pre-lens-change dictionary, overwriting entries with
        /// the same grid key, then empties the current and soft focus dictionaries. For example,
        /// with currentLensMag 10, calling this with 20 gives beforeLensMag 10, and the merged data
        /// is kept. If currentLensMag was 4, or was never set and is still 0, the merged data is
        /// cleared again.
        /// </summary>
        public void CoordAFOfssetDicCopy(double lensMag)
        {
            foreach (var item in this.CoordAFOffsetDic)
            {
                if (this.CoordAFOffsetDicBeforeObjectiveLens.ContainsKey(item.Key))
                {
                    this.CoordAFOffsetDicBeforeObjectiveLens[item.Key] = item.Value;
                }
                else
                {
                    this.CoordAFOffsetDicBeforeObjectiveLens.Add(item.Key, item.Value);
                }
            }
            this.CoordAFOffsetDic.Clear();
            this.CoordSoftFocusOffsetDic.Clear();

            // 対物レンズ情報を更新
            this.beforeLensMag = this.currentLensMag;
            this.currentLensMag = lensMag;

            //Z位相差のみのものはクリアする
            if (this.beforeLensMag < 5) 
            { 
                this.CoordAFOffsetDicBeforeObjectiveLens.Clear();
            }
        }

        /// <summary>
        /// Static, so the snapping grid is shared by every StageModel instance.
        /// </summary>
        static private decimal afSameposDiameter_um = 50;
        public static decimal AfSameposDiameter_um
        {
            set { StageModel.afSameposDiameter_um = value; }
            get { return StageModel.afSameposDiameter_um; }
        }

        /// <summary>
        /// The grid key comes from the data's own stage pulses, and any existing entry in that cell
        /// is replaced by this object.
        /// </summary>
        public void SetAFOrigin(Models.ModelData.Schema.AutoFocusData data)
        {
            var FCood = GetFieldCood_pulse(data.StageX_Pulse, data.StageY_Pulse);
            CoordAFOffsetDic[FCood] = data;
        }
        /// <summary>
        /// Creates an empty entry for the field's grid cell if there is none. Otherwise it updates
        /// the existing object in place, so any properties not assigned here keep their earlier
        /// values.
        /// </summary>
        public void SetAFOrigin(Models.ModelData.Schema.Field field, decimal afOrigin, int afGetResult, int tIndex, bool isReliable)
        {
            var FCood = GetFieldCood_pulse(field);
            if (CoordAFOffsetDic.ContainsKey(FCood) == false)
            {
                CoordAFOffsetDic.Add(FCood, new Models.ModelData.Schema.AutoFocusData());
            }
            CoordAFOffsetDic[FCood].ObserveOrignAbs_mm = afOrigin;
            CoordAFOffsetDic[FCood].AfGetResult = afGetResult;
            CoordAFOffsetDic[FCood].T_Index = tIndex;
            CoordAFOffsetDic[FCood].StageX_Pulse = Model.Models.FieldStageWrap.GetStageX_pulse(CurrentField);
            CoordAFOffsetDic[FCood].StageY_Pulse = Model.Models.FieldStageWrap.GetStageY_pulse(CurrentField);
            CoordAFOffsetDic[FCood].IsReliable = isReliable;
        }

        /// <summary>
        /// Returns null when the field's grid cell has no entry, even if a result exists in a
        /// neighbouring cell.
        /// </summary>
        public decimal? GetAFOrigin(Models.ModelData.Schema.Field field)
        {
            var FCood = GetFieldCood_pulse(field);
            if (CoordAFOffsetDic.ContainsKey(FCood))
            {
                return CoordAFOffsetDic[FCood].ObserveOrignAbs_mm;
            }
            return null;
        }
        public bool ExistsAFOrigin(Models.ModelData.Schema.Field field)
        {
            var FCood = GetFieldCood_pulse(field);
            return CoordAFOffsetDic.ContainsKey(FCood);
        }
        /// <summary>
        /// True only when the cell has an entry and that entry was recorded at t_index.
        /// </summary>
        public bool ExistsAFOrigin(Models.ModelData.Schema.Field field, int t_index)
        {
            var FCood = GetFieldCood_pulse(field);

            return (CoordAFOffsetDic.ContainsKey(FCood)) && (CoordAFOffsetDic[FCood].T_Index == t_index);
        }


        public void RemoveFieldsAfPosition(Models.ModelData.Schema.Field field)
        {
            var FCood = GetFieldCood_pulse(field);
            if (CoordAFOffsetDic.ContainsKey(FCood))
            {
                CoordAFOffsetDic.Remove(FCood);
            }
        }
        /// <summary>
        /// For time index 1 nothing is removed. Otherwise only entries from the previous index are
        /// kept. For example, t_Index 3 keeps entries with T_Index 2 and removes those with 1, 3 or
        /// any other value. The keys are copied with ToList first so the dictionary is not modified
        /// while it is being enumerated.
        /// </summary>
        public void RemoveFieldsAfPositionOldTime(int t_Index)
        {
            if (t_Index == 1)
                return;
            int oldIntex = t_Index - 1;
            foreach (var key in CoordAFOffsetDic.Where(item => item.Value.T_Index != oldIntex).Select(item => item.Key).ToList())
            {
                CoordAFOffsetDic.Remove(key);
            }
        }

        /// <summary>
        /// Returns the entry only when it is in the same grid cell, has the requested time index
        /// and is marked reliable; otherwise returns null.
        /// </summary>
        public Models.ModelData.Schema.AutoFocusData GetOldData(Models.ModelData.Schema.Field field, int t_Index_Old)
        {
            var FCood = GetFieldCood_pulse(field);
            if (CoordAFOffsetDic.ContainsKey(FCood) && CoordAFOffsetDic[FCood].T_Index == t_Index_Old && CoordAFOffsetDic[FCood].IsReliable)
            {
                return CoordAFOffsetDic[FCood];
            }
            return null;
        }

        public Models.ModelData.Schema.AutoFocusData GetNearFieldData(Models.ModelData.Schema.Field field, int t_Index_Now, bool useSkipDistance = false)
        {
            var StageX = Model.Models.FieldStageWrap.GetStageX_pulse(field);
            var StageY = Model.Models.FieldStageWrap.GetStageY_pulse(field);
            return GetNearFieldData(StageX, StageY, t_Index_Now, useSkipDistance);
        }
        /// <summary>
        /// Converts the field to stage pulses relative to the well's centre coordinate. Leaving
        /// t_Index_Now null matches entries from any time index.
        /// </summary>
        public Models.ModelData.Schema.AutoFocusData GetNearFieldData(Models.ModelData.Schema.Well well, Models.ModelData.Schema.Field field, int? t_Index_Now=null, bool useSkipDistance = false)
        {
            var StageX = Model.Models.FieldStageWrap.GetStageX_pulse(field, well.CenterCoord.X);
            var StageY = Model.Models.FieldStageWrap.GetStageY_pulse(field, well.CenterCoord.Y);
            return GetNearFieldData(StageX, StageY, t_Index_Now, useSkipDistance);
        }
        /// <summary>
        /// Picks the closest reliable entry whose squared distance is strictly below the squared
        /// range, so no square root is needed. For example, with a range of 100 pulses, an entry 30
        /// and 40 pulses away gives 2500 &lt; 10000 and is included. Entries at exactly 100 pulses
        /// are excluded. The query is deferred, so it runs once for the count check and again for
        /// First. OrderBy is stable, so equal distances keep dictionary enumeration order.
        /// </summary>
        public Models.ModelData.Schema.AutoFocusData GetNearFieldData(int fieldX, int fieldY, int? t_Index_Now, bool useSkipDistance = false)
        {
            // The skip distance is used only when requested and not null; otherwise the range is
            // MaxNearDistance_Pulse.
            var RangePulse = useSkipDistance ? (SkipNearDistance_Pulse == null ? MaxNearDistance_Pulse : (int)SkipNearDistance_Pulse) : MaxNearDistance_Pulse;
            var resultInItems = this.CoordAFOffsetDic
                .Where(item => (t_Index_Now == null || item.Value.T_Index == t_Index_Now)
                                        && item.Value.IsReliable
                                        && (Math.Pow(item.Value.StageX_Pulse - fieldX, 2) + Math.Pow(item.Value.StageY_Pulse - fieldY, 2)) < Math.Pow(RangePulse, 2))
                .OrderBy(item => Math.Pow(item.Value.StageX_Pulse - fieldX, 2) + Math.Pow(item.Value.StageY_Pulse - fieldY, 2))
                .Select(item => item.Value);
            if (resultInItems.ToList().Count == 0)
            {
                return null;
            }

            return resultInItems.First();
        }
        /// <summary>
        /// Searches the pre-lens-change results with the same nearest-reliable rule, always within
        /// MaxNearDistance_Pulse and ignoring the time index.
        /// </summary>
        public Models.ModelData.Schema.AutoFocusData GetNearFieldDataBeforeObjectiveLens(Models.ModelData.Schema.Field field)
        {
            var RangePulse = MaxNearDistance_Pulse;
            var fieldX = Model.Models.FieldStageWrap.GetStageX_pulse(field);
            var fieldY = Model.Models.FieldStageWrap.GetStageY_pulse(field);
            var resultInItems = this.CoordAFOffsetDicBeforeObjectiveLens
                .Where(item => item.Value.IsReliable
                                        && (Math.Pow(item.Value.StageX_Pulse - fieldX, 2) + Math.Pow(item.Value.StageY_Pulse - fieldY, 2)) < Math.Pow(RangePulse, 2))
                .OrderBy(item => Math.Pow(item.Value.StageX_Pulse - fieldX, 2) + Math.Pow(item.Value.StageY_Pulse - fieldY, 2))
                .Select(item => item.Value);
            if (resultInItems.ToList().Count == 0)
            {
                return null;
            }
            return resultInItems.ToList().First();
        }


        static public Models.ModelData.Primitive.Coord<int> GetFieldCood_pulse(Models.ModelData.Schema.Field currentField)
        {
            // A null field maps to a default-constructed Coord, so every null field shares one
            // key.
            if (currentField == null)
            {
                return new Models.ModelData.Primitive.Coord<int>();
            }
            var StageX = Model.Models.FieldStageWrap.GetStageX_pulse(currentField);
            var StageY = Model.Models.FieldStageWrap.GetStageY_pulse(currentField);
            return GetFieldCood_pulse(StageX, StageY);
        }
        /// <summary>
        /// Rounds each axis to the nearest multiple of the grid spacing. For example, if
        /// MicronParPulse is 0.5, then Distance is 100 and the half-step is 50; x = 149 gives
        /// 199/100 = 1, so 100, and x = 150 gives 2, so 200. Integer division truncates toward
        /// zero, so negative inputs round differently: -149 maps to 0 and -151 maps to -100. If the
        /// spacing truncates to 0 pulses, the division throws DivideByZeroException.
        /// </summary>
        static public Models.ModelData.Primitive.Coord<int> GetFieldCood_pulse(int x_pulse, int y_pulse)
        {
            var Distance = (int)(StageModel.AfSameposDiameter_um / Model.Models.FieldStageWrap.MicronParPulse);
            var hDistance = Distance / 2;

            int HalfCutX = (x_pulse + hDistance) / Distance;
            int HalfCutY = (y_pulse + hDistance) / Distance;

            return new Models.ModelData.Primitive.Coord<int>()
            {
                X = HalfCutX * Distance,
                Y = HalfCutY * Distance,
            };
        }

        /// <summary>
        /// Current and old positions start at different values (-1 and -2), so they do not compare
        /// equal before either one is assigned.
        /// </summary>
        private int currentX_Pulse = -1;
        public int CurrentX_Pulse
        {
            set { this.currentX_Pulse = value; }
            get { return currentX_Pulse; }
        }
        private int currentY_Pulse = -1;
        public int CurrentY_Pulse
        {
            set { this.currentY_Pulse = value; }
            get { return currentY_Pulse; }
        }

        private int oldX_Pulse = -2;
        public int OldX_Pulse
        {
            set { this.oldX_Pulse = value; }
            get { return oldX_Pulse; }
        }
        private int oldY_Pulse = -2;
        public int OldY_Pulse
        {
            set { this.oldY_Pulse = value; }
            get { return oldY_Pulse; }
        }

        //ステージ動作に使われるフラグ
        private bool isStagePositionUncertain = true;
        public bool IsStagePositionUncertain
        {
            private set { this.isStagePositionUncertain = value; }
            get { return isStagePositionUncertain; }
        }
        public void InvalidateStagePosition()
        {
            IsStagePositionUncertain = true;
        }
        public void ValidateStagePosition()
        {
            IsStagePositionUncertain = false;
        }



        #endregion



        #region AF リトライパラメータ

        /// <summary>
        /// AF リトライパラメータ
        /// </summary>
        public Models.ModelData.Schema.AutoFocusRetryParameter AutoFocusRetry
        {
            // Starts null; every pulse property below dereferences it.
            get;
            set;
        } = null;

        #endregion


      

        #region モータ仕様

        public Models.ModelData.Schema.MotorsSpecification MotorsSpecification
        {
            get;
            set;
        } = null;

        #endregion 

        #region 対物レンズ

        public Models.ModelData.Schema.ObjectiveLens ObjectiveLens
        {
            get;
            set;
        } = null;

        //Tindex or AF時間差最大値以下
        public int BeforeAFDiff_Pulse
        {
            get
            {
                Models.ModelData.Schema.AutoFocusNeighborDifference perzdata = null;
                perzdata = AutoFocusRetry.GetNeighborDifference(this.ObjectiveLens.ProductInformation.Name);
                if (perzdata != null)
                {
                    return (int)(perzdata.Difference / Model.Models.ZPositionMotorWrap.MicronParPulse); ;
                }
                else
                {
                    return (int)((decimal)AutoFocusRetry.BeforeTimeAutoFocusDifference / Model.Models.ZPositionMotorWrap.MicronParPulse);
                }
            }
        }

        public int MaxNearAFDiff_Pulse
        {
            get
            {
                Models.ModelData.Schema.AutoFocusNeighborDifference perzdata = null;
                perzdata = AutoFocusRetry.GetNeighborDifference(this.ObjectiveLens.ProductInformation.Name);
                if (perzdata != null)
                {
                    return (int)(perzdata.Difference / Model.Models.ZPositionMotorWrap.MicronParPulse); ;
                }
                else
                {
                    return (int)((decimal)AutoFocusRetry.MaxAutoFocusNeighborDifference / Model.Models.ZPositionMotorWrap.MicronParPulse);
                }
            }
        }

        public int MinNearAFDiff_Pulse
        {
            get
            {
                Models.ModelData.Schema.AutoFocusNeighborDifference perzdata = null;
                perzdata = AutoFocusRetry.GetNeighborDifference(this.ObjectiveLens.ProductInformation.Name);
                if (perzdata != null)
                {
                    return (int)(perzdata.Difference / Model.Models.ZPositionMotorWrap.MicronParPulse); ;
                }
                else
                {
                    return (int)((decimal)AutoFocusRetry.MinAutoFocusNeighborDifference / Model.Models.ZPositionMotorWrap.MicronParPulse);
                }
            }
        }

        /// <summary>
        /// The straight-line stage distance is truncated to an integer. If it is greater than
        /// MinNearDistance_Pulse, the larger allowed Z difference is returned; a distance equal to
        /// the minimum still gets the smaller one.
        /// </summary>
        public int GetNearAFDiff_Pulse(Models.ModelData.Schema.Field currentField, Models.ModelData.Schema.AutoFocusData afData)
        {
            var FieldX = Model.Models.FieldStageWrap.GetStageX_pulse(currentField);
            var FieldY = Model.Models.FieldStageWrap.GetStageY_pulse(currentField);

            return ((int)Math.Sqrt((Math.Pow(afData.StageX_Pulse - FieldX, 2) + Math.Pow(afData.StageY_Pulse - FieldY, 2)))) > MinNearDistance_Pulse ? MaxNearAFDiff_Pulse : MinNearAFDiff_Pulse;
        }

        /// <summary>
        /// The neighbour distance is multiplied by 1000, then divided by the stage's MicronParPulse
        /// and truncated. For example, 1.5 becomes 1500, which at 2 µm per pulse gives 750 pulses.
        /// </summary>
        public int MaxNearDistance_Pulse
        {
            get
            {
                return (int)((AutoFocusRetry.MaxNeighborDistance * 1000) / Model.Models.FieldStageWrap.MicronParPulse);
            }
        }
        public int MinNearDistance_Pulse
        {
            get
            {
                return (int)((AutoFocusRetry.MinNeighborDistance * 1000) / Model.Models.FieldStageWrap.MicronParPulse);
            }
        }
        /// <summary>
        /// Uses the same ×1000 scaling, but the result is nullable and stays null when the scaled
        /// value is null.
        /// </summary>
        public int? SkipNearDistance_Pulse
        {
            get
            {
                int D_max = 1000;
                return (int?)(AutoFocusRetry.SkipNeighborDistance * (D_max) / Model.Models.FieldStageWrap.MicronParPulse);
            }

        }


        /// <summary>
        /// Unlike the neighbour distances, RetryDistance is divided by MicronParPulse without the
        /// ×1000 scaling.
        /// </summary>
        public int RetryDistance_Pulse
        {
            get
            {
                return (int)((decimal)AutoFocusRetry.RetryDistance / Model.Models.FieldStageWrap.MicronParPulse); ;
            }
        }


        #endregion
    }
}
