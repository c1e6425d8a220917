/*
 * Prepares the stage for a new well. When the stage position is uncertain, or the well centre
 * differs from the one last recorded in FieldStageWrap, ZPosDownWhenWellMoving decides whether Z
 * must be lowered first. If it must, the objective is lowered or retracted, the AF zero is cleared
 * and the XY stage moves to the new well centre. The recorded well centre is then updated and the
 * stage position validated before the base action runs. A water-immersion objective is retracted
 * by a pulse amount and its water control switched off instead of being sent to the bottom
 * position.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using static Welbetor.LS.ICM.Model.Models.ImageDeliverer;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemWell : ActionItem
    {
        /// <summary>ＺモータI/Fを取得・設定します。
        /// 
        /// 命名規則変更
        /// </summary>
        private IZMotor deviceZMotor;
        /// <summary>ステージデバイスI/Fを取得・設定します。
        /// 
        /// 2014.2.17 命名規則変更PKG
        /// </summary>
        private IStage deviceXYStage;
        /// <summary>ステージモデルを取得・設定します
        /// 
        /// 2014.2.17 命名規則変更PKG
        /// </summary>
        private StageModel stageModel;

        /// <summary>
        /// Z方向移動可否。軌道Z高さ
        /// </summary>
        public Func<bool, Coord, Coord, bool> ZPosDownWhenWellMoving
        { get; set; }

        public Func<WAFSi> GetCurrentWAFSi;

        #region GAはここからGAは消したまま進行とか
        /// <summary>
        /// Ｚモータを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        public IZMotor DeviceZMotor
        { 
            get { return deviceZMotor; }
            set { deviceZMotor = value; }

        }
        /// <summary>
        /// ステージデバイスを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        public IStage DeviceXYStage
        {
            get { return deviceXYStage; }
            set { deviceXYStage = value; }

        }

        /// <summary>
        /// ステージモデルを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        public StageModel StageModel
        {
            get { return stageModel; }
            set { stageModel = value; }
        }

        /// <summary>
        /// ObjectiveLensクラスを取得/設定します。
        /// 実行対象は、以下データが可変でアクセス可能でなければなりません。
        /// 
        /// (1)Z方向の退避量を算出することが可能な
        /// 対物レンズリボルバ位置を示すdouble型の
        /// プロパティ名 RevolverPosition
        /// 
        /// 
        /// 2014.2.17 命名規則変更PKG
        /// </summary>
        private ObjectiveLens objectiveLens;

        public ObjectiveLens ObjectiveLens
        {
            get { return objectiveLens; }
            set { objectiveLens = value; }
        }

        #endregion
        /// <summary>デバイスマネージャを取得・設定します。
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        // 2013.07.18 水浸リレー
        private IDeviceManageable deviceManager;
        public IDeviceManageable DeviceManager
        {
            get { return deviceManager; }
            set { deviceManager = value; }
        }

        /// <summary>拡張デバイスマネージャを取得・設定します。
        /// 
        /// 2013.07.18 水浸リレー
        /// 
        /// 2014.2.14 命名規則変更PKG
        /// </summary>
        private IExtendedDeviceManageable extendedDeviceManager;
        public IExtendedDeviceManageable ExtendedDeviceManager
        {
            get { return extendedDeviceManager; }
            set { extendedDeviceManager = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionItemWell()
        {
        }
        
        /// <summary>
        /// 0～3までのindexをパラメータにして呼び出される（ことがありえる）アクション実行メソッドです。
        /// このメソッドを実装するアクションは、
        /// Execと異なる動作をすることが想定されます。
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // The WAFSi is fetched once; its well centre is used for the comparison, as the move
            // target and as the value recorded afterwards.
            WAFSi wafsiForZPos = this.GetCurrentWAFSi.Invoke();
            // An uncertain stage position starts this check even when the well centre has not
            // changed.
            if (StageModel.IsStagePositionUncertain || 
                FieldStageWrap.WellCenterOffset_mm != wafsiForZPos.Well.CenterCoord)
            {
                //ここで面が移動していれれば、対物レンズを下げることにする
                if (this.ZPosDownWhenWellMoving(
                        StageModel.IsStagePositionUncertain, 
                        FieldStageWrap.WellCenterOffset_mm, 
                        wafsiForZPos.Well.CenterCoord))
                {
                    //水浸対物は、一旦上昇が無いパターンが続いてから下げる。
                    if (this.ObjectiveLens.Immersion == ImmersionType.Water 
                        && this.ObjectiveLens.IsCorrectWIL) //念のため
                    {
                        //2013.09.10 専用メソッドに変更
                        //ここで下げる
                        WaterImmersionLensZPulseEvacuation();                        
                    }
                    else //水浸対物以外は向こうがわの底にしてしまって良い
                    {
                        // Other objectives are sent straight to the Z motor's bottom position.
                        DeviceZMotor.SetPos(IZMotor_Pos.BOTTOM);
                    }
                    
                    //追加：Z底を、まぁＺ値が狂わない値にしておかないと行けない。
                    //2013.08.21 後に書かないと、当たり判定が通らない
                    ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = null;

                    // A field at 0,0 combined with the well centre gives the stage pulses for the
                    // well centre itself.
                    Field zeroOriginField = new Field() { X = 0, Y = 0 }; //原点
                    int stageX = FieldStageWrap.GetStageX_pulse(
                        zeroOriginField,
                        wafsiForZPos.Well.CenterCoord.X);
                    int stageY = FieldStageWrap.GetStageY_pulse(
                        zeroOriginField,
                        wafsiForZPos.Well.CenterCoord.Y);
                    // The XY move is issued only after Z has been lowered or retracted and the AF
                    // zero cleared.
                    this.DeviceXYStage.SetMove(0,
                        stageX,
                        stageY);
                }
                //fieldでは、行っているが、WELLもやっておいたほうが良いような
                FieldStageWrap.WellCenterOffset_mm = wafsiForZPos.Well.CenterCoord;
            }
            // Runs on every call, whether or not the well changed or Z was lowered.
            StageModel.ValidateStagePosition();
            return base.Exec();
        }

        /// <summary>WaterImmersionLensの退避(Pulse)処理です。
        /// </summary>
        private void WaterImmersionLensZPulseEvacuation()
        {
            // The observation Z pulse for the lens's revolver position comes from the device
            // utility; RevolverPosition and WaterImmersionLensIndex must both hold values here.
            int zPos = this.DeviceManager.DeviceUtility.GetObjLensObsPlus(this.ObjectiveLens.RevolverPosition.Value);

            // The lens index selects the water lens to switch off. The Z target is the observation
            // pulse minus ZPulseEvacuation, so 50000 minus 8000 moves Z to 48000 before the
            // control is set to NONE.
            WIL useWIL = (WIL)ObjectiveLens.WaterImmersionLensIndex.Value;

            //2013.08.23 FOR Evacuation BOARD
            this.DeviceZMotor.SetMove(
                zPos
                - ObjectiveLens.ZPulseEvacuation);

            //OFF
            ActionItemWILControl.ExecWaterLensControl(
                this.ExtendedDeviceManager,
                useWIL,
                WILActionMode.NONE,
                null);
        }
    }
}
