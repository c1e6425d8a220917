/*
 * Drives repeated or live image acquisition through ImageAcquisition, choosing the routine by the
 * mode fixed at construction. ExposureStart starts sequential acquisition for SnapLoop and live
 * acquisition for Live, and does nothing for any other mode. TransferStart only ends a live
 * acquisition, and the end of camera-parameter setting is ignored.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.R104
{
    class SequentialAcquisition : IAcquisitionControllable
    {
        ImageAcquisition aquisitionBase;
        EAcquisitionMode mode;

        public SequentialAcquisition(ImageAcquisition aquisitionBase, EAcquisitionMode mode)
        {
            this.aquisitionBase = aquisitionBase;
            this.mode = mode;
        }

        public void EndSetCameraParameter(Channel ch)
        {
            // NOP
        }

        public void ExposureStart(List<Channel> ch, int retryCount)
        {
            switch (mode)
            {
                case EAcquisitionMode.SnapLoop:
                    aquisitionBase.StartSequentialAcquisition(ch, mode, retryCount);
                    break;
                case EAcquisitionMode.Live:
                    aquisitionBase.StartLiveAcquisition(ch, mode, retryCount);
                    break;
            }
        }

        public void TransferStart(List<Channel> ch, int retryCount)
        {
            // In SnapLoop mode the transfer step has nothing to do; only Live needs an explicit
            // end call here.
            if (mode == EAcquisitionMode.Live)
            {
                aquisitionBase.LiveAcqisitionEnd();
            }
        }
    }
}
