using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models.R104
{
    /// <summary>
    /// This interface describes method for Controlling Acquisition Sequence.
    /// </summary>
    /// <remarks>
    /// This interface is internal because Acquisition Control Should be cared by State Machine.
    /// </remarks>
    internal interface IAcquisitionControllable
    {
        /// <summary>
        /// Asks exposure sequence.
        /// </summary>
        /// <param name="ch">Exposured channel list.</param>
        /// <param name="retryCount">Retry Count</param>
        void ExposureStart(List<Channel> ch, int retryCount);

        /// <summary>
        /// Notifies transfer sequence start.
        /// </summary>
        /// <param name="ch">Transfered Channel List</param>
        /// <param name="retryCount">Retry Count</param>
        void TransferStart(List<Channel> ch, int retryCount);
        /// <summary>
        /// Notifies the end of setting camera parameter.
        /// </summary>
        /// <param name="ch"></param>
        void EndSetCameraParameter(Channel ch);
    }
}
