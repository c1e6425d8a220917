/*
 * Carries out a single acquisition by forwarding each IAcquisitionControllable step to the
 * matching ...Org routine of ImageAcquisition, passing along the mode given at construction.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.R104
{

    class SingleAcquisition : IAcquisitionControllable
    {
        ImageAcquisition aquisitionBase;
        EAcquisitionMode mode;

        public SingleAcquisition(ImageAcquisition aquisitionBase, EAcquisitionMode mode)
        {
            this.aquisitionBase = aquisitionBase;
            this.mode = mode;
        }

        public void EndSetCameraParameter(Channel ch)
        {
            aquisitionBase.EndSetCameraParameterOrg(ch);
        }

        public void ExposureStart(List<Channel> ch, int retryCount)
        {
            // An exception from exposure start is logged as a HandledException through
            // Provider.Current.WriteLog and swallowed, so it never reaches the caller; failures in
            // EndSetCameraParameter and TransferStart are not caught here and do propagate.
            try
            {
                aquisitionBase.ExposureStartOrg(ch, mode);
            }
            catch (Exception e)
            {
                Provider.Current.WriteLog(new HandledException()
                {
                    Information = "SingleAcquisition ExposureStart",
                    InnerException = e
                });
            }
        }

        public void TransferStart(List<Channel> chs, int retryCount)
        {
            aquisitionBase.TransferStartOrg(chs, mode, retryCount);
        }
    }
}
