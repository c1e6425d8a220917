/*
 * Moves the stage to the centre field of the next area, then updates the shared stage model, Z
 * motor wrap values and footprint cursor to match that field before the base action runs. Exec
 * calls CenterFieldAFSF. That method gets its target through the GetCenterFieldWAFSi delegate,
 * records the old and new stage pulses, commands the XY move and fills the water lens when a
 * matching water-immersion objective is fitted. It then sets the AF zero and the Z bottom offset
 * that later focus steps read. The injected properties it uses must all be set before Exec, and a
 * failure anywhere in it is logged and rethrown.
 */
using System;
using System.Windows;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Exceptions;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DeviceManager;
using static Welbetor.LS.ICM.Model.Models.ImageDeliverer;
using Welbetor.LS.ICM.Model.ViewModels;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>中央エリアへ移動する処理。
    /// 
    /// </summary>
    /// <remarks>
    /// 2013.09.09 AF位置の保存を追加
    /// 2013.09.11 エリアセンターでソフトフォーカス実行
    /// </remarks>
    public class ActionItemCenterAreaMove : ActionItem
    {
        /// <summary>WAFSItApi（データ取得API）を取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        private WAFSiManage wafsiManage;

        /// <summary>
        /// ステージモデルを取得・設定します。
        /// 
        /// 命名規則変更PKG
        /// </summary>
        private StageModel stageModel;

        /// <summary>ステージデバイスIを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        private IStage deviceStage;

        #region native Access methods

        /// <summary>
        /// ステージ移動先の測定視野WAFSi取得メソッド
        /// </summary>
        public Func<WAFSi> GetCenterFieldWAFSi;

        #endregion


        /// <summary>WAFSIデータ管理オブジェクトを取得・設定します。
        /// 
        /// 2014.4.28 PrototypeLevel06 Indexから加速度データ取得方法へ変更
        /// </summary>
        public WAFSiManage WAFSiManage
        {
            get { return wafsiManage; }
            set { wafsiManage = value; }
        }

        /// <summary>ステージモデル(デバイスではない）を取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        public StageModel StageModel
        {
            get { return stageModel; }
            set { stageModel = value; }
        }

        /// <summary>ステージデバイスIを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        public IStage DeviceStage
        {
            get { return deviceStage; }
            set { deviceStage = value; }

        }

        /// <summary>エリアクレードルカーソルのモデルを取得・設定します。
        /// 
        /// 2014.2.13 命名規則変更PKG
        /// </summary>
        public FootPrintCursor FootPrintCursor
        { get; set; }

        /// <summary>
        /// ミラータレットモデルを取得・設定します。
        /// 
        /// 2014.2.17 PrototypeLevel06 オートフォーカス実行
        /// に伴うプロパティ追加
        /// </summary>
        public MSRevolverModel MSRevolverModel
        { get; set; }

        /// <summary>
        /// 拡張デバイスマネージャを取得・設定します。
        /// 
        /// 2014.3.13 水浸対応のため追加
        /// </summary>
        public IExtendedDeviceManageable ExtendedDeviceManager
        { get; set; }

        //2014.5.19 PrototypeLevel09 DMA
        /// <summary>
        /// 測定コンテキストモデルを取得・設定します。
        /// </summary>
        private MeasurementContextViewModel measurementContextViewModel;

        /// <summary>
        /// 測定コンテキストモデルを取得・設定します。
        /// </summary>
        public MeasurementContextViewModel MeasurementContextViewModel
        {
            get { return measurementContextViewModel; }
            set { measurementContextViewModel = value; }
        }

        /// <summary>
        /// constructor
        /// 
        /// </summary>
        public ActionItemCenterAreaMove()
        {
        }

        /// <summary>何もしません。
        /// </summary>
        /// <remarks></remarks>
        public static void InvalidatdLeftUpField()
        {
            //何もしない
        }

        /// <summary>
        /// このアクションはステージ移動を伴う。成功or失敗
        /// </summary>
        /// <returns></returns>
        public override ExecResult Exec(int index)
        {
            //事実上、移動先の視野へ移動している。

            CenterFieldAFSF();

            // Errors inside CenterFieldAFSF are logged and passed on to the caller, so the base Exec
            // runs only after success.
            return base.Exec();
        }

        // 2012.10.29 カラーZStack対応 AFとSoftfocusの追加
        /// <summary>フィールド中心で、AFとSoftFocusを実行し、次実行先座標へ移動する。
        /// 
        /// </summary>
        private void CenterFieldAFSF()
        {
            // Every step from reading the target to updating the cursor sits in one try block, so
            // any failure is logged with the same message whichever step raised it.
            try
            {
                // GetCenterFieldWAFSi must be assigned before Exec; its result supplies the field,
                // well, area, indexes and counts used by every later step in this method.
                WAFSi fieldWAFSi
                            = this.GetCenterFieldWAFSi.Invoke();

                //カーソルは強制的にはここでは設定しません。(2012/06/05)
                //参照される方向へ実装変更を行いました。

                Field currentField = fieldWAFSi.Field;
                // The stage model's current field is switched to the target field before the move
                // is commanded.
                StageModel.CurrentField = currentField;

                // These pulse values are stored in the stage model below; SetMove computes them
                // again from the same field.
                int stageX = FieldStageWrap.GetStageX_pulse(currentField);
                int stageY = FieldStageWrap.GetStageY_pulse(currentField);
                //ステージ位置記録
                StageModel.OldX_Pulse = StageModel.CurrentX_Pulse;
                StageModel.OldY_Pulse = StageModel.CurrentY_Pulse;
                // The current pulses are overwritten only after both old values have been copied;
                // for example, moving from (100, 200) to (300, 400) leaves Old = (100, 200) and
                // Current = (300, 400).
                StageModel.CurrentX_Pulse = stageX;
                StageModel.CurrentY_Pulse = stageY;

                //下部測定のFieldでは、ステージだけ取る必要があるが、エリアは取る必要なし。
                //エリア・ウェル測定では、Field取得を先に持って来て、
                //最後の申し送り時にFieldを取っておく必要あり。
                //AFではここを下部測定、エリア・ウェル測定に取れなく注意
                DeviceStage.SetMove(0,
                    FieldStageWrap.GetStageX_pulse(currentField),
                    FieldStageWrap.GetStageY_pulse(currentField));

                //水浸対物2013.07.18 Add Start
                //ステージ移動と同期待ちになるので、次のコマンドが移動完了通知前に実行されることを防止
                if (this.MSRevolverModel.CurrentObjectiveLens.Immersion == ImmersionType.Water
                    && this.MSRevolverModel.CurrentObjectiveLens.IsCorrectWIL)
                {
                    //2013.09.04 ステージ移動中に水浸充填モードで実施する動きに修正
                    //2014.5.19 DMA対応
                    ActionItemWILControl.CheckAndFillWaterLens(
                        this.MSRevolverModel,
                        this.ExtendedDeviceManager,
                        this.MeasurementContextViewModel);
                }

                // The focus setting is read from WAFSiManage's measurement setting, so WAFSiManage
                // must be set as well as the stage and cursor models.
                FocusSetting fsSetting = WAFSiManage.MeasurementSetting.FocusSetting;
                // The AF zero is updated only when AF or soft focus is set to run at the area centre;
                // otherwise the earlier value stays.
                if (fsSetting.AFFocusLocation == FocusLocationType.CenterArea
                    || (fsSetting.IsSoftFocusEnabled
                        && fsSetting.SFParameter.SFFocusLocation == FocusLocationType.CenterArea))
                {
                    // 画像ベースAFを使用し、かつ Z原点を保存する
                    if (WAFSiManage.MeasurementSetting.FocusSetting.IsUseAF == true)
                    {
                        // ステージモデルから　原点値を取得保存する。
                        decimal? setupAFOrigin = StageModel.GetAFOrigin(currentField);
                        // If the stage model has no AF origin for this field, the earlier AF zero
                        // is left in place rather than cleared.
                        if (setupAFOrigin.HasValue == true)
                            ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = setupAFOrigin;
                    }
                    else // 画像ベースAFを使用しない場合は NULL
                    {
                        // Without image-based AF the AF zero is cleared, so no origin taken from
                        // an earlier field carries over to this one.
                        ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = null;
                    }
                }

                //Z底は下部測定、エリア・ウェル測定間で追加専用なので、
                //常に、エリア・ウェルの計測終了時のFieldの底位置を取得しておく。
                //2014.4.9 Prototype Level05 性能向上追加ロジック
                ZPositionMotorWrap.CurrentFieldsZBottomOffset_um
                    = currentField.BottomOffset.Value_um;


                //カーソル更新
                FootPrintCursor.F = fieldWAFSi.FieldIndex;
                // The cursor's field, area and well indexes are copied from the same WAFSi as the
                // field object stored here, keeping them consistent with each other.
                FootPrintCursor.CurrentField = currentField;
                FootPrintCursor.A = fieldWAFSi.AreaIndex;
                FootPrintCursor.W = fieldWAFSi.WellIndex;

                //2013.08.17 EditStart
                FootPrintCursor.Row = fieldWAFSi.Well.Row;
                FootPrintCursor.Col = fieldWAFSi.Well.Column;
                // The area is reassigned only when it differs from the one the cursor already
                // holds.
                if (FootPrintCursor.CurrentArea != fieldWAFSi.Area)
                {
                    FootPrintCursor.CurrentArea = fieldWAFSi.Area;
                }
                if (FootPrintCursor.CurrentWell != fieldWAFSi.Well)
                {
                    // When the well uses the settings of another well, the cursor holds that
                    // settings-source well instead of the WAFSi's own well.
                    FootPrintCursor.CurrentWell = fieldWAFSi.UsesSameSettingParWell ?
                            fieldWAFSi.SameSettingUsingWell : fieldWAFSi.Well;
                }
                //2013.08.17 EditEnd

                FootPrintCursor.F_Count = fieldWAFSi.FieldIndexCount;
                // Both counts come from the same WAFSi as the indexes above, so the cursor's
                // position and totals describe the same well.
                FootPrintCursor.A_Count = fieldWAFSi.AreaIndexCount;
            }
            catch (Exception e)
            {
                // The message and the original exception are wrapped in a HandledException for the
                // log, and the bare throw that follows keeps the original stack trace.
                string resAndInfo = "Error AreaCenter AutoFocus and SoftFocus.";
                Provider.Current.WriteLog(
                    new HandledException()
                    {
                        Information = resAndInfo,
                        InnerException = e
                    });
                // The error is passed on after logging, so the caller does not continue with a
                // partly updated stage model and cursor.
                throw;
            }
        }
    }
}
