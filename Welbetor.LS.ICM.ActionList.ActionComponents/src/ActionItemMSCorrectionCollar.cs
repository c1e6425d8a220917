/*
 * Holds an objective lens, a correction collar model and a correction collar device for a sequence
 * step. Its Exec sends nothing to the device and returns the base result.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemMSCorrectionCollar : ActionItem
    {
        private ObjectiveLens objectiveLens;
        private CorrectionCollarModel ccModel;
        private IMSCorrectionCollar deviceMSCC;

        /// <summary>
        /// 対物レンズの情報
        /// </summary>
        public ObjectiveLens ObjectiveLens
        {
            get
            {
                return this.objectiveLens;
            }
            set
            {
                this.objectiveLens = value;
            }
        }

        /// <summary>
        /// 補正カラー
        /// </summary>
        public CorrectionCollarModel CcModel
        {
            get
            {
                return this.ccModel;
            }
            set
            {
                this.ccModel = value;
            }
        }

        /// <summary>
        /// 対物レンズに補正カラーをセッティングする装置
        /// </summary>
        public IMSCorrectionCollar DeviceMSCC
        {
            get
            {
                return this.deviceMSCC;
            }
            set
            {
                this.deviceMSCC = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionItemMSCorrectionCollar()
        {
        }

        /// <summary>
        /// シーケンス実行処理
        /// </summary>
        /// <param name="index">実行順</param>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // The index is ignored and none of the three properties is read here, so setting them
            // does not change this step's outcome.
            return base.Exec();
        }
    }
}
