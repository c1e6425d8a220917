/*
 * Computes how far the objective lens may travel in Z during autofocus, and from which bottom
 * position, for a given lens, sample holder attachment and sample container. The container's exact
 * runtime type picks two entries from dictionaries built in the constructor: a test of whether the
 * lens working distance leaves room for long mode, and a formula for the long range. When that
 * test fails, a middle-or-short range is derived from working distance, cover glass and sample
 * thickness instead. The range is then trimmed by the lens's environment structure allowance and
 * by ZMotorTopLimitOnAF, measured from the bottom position. The clearance, middle-range and margin
 * settings are mutable properties read by the mode tests and range formulas, so changing one
 * changes those results.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models
{
    // Primitive.Position is the ModelData one, not Welbetor.LS.ICM.Model.Primitive
    using Primitive = Welbetor.LS.ICM.Models.ModelData.Primitive;
    /// <summary>
    /// コンテナとレンズのWDから撮影時のレンズ移動範囲を計算する機能を提供するクラス
    /// </summary>
    public class LensMovingRangeCalculator
    {

        #region デリゲート

        /// <summary>
        /// Returns the long-mode travel range for a container type, given the attachment's sample
        /// holding surface height in basalThick_mm.
        /// </summary>
        private delegate Primitive.Position GetLongRange_Delegate(
            ObjectiveLens lens, SampleContainer container, decimal basalThick_mm);

        /// <summary>
        /// Decides long mode by comparing working distance plus cover glass against the heights
        /// that must be cleared for that container type.
        /// </summary>
        private delegate bool IsLongMode_Delegate(
            ObjectiveLens lens, SampleContainer container, decimal wd_mm, decimal basalThick_mm);
        #endregion

        /// <summary>
        /// Keyed by the exact runtime type from GetType, so a container subclass not listed in the
        /// constructor makes the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, IsLongMode_Delegate> isLongModeDic;

        /// <summary>
        /// Must hold the same keys as isLongModeDic, because GetRangeAndBottom reads this one with
        /// the key that just passed the long-mode test.
        /// </summary>
        private Dictionary<Type, GetLongRange_Delegate> getLongRangeDic;

        #region 定数
        /// <summary>
        /// 接合部底面とレンズ先端とのクリアランス
        /// </summary>
        private Primitive.Position attachmentBottomZLensClearance = new Primitive.Position(1);

        /// <summary>
        /// XY軸ステージとレンズ先端との接触余裕距離
        /// </summary>
        private Primitive.Position stageXYLensClearance = new Primitive.Position(1);

        /// <summary>
        /// 中距離モードと判断するだけのWD余裕量
        /// </summary>
        private Primitive.Position lwdMiddleRangeRequiredDistance = new Primitive.Position(1.6M);


        /// <summary>
        /// WDにこの量を加えてもレンズと器具が物理的接触に至らない基準値
        /// </summary>
        private decimal wdPlusMarginLensThres_mm = 2.0M;

        /// <summary>
        /// WDに足す量
        /// </summary>
        private Primitive.Position wdPlusMargin = new Primitive.Position(0.05M);
        #endregion


        /// <summary>
        ///  min位置で衝突を避けるためにオブジェクトレンズ系とサンプル容器の組合せからmax位置を制限することにより衝突を避けるZモータの最高位置
        /// </summary>
        public Primitive.Position ZMotorTopLimitOnAF { get; set; } = new Primitive.Position(28);

        /// <summary>
        /// Dish60mm reuses the Dish methods, and CoverGlassChamber_R104 and SlideWelledChamber
        /// reuse the cover glass chamber methods, so only four formula pairs serve seven container
        /// types.
        /// </summary>
        public LensMovingRangeCalculator()
        {

            this.isLongModeDic = new Dictionary<Type, IsLongMode_Delegate>
                {                    
                    {typeof(Dish), IsLongMode_Dish},
                    {typeof(Dish60mm), IsLongMode_Dish}, {typeof(CoverGlassChamber), IsLongMode_CoverGlassChamber},                    
                    {typeof(CoverGlassChamber_R104),IsLongMode_CoverGlassChamber},                    
                    {typeof(PreparedSlide), IsLongMode_PreparedSlide},                    
                    {typeof(SlideWelledChamber), IsLongMode_CoverGlassChamber},
                    {typeof(Microplate), IsLongMode_MicroPlate},
                };
            this.getLongRangeDic = new Dictionary<Type, GetLongRange_Delegate>
                {                   
                    {typeof(Dish), GetLongRange_Dish},
                    {typeof(Dish60mm), GetLongRange_Dish},
                    {typeof(CoverGlassChamber), GetLongRange_CoverGlassChamber},
                    {typeof(CoverGlassChamber_R104), GetLongRange_CoverGlassChamber},                    
                    {typeof(PreparedSlide), GetLongRange_PreparedSlide},                    
                    {typeof(SlideWelledChamber), GetLongRange_CoverGlassChamber},
                    {typeof(Microplate), GetLongRange_MicroPlate},
                };

        }


        #region プロパティ


        /// <summary>
        /// これだけ離せばレンズ先端と接合部底面は物理的接触に至らないという基準値[mm]
        /// </summary>
        public Primitive.Position AttachmentBottomZLensClearance
        {
            get { return this.attachmentBottomZLensClearance; }
            set { this.attachmentBottomZLensClearance = value; }
        }
        /// <summary>
        /// テーブルXY方向とレンズの物理的接触を回避する距離[mm]
        /// </summary>
        public Primitive.Position StageXYLensClearance
        {
            get { return this.stageXYLensClearance; }
            set { this.stageXYLensClearance = value; }
        }

        /// <summary>
        /// 中距離モードと判断するだけのWD余裕量
        /// </summary>
        public Primitive.Position LWDMiddleRangeRequiredDistance
        {
            get { return this.lwdMiddleRangeRequiredDistance; }
            set { this.lwdMiddleRangeRequiredDistance = value; }
        }
        #endregion


        /// <summary>
        /// 理論上のプレートの（組付け後）底面位置の算出
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        private Primitive.Position GetTheoreticalBottomOfPlate(SampleContainer container)
        {
            // Uses the container's nominal BottomOffset_mm rather than the AF-corrected value that
            // IsLongMode_Dish and IsLongMode_MicroPlate compare against.
            return new Primitive.Position(container.BottomOffset_mm);
        }


        #region レンズ移動範囲と接合部底面位置のカスタマイズ実装メソッド

        /// <summary>
        /// レンズ移動範囲の算出 - シャーレ
        /// </summary>
        /// <param name="wd_mm"></param>
        private bool IsLongMode_Dish(ObjectiveLens lens, SampleContainer container, decimal wd_mm, decimal basalThick_mm)
        {
            // Example with the default clearance 1 and middle distance 1.6: WD 10, cover glass
            // 0.17, basal 1 and corrected bottom offset 1 give 10.17 >= 4.6, so long mode applies.
            return wd_mm + lens.TargetCoverGlassThickness >= basalThick_mm + this.AttachmentBottomZLensClearance.Milli
                + container.AFCorrectedBottomOffset_mm + this.LWDMiddleRangeRequiredDistance.Milli;
        }

        /// <summary>
        /// レンズ移動範囲の算出 - シャーレ
        /// </summary>
        /// <param name="lens"></param>
        private Primitive.Position GetLongRange_Dish(ObjectiveLens lens, SampleContainer container, decimal basalThick_mm)
        {
            var theoreticalBottom = this.GetTheoreticalBottomOfPlate(container);
            // Continuing the example, a bottom offset of 1 gives 10 - 1 - 1 - 1 + 0.17 = 7.17 mm
            // of travel.
            return new Primitive.Position(lens.WorkingDistance - theoreticalBottom.Milli - basalThick_mm - this.AttachmentBottomZLensClearance.Milli +
                                          lens.TargetCoverGlassThickness);
        }


        /// <summary>
        /// レンズ移動範囲の算出 - マイクロプレート
        /// </summary>
        /// <param name="wd_mm"></param>
        private bool IsLongMode_MicroPlate(ObjectiveLens lens, SampleContainer container, decimal wd_mm, decimal basalThick_mm)
        {
            // Same as the dish test with the sample thickness added to the height that must be
            // cleared.
            return wd_mm + lens.TargetCoverGlassThickness >= basalThick_mm + this.AttachmentBottomZLensClearance.Milli + container.AFCorrectedBottomOffset_mm + this.LWDMiddleRangeRequiredDistance.Milli + container.SampleThickness_mm;
        }

        /// <summary>
        /// レンズ移動範囲の算出 - マイクロプレート
        /// </summary>
        /// <param name="lens"></param>
        private Primitive.Position GetLongRange_MicroPlate(ObjectiveLens lens, SampleContainer container, decimal basalThick_mm)
        {
            var theoreticalBottom = this.GetTheoreticalBottomOfPlate(container);
            // The sample thickness is subtracted here too, so the range stays consistent with the
            // stricter long-mode test.
            return new Primitive.Position(lens.WorkingDistance - theoreticalBottom.Milli - basalThick_mm - this.AttachmentBottomZLensClearance.Milli - container.SampleThickness_mm +
                                          lens.TargetCoverGlassThickness);
        }

        /// <summary>
        /// レンズ移動範囲の算出 - プレパラート
        /// </summary>
        /// <param name="wd_mm"></param>
        private bool IsLongMode_PreparedSlide(ObjectiveLens lens, SampleContainer container, decimal wd_mm, decimal basalThick_mm)
        {
            // The cast cannot yield null here, because this method is only registered under the
            // exact PreparedSlide type.
            var preparedSlide = container as PreparedSlide;
            // The cover glass Z offset lowers the threshold here and raises the range in
            // GetLongRange_PreparedSlide; no container bottom offset enters either.
            return wd_mm + lens.TargetCoverGlassThickness >= basalThick_mm + this.AttachmentBottomZLensClearance.Milli +
                   this.LWDMiddleRangeRequiredDistance.Milli - preparedSlide.CoverGlassZOffset_mm;
        }

        /// <summary>
        /// レンズ移動範囲の算出 - プレパラート
        /// </summary>
        /// <param name="lens"></param>
        private Primitive.Position GetLongRange_PreparedSlide(ObjectiveLens lens, SampleContainer container, decimal basalThick_mm)
        {
            var preparedSlide = container as PreparedSlide;
            // Unlike the dish and plate formulas, no theoretical bottom is subtracted; the slide's
            // cover glass offset is added instead.
            return new Primitive.Position(lens.WorkingDistance - basalThick_mm - this.AttachmentBottomZLensClearance.Milli + lens.TargetCoverGlassThickness +
                                          preparedSlide.CoverGlassZOffset_mm);
        }

        /// <summary>
        /// レンズ移動範囲の算出 - カバーガラスチャンバー
        /// </summary>
        /// <param name="wd_mm"></param>
        private bool IsLongMode_CoverGlassChamber(ObjectiveLens lens, SampleContainer container, decimal wd_mm, decimal basalThick_mm)
        {
            // Chambers use sample thickness but no container bottom offset in the threshold.
            return wd_mm + lens.TargetCoverGlassThickness >= basalThick_mm + this.AttachmentBottomZLensClearance.Milli + this.LWDMiddleRangeRequiredDistance.Milli + container.SampleThickness_mm;
        }

        /// <summary>
        /// レンズ移動範囲の算出 - カバーガラスチャンバー
        /// </summary>
        /// <param name="lens"></param>
        private Primitive.Position GetLongRange_CoverGlassChamber(ObjectiveLens lens, SampleContainer container, decimal basalThick_mm)
        {
            // Working distance minus clearance, basal height and sample thickness, plus cover
            // glass, as in the chamber long-mode test.
            return new Primitive.Position(lens.WorkingDistance - this.AttachmentBottomZLensClearance.Milli - basalThick_mm - container.SampleThickness_mm + lens.TargetCoverGlassThickness);
        }

        /// <summary>
        /// レンズ移動範囲の算出 - 中距離モードまたは短距離モード
        /// </summary>
        /// <param name="lens"></param>
        /// <param name="container"></param>
        /// <param name="withMargin"></param>
        /// <returns></returns>
        private Primitive.Position GetRangeMiddleORShort(ObjectiveLens lens, SampleContainer container, bool? withMargin)
        {
            decimal range;
            var physicalWD = lens.WorkingDistance;
            // この条件とは、
            // 行き過ぎてレンズと筐体内他部品が衝突しないように制限をかける条件であり、
            // 中距離距離モードと言いながらモードを区別しているわけではない。    
            if (physicalWD >= this.LWDMiddleRangeRequiredDistance.Milli)
            {
                return this.LWDMiddleRangeRequiredDistance;
            }
            else if (physicalWD + lens.TargetCoverGlassThickness < container.SampleThickness_mm)
            {
                // When working distance plus cover glass cannot reach through the sample
                // thickness, there is no travel at all.
                return Primitive.Position.Zero;
            }
            else
            {
                // カバーガラスを付けることで、WDをサンプルの厚さ分作業距離が伸びるので、その分距離を縮める必要性がある。
                // ただし、WD＋カバーガラスがサンプルの厚さより小さい場合、変化なし
                range = container.SampleThickness_mm <= lens.TargetCoverGlassThickness ?
                    physicalWD :
                    physicalWD + lens.TargetCoverGlassThickness - container.SampleThickness_mm;
            }

            // An explicit withMargin wins; with null the margin is added only when the working
            // distance is below wdPlusMarginLensThres_mm. With the defaults (1.6 < 2.0), every
            // null call that reaches this point adds it.
            var addMargin = false;
            if (withMargin.HasValue)
            {
                addMargin = withMargin.Value;
            }
            else
            {
                addMargin = physicalWD < this.wdPlusMarginLensThres_mm;
            }
            // Continuing the example with null and the default margin 0.05, the result is 0.12.
            return new Primitive.Position( range + (addMargin ? this.WDPlusMargin.Milli : 0M));
        }

        /// <summary>
        /// ZMArgidの許容誤差を超えないように向上する量
        /// </summary>
        public Primitive.Position WDPlusMargin
        {
            get { return this.wdPlusMargin; }
            set { this.wdPlusMargin = value; }
        }

        /// <summary>
        /// レンズ移動範囲の算出 - 各モード共通
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">器具</param>
        /// <param name="container">試料容器</param>
        /// <param name="withMargin">marginを加算するかどうか</param>
        /// <returns>レンズの移動距離[mm]　余裕はなし</returns>
        public Primitive.Position GetRange(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container, bool? withMargin)
        {
            Primitive.Position bottom;
            // Only the range is returned; the bottom position computed alongside it is discarded.
            return this.GetRangeAndBottom(lens, attachment, container, out bottom, withMargin);
        }



        private Primitive.Position GetRangeAndBottom(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container, out Primitive.Position bottom, bool? withMargin, bool useAfObservOrigin = true)
        {
            // A missing attachment or container yields zero for both range and bottom; the lens
            // itself is not checked.
            if (attachment == null || container == null)
            {
                bottom = Primitive.Position.Zero;
                return Primitive.Position.Zero;
            }

            var physicalWd = lens.WorkingDistance;
            var basalThick = attachment.SampleHoldingSurfaceFromBottom_mm;

            var key = container.GetType();
            // The attachment's holding surface height from its bottom is the basal thickness used
            // by every mode test and long formula.
            var isLong = this.isLongModeDic[key].Invoke(lens, container, physicalWd, basalThick);

            Primitive.Position range;
            if (isLong)
            {
                range = this.getLongRangeDic[key].Invoke(lens, container, basalThick);
            }
            else
            {
                // withMargin only affects this branch; the long formulas never add the margin.
                range = this.GetRangeMiddleORShort(lens, container, withMargin);
            }

            // 衝突回避距離に制限
            var zRange = this.GetZRangeWithLimit(range, lens);
            // useAfObservOrigin is passed through so the bottom can come from the container's
            // measured AF origin.
            var bottomMOrg = this.GetBottomMOrg(lens, attachment, container, useAfObservOrigin);

            var zRangeNew = bottomMOrg + zRange;
            // Caps the top of travel at ZMotorTopLimitOnAF: with bottom 25 and range 5, the top
            // would be 30 > 28, so the range becomes 3.
            if (zRangeNew.Milli > this.ZMotorTopLimitOnAF.Milli)
            {
                zRange = this.ZMotorTopLimitOnAF - bottomMOrg;
            }

            bottom = bottomMOrg;
            return zRange;
        }

        /// <summary>
        /// Classifies the lens without computing a range; attachment and container must be non-null
        /// because they are dereferenced directly.
        /// </summary>
        public ELensMoveingMode GetLensMoveingMode(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container)
        {
            var physicalWd = lens.WorkingDistance;
            var basalThick = attachment.SampleHoldingSurfaceFromBottom_mm;

            var key = container.GetType();
            var isLong = this.isLongModeDic[key].Invoke(lens, container, physicalWd, basalThick);

            // Middle or short depends only on the working distance, not on the long-mode test.
            var middleOrShort = physicalWd >= this.LWDMiddleRangeRequiredDistance.Milli ? ELensMoveingMode.Middle : ELensMoveingMode.Short;

            // The out-of-working-distance case is checked first and overrides long mode, matching
            // the zero-range case in GetRangeMiddleORShort.
            if (physicalWd + lens.TargetCoverGlassThickness < container.SampleThickness_mm)
            {
                return ELensMoveingMode.OutOfWD;
            }
            return isLong ? ELensMoveingMode.Long : middleOrShort;

        }

        /// <summary>
        /// 衝突回避距離に制限
        /// </summary>
        /// <param name="baseRange"></param>
        /// <param name="lens"></param>
        /// <returns></returns>
        private Primitive.Position GetZRangeWithLimit(Primitive.Position baseRange, ObjectiveLens lens)
        {
            // Shrinks the range by the lens's environment allowance without going below the middle
            // distance, unless the range was already below it.
            Primitive.Position result = baseRange;
            var overRange = lens.GetRangeLensAndEnvironmentPreserveStructure();
            if (overRange.HasValue && overRange.Value > 0)
            {
                // Examples with middle distance 1.6 and an allowance of 2: range 5 becomes 3;
                // range 3 would become 1, so it is clamped to 1.6 by the next branch; range 1.2 is
                // left unchanged.
                if (baseRange.Milli - overRange > LWDMiddleRangeRequiredDistance.Milli)
                {
                    result = new Primitive.Position(baseRange.Milli - overRange.Value);
                }
                else if (baseRange.Milli > LWDMiddleRangeRequiredDistance.Milli)
                {
                    result = LWDMiddleRangeRequiredDistance;
                }
            }
            return result;
        }

        /// <summary>
        /// レンズ移動範囲（最上点を求める計算に使用）の算出 - 各モード共通
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">器具</param>
        /// <param name="container">試料容器</param>
        /// <param name="zRange">Z移動量[mm]がここに返ります（余裕なし）</param>
        /// <param name="afMinimumOffset">最小移動量</param>
        /// <returns>レンズの移動可能範囲[mm]　カバーガラス&マージン加算あり</returns>
        public Primitive.Position GetAFTopLimMOrg(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container, out Primitive.Position zRange, out Primitive.Position afMinimumOffset, bool useAfObservOrigin = true)
        {
            // The AF parameters are looked up per container and lens; a missing MINIMUMOFFSET
            // falls back to the shared default before the observation offset is added.
            var param = AFConditionProvider.GetAutoFocusParameterOfLens(container, lens);
            var minOffset = param.OBSOFFSET + (param.MINIMUMOFFSET ?? AutoFocusPeakParameter.MinimumOffsetDefault);
            // The offset is converted to a position by multiplying by the configured Z motor
            // resolution and dividing by 1000.
            afMinimumOffset = new Primitive.Position(minOffset * AppModel.CurrentInstance.EquipmentProvider.Config.MotorsSpecification.ZMotorResolution / 1000);

            // AF always asks for the margin (withMargin true), so short and middle ranges below
            // the working distance threshold include WDPlusMargin.
            return this.GetTopMOrg(lens, attachment, container, out zRange, true, useAfObservOrigin);
        }




        /// <summary>
        /// レンズ移動範囲（最上点を求める計算に使用）の算出 - 各モード共通
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">器具</param>
        /// <param name="container">試料容器</param>
        /// <param name="zRange">Z移動量[mm]がここに返ります（余裕なし）</param>
        /// <param name="withMargin">レンジにマージン付加するかどうか</param>
        /// <returns>レンズの移動可能範囲[mm]　カバーガラス&マージン加算あり</returns>
        public Primitive.Position GetTopMOrg(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container, out Primitive.Position zRange, bool? withMargin, bool useAfObservOrigin = true)
        {

            // Without an attachment or container, the top falls back to the lens observation
            // origin with a zero range.
            if (attachment == null || container == null)
            {
                zRange = new Primitive.Position(0.0M);
                return new Primitive.Position(lens.ObserveOrignAbs_mm);
            }

            Primitive.Position bottom;
            var rangeFull = this.GetRangeAndBottom(lens, attachment, container, out bottom, withMargin, useAfObservOrigin);

            // The top is bottom plus range, clamped to ZMotorTopLimitOnAF; zRange still reports
            // the range from GetRangeAndBottom.
            var resultTop = bottom + rangeFull;
            if (resultTop.Milli > this.ZMotorTopLimitOnAF.Milli)
            {
                resultTop = new Primitive.Position(this.ZMotorTopLimitOnAF.Milli);
            }

            zRange = rangeFull;
            return resultTop;
        }

        /// <summary>
        /// レンズ移動範囲（最下点を求める計算に使用）の算出 -各モード共通
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">器具</param>
        /// <param name="container">試料容器</param>
        /// <returns>レンズの移動可能範囲（最下点）[mm]　カバーガラス&マージン加算なし</returns>
        public Primitive.Position GetBottomMOrg(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container, bool useAfObservOrigin = true)
        {

            // With both objects present, the bottom is the container's AF observation origin when
            // its bottom offset was measured and useAfObservOrigin is true (the & is evaluated
            // before the conditional), otherwise the lens observation origin plus GetDifference.
            if (attachment == null || container == null)
            {
                // Same fallback as GetTopMOrg, so the top and bottom coincide when attachment or
                // container is missing.
                return new Primitive.Position(lens.ObserveOrignAbs_mm);
            }

            // AFSettingPageViewModelのprocess 7イベントと整合させるため、
            // シャーレやスライドチャンバは使用前にオペレータがビューワー等で観察してセットすること
            // を前提し、常にPreparedSampleとして実装として良い。（RUは非対象）

            // またbottomMOrgの算出は、PreparedSirdeを参考にPowerManagerにて再度調整されているのでここでは取得してくるだけとする
            return new Primitive.Position(container.IsBottomOffsetMeasured & useAfObservOrigin ? container.AFObservOrigin_mm : lens.ObserveOrignAbs_mm + this.GetDifference(attachment, container).Milli);
        }


        /// <summary>
        /// The difference is the container's offset from the observation origin plus the
        /// attachment's holding surface height difference from the jig for that container.
        /// </summary>
        private Primitive.Position GetDifference(AttachmentProvider attachment, SampleContainer container)
        {
            // AFSettingPageViewModelのprocess 7イベントと整合させるため、
            // シャーレやスライドチャンバは使用前にオペレータがビューワー等で観察してセットすること
            // を前提し、常にPreparedSampleとして実装として良い。（RUは非対象）

            // 底面調整用の専用キャリブレートガラスで行った場合。

            // 取り付きの誤差を解消するため、Jigの持ちしろとObjobsOrg間の高さを補正したものを参照する。
            var heightDifference = attachment.GetSampleHoldingSurfaceDifferenceFromJig_mm(container);

            // 1. 調整治具側にキャリブレートガラスが持つはずのOffset量 - キャリブレートガラスの厚み＝調整治具の底面
            // 2. 持ち代底面 ～ 調整治具の底面
            // 上記1.2.を足したものが、Object Origine位置からどのくらい離れているか（もっと言うと現在の固定治具・AutoFocus対象容器との高さの差）
            return new Primitive.Position(container.OffsetFromObservOrigin_mm + heightDifference);
        }

        #endregion

        #region「短中長距離モード」判定やレンズ・治具組み付け部・容器の高さ判定への適用がこれから必要な場合があるかもしれない低レイヤーメソッド

        /// <summary>
        /// 指定のレンズが治具に当たる高さ[mm] (WD [mm]での移動で当たります)
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">器具</param>
        /// <returns>j当たる高さ[mm]をZモータ原点位置起点で表した値</returns>
        public Primitive.Position GetAttachmentBasalBottomLensTopHitPosMOrg(ObjectiveLens lens, AttachmentProvider attachment)
        {
            // The hit height is the attachment's basal bottom plus working distance plus cover
            // glass thickness, all in Z motor coordinates.
            return new Primitive.Position(this.GetAttachmentBasalBottomMOrg(lens, attachment).Milli + lens.WorkingDistance + lens.TargetCoverGlassThickness);
        }

        /// <summary>
        /// 治具の持ちしろの上面のZモータ座標値を求める
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">治具</param>
        public Primitive.Position GetAttachmentBasalTopMOrg(ObjectiveLens lens, AttachmentProvider attachment, SampleContainer container)
        {
            // 高さ自動調整機能で調整した底面（実装上は容器の底面）と治具の持ちしろ上面高さを一致させるため、Dish.GeneralDishesBottomOffset_mmを持ち代上部from観察オリジンに追加する。
            return new Primitive.Position(lens.ObserveOrignAbs_mm -
                Dish.GeneralDishesBottomOffset_mm + attachment.GetSampleHoldingSurfaceDifferenceFromJig_mm(container));
        }

        /// <summary>
        /// 指定された治具の底面のZモータ座標値を求める
        /// </summary>
        /// <param name="lens">対物レンズ</param>
        /// <param name="attachment">治具</param>
        public Primitive.Position GetAttachmentBasalBottomMOrg(ObjectiveLens lens, AttachmentProvider attachment)
        {
            // The lens observation origin is shifted by the attachment's bottom from the jig
            // observation origin and by the general dish bottom offset shared with
            // GetAttachmentBasalTopMOrg.
            return new Primitive.Position(lens.ObserveOrignAbs_mm + attachment.BottomFromJigObsOrg_mm + Dish.GeneralDishesBottomOffset_mm);
        }

        #endregion

    }
}
