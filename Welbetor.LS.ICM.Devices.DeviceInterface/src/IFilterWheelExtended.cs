using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IFilterWheelExtended: the members its callers use, implemented by DeviceFWExtended (014).
    /// </summary>
    public interface IFilterWheelExtended
    {
        /// <summary>
        /// Every member takes an IFilterWheelCH that selects which wheel the call addresses.
        /// </summary>
        MotorCoff GetCoff(IFilterWheelCH ch);
        int GetPos(IFilterWheelCH ch);
        List<string> GetSensor(IFilterWheelCH ch);
        MotorSpeed GetSpeed(IFilterWheelCH ch);
        void SetCoff(IFilterWheelCH ch, MotorCoff param);
        void SetPos(IFilterWheelCH ch, int param);
        void SetSpeed(IFilterWheelCH ch, MotorSpeed speed);
    }
}
