using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model
{
    /// <summary>
    /// Ordered from no result to a confirmed result.
    /// </summary>
    public enum ReliabilityStatus
    {
        NotFound,
        Probably,
        Sure
    }

    /// <summary>
    /// Immersion medium used for autofocus.
    /// </summary>
    public enum EAFImmersion
    {
        Air,
        Oil,
        Water,
        Silicone
    }

    /// <summary>
    ///  Prepared slide or place on cover glass
    /// </summary>
    public enum SampleContainer
    {
        PutOnCoverGlass, //Cover glass mode
        PreparedSlide//Prepared slide mode
    }
}
