/*
 * Opens or closes the sample loader by combining an injected stage and Z motor. Both must be set
 * before Exec or IsOpen is called.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceSampleLoader : ISampleLoadable
    {
        public IStage DeviceStage { get; set; }
        public IZMotor DeviceZMotor { get; set; }

        public void Exec(bool isOpen)
        {
            IStage_Pos stagePos;
            stagePos = isOpen ? IStage_Pos.OPEN : IStage_Pos.CLOSE;
            // Nothing is sent when stage channel 0 already reports the target. Otherwise Z moves
            // to the change position before the stage moves, and only a close returns Z to FOCAL.
            if (stagePos != DeviceStage.GetPos(0))
            {
                DeviceZMotor.SetPos(IZMotor_Pos.SAMPLE_LOADER_CHANGE);
                DeviceStage.SetPos(0, stagePos);
                if (isOpen == false)
                {
                    DeviceZMotor.SetPos(IZMotor_Pos.FOCAL);
                }
            }
        }

        public bool IsOpen()
        {
            return DeviceStage.GetPos(0) == IStage_Pos.OPEN;
        }

        public void SetSampleDoorOpenHistory(DoorHistory value = DoorHistory.NoOpen)
        {
        }

        /// <summary>
        /// Returns NoOpen whatever isResetHistory is.
        /// </summary>
        public DoorHistory GetSampleDoorOpenHistory(bool isResetHistory = true)
        {
            return DoorHistory.NoOpen;
        }
    }
}
