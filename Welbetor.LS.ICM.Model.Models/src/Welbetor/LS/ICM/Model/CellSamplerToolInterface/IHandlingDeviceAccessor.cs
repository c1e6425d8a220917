/*
 * Declares handling-device access: its function set, cover-sensor reading per door channel, and
 * moves to observation or dispenser positions.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Model.CellSamplerToolInterface
{
    public interface IHandlingDeviceAccessor
    {
        IHandlingDeviceFunctions Function { get; set; }

        CoverDoorPosition GetCoverSensor(CoverDoorCh ch);

        void MoveOnObservationPosition();
        void MoveOnPosition(DispenserXPosition xPosition, DispenserYPosition yPosition);
    }
}
