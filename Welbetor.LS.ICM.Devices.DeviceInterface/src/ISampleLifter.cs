using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ISampleLifter: the members its callers use, implemented by DeviceSampleLifter (014).
    /// </summary>
    public interface ISampleLifter
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        MotorCoff GetCoff();
        int GetMove();
        SampleLifterPosition GetPosition();
        int GetResponseDelay();
        List<string> GetSensor();
        MotorSpeed GetSpeed();
        int GetTeachPos(SampleLifterPosition posEnum);
        string GetVersion();
        void SetCoff(MotorCoff coff);
        /// <summary>
        /// SetMove takes an absolute pulse count, while SetMovePlus takes a relative one.
        /// </summary>
        void SetMove(int absPulse);
        void SetMovePlus(int relativePulse);
        /// <summary>
        /// The position and teach position take an enum or a plain number, but GetTeachPos reads by
        /// enum only.
        /// </summary>
        void SetPosition(SampleLifterPosition posEnum);
        void SetPosition(int posNumber);
        void SetSpeed(MotorSpeed speed);
        void SetTeachPos(SampleLifterPosition posEnum);
        void SetTeachPos(int position);
    }
}
