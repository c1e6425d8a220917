/*
 * Base for device controllers that share a DeviceControlStatus: the constructor subscribes
 * InterruptDeviceControl to the status's Interrupt event, so a Cancel or an expired timeout calls
 * into the subclass, and CheckInterrupt lets subclass code throw at safe points.
 */
using System;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public abstract class DeviceControlBase : IDisposable
    {
        private DeviceControlStatus status;

        public DeviceControlBase()
            : this(null)
        {
        }

        public DeviceControlBase(DeviceControlStatus status)
        {
            // A null status is replaced by one that is not time-predictable, so cancel and timeout
            // stay active.
            if (status == null)
            {
                this.status = new DeviceControlStatus(false);
            }
            else
            {
                this.status = status;
            }
            this.status.Interrupt +=
                new DeviceControlInterruption(InterruptDeviceControl);
        }

        public DeviceControlStatus Status
        {
            get
            {
                return status;
            }
        }

        protected bool IsTimePredictable
        {
            get
            {
                return status.IsTimePredictable;
            }
        }

        protected void CheckInterrupt()
        {
            // Cancellation is checked first, so when both are pending the cancel exception is the
            // one thrown.
            status.CheckCanceling();
            status.CheckTimedout();
        }

        protected abstract void InterruptDeviceControl();

        void IDisposable.Dispose()
        {
            Dispose();
        }

        protected abstract void Dispose();
    }
}
