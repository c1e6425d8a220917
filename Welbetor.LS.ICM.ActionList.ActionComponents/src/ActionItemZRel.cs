using System;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// Z軸を1スライス分相対移動するシーケンス
    /// Index 0 is the bottom the preceding bottom move has reached. With a Z movement matrix
    /// (outside soft focus) each index steps to that index's plane of the matrix; without one it
    /// steps up by Stepheight.
    /// </summary>
    public class ActionItemZRel : ActionItem
    {
        private ZMotorModel zMotorModel;
        private IZMotor deviceZMotor;
        private int numberOfSlices;
        private int stepheight;

        public ZMotorModel ZMotorModel
        {
            get { return zMotorModel; }
            set { zMotorModel = value; }
        }

        public IZMotor DeviceZMotor
        {
            get { return deviceZMotor; }
            set { deviceZMotor = value; }
        }

        public FootPrintCursor FootPrintCursor { get; set; }

        /// <summary>
        /// スライス数
        /// </summary>
        public int NumberOfSlices
        {
            get { return numberOfSlices; }
            set { numberOfSlices = value; }
        }

        /// <summary>
        /// 1スライスの移動量（パルス）
        /// </summary>
        public int Stepheight
        {
            get { return stepheight; }
            set { stepheight = value; }
        }

        public ActionItemZRel() : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <param name="index">スライスのインデックス</param>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            ZPosition current = this.ZMotorModel.CurrentZPosition.GetValueOrDefault();
            int move_pulse;

            if (this.FootPrintCursor.ZMovementMatrix == null || this.FootPrintCursor.IsSoftFocus)
            {
                // スライス数をチェックする
                if (this.NumberOfSlices <= index)
                {
                    throw new ArgumentOutOfRangeException(Resources.EXEC_ActionItemZRel_Exec);
                }
                move_pulse = index == 0 ? 0 : this.Stepheight;
                this.FootPrintCursor.Z = index + 1;
            }
            else
            {
                // Planes are not evenly spaced (channel offsets, DPC pairs), so the step is the
                // distance from where Z stands to this index's plane.
                move_pulse = (int)decimal.Round((this.FootPrintCursor.GetZPosition(index) - current.Value_um) / ZPositionMotorWrap.MicronParPulse);
                this.FootPrintCursor.Z = this.FootPrintCursor.ZMovementMatrix.Positions.First(x => x.SubCursor == index).Cursor;
            }

            MoveRelative(this.ZMotorModel, this.DeviceZMotor, this.FootPrintCursor, current, move_pulse);

            return base.Exec();
        }

        /// <summary>
        /// Moves Z by move_pulse from current, cut at the motor limit, and records the new position
        /// in the Z motor model and the cursor.
        /// </summary>
        internal static void MoveRelative(ZMotorModel zMotorModel, IZMotor deviceZMotor, FootPrintCursor footPrintCursor, ZPosition current, int move_pulse)
        {
            if (move_pulse != 0)
            {
                move_pulse = current.GetOffset_pulse(move_pulse);

                zMotorModel.OldX_Pulse = zMotorModel.Current_Pulse;
                zMotorModel.Current_Pulse += move_pulse;
                deviceZMotor.SetMovePlus(move_pulse);
            }

            // 状態退避
            var next = new ZPosition { Value_um = current.Value_um + move_pulse * ZPositionMotorWrap.MicronParPulse };
            zMotorModel.CurrentZPosition = next;
            footPrintCursor.CurrentZPosition = next;
        }
    }
}
