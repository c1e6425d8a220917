using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// DPC撮影シーケンス
    /// Follows an exposure cycle taken at the current Z. When the current channel has several
    /// planes in the cursor's Z movement matrix (a DPC channel), Z steps from plane to plane and
    /// the receptor's exposure cycle runs once on each further plane, so the image acquisition
    /// receives the full DPC set; any other channel has one plane and nothing runs.
    /// </summary>
    public class ActionCompositeDPC : ActionComponent
    {
        private ZMotorModel zMotorModel;
        private IZMotor deviceZMotor;
        private FootPrintCursor footPrintCursor;
        private ActionComponent receptor;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="zMotorModel">Z軸Model</param>
        /// <param name="deviceZMotor">デバイス Z軸</param>
        /// <param name="footPrintCursor">撮影カーソル</param>
        /// <param name="receptor">1回分の撮影アクション</param>
        public ActionCompositeDPC(ZMotorModel zMotorModel, IZMotor deviceZMotor, FootPrintCursor footPrintCursor, ActionComponent receptor)
        {
            this.zMotorModel = zMotorModel;
            this.deviceZMotor = deviceZMotor;
            this.footPrintCursor = footPrintCursor;
            this.receptor = receptor;
        }

        /// <summary>
        /// アクションリストの実行
        /// </summary>
        /// <returns></returns>
        public override ExecResult Exec()
        {
            ExecResult ret = new ExecResult() { Result = EResult.OK };
            if (this.footPrintCursor.ZMovementMatrix?.Positions == null)
            {
                return ret;
            }

            var planes = this.footPrintCursor.ZMovementMatrix.Positions
                .Where(x => x.ChannelNumber == this.footPrintCursor.CurrentChannel.Number)
                .Select(x => x.Position)
                .OrderBy(x => x)
                .ToList();

            for (int i = 1; i < planes.Count; i++)
            {
                ZPosition current = this.zMotorModel.CurrentZPosition.GetValueOrDefault();
                int move_pulse = (int)decimal.Round((planes[i] - planes[i - 1]) / ZPositionMotorWrap.MicronParPulse);
                ActionItemZRel.MoveRelative(this.zMotorModel, this.deviceZMotor, this.footPrintCursor, current, move_pulse);

                ret = ActionComposite.ExecAction(i, this.receptor);
            }
            return ret;
        }

        public override ExecResult Exec(int index)
        {
            return Exec();
        }
    }
}
