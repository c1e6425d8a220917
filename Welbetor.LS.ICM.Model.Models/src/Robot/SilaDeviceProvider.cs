/*
 * Keeps a process-wide list holding at most one SilaDeviceManager for the reader device class, and
 * drives its start-up. PowerON stores the service URIs and the slave device, then PowerOnReset
 * disposes any existing manager and creates a fresh one. It attaches either a new Simulator or the
 * stored slave, shares the manager's ReturnValueMaker with that slave and starts the manager on
 * the stored URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public static class SilaDeviceProvider
    {
        public const int READER_DEVICE_CLASS_ID = 4;

        static List<SilaDeviceManager> DeviceList = new List<SilaDeviceManager>();

        public static void Open()
        {
            // A manager is added only to an empty list, so repeated Open calls keep the same one.
            if (DeviceList.Count() < 1)
            {
                DeviceList.Add(new SilaDeviceManager { DeviceClassID = READER_DEVICE_CLASS_ID, ReturnValueMaker = new ReturnValueMaker { DeviceClassID = READER_DEVICE_CLASS_ID } });
            }
        }
        public static Uri InternalServiceUri { get; private set; }
        public static Uri ServiceUri { get; private set; }
        public static IExternalDeviceControlable SlaveDevice { get; private set; }

        public static void PowerON(Uri internalUri, Uri serviceUri, IExternalDeviceControlable slave)
        {
            InternalServiceUri = internalUri;
            ServiceUri = serviceUri;
            SlaveDevice = slave;
            PowerOnReset(false);
        }

        public static void Close()
        {
            foreach (var DEVICE in DeviceList)
            {
                // The using with an empty body only disposes each manager.
                using (DEVICE) { }
            }
            DeviceList.Clear();
        }

        public static void PowerOnReset(bool issimulate)
        {
            SilaDeviceProvider.Close();
            SilaDeviceProvider.Open();
            // ResetSlaveDevice must run before the next line because it sets manager.SlaveDevice;
            // InternalServiceUri and ServiceUri stay null until PowerON has run.
            SilaDeviceProvider.ResetSlaveDevice(issimulate);
            var manager = SilaDeviceProvider.GetDevice();
            manager.SlaveDevice.ReturnValueMaker = manager.ReturnValueMaker;
            manager.StartUp(InternalServiceUri, ServiceUri);
        }

        public static void ResetSlaveDevice(bool issimulate)
        {
            var manager = SilaDeviceProvider.GetDevice();

            if (issimulate == true)
            {
                // The Simulator gets the ReturnValueMaker here, while the stored slave gets it
                // afterwards in PowerOnReset.
                var manager2 = new Simulator();
                manager2.ReturnValueMaker = manager.ReturnValueMaker;
                manager.SlaveDevice = manager2;
            }
            else
            {
                manager.SlaveDevice = SlaveDevice;
            }
            manager.SlaveDevice.ResetHoldingParamerter();
        }

        public static SilaDeviceManager GetDevice()
        {
            // Single throws InvalidOperationException if Open has not run since the last Close.
            return DeviceList.Single();
        }

    }

}
