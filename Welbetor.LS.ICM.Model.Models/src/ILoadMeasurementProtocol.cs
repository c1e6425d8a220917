/*
 * Declares loading a measurement protocol from an in-memory instance, with flags for message
 * windows and operation mode, plus a CommandResult for the load.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public interface ILoadMeasurementProtocol
    {
        CommandResult LoadMeasurementProtocolResultAtLast { get; }
        void LoadMeasurementProtocolFromInstance(MeasurementProtocol loadedMeasurementProtocol, bool suppressMessageWindow, bool changeOperationMode);
    }
}
