using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ICSUDiskRefuge: the members its callers use, implemented by DeviceCSUDiskRefuge (014).
    /// </summary>
    public interface ICSUDiskRefuge
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        MotorCoff GetCoff();
        int GetMove();
        CSUDiskRefugePosition GetPosition();
        int GetResponseDelay();
        List<string> GetSensor();
        MotorSpeed GetSpeed();
        int GetTeachPos(CSUDiskRefugePosition posEnum);
        string GetVersion();
        void SetCoff(MotorCoff coff);
        /// <summary>
        /// SetMove takes an absolute pulse count, while SetMovePlus takes a relative one.
        /// </summary>
        void SetMove(int absPulse);
        void SetMovePlus(int relativePulse);
        /// <summary>
        /// The position and teach position can be set by enum or by plain number, but GetTeachPos
        /// reads by enum only.
        /// </summary>
        void SetPosition(int posNumber);
        void SetPosition(CSUDiskRefugePosition posEnum);
        void SetSpeed(MotorSpeed speed);
        void SetTeachPos(CSUDiskRefugePosition posEnum);
        void SetTeachPos(int position);
    }
}
