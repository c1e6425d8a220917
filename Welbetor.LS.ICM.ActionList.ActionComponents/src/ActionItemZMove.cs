using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// Z軸を指定位置へ移動するシーケンス
    /// ZPos is relative to the bottom of the current field; ZPositionMotorWrap turns it into the
    /// motor's absolute pulse.
    /// </summary>
    public class ActionItemZMove : ActionItemZMoveBase
    {
        private ZPosition zPos;

        /// <summary>
        /// 移動先Z位置（現在フィールドの底面からの相対値[um]）
        /// </summary>
        public ZPosition ZPos
        {
            get { return zPos; }
            set { zPos = value; }
        }

        public ActionItemZMove() : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            int zPos_pulse = this.ZPos.GetValueCurrentField_pulse();

            // With backlash control the target is always approached from below: first the back
            // distance under it, then the target itself.
            if (this.DoZBackLashControl)
            {
                this.DeviceZMotor.SetMove(zPos_pulse - this.ZBackDistance_pulse);
            }

            this.ZMotorModel.OldX_Pulse = this.ZMotorModel.Current_Pulse;
            this.ZMotorModel.Current_Pulse = zPos_pulse;
            this.DeviceZMotor.SetMove(zPos_pulse);

            // 状態退避
            this.ZMotorModel.CurrentZPosition = this.ZPos;
            this.FootPrintCursor.CurrentZPosition = this.ZPos;

            return base.Exec();
        }
    }
}
