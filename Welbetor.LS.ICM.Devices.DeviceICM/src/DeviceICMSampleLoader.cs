/*
 * Opens or closes the sample door by coordinating three collaborators assigned through properties:
 * the stage position decides whether anything must happen, and the Z motor is moved around a
 * door-button press. DeviceStage must be set before Exec or IsOpen, and DeviceZMotor and
 * DeviceUtility before an Exec that has work to do, since all are dereferenced directly.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMSampleLoader : Welbetor.LS.ICM.Devices.DeviceInterface.ISampleLoadable
    {
        public Welbetor.LS.ICM.Devices.DeviceInterface.IStage DeviceStage { get; set; }
        public Welbetor.LS.ICM.Devices.DeviceInterface.IZMotor DeviceZMotor { get; set; }
        public DeviceICMUtility DeviceUtility { get; set; }

        public void Exec(bool isOpen)
        {
            var targetPos = (isOpen) ? IStage_Pos.REMV : IStage_Pos.WORK;
            // Nothing is done when channel 0 already reports the target, e.g. Exec(true) with the
            // stage at REMV.
            if (DeviceStage.GetPos(0) != targetPos)
            {
                // When opening, Z goes Up before the button press; when closing, Z returns to WORK
                // after it, and any exception from that last move is discarded so Exec still
                // returns normally.
                if (isOpen == true) { DeviceZMotor.SetPos(IZMotor_Pos.Up); }
                DeviceUtility.PushDoorBotton();                
                if (isOpen == false) { try { DeviceZMotor.SetPos(IZMotor_Pos.WORK); } catch { } }
            }
        }

        public bool IsOpen() { return (DeviceStage.GetPos(0) == IStage_Pos.REMV) ? true : false; }

        public void SetSampleDoorOpenHistory(Welbetor.LS.ICM.Devices.DeviceInterface.DoorHistory value = DoorHistory.NoOpen) {}

        public Welbetor.LS.ICM.Devices.DeviceInterface.DoorHistory GetSampleDoorOpenHistory(bool isResetHistory = true) { return DeviceInterface.DoorHistory.NoOpen; }
    }
}
