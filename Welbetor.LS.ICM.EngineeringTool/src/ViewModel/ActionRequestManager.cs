/*
 * Throttles a caller-supplied callback: Request runs RequestAction only when more than
 * ActionInterval has passed since it last ran, while LastRequest runs it whenever it is set, so a
 * final request is not lost to throttling.
 */
using System;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    class ActionRequestManager
    {
        public Action RequestAction;
        public TimeSpan ActionInterval;
        private int requestCounter;
        private DateTime lastActDate;
        public ActionRequestManager()
        {
            Reset();
        }
        public void Request()
        {
            requestCounter++;
            if (RequestAction != null)
            {
                DateTime now = DateTime.Now;
                if (now - lastActDate > ActionInterval)
                {
                    RequestAction();
                    lastActDate = now;
                }
            }
        }

        public void LastRequest()
        {
            requestCounter++;
            if (requestCounter > 0 && RequestAction != null)
            {
                RequestAction();
            }
        }

        private void Reset()
        {
            RequestAction = null;
            // Because ActionInterval and lastActDate both start at MinValue, any elapsed time
            // exceeds the interval, so every Request fires until a caller sets ActionInterval.
            ActionInterval = TimeSpan.MinValue;
            requestCounter = 0;
            lastActDate = DateTime.MinValue;
        }
    }
}
