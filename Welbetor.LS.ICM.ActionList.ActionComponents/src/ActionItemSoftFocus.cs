/*
 * Finds a Z bottom offset for the current stage position by imaging a Z stack and deriving a
 * centre Z from each slice's image-data standard deviation. The result is stored in the stage
 * model, in the footprint cursor's field and in the Z motor wrap. Exec first tries a per-position
 * cache kept in the stage model. Without a cache hit it narrows the soft-focus range to the
 * lens-top and Z-bottom limits, shifts the bottom offset so that range is centred in the
 * measurement range, runs the sequence from MakeSequenceSFFunc, waits for acquisition and fits the
 * slice statistics with the simple or the advanced analysis. An accepted peak centres the
 * measurement range on itself; a NaN peak, or one that would push the range past the lens top,
 * restores the previous offset. Each run ends by logging the outcome and handing it to the
 * measurement view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.Model.Exceptions;
using Welbetor.LS.ICM.Model.Models.R104;
using System.Windows;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.ViewModels;
using static Welbetor.LS.ICM.Model.Models.ImageDeliverer;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemSoftFocus : ActionItem
    {
        /// <summary>ステージモデルを保持するインスタンス変数です。
        ///
        /// 2012.9.20 ステージモデルに移動
        ///
        /// 2014.2.17 命名規則変更PKG
        /// </summary>
        private StageModel stageModel;

        /// <summary>
        /// Read only by SetZBottomCenterOfArea, which updates the fields of the area this delegate
        /// returns.
        /// </summary>
        public Func<WAFSi> GetCurrentWAFSi;

        /// <summary>
        /// 取得対象：TRUE 全画像 FALSE：1画像を対象
        /// </summary>
        public bool IsEveryField
        { get; set; }

        /// <summary>
        /// ソフトフォーカス実施条件： TRUE 毎タイムポイント FALSE：1回目のタイムポイントのみ
        /// </summary>
        public bool IsSoftFocusRunEveryTimepoint
        { get; set; }

        /// <summary>
        /// ソフトフォーカスパラーメーターを取得します
        /// </summary>
        public SFParameter SFParameter
        { get; set; }

        /// <summary>
        /// ソフトフォーカスシーケンス作成メソッド
        /// </summary>
        public Func<ZSetting, ActionComposite> MakeSequenceSFFunc
        { get; set; }

        /// <summary>
        /// 画像取得Modelを取得します
        /// ソフトフォーカスで使用します
        /// </summary>
        public ImageAcquisition ImageAcquistion
        { get; set; }

        /// <summary>
        /// 測定ビューモデルを取得します
        /// ソフトフォーカスで使用します
        /// </summary>
        public MeasurementContextViewModel MeasurementContextViewModel
        { get; set; }

        /// <summary>ソフトフォーカス用画像のプレビューデータを保持するインスタンス変数です。
        ///
        /// 2014.2.17 命名規則変更PKG
        /// </summary>
        public MeasurementPrevirewData MeasurementPreviewData
        { get; set; }

        /// <summary>
        /// 測定設定情報を取得します
        /// </summary>
        public ImagingProtocol MeasurementSetting
        { get; set; }

        /// <summary>
        /// システム設定情報を取得します
        /// 素子サイズ取得のために使用します
        /// </summary>
        public SystemSetting SystemSetting
        { get; set; }

        /// <summary>
        /// 外部機器情報を取得します
        /// MSの奥限リミット取得に使用
        /// </summary>
        public EquipmentProvider EquipmentProvider
        { get; set; }

        /// <summary>
        /// ソフトフォーカス解析方法を指定します
        /// 1：Simple
        /// 2：Advance
        /// </summary>
        public int SoftFocusMethod
        { get; set; }

        /// <summary>
        /// Rebuilt by UpdateSoftFocusZRange on every uncached run. It is then read by the sequence
        /// builder, by GetImageAFStartZPosition and by the cursor's slice count, so it must be
        /// updated before any of them.
        /// </summary>
        private ZSetting SoftFocusZRange
        { get; set; }

        /// <summary>
        /// The measurement Z range; its Range centres the result on the peak and bounds the
        /// lens-top check, and its Slices restores the cursor count after soft focus.
        /// </summary>
        public ZSetting MeasureFocusZRange
        { get; set; }

        /// <summary>
        /// ステージモデルを取得します
        /// </summary>
        public StageModel StageModel
        {
            get { return stageModel; }
            set { stageModel = value; }
        }

        public FootPrintCursor FootPrintCursor
        { get; set; }

        /// <summary>
        /// 0～3までのindexをパラメータにして呼び出される（ことがありえる）アクション実行メソッドです。
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // The index is ignored, so every index runs the same soft-focus sequence.
            return Exec();
        }

        /// <summary>
        /// アクションを実行します
        ///
        /// 2012.9.20 AF関係メソッドを移動
        /// </summary>
        /// <returns>アクション実行結果</returns>
        public override ExecResult Exec()
        {
            // The current field's stage pulse position is the key for the per-position offset
            // cache in StageModel.CoordSoftFocusOffsetDic.
            Coord<int> stageKey = new Coord<int>
            {
                X = FieldStageWrap.GetStageX_pulse(this.StageModel.CurrentField),
                Y = FieldStageWrap.GetStageY_pulse(this.StageModel.CurrentField)
            };

            //STEP1 キャッシュが有効ならば、キャッシュを利用します
            if (CheckAndUpdateZBottomCache(stageKey))
            {
                // On a cache hit no images are taken; the cached offset has already been applied
                // by CheckAndUpdateZBottomCache.
                return base.Exec();
            }

            //STEP2 Simple/Advance解析のZ範囲を決定します
            UpdateSoftFocusZRange();
            // The sequence is built only after the range has been narrowed, so it images the
            // clamped range rather than the raw SF parameter.
            ActionComposite softFocusSequence =
                    MakeSequenceSFFunc.Invoke(this.SoftFocusZRange);

            //Z底位置を取得する
            ZPosition imageAFStartPosition,
                      previousBottomOffset; //画像AFで使用
            // previousBottomOffset receives the cached offset for this position when one exists,
            // or else the recording position; every failure path falls back to it.
            imageAFStartPosition = GetImageAFStartZPosition(
                                        stageKey, out previousBottomOffset);

            //測定蛍光板オフセットを、ソフトフォーカス実行位置に更新します
            this.StageModel.CurrentField.BottomOffset = imageAFStartPosition;
            // The field and the motor wrap are both moved to the soft-focus start before the
            // sequence runs. After the analysis they are set again, either to the result or to the
            // previous offset.
            ZPositionMotorWrap.CurrentFieldsZBottomOffset_um =
                            imageAFStartPosition.Value_um;

            // While soft focus runs, the cursor counts soft-focus slices; near the end of Exec it
            // is switched back to the measurement slice count.
            this.FootPrintCursor.Z_Count =
                                    this.SoftFocusZRange.Slices;
            this.FootPrintCursor.IsSoftFocus = true;

            // The sequence runs first, then the wait for the acquisition task, and only then are
            // the preview stacks read below.
            softFocusSequence.Exec();

            this.ImageAcquistion.WaitTaskCompletionForSoftFocus(EWaitTaskMode.PRIORITY_WITH_EXCEPTION_HANDLING);

            // The channel comes from the measurement setting's focus setting, not from this
            // action's SFParameter property.
            int softFocusChannel = this.MeasurementSetting.FocusSetting.SFParameter.TargetCh;

            //できればMaxMinを取得したくないが、Maxの場所が強度低いと、
            //取得したMax座標、での解析しかしていないので、解析不能になる

            //また、面内に暗所がある場合も、解析エラーになる。そこで、
            //暫定処置として、ハングダウンしないようにだけ。する。

            //速度及び、解析結果に問題が出ている場合は、別途対策を検討する

            //OffsetMatrix
            List<Tuple<MaxMinAveStdv<ushort>, decimal>> offset = (
                                from img in this.MeasurementPreviewData.ChannelImageStacks[softFocusChannel].Values.ToList()
                                select new Tuple<MaxMinAveStdv<ushort>, decimal>(
                                    MaxMinAveStdv.GetMaxMinAveStdv(img.data),
                                    img.Description.PositionZ)).ToList();

            // Both analysis objects are fields reused on every run, so they are emptied before
            // this run's points are added; WriteLog_SFResult reads them afterwards.
            this.softFocusAnalysisAdvance.Clear();
            this.softFocusAnalysisSimple.Clear();

            //計算結果
            //2015.03.09 初期化忘れバグ修正
            string debugLUSolve = "";
            double fitCoefficient;
            // Only the Advance fit fills a_Matrix and debugLUSolve; with Simple they reach the log
            // and GetSFData as null and empty.
            double[] a_Matrix = null;

            Point center;
            // A value of 1 selects Simple; any other value, not only 2, takes the Advance branch.
            if (SoftFocusMethod == 1) //Simple
            {
                //データオフセットリスト
                foreach (Tuple<MaxMinAveStdv<ushort>, decimal> tupleData in offset)
                {
                    this.softFocusAnalysisSimple.Add(
                                new Point((double)tupleData.Item2,
                                        (double)tupleData.Item1.StDv));
                }
                // Each point pairs a slice's Z position (X) with its image-data standard deviation
                // (Y); the returned point's X is used as the focus Z.
                center = this.softFocusAnalysisSimple.GetCenterSimpleMaxValue();
            }
            else //Advance
            {

                //データオフセットリスト
                foreach (Tuple<MaxMinAveStdv<ushort>, decimal> tupleData in offset)
                {
                    this.softFocusAnalysisAdvance.Add(
                                new Point((double)tupleData.Item2,
                                          (double)tupleData.Item1.StDv));
                }
                // Uses the same (Z, standard deviation) points as Simple, but also returns fit
                // data that is passed on for logging.
                center = this.softFocusAnalysisAdvance.GetCenter(
                                            out a_Matrix, out debugLUSolve, out fitCoefficient);
                
            }

            // The flag starts as true, so only the accepted branch below clears it; diffB stays 0
            // and is logged as 0 when the centre is NaN.
            bool isSoftFocusError = true;
            decimal diffB = 0m;
                        
            if (!double.IsNaN(center.X) && !double.IsNaN(center.Y))
            {
                //値が算出できた
                decimal SoftFocusZGrebeOffsetMAP = (decimal)center.X - 
                    this.MeasureFocusZRange.Range * (1 / 2m);
                // The new bottom puts the measurement range's midpoint on the peak: for a centre
                // of 250 and a range of 100 it is 200, and with a previous bottom of 180, diffB is
                // 20.
                diffB = SoftFocusZGrebeOffsetMAP - previousBottomOffset.Value_um;
                Position lensTopMOrg = 
                    MeasurementContextViewModel.GetLensTopLimitMOrg.Invoke();
                decimal lensTopLimit = lensTopMOrg.Micron;
                // The previous offset is converted to a motor-origin position so it can be
                // compared with the lens-top limit, which is also motor-origin based. For example,
                // 1000 + 100 + 50 = 1150 exceeds a limit of 1120, which counts as an error.
                Position zBottomPos = ZPositionMotorWrap.GetMotorOrgValue(previousBottomOffset);

                //測定機能実施時のZ高と、レンズトップのオフセット
                //奥限リミットと以下の値であれば、ソフトフォーカス結果ハンドリング可能なZ値です
                //オーバーしてたら、ソフトフォーカスエラーとして、ゼロタンVを使用します
                if (zBottomPos.Micron + this.MeasureFocusZRange.Range + diffB > 
                                                                lensTopLimit)
                {
                    //奥限以上の値が出た（２軸対物では考えにくい値）
                    Provider.Current.WriteLog(
                        new TraceLog()
                        {
                            ClassName = this.GetType().ToString(),
                            Information = "StageX=" + StageModel.CurrentX_Pulse.ToString()
                                        + ",StageY=" + StageModel.CurrentY_Pulse.ToString()
                                        + ",SoftFocusError_OverLensTopLimit"
                        });
                    isSoftFocusError = true;
                }
                else
                {
                    // Only this branch accepts the result; every other path ends in the fallback
                    // below.
                    isSoftFocusError = false;

                    //決定したオフセット値を格納
                    imageAFStartPosition = previousBottomOffset;
                    imageAFStartPosition.Value_um = SoftFocusZGrebeOffsetMAP;
                    // The stage model's field and the cursor's field both receive the accepted
                    // offset, matching what the cache path does.
                    this.StageModel.CurrentField.BottomOffset =
                        this.FootPrintCursor.CurrentField.BottomOffset =
                        imageAFStartPosition;

                    ZPositionMotorWrap.CurrentFieldsZBottomOffset_um =
                            StageModel.CurrentField.BottomOffset.Value_um;

                    // Results are cached only while recording, which is also the only mode in
                    // which CheckZBottomCache reads the cache.
                    if(MeasurementContextViewModel.RecordingMode.Status
                                        == ERecordingMode.Rec)
                    {
                        // The indexer adds a new key or replaces an earlier offset stored for the
                        // same stage position.
                        StageModel.CoordSoftFocusOffsetDic[stageKey]
                            = imageAFStartPosition;
                    }
                    
                    // When a single field stands for the whole area, its result is copied to every
                    // field of the area.
                    if (!IsEveryField)
                    {
                        SetZBottomCenterOfArea();
                    }
                }
            }
            else
            {
                //値が計算不可（NaN）
                isSoftFocusError = true;
                Provider.Current.WriteLog(
                    new TraceLog()
                    {
                        ClassName = this.GetType().ToString(),
                        Information = "StageX=" + StageModel.CurrentX_Pulse.ToString()
                                    + ",StageY=" + StageModel.CurrentY_Pulse.ToString()
                                    + ",SoftFocusError_Impossible_Calculation"
                    });
            }

            // Any error restores the offset that was in force before this run, in both the field
            // and the motor wrap.
            if (isSoftFocusError)
            {
                imageAFStartPosition = previousBottomOffset;
                this.StageModel.CurrentField.BottomOffset =
                        imageAFStartPosition;

                ZPositionMotorWrap.CurrentFieldsZBottomOffset_um =
                    this.StageModel.CurrentField.BottomOffset.Value_um;
            }

            // Runs on both success and failure, logging the points, the centre, diffB and the
            // final offset.
            WriteLog_SFResult(
                debugLUSolve, a_Matrix, center, diffB, imageAFStartPosition);

            // The cursor returns to the first slice with the measurement slice count for the
            // imaging that follows.
            this.FootPrintCursor.Z = 1;
            this.FootPrintCursor.Z_Count = this.MeasureFocusZRange.Slices;

            return base.Exec();
        }

        /// <summary>
        /// ソフトフォーカスを実行するか
        /// </summary>
        /// <param name="isSoftFocusRunEveryTimepoint"></param>
        /// <param name="recordingMode"></param>
        /// <param name="stageModel"></param>
        /// <param name="stageKey"></param>
        public static bool IsExecImageAF(
            bool isSoftFocusRunEveryTimepoint,
            ERecordingMode recordingMode,
            StageModel stageModel,
            Coord<int> stageKey)
        {
            // Returns true exactly when the cache check fails, so callers can tell whether soft
            // focus will actually image at this position.
            return !CheckZBottomCache(
                isSoftFocusRunEveryTimepoint,
                recordingMode,
                stageModel,
                stageKey);
        }

        /// <summary>
        /// ソフトフォーカスキャッシュが有効か
        /// ソフトフォーカスキャッシュを実行するか
        /// </summary>
        /// <param name="isSoftFocusRunEveryTimepoint"></param>
        /// <param name="recordingMode"></param>
        /// <param name="stageModel"></param>
        /// <param name="stageKey"></param>
        private static bool CheckZBottomCache(
            bool isSoftFocusRunEveryTimepoint,
            ERecordingMode recordingMode,
            StageModel stageModel,
            Coord<int> stageKey)
        {
            // The cache is used only if soft focus is limited to the first timepoint, the mode is
            // recording and this stage position already holds an offset.
            return (!isSoftFocusRunEveryTimepoint
                                            && recordingMode == ERecordingMode.Rec
                                            && stageModel.CoordSoftFocusOffsetDic.ContainsKey(stageKey));
        }

        /// <summary>
        /// ソフトフォーカスキャッシュが有効であるならば、Z底を更新する
        /// </summary>
        /// <param name="stageKey"></param>
        /// <returns></returns>
        private bool CheckAndUpdateZBottomCache(Coord<int> stageKey)
        {
            // Uses the live recording status, so the same position is cached in one mode and
            // ignored in another.
            if (CheckZBottomCache(
                IsSoftFocusRunEveryTimepoint,
                MeasurementContextViewModel.RecordingMode.Status,
                StageModel,
                stageKey))
            {
                // The cached offset is applied to the stage model's field, the cursor's field and
                // the motor wrap, the same targets as a fresh result.
                ZPosition cachedZBottom = StageModel.CoordSoftFocusOffsetDic[stageKey];
                this.StageModel.CurrentField.BottomOffset =
                this.FootPrintCursor.CurrentField.BottomOffset = cachedZBottom;

                ZPositionMotorWrap.CurrentFieldsZBottomOffset_um =
                        StageModel.CurrentField.BottomOffset.Value_um;

                if (!IsEveryField)
                {
                    SetZBottomCenterOfArea();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives every field of the current area the current field's bottom offset.
        /// </summary>
        private void SetZBottomCenterOfArea()
        {
            ZPosition newBottomOffset = StageModel.CurrentField.BottomOffset;
            this.FootPrintCursor.CurrentArea.Fields.ForEach(
                (f) => f.BottomOffset = newBottomOffset);
            // Both the cursor's area and the area from GetCurrentWAFSi are updated; if they are
            // the same object, this second pass repeats the first.
            this.GetCurrentWAFSi.Invoke().Area.Fields.ForEach(
                (f) => f.BottomOffset = newBottomOffset);
        }

        /// <summary>
        /// 現在のオフセットを使用して、記録実行時にオフセットするZ値を取得する
        /// </summary>
        /// <returns></returns>
        private ZPosition GetRecordingZPosition()
        {
            ZPosition recordingZPosition
                            = this.stageModel.CurrentField.BottomOffset;
            // The area's own absolute bottom takes precedence, and the measurement setting's
            // bottom is used only when the area has none.
            recordingZPosition.Value_um
                        = this.FootPrintCursor.CurrentArea.BottomAbs_um.HasValue
                            ? this.FootPrintCursor.CurrentArea.BottomAbs_um.Value
                            : this.MeasurementSetting.ZSetting.BottomAbs_um;
            return recordingZPosition;
        }


        /// <summary>
        /// ソフトフォーカスの解析範囲を、レンズ上限とZ下限に収まるように更新します。
        /// 範囲は0以上の値に制限します。
        /// </summary>
        private void UpdateSoftFocusZRange()
        {
            // セットアップ時のz軸中心
            decimal z_rec_End
                = this.MeasurementSetting.ZSetting.CenterRel_um
                    + GetRecordingZPosition().Value_um;

            // z0からレンズ上限数値まで
            decimal z0To_lensTopLimit
                = this.MeasurementContextViewModel.GetLensTopLimitMOrg.Invoke().Micron
                    - this.MeasurementContextViewModel.GetZ0PosMOrg.Invoke().Micron;

            // z0もz減らせる数値
            decimal z0RangeDelease
                            = -EquipmentProvider.GetZBottomLimit().Micron;

            //解析域
            decimal zMax
                = z_rec_End + this.SFParameter.SFRange / 2 < z0To_lensTopLimit
                ? this.SFParameter.SFRange
                : (z0To_lensTopLimit - z_rec_End) * 2;

            // The clamp above keeps the top of the window below the lens top, and this one keeps
            // its bottom above the lower bound. For example, z_rec_End 100, SFRange 60 and a top
            // of 120 give 40; with a lower bound of 90 this line then gives 20.
            zMax
            = z_rec_End - (zMax / 2) > z0RangeDelease
                ? zMax
                : (z_rec_End - z0RangeDelease) * 2;

            //新しい、SF解析範囲
            this.SoftFocusZRange = new ZSetting();
            // If z_rec_End lies beyond a limit, the doubled difference is negative; for example,
            // 130 against a top of 120 gives -20, which is forced to 0 here.
            this.SoftFocusZRange.Range = zMax >= 0 ? zMax : 0;
            // The slice count is taken from the SF parameter unchanged, even when the range has
            // been narrowed.
            this.SoftFocusZRange.Slices = this.SFParameter.SFSlices;
        }

        /// <summary>
        /// 画像AF開始位置を取得する
        /// 戻り値の画像AF解析が終了後に、Z底位置を元に戻しておいてください
        /// </summary>
        /// <param name="stageKey"></param>
        /// <param name="previousBottomOffset">
        /// 画像AF用の相対Z位置を戻すためのものです</param>
        /// <returns>画像AF開始位置</returns>
        private ZPosition GetImageAFStartZPosition(
                Coord<int> stageKey,
                out ZPosition previousBottomOffset)
        {
            ZPosition recordingZPosition
                            = this.GetRecordingZPosition();

            // A cached offset for this position takes precedence as the value to fall back on.
            if (this.StageModel.CoordSoftFocusOffsetDic.ContainsKey(stageKey))
            {
                previousBottomOffset = this.StageModel.CoordSoftFocusOffsetDic[stageKey];
            }
            else
            {
                previousBottomOffset = recordingZPosition;
            }

            //PFSZrangeをOffsetの底にする
            decimal offset
                    = (this.MeasureFocusZRange.Range - this.SoftFocusZRange.Range)
                                                        * (1 / 2m);

            // The start is raised by half the difference between the two ranges. For example,
            // ranges of 100 and 40 give 30, so the 40-wide window starting 30 above the bottom has
            // the same midpoint (50) as the 100-wide one. This is why UpdateSoftFocusZRange must
            // run first.
            recordingZPosition.Value_um += offset;

            return recordingZPosition;
        }

        /// <summary>
        /// ソフトフォーカスの解析結果を、ロギングします
        /// </summary>
        /// <param name="debugLUSolve"></param>
        /// <param name="a_Matrix"></param>
        /// <param name="center"></param>
        /// <param name="diffB"></param>
        /// <param name="bottomOffset"></param>
        private void WriteLog_SFResult(
                string debugLUSolve, double[] a_Matrix, Point center, decimal diffB,
                ZPosition bottomOffset)
        {
            // The points of whichever analysis ran are logged, and the same choice is made again
            // further down for the view model data.
            if (this.SoftFocusMethod == 1)
            {
                foreach (Point point in this.softFocusAnalysisSimple)
                {
                    Provider.Current.WriteLog(
                        new TraceLog()
                        {
                            ClassName = this.GetType().ToString(),
                            Information = "SoftFocusDetailData,Z="
                                            + point.X.ToString()
                                            + ",Value=" + point.Y.ToString()
                        });
                }
            }
            else
            {
                foreach (Point point in this.softFocusAnalysisAdvance)
                {
                    Provider.Current.WriteLog(
                        new TraceLog()
                        {
                            ClassName = this.GetType().ToString(),
                            Information = "SoftFocusDetailData,Z="
                                            + point.X.ToString()
                                            + ",Value=" + point.Y.ToString()
                        });
                }
            }

            //ソフトフォーカス結果を書き込む
            Provider.Current.WriteLog(
                new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    Information = "SoftFocusAnswer,Z="
                                    + center.X.ToString()
                                    + ",Value=" + center.Y.ToString()
                });

            string output = "StageX=" + StageModel.CurrentX_Pulse.ToString();
            output += ",StageY=" + StageModel.CurrentY_Pulse.ToString();
            // The cast applies to Micron before the multiplication, so 123.45 is logged as 1230,
            // whereas diff below is cast after multiplying, so 12.34 becomes 123.
            output += ",Z=" + ((int)ZPositionMotorWrap.
                                GetMotorOrgValue(bottomOffset).Micron * 10);
            output += ",diff=" + (int)(diffB * 10);

            Provider.Current.WriteLog(
                new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    Information = output
                });

            // Both lists are fields reused on every run, so they are cleared before being refilled
            // from the analysis that ran.
            points.Clear();
            cutOffPoints.Clear();

            if (this.SoftFocusMethod == 1)
            {
                foreach (Point point in this.softFocusAnalysisSimple)
                {
                    points.Add(point);
                }
                foreach (Point point in this.softFocusAnalysisSimple.CutOFFData)
                {
                    cutOffPoints.Add(point);
                }
            }
            else
            {
                foreach (Point point in this.softFocusAnalysisAdvance)
                {
                    points.Add(point);
                }
                foreach (Point point in this.softFocusAnalysisAdvance.CutOFFData)
                {
                    cutOffPoints.Add(point);
                }
            }

            // Passes the analysed points, the cut-off points, the centre Z and any fit data on to
            // the view model.
            this.MeasurementContextViewModel.GetSFData(
                                points, cutOffPoints, center.X, a_Matrix, debugLUSolve);
        }

        /// <summary>
        /// Both analysis objects are created once per action and reused on every run; Exec clears
        /// them before adding new points.
        /// </summary>
        SoftFocusAnalysisAdvance softFocusAnalysisAdvance =
                                    new SoftFocusAnalysisAdvance();
        SoftFocusAnalysisSimple softFocusAnalysisSimple =
                                    new SoftFocusAnalysisSimple();
        List<Point> points = new List<Point>();
        List<Point> cutOffPoints = new List<Point>();
    }
}
