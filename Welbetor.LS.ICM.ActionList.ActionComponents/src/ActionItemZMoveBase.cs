/*
 * Serves as the shared base for Z-move action items, gathering the Z motor device, Z motor and
 * stage models, footprint cursor, Z setting and backlash options as settable properties while
 * implementing IActionItemZMove. It declares no Exec of its own, so running it directly uses the
 * ActionItem behaviour. Every reference property starts null, and derived items must have the ones
 * they read assigned before they execute.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemZMoveBase :
        ActionItem, IActionItemZMove
    {
        /// <summary>
        /// Defaults to false, so backlash handling is off unless DoZBackLashControl is set.
        /// </summary>
        bool doZBuckRushControl;
        public bool DoZBackLashControl
        {
            get
            {
                return this.doZBuckRushControl;
            }
            set
            {
                this.doZBuckRushControl = value;
            }
        }
        /// <summary>
        /// Defaults to 0 until ZBackDistance_pulse is set.
        /// </summary>
        int zBuckDistance_pulse;
        public int ZBackDistance_pulse
        {
            get
            {
                return this.zBuckDistance_pulse;
            }
            set
            {
                this.zBuckDistance_pulse = value;
            }
        }
        ZMotorModel zMotorModel;
        public ZMotorModel ZMotorModel
        {
            get
            {
                return this.zMotorModel;
            }
            set
            {
                this.zMotorModel = value;
            }
        }

        StageModel stageModel;
        public StageModel StageModel
        {
            get
            {
                return this.stageModel;
            }
            set
            {
                this.stageModel = value;
            }
        }

        /// <summary>
        /// The Z motor device is held separately from ZMotorModel, so a derived item can be given
        /// one without the other.
        /// </summary>
        IZMotor deviceZMotor;
        public IZMotor DeviceZMotor
        {
            get
            {
                return this.deviceZMotor;
            }
            set
            {
                this.deviceZMotor = value;
            }
        }

        FootPrintCursor footPrintCursor;
        public FootPrintCursor FootPrintCursor
        {
            get
            {
                return this.footPrintCursor;
            }
            set
            {
                this.footPrintCursor = value;
            }
        }

        ZSetting zSetting;
        public ZSetting ZSetting
        {
            get
            {
                return this.zSetting;
            }
            set
            {
                this.zSetting = value;
            }
        }

        /// <summary>
        /// Sets no defaults; every property keeps its type default until assigned.
        /// </summary>
        public ActionItemZMoveBase() : base()
        {
        }
    }
}
