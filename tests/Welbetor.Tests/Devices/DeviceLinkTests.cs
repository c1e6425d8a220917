/*
 * Exercises RemoteDeviceSerial against the SS2K misc-device emulator. Each test opens its own link
 * through OpenDevice, sends commands and checks the parsed reply, error or timeout, then closes
 * the link in a finally block. OpenDevice points XDG_CONFIG_HOME at a temporary root while the
 * emulator settings are saved and the link is built, then restores it. Some tests change the
 * emulator's command table through the port object to force error replies or silence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The serial link over the project's own device emulator (no real device): the emulator is
    /// chosen by its port name and answers from its command table.
    /// </summary>
    public class DeviceLinkTests
    {
        /// <summary>
        /// The environment variable is process-wide, so every change to it inside this class
        /// happens under this one lock.
        /// </summary>
        static readonly object EnvLock = new object();
        /// <summary>
        /// One root per test run, shared by every test in the class; each OpenDevice saves the same
        /// settings into it again.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "devlink-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Opens a RemoteDeviceSerial on the SS2K misc-device emulator. The emulator loads its
        /// saved settings from the user setting folder; here that folder is a temporary one holding
        /// settings saved by the emulator's own SaveEmuCommands. (A fresh emulator reads its laser
        /// calibration curves as WPF resources, which Mono lacks.)
        /// </summary>
        static RemoteDeviceSerial OpenDevice(out TestSiteEmulatedSerialPort port)
        {
            lock (EnvLock)
            {
                var prev = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                // The save below and the emulator's load inside the RemoteDeviceSerial constructor
                // must both see this value, so both happen before the finally block restores it.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
                try
                {
                    ICMEmuCommandsMaker.SaveEmuCommands(new ICMEmurateParams
                    {
                        MachineName = "SS2000",
                        Commands = new List<CmdResAct>(),
                        LaserStates = new List<LaserState>(),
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

        [Fact]
        public void CommandReachesEmulatorAndReplyIsParsed()
        {
            var remote = OpenDevice(out _);
            try
            {
                // The emulator keeps the written value, so the query's reply carries 45.5 in field
                // 3, after the name, the channel and the result.
                remote.SendBaseCommand(out var set, "TC_ALMTEMP,3,45.5");
                remote.SendBaseCommand(out var get, "TC_ALMTEMP,3,?");

                Assert.Equal("OK", set.Result);
                Assert.Equal("TC_ALMTEMP", get.CommandName);
                Assert.Equal("OK", get.Result);
                // The invariant culture keeps "45.5" from being misread on systems whose decimal
                // separator is a comma.
                Assert.Equal(45.5f, float.Parse(get[3], System.Globalization.CultureInfo.InvariantCulture));
            }
            finally
            {
                remote.Close();
            }
        }

        [Fact]
        public void ErrorReplyRaisesCommandExceptionWithDeviceErrorCode()
        {
            var remote = OpenDevice(out var port);
            try
            {
                // The indexer throws if the saved table has no entry for this key.
                var entry = port.EmurateParams.CommandDictionary["TC_CURRTEMP,1"];
                entry.ReturnsError = true;
                // The code is set as a string; the test expects it back as the integer 30108 on
                // the parsed result.
                entry.ErrCode = "30108";

                var ex = Assert.Throws<RemoteDeviceBaseCommandException>(() => remote.SendBaseCommand(out _, "TC_CURRTEMP,1,20"));

                Assert.Equal("ERROR", ex.Result.Result);
                Assert.Equal(30108, ex.Result.ErrorCode);
            }
            finally
            {
                remote.Close();
            }
        }

        [Fact]
        public void NoReplyWithinTimeoutRaisesRemoteDeviceException()
        {
            var remote = OpenDevice(out var port);
            try
            {
                // With this flag set, the emulator sends no reply, so the 1000 ms timeout passed
                // below ends the call.
                port.EmurateParams.IsDisConnected = true;

                var ex = Record.Exception(() => remote.SendBaseCommand(out _, "TC_ALMTEMP,2,?", 1000));

                Assert.IsType<RemoteDeviceException>(ex);
                // The link's own timeout settings are restored after a call with its own timeout.
                Assert.False(remote.SerialClient.propIngoreThrowingTimeoutException);
                // 120000 is the read timeout the link is expected to return to once the call's own
                // timeout has been used.
                Assert.Equal(120000, remote.SerialClient.PropReadTimeout);
            }
            finally
            {
                port.EmurateParams.IsDisConnected = false;
                remote.Close();
            }
        }

        [Fact]
        public void CommandTheEmulatorCannotExecuteIsAnsweredWithAnErrorEachTime()
        {
            var remote = OpenDevice(out _);
            try
            {
                // A one-field command has no channel field for this emulator's reply format.
                for (var i = 0; i < 2; i++)
                {
                    // Sending the command twice shows that a refusal leaves the link able to
                    // answer the next command in the same way.
                    var ex = Record.Exception(() => remote.SendBaseCommand(out _, "SYS_RESET", 3000));

                    var refused = Assert.IsType<RemoteDeviceBaseCommandException>(ex);
                    Assert.Equal("SYS_RESET,ERROR,30004", refused.Result.ReceivedData);
                }
            }
            finally
            {
                remote.Close();
            }
        }

        [Fact]
        public void AsyncCommandIsAcceptedAndItsCompletionCollectedByKey()
        {
            var remote = OpenDevice(out _);
            try
            {
                // The inner command is quoted inside SMA; the whole string is also the key under
                // which the completion is collected.
                const string command = "SMA,\"TC_ALMTEMP,4,41.5\"";
                remote.SendBaseAsyncCommand(out var accepted, command);

                // Waiting at most 5000 ms keeps the test from hanging if no completion arrives.
                Assert.True(remote.WaitAsyncResultAsync(command).Wait(5000));
                Assert.Equal("OK", accepted.Result);
                Assert.Equal("TC_ALMTEMP,4,OK", remote.ReceiveAsyncResult(command));
                // A completion is handed out once.
                Assert.Equal("", remote.ReceiveAsyncResult(command));
                // The query reads back 41.5, which shows the asynchronous write reached the
                // emulator's table.
                remote.SendBaseCommand(out var get, "TC_ALMTEMP,4,?");
                Assert.Equal("41.5", get[3]);
            }
            finally
            {
                remote.Close();
            }
        }

        [Fact]
        public void EmulatorKeepsAWriteToAnUnknownCommandForLaterQueries()
        {
            var remote = OpenDevice(out var port);
            try
            {
                // The emulator has no entry for this key, so the write adds "XY_NEWPARAM,2" with
                // the values 7,8, and the query returns them after OK.
                remote.SendBaseCommand(out _, "XY_NEWPARAM,2,7,8");
                remote.SendBaseCommand(out var get, "XY_NEWPARAM,2,?");

                Assert.Equal("XY_NEWPARAM,2,OK,7,8", get.ReceivedData);
                Assert.True(port.EmurateParams.CommandDictionary.ContainsKey("XY_NEWPARAM,2"));
            }
            finally
            {
                remote.Close();
            }
        }
    }
}
