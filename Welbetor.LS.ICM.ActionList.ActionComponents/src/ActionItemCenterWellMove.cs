/*
 * Moves the stage to one stored field and records that move in the shared stage model. Exec
 * converts the field to X and Y pulse counts, sends the stage move, and then updates the model.
 * The update copies the current pulses into the Old values, stores the new pulses and field as
 * current, and passes the field to RemoveFieldsAfPosition. DeviceStage and StageModel must be
 * assigned before Exec runs.
 */
using System;
using Welbetor.LS.ICM.ActionList.Interface;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// Action item WellCenterMove.
    /// <para>
    /// New Class V2.1.0
    /// </para>
    /// </summary>
    public class ActionItemCenterWellMove : ActionItem
    {
        #region Public properties

        private IStage deviceStage;

        public IStage DeviceStage
        {
            get { return deviceStage; }
            set { deviceStage = value; }
        }

        private StageModel stageModel;

        public StageModel StageModel
        {
            get { return stageModel; }
            set { stageModel = value; }
        }

        /// <summary>
        /// Starts at X 0, Y 0 and is never reassigned in this class, so every Exec targets this
        /// same field.
        /// </summary>
        private Field field = new Field { X = 0, Y = 0};

        #endregion

        #region Constructor

        public ActionItemCenterWellMove()
        {
        }

        #endregion

        #region Exec public methods

        public static void InvalidatdLeftUpField()
        {
        }

        /// <summary>
        /// The index is ignored; base.Exec supplies the result only after the move and model update
        /// succeed.
        /// </summary>
        public override ExecResult Exec(int index)
        {
            CenterFieldAFSF();
            return base.Exec();
        }

        #endregion

        #region Private methods

        private void CenterFieldAFSF()
        {
            try
            {
                // FieldStageWrap converts the field position into stage pulse counts.
                int x_pulse = FieldStageWrap.GetStageX_pulse(field);
                int y_pulse = FieldStageWrap.GetStageY_pulse(field);

                // The move is issued before the stage model is updated, so if SetMove throws, the
                // model still holds the previous position.
                DeviceStage.SetMove(0, x_pulse, y_pulse);
                // The Old values must be copied before the Current values are overwritten, or the
                // previous position would be lost.
                StageModel.OldX_Pulse = StageModel.CurrentX_Pulse;
                StageModel.OldY_Pulse = StageModel.CurrentY_Pulse;
                StageModel.CurrentX_Pulse = x_pulse;
                StageModel.CurrentY_Pulse = y_pulse;
                StageModel.CurrentField = field;
                StageModel.RemoveFieldsAfPosition(field);
            }
            catch (Exception ex)
            {
                // Failures are logged and passed on, so Exec does not return a normal result.
                Provider.Current.WriteLog(new HandledException
                {
                    Information = "Error WellCenter Move.",
                    InnerException = ex
                });
                throw;
            }
        }
        #endregion
    }
}
