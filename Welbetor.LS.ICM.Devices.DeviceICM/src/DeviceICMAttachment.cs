/*
 * Reads attachment data: GetType returns the TYPE integer for a channel, and GetSensor parses an
 * integer out of a colon-separated SENSOR string.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMAttachment : DeviceXXX, IAttachment
    {
        protected static readonly char[] COLON = new char[] { ':' };

        public DeviceICMAttachment(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "AT_";
        }

        public int GetType(int ch)
        {
            return GetParameter("TYPE", ch);
        }

        public int GetSensor()
        {
            List<string> list = GetParameterStringList("SENSOR", 1);
            // Takes the text after the first colon, so "S:3" gives 3; an empty list, a missing
            // colon or a non-number throws.
            return int.Parse(list[0].Split(COLON)[1]);
        }
    }
}
