/*
 * Reads the revolver's current position, resolves it to an objective lens through the
 * GetObjectiveLensFromPosNumDelig delegate, and passes that lens to the revolver model and to the
 * CurrentObjectiveLensObtained callback. When a temperature control unit is mounted, the found
 * lens's revolver position is also sent as the reference for temperature channel 1. Any failure
 * during these steps clears the model's current lens and is turned into LensNotMountedException,
 * which carries no inner exception.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemMSRevolverRead : ActionItem
    {
        private Func<int, Models.ModelData.Schema.ObjectiveLens> getObjectiveLensFromPosNumDelig;
        private Devices.DeviceManager.MSRevolverModel revolverModel;
        private Devices.DeviceInterface.IMSRevolver deviceMSRevolver;
        private Devices.DeviceInterface.ITemperature deviceTempetature;
        private bool temperatureControlUnitMounted = false;

        /// <summary>
        /// Upper bound for the fallback search in GetCurrentLens; MaxPostionNumber exposes the same
        /// field.
        /// </summary>
        public int maxPostionNumber = 6;

        /// <summary>
        /// 対物レンズ装着位置取得できるやつ
        /// </summary>
        public Func<int, Models.ModelData.Schema.ObjectiveLens> GetObjectiveLensFromPosNumDelig
        {
            get
            {
                return this.getObjectiveLensFromPosNumDelig;
            }
            set
            {
                this.getObjectiveLensFromPosNumDelig = value;
            }
        }

        /// <summary>
        /// 現在の対物レンズ取得時の通知
        /// </summary>
        public Action<Models.ModelData.Schema.ObjectiveLens> CurrentObjectiveLensObtained { get; set; }

        /// <summary>
        /// レボルバ
        /// </summary>
        public Devices.DeviceManager.MSRevolverModel RevolverModel
        {
            get
            {
                return this.revolverModel;
            }
            set
            {
                this.revolverModel = value;
            }
        }

        /// <summary>
        /// レボルバ
        /// </summary>
        public IMSRevolver DeviceMSRevolver
        {
            get
            {
                return this.deviceMSRevolver;
            }
            set
            {
                this.deviceMSRevolver = value;
            }
        }

        /// <summary>
        /// 温度制御
        /// </summary>
        public ITemperature DeviceTempetature
        {
            get
            {
                return this.deviceTempetature;
            }
            set
            {
                this.deviceTempetature = value;
            }
        }

        public bool TemperatureControlUnitMounted
        {
            get { return this.temperatureControlUnitMounted; }
            set { this.temperatureControlUnitMounted = value; }
        }

        public int MaxPostionNumber
        {
            get { return this.maxPostionNumber; }
            set { this.maxPostionNumber = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionItemMSRevolverRead(
        )
        {
        }

        /// <summary>
        /// シーケンス実行処理
        /// </summary>
        /// <param name="index">実行順</param>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            try
            {
                int readVal = this.DeviceMSRevolver.GetPos();
                ObjectiveLens currectLens = GetCurrentLens(readVal);
                // The lens may come from the fallback search, so its own RevolverPosition is used
                // rather than the value read from the device.
                if (this.temperatureControlUnitMounted && currectLens != null)
                {
                    this.deviceTempetature.SetDARefTemperatureChannel(1, currectLens.RevolverPosition.Value);
                }

                this.RevolverModel.CurrentObjectiveLens = currectLens;
                // A null lens is still stored and passed on; the callback must be set, because a
                // null callback throws and ends in LensNotMountedException.
                CurrentObjectiveLensObtained.Invoke(currectLens);
            }
            catch (System.Exception)
            {
                // Any exception from the device, the delegate, the temperature call or the
                // callback ends here.
                this.RevolverModel.CurrentObjectiveLens = null;
                throw new LensNotMountedException();
            }

            return base.Exec();
        }

        private ObjectiveLens GetCurrentLens(int machineLensPosNum)
        {
            Models.ModelData.Schema.ObjectiveLens res = this.GetObjectiveLensFromPosNumDelig(machineLensPosNum);

            // If the read position gives no lens, positions 1 up to MaxPostionNumber are tried in
            // order and the first non-null result wins; for example, with a read value of 3, no
            // lens at 3 or 1 and a lens at 2, the lens at 2 is returned.
            for (int intTryCount = 1; res == null && intTryCount <= this.MaxPostionNumber; intTryCount++)
            {
                res = this.GetObjectiveLensFromPosNumDelig(intTryCount);
            }

            // Null is returned when no position yields a lens.
            return res;
        }
    }

    public class LensNotMountedException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LensNotMountedException()
        {
        }
    }
}
