/*
 * Moves the stage to the next measurement field given by WAFSiManage, then publishes that field to
 * the shared models. Exec takes the XY offset from StageModel's pulse positions, may make a
 * backlash pre-move, and moves XY with Z to an AF start pulse built from StageModel's stored AF
 * data. Only after the move, or after a logged timeout, does it advance the WAFSi index and update
 * StageModel, FootPrintCursor and the static ZPositionMotorWrap and FieldStageWrap values. Stage
 * motor errors become continue, retry or abort results, and ErrExec turns a servo interlock into
 * an alarm whose answer picks retry or abort.
 */
using System;
using System.Collections.Generic;
using LocalizeResource;
using typeHane = System.Collections.Generic;
using typeWelbetor = Welbetor.LS.ICM;
using System.Windows;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
  using Welbetor.LS.ICM.Devices.DeviceInterface;
  using Welbetor.LS.ICM.Devices.DevicesCommunication;
  using Welbetor.LS.ICM.Devices.DeviceManager;
  using Welbetor.LS.ICM.FrameWorkService;
  using Welbetor.LS.ICM.Model.Models;
  using Welbetor.LS.ICM.Model.ViewModels;
  using Welbetor.LS.ICM.Models.ModelData;
  using Welbetor.LS.ICM.Models.ModelData.Primitive;
  using Welbetor.LS.ICM.Models.ModelData.Schema;
  using Welbetor.LS.ICM.Util;

  /// <summary>
  /// The model and device references are plain properties with no null checks; Exec dereferences
  /// StageModel, WAFSiManage, DeviceStage, FootPrintCursor and MSRevolverModel directly, so they
  /// must be assigned before it runs.
  /// </summary>
  public class ActionItemFields : ActionItem
  {
    /// <summary>
    /// 測定位置を管理する
    /// </summary>
    WAFSiManage wafsiManage;
    public WAFSiManage WAFSiManage { get { return this.wafsiManage; } set { this.wafsiManage = value; } }

    StageModel stageModel;
    public StageModel StageModel { get { return this.stageModel; } set { this.stageModel = value; } }

    MSRevolverModel msRevolverModel;
    public MSRevolverModel MSRevolverModel { get { return this.msRevolverModel; } set { this.msRevolverModel = value; } }

    //OBJの現在の測定に使われているものを取得する
    private SelectedChannelModel selectedChannelModel;
    public SelectedChannelModel SelectedChannelModel { get { return this.selectedChannelModel; } set { this.selectedChannelModel = value; } }


    //OBJの現在の測定に使われているものを取得するために向こうの
    //WAFSIの中にあるものを使わないようにする
    private ImagingProtocol measurementSetting;
    public ImagingProtocol MeasurementSetting { get { return this.measurementSetting; } set { this.measurementSetting = value; } }


    /// <summary>
    /// ステージ
    /// </summary>
    private IStage deviceStage;
    public IStage DeviceStage { get { return this.deviceStage; } set { this.deviceStage = value; } }

    private IZMotor deviceZMotor;
    public IZMotor DeviceZMotor { get { return this.deviceZMotor; } set { this.deviceZMotor = value; } }

    /// <summary>
    /// DeterminFieldPotisionの終了を待つ
    /// </summary>
    public System.Action WaitForNextFieldMeasurementPossible { get; set; }
    /// <summary>
    /// 撮像位置合わせとなるAF/SFを行う
    /// </summary>
    public ActionComposite actCenterAFSF { get; set; }

    /// <summary>
    /// バックラッシュコントロールを行うかどうか
    /// </summary>
    private bool doXYBackRushControl = true;
    public bool DoXYBackLashControl { get { return this.doXYBackRushControl; } set { this.doXYBackRushControl = value; } }

    /// <summary>
    /// 毎回かけるかどうか
    /// </summary>
    private bool doEveryTimeXYBackRushControl;
    public bool DoEveryTimeXYBackLashControl { get { return this.doEveryTimeXYBackRushControl; } set { this.doEveryTimeXYBackRushControl = value; } }

    /// <summary>
    /// バックラッシュの量
    /// </summary>
    private int xyBackDistance_pulse;
    public int XYBackDistance_pulse { get { return this.xyBackDistance_pulse; } set { this.xyBackDistance_pulse = value; } }

    /// <summary>
    /// 現在のX 単位パルス
    /// </summary>
    public int CurrentX_Pulse
    {
      // Current and old pulse positions are stored on StageModel, not here, so anything holding
      // the same StageModel sees the same last and previous stage positions.
      get { return this.StageModel.CurrentX_Pulse; }
      set { this.StageModel.CurrentX_Pulse = value; }
    }
    /// <summary>
    /// 現在のY 単位パルス
    /// </summary>
    public int CurrentY_Pulse
    {
      get { return this.StageModel.CurrentY_Pulse; }
      set { this.StageModel.CurrentY_Pulse = value; }
    }

    /// <summary>
    /// もとの位置のX 単位パルス
    /// </summary>
    public int OldX_Pulse
    {
      get { return this.StageModel.OldX_Pulse; }
      set { this.StageModel.OldX_Pulse = value; }
    }
    /// <summary>
    /// もとの位置のY 単位パルス
    /// </summary>
    public int OldY_Pulse
    {
      get { return this.StageModel.OldY_Pulse; }
      set { this.StageModel.OldY_Pulse = value; }
    }

    /// <summary>
    /// 1/2Fieldの距離をPulseで入手する
    /// </summary>
    public int OneHalfdFieldDistance_Pulse
    {
      get
      {
        if (FootPrintCursor.CurrentChannel == null)
          return 0;

        // The result is cell size times 10 times effective horizontal pixels times 1.5, divided by
        // the objective magnification and truncated to int; for example 6.5, 2048 pixels and
        // magnification 10 give 65 × 2048 × 1.5 / 10 = 19968.
        return (int)((double)SelectedChannelModel.CurrentChannel.CameraSetting.Camera.HorizonalCellSize_um * 10
          * (double)SelectedChannelModel.CurrentChannel.CameraSetting.Camera.EffectiveHorizontalPixels_pixel * 1.5 / (double)MSRevolverModel.CurrentObjectiveLens.Magnification);
      }
    }

    /// <summary>
    /// フットプリントカーソル
    /// </summary>
    public FootPrintCursor FootPrintCursor { get; set; }

    /// <summary>
    /// AF撮像開始用のPOS
    /// </summary>
    public int AfStartingPos_pulse
    {
      // Throws NullReferenceException if GetAfStartingPos_pulseDeleg has not been assigned.
      get { return this.GetAfStartingPos_pulseDeleg.Invoke(); }
    }

    /// <summary>
    /// AF撮像開始用のPOSをセットする
    /// </summary>
    public Func<int> GetAfStartingPos_pulseDeleg { get; set; }

    /// <summary>
    /// Extended の拡張デバイスマネージャ
    /// </summary>
    public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

    MeasurementContextViewModel measurementContextViewModel;
    public MeasurementContextViewModel MeasurementContextViewModel { get { return this.measurementContextViewModel; } set { this.measurementContextViewModel = value; } }

    EquipmentConfiguration equipmentConfiguration;
    public EquipmentConfiguration EquipmentConfiguration { get { return this.equipmentConfiguration; } set { this.equipmentConfiguration = value; } }

    /// <summary>
    /// Advances WAFSiManage by one field once the move is done, so a retry after a failed move
    /// measures the same field again.
    /// </summary>
    public override ExecResult Exec(int index)
    {
      //視野の移動待ち
      if (this.WaitForNextFieldMeasurementPossible != null)
        this.WaitForNextFieldMeasurementPossible();

      //現在の位置を取得した後にindex++
      WAFSi currentFieldWafsi = this.WAFSiManage.GetCurrentFieldWAFSi();

      Field currentField = currentFieldWafsi.Field;
      //次に移動する位置の絶対値①
      try
      {
        // xPos and yPos are the relative moves still needed to reach the field, and
        // old_xPos/old_yPos are the size of the previous move; for example current 1000, old 800
        // and target 900 give xPos -100 and old_xPos 200.
        int xPos = FieldStageWrap.GetStageX_pulse(currentField) - this.CurrentX_Pulse;
        int yPos = FieldStageWrap.GetStageY_pulse(currentField) - this.CurrentY_Pulse;

        int old_xPos = this.CurrentX_Pulse - this.OldX_Pulse;
        int old_yPos = this.CurrentY_Pulse - this.OldY_Pulse;
        // The AF start Z pulse is computed before any move, from StageModel's AF history as it
        // stands at this point.
        int afStartingPos = this.GetAFStartPulse(currentField);
        //移動するなら
        bool isMove = xPos != 0 || yPos != 0;
        if (!isMove)
        {
          // With no model offset, the stage is asked for its actual position (element 0 compared
          // with X, element 1 with Y); if it differs from StageModel, the model is resynced and
          // the move still runs, bringing the stage back onto the field.
          List<int> pulsePosList = this.DeviceStage.GetMove(0);
          if (this.CurrentX_Pulse != pulsePosList[0] || this.CurrentY_Pulse != pulsePosList[1])
          {
            this.CurrentX_Pulse = pulsePosList[0];
            this.CurrentY_Pulse = pulsePosList[1];
            isMove = true;
          }
        }
        if (isMove)
        {
          ///BackLash
          if (this.DoXYBackLashControl)
          {
            //絶対値②
            bool requireBackLash_X = (ActionItemFields.RequireBackLash(xPos, old_xPos));
            bool requireBackLash_Y = (ActionItemFields.RequireBackLash(yPos, old_yPos));

            ///X
            ///必要であればBackLashマイナス分移動する
            //毎回しかけるか、必要なら
            if (this.DoEveryTimeXYBackLashControl | requireBackLash_X | requireBackLash_Y)
            {
              // Both axes are pre-moved to the target minus XYBackDistance_pulse even if only one
              // needs it, so with a positive distance the final StageMoveXYZ approaches the target
              // from lower pulse values. StageMove also updates Old/Current, so after the final
              // move the previous-move delta on each axis equals XYBackDistance_pulse.
              int dx = -this.XYBackDistance_pulse;

              //ステージをもう一回動かします
              int dy = -this.XYBackDistance_pulse;
              //移動せずに次のFieldに行く場合は、stage()で異常が発生するようだ・・・
              this.StageMove(FieldStageWrap.GetStageX_pulse(currentField) + dx, FieldStageWrap.GetStageY_pulse(currentField) + dy);
            }
          }

          //Zをｚしてたが全面
          this.StageMoveXYZ(FieldStageWrap.GetStageX_pulse(currentField), FieldStageWrap.GetStageY_pulse(currentField), afStartingPos);
        }
      }
      catch (RemoteDeviceBaseCommandException deviceException)
      {
        // The field is cleared on a device error so StageModel does not keep naming a field after
        // a failed move.
        this.StageModel.CurrentField = null;
        // モーターエラーか
        switch (deviceException.Result.ErrorInfo.Code)
        {
          // A timeout is only logged: control leaves the switch and the catch, so the index still
          // advances and the field is recorded as current.
          case 30104: //AlarmDialogType.マザーボートMotor：T_タイムアウト_VRMode中に再トライ
            Provider.Current.WriteLog(new HandledException { Information = "Stage motor timeout error has occurred. Continue.", InnerException = deviceException });
            break;
          case 30108: //AlarmDialogType.マザーボートMotor：S_サーボインターロック_VRMode中に再トライ
            Provider.Current.WriteLog(new HandledException { Information = "Stage motor servo interlock has occurred. Continue.", InnerException = deviceException });
            return new ExecResult { Result = EResult.ErrRetry, ErrCode = deviceException.Result.ErrorCode, OccurredException = deviceException };
          default:
            // Any other device error code ends the whole sequence.
            return new ExecResult { Result = EResult.AbortSequence, ErrCode = deviceException.Result.ErrorCode, OccurredException = deviceException };
        }
      }
      catch (Exception ex)
      {
        this.StageModel.CurrentField = null;
        throw ex;
      }

      // The index is incremented only after the move, so a servo interlock retry comes back to
      // this field.
      this.WAFSiManage.IncrementIndex();

      ///現在の位置を変更する
      this.StageModel.CurrentField = currentField;
      // The Z bottom offset and, further down, the well center are written to static wrappers, so
      // other code reading ZPositionMotorWrap and FieldStageWrap sees this field's values from
      // here on.
      ZPositionMotorWrap.CurrentFieldsZBottomOffset_um = currentField.BottomOffset.Value_um;

      FootPrintCursor.F = currentFieldWafsi.FieldIndex;
      FootPrintCursor.CurrentField = currentField;
      FootPrintCursor.A = currentFieldWafsi.AreaIndex;
      FootPrintCursor.W = currentFieldWafsi.WellIndex;
      FootPrintCursor.Row = currentFieldWafsi.Well.Row;
      FootPrintCursor.Col = currentFieldWafsi.Well.Column;
      if (FootPrintCursor.CurrentArea != currentFieldWafsi.Area)
      {
        FootPrintCursor.CurrentArea = currentFieldWafsi.Area;
      }

      FootPrintCursor.F_Count = currentFieldWafsi.FieldIndexCount;
      FootPrintCursor.A_Count = currentFieldWafsi.AreaIndexCount;

      if (FootPrintCursor.CurrentWell != currentFieldWafsi.Well)
      {
        // When the well shares settings with another well, CopyCommonItem is called on the field's
        // well with that other well, and the cursor's CurrentWell becomes the shared-settings well
        // rather than the field's own; WellCenterOffset_mm below still comes from the field's own
        // well.
        if (currentFieldWafsi.UsesSameSettingParWell)
        {
          currentFieldWafsi.Well.CopyCommonItem(currentFieldWafsi.SameSettingUsingWell);
          FootPrintCursor.CurrentWell = currentFieldWafsi.SameSettingUsingWell;
        }
        else
        {
          FootPrintCursor.CurrentWell = currentFieldWafsi.Well;
        }
      }


      FieldStageWrap.WellCenterOffset_mm = currentFieldWafsi.Well.CenterCoord;

      //  ＷＩレンズが使われているのなら　ウォータレンズがあって領域の中に入っていない場合にはフィールドを入れると追加で入れる
      ActionItemFields.FillWILensIfNeeded(this.MeasurementContextViewModel, this.MSRevolverModel, this.ExtendedDeviceManager);

      //最初のフィールドでも撮像のオフセットをセットする
      //AF位置を入れる
      if (this.WAFSiManage.MeasurementSetting.FocusSetting.AFFocusLocation == FocusLocationType.BeforeFirstField)
      {
        // For AF locations other than BeforeFirstField, this method leaves the AF zero position
        // untouched.
        if (this.WAFSiManage.MeasurementSetting.FocusSetting.IsUseAF)
        {

          //AFの場所を事前に取得してセットする
          AutoFocusData afDateFromOldField = null;
          // LaserAFType is read from this item's MeasurementSetting, while the focus location and
          // IsUseAF come from WAFSiManage.MeasurementSetting.
          if (this.MeasurementSetting.FocusSetting.LaserAFType == LaserAFType.Rapid)
          {
            // For Rapid laser AF, data from a nearby field at the current time point T becomes
            // this field's AF origin; when such data is found, CurrentFieldsAFZeroPosition_mm is
            // not changed here.
            afDateFromOldField = this.StageModel.GetNearFieldData(currentField, this.FootPrintCursor.T, true);
            if (afDateFromOldField != null)
            {
              this.StageModel.SetAFOrigin(currentField, afDateFromOldField.ObserveOrignAbs_mm, afDateFromOldField.AfGetResult, this.FootPrintCursor.T, afDateFromOldField.IsReliable);
            }
          }

          if (afDateFromOldField == null)
          {
            // Reached for non-Rapid AF or when no nearby data exists; the stored origin is applied
            // only if it has a value, otherwise the previous zero position stays.
            Decimal? valueAtLocation = this.StageModel.GetAFOrigin(currentField);

            if (valueAtLocation.HasValue)
            {
              ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = valueAtLocation;
            }
          }
        }
        else
        {
          //AF無しならnullを入れる
          ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = default(Decimal?);
        }
      }
      //7.撮像セッティング
      this.FootPrintCursor.CurrentMeasurementSettingSubItem = currentFieldWafsi.MeasurementSettingSubItem;

      // The Z movement matrix is refreshed only when the cursor has one; the base Exec result is
      // what the sequence receives.
      this.FootPrintCursor.ZMovementMatrix?.UpdatePositions();
      return base.Exec();
    }

    private void StageMove(int nextX_Pulse, int nextY_Pulse)
    {
      // The current position is saved as old before it is overwritten, which gives the next Exec
      // its previous-move delta. The model is updated before the device call, so if SetMove
      // throws, the model already holds the target.
      this.OldX_Pulse = this.CurrentX_Pulse;
      this.OldY_Pulse = this.CurrentY_Pulse;
      this.CurrentX_Pulse = nextX_Pulse;
      this.CurrentY_Pulse = nextY_Pulse;

      this.DeviceStage.SetMove(0, nextX_Pulse, nextY_Pulse);
    }

    private void StageMoveXYZ(int nextX_Pulse, int nextY_Pulse, int nextZ_Pulse)
    {
      //Z軸を追加する
      this.OldX_Pulse = this.CurrentX_Pulse;
      this.OldY_Pulse = this.CurrentY_Pulse;
      this.CurrentX_Pulse = nextX_Pulse;
      this.CurrentY_Pulse = nextY_Pulse;

      if (this.ExtendedDeviceManager == null)
      {
        // Without the extended devices' XYZ motors (the ICM), XY moves on the stage and Z on the Z motor.
        this.DeviceStage.SetMove(0, nextX_Pulse, nextY_Pulse);
        this.DeviceZMotor.SetMove(nextZ_Pulse);
        return;
      }
      // With the extended manager, X, Y and Z are sent in a single SetMove call, and DeviceZMotor
      // is not used.
      this.ExtendedDeviceManager.DeviceXYZMotors.SetMove(nextX_Pulse, nextY_Pulse, nextZ_Pulse, 1);
    }

    private int GetAFStartPulse(Field field)
    {
      // Four AF history records are gathered: this field at T-1, a nearby field at T, a nearby
      // field at T-1, and the before-objective-lens lookup. GetNearFieldData can return null, as
      // Exec's own check shows. All four are passed on to GetAFStartPosition.
      AutoFocusData field_T_Minus1 = this.StageModel.GetOldData(field, this.FootPrintCursor.T - 1);
      AutoFocusData field_N = this.StageModel.GetNearFieldData(field, this.FootPrintCursor.T);
      AutoFocusData field_O_MinusT = this.StageModel.GetNearFieldData(field, this.FootPrintCursor.T - 1);
      AutoFocusData afrerObjctiveLens = this.StageModel.GetNearFieldDataBeforeObjectiveLens(field);
      // ObjectiveLens is set after the four lookups, so they run with the lens value left from the
      // previous call.
      this.StageModel.ObjectiveLens = this.MSRevolverModel.CurrentObjectiveLens;

      return ActionItemAutoFocusCurrentField.GetAFStartPosition(
        this.MeasurementContextViewModel,//GetAFStartPositionで使う
        this.StageModel.ObjectiveLens,
        this.GetAfStartingPos_pulseDeleg,//呼び出した時のAF撮像開始位置（パルス）を取得する
        field_T_Minus1,
        field_N,
        field_O_MinusT,
        afrerObjctiveLens,//nAF終了位置―Z上端限界(足した値)/1000５万まで
        SystemSetting.CurrentSetting,
        this.EquipmentConfiguration,
        field);

    }

    /// <summary>
    /// バックラッシュを掛けるかどうか
    /// 
    /// パルティション隣かどうか
    /// </summary>
    /// <returns></returns>
    private static bool RequireBackLash(int fChange, int pChange)
    {
      // Returns true when the axis moves negative, or moves at all after a zero previous move:
      // -100 gives true, +200 after +200 gives false, +200 after 0 gives true, and a zero move
      // gives false.
      return fChange < 0 || (pChange == 0 && fChange != 0);
    }

    private static void FillWILensIfNeeded(MeasurementContextViewModel measurementContextViewModel, MSRevolverModel msRevolverModel, IExtendedDeviceManageable extendedDeviceManager)
    {
      // A water fill is checked only for a water-immersion objective with IsCorrectWIL set.
      if (msRevolverModel.CurrentObjectiveLens.Immersion == ImmersionType.Water && msRevolverModel.CurrentObjectiveLens.IsCorrectWIL)
      {
        ActionItemWILControl.CheckAndFillWaterLens(msRevolverModel, extendedDeviceManager, measurementContextViewModel);
      }
    }

    public override ExecResult Exec()
    {
      return this.Exec(0);
    }

    public override ExecResult ErrExec(int code)
    {
      ExecResult retVal = ExecResult.OK;
      // Only code 30108, the servo interlock that Exec returns as ErrRetry, raises an alarm; every
      // other code returns ExecResult.OK.
      if (code == 30108)
      {
        // The dialog offers only OK, which maps to ExecRetry; the value returned is whatever the
        // callback has set in retVal by the time RaiseAlarm returns.
        Provider.Current.RaiseAlarm((AlarmDefines)code, true, new[] { EDialogButton.OK }, (btn) =>
              {
                switch (btn)
                {
                  case EDialogButton.Cancel:
                    retVal = new ExecResult { Result = EResult.AbortSequence };
                    break;
                  case EDialogButton.OK:
                    retVal = new ExecResult { Result = EResult.ExecRetry };
                    break;
                }


              });
      }

      return retVal;
    }
  }
}
