using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.Tests
{
    /// <summary>
    /// Opens the link to the project's device emulator the way the SS2000 set-up does (misc-device
    /// emulator, replies "NAME,ch,OK,values"). The emulator loads its saved settings from the user
    /// setting folder; a temporary folder with settings saved by the emulator's own
    /// SaveEmuCommands keeps a fresh emulator from reading its laser curves as WPF resources; the
    /// saved settings hold the four laser channels the beam-combiner commands look up.
    /// </summary>
    static class DeviceEmulatorSite
    {
        static readonly object EnvLock = new object();
        static readonly string Root = Path.Combine(Path.GetTempPath(), "devcls-" + Guid.NewGuid().ToString("N"));

        public static RemoteDeviceSerial Open(out TestSiteEmulatedSerialPort port)
        {
            lock (EnvLock)
            {
                var prev = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
                try
                {
                    ICMEmuCommandsMaker.SaveEmuCommands(new ICMEmurateParams
                    {
                        MachineName = "SS2000",
                        Commands = new List<CmdResAct>(),
                        LaserStates = new List<LaserState>
                        {
                            new LaserState { ChannelNumber = 1 }, new LaserState { ChannelNumber = 2 },
                            new LaserState { ChannelNumber = 3 }, new LaserState { ChannelNumber = 4 },
                        },
                    });
                    var remote = new RemoteDeviceSerial(TestSiteEmulatedSerialPort.SS2K_MiscDeviceName);
                    remote.SerialClient.propIsTraceable = false;
                    port = (TestSiteEmulatedSerialPort)remote.SerialClient.PortObj;
                    return remote;
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", prev);
                }
            }
        }
    }
}
