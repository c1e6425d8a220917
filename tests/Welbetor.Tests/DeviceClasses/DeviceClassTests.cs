/*
 * Each test opens its own emulator link through WithDevice, builds one device class on it, sends
 * set commands and then reads them back with the matching get commands, so a correct read-back
 * shows the emulator stored what the device class sent. Some tests edit entries of
 * port.EmurateParams.CommandDictionary directly (reply text, error flag, error code) or mark the
 * port disconnected, to control what the device class has to parse. WithDevice fixes the invariant
 * culture for each test and restores the culture, the connection flag and the link afterwards. The
 * laser test also reads the emission bookkeeping kept on Provider.Current.
 */
using System;
using System.Globalization;
using System.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Xunit;
using Cqv = Welbetor.LS.ICM.Devices.DeviceCQV;
using Cv1k = Welbetor.LS.ICM.Devices.DeviceCV1k;
using Icm = Welbetor.LS.ICM.Devices.DeviceICM;

namespace Welbetor.Tests
{
    /// <summary>
    /// The device classes of the CQV, CV1k and ICM units over the project's device emulator: each
    /// command is built and sent by the device class, and the emulator's reply is parsed back by
    /// it. The CV1k/ICM classes read their value at field 3, as the ICM manager sets them up for
    /// the SS2000 emulator.
    /// </summary>
    public class DeviceClassTests
    {
        /// <summary>
        /// Runs one test on a freshly opened emulator link under the invariant culture; the finally
        /// block restores the caller's culture, clears any disconnection the test set and closes
        /// the link, even when an assertion inside the test throws.
        /// </summary>
        static void WithDevice(Action<RemoteDeviceSerial, TestSiteEmulatedSerialPort> test)
        {
            var remote = DeviceEmulatorSite.Open(out var port);
            var culture = Thread.CurrentThread.CurrentCulture;
            // With the invariant culture, values such as 30.5 are written with a dot; tests that
            // need a comma-decimal culture set it inside their body and rely on the finally block
            // to undo it.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                test(remote, port);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                port.EmurateParams.IsDisConnected = false;
                remote.Close();
            }
        }

        [Fact]
        public void StageMoveIsSentAndTheStagePositionReadBack()
        {
            WithDevice((remote, port) =>
            {
                var stage = new Icm.DeviceICMStage(remote, 0) { ReturnParam1 = 3 };

                // Moving axis 2 to 12345 and getting back a one-element array holding 12345 shows
                // the move command reached the emulator and the reply was read at field 3.
                stage.SetMove(2, 12345);

                Assert.Equal(new[] { 12345 }, stage.GetMove(2));
            });
        }

        [Fact]
        public void FilterWheelIsTurnedToAPositionAndReportsIt()
        {
            WithDevice((remote, port) =>
            {
                var wheel = new Cv1k.DeviceFW(remote) { ReturnParam1 = 3 };

                wheel.SetPos(4);

                Assert.Equal(4, wheel.GetPos());
            });
        }

        [Fact]
        public void LaserOnSetsIntensityAndOpensShutterAndOffCountsTheEmissionTimeOnce()
        {
            WithDevice((remote, port) =>
            {
                var beam = new Cqv.DeviceBeamCombiner(remote);
                // The total for laser channel 2 is taken before switching on, so the later
                // comparison shows that switching off added to it.
                var total = Provider.Current.LaserTotalEmissionTimeDic[2];

                // A non-zero intensity both sets the level and opens the shutter (GetSH gives 1),
                // and it records a start time for the channel.
                beam.SetIntensity(2, 30.5f);
                Assert.Equal(30.5f, beam.GetIntensity(2));
                Assert.Equal(1, beam.GetSH(2));
                Assert.NotEqual(DateTime.MinValue, Provider.Current.LaserStartTimeDic[2]);

                // The 20 ms pause makes the on-period long enough for the added emission time to
                // be above zero.
                Thread.Sleep(20);
                beam.SetIntensity(2, 0f);
                var afterOff = Provider.Current.LaserTotalEmissionTimeDic[2];
                // The second off comes after the total was captured; the asserts below require it
                // to add nothing and leave the start time at DateTime.MinValue, so one on-period
                // is counted once.
                beam.SetIntensity(2, 0f);

                Assert.Equal(0, beam.GetSH(2));
                Assert.True(afterOff > total);
                Assert.Equal(afterOff, Provider.Current.LaserTotalEmissionTimeDic[2]);
                Assert.Equal(DateTime.MinValue, Provider.Current.LaserStartTimeDic[2]);
            });
        }

        [Fact]
        public void ShutterDelayIsSetAndReadWithoutTouchingTheShutter()
        {
            WithDevice((remote, port) =>
            {
                var beam = new Icm.DeviceICMBeamCombiner(remote) { ReturnParam1 = 3 };

                // Intensity 0 closes the shutter first, so the check that GetSH stays 0 after
                // setting a 25 delay shows the delay command does not open it.
                beam.SetIntensity(2, 0f);
                beam.SetSHDelay(2, 25f);

                Assert.Equal(25f, beam.GetSHDelay(2));
                Assert.Equal(0, beam.GetSH(2));
            });
        }

        [Fact]
        public void Cv1kShutterDelayIsSetAndReadWithoutTouchingTheShutter()
        {
            WithDevice((remote, port) =>
            {
                var beam = new Cv1k.DeviceBeamCombiner(remote) { ReturnParam1 = 3 };

                // The shutter of channel 3 is closed explicitly before the delay is set, for the
                // same check on the CV1k class.
                beam.SetSH(3, 0);
                beam.SetSHDelay(3, 15f);

                Assert.Equal(15f, beam.GetSHDelay(3));
                Assert.Equal(0, beam.GetSH(3));
            });
        }

        [Fact]
        public void TemperatureAlarmIsSetAndTheSensorReadingParsed()
        {
            WithDevice((remote, port) =>
            {
                var sensor = new Cqv.DeviceTemperatureSensor(remote);
                var status = ThermoSensorStatus.UnKnown;

                sensor.SetAlarmTemp((ThermoSensorID)3, 45.5f);
                // The reply "36.8,-4" carries the reading and a status field; the test expects
                // GetCurrentTemp to return 36.8 and, through the ref parameter, Alarm.
                port.EmurateParams.CommandDictionary["TC_CURRTEMP,1"].ResStr = "36.8,-4";

                Assert.Equal(45.5f, sensor.GetAlarmTemp((ThermoSensorID)3));
                Assert.Equal(36.8f, sensor.GetCurrentTemp((ThermoSensorID)1, ref status));
                Assert.Equal(ThermoSensorStatus.Alarm, status);
            });
        }

        [Fact]
        public void AlarmTemperatureIsSetAndReadBackAlikeUnderACommaDecimalCulture()
        {
            WithDevice((remote, port) =>
            {
                var sensor = new Cqv.DeviceTemperatureSensor(remote);
                var defaultCulture = CultureInfo.DefaultThreadCurrentCulture;
                // The emulator answers on its own threads, which take the process's culture.
                CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    sensor.SetAlarmTemp((ThermoSensorID)3, 45.5f);

                    Assert.Equal(45.5f, sensor.GetAlarmTemp((ThermoSensorID)3));
                }
                finally
                {
                    // Only the process default is restored here; WithDevice restores this thread's
                    // culture.
                    CultureInfo.DefaultThreadCurrentCulture = defaultCulture;
                }
            });
        }

        [Fact]
        public void SensorReadingIsParsedAlikeUnderACommaDecimalCulture()
        {
            WithDevice((remote, port) =>
            {
                var sensor = new Cqv.DeviceTemperatureSensor(remote);
                var status = ThermoSensorStatus.UnKnown;
                port.EmurateParams.CommandDictionary["TC_CURRTEMP,1"].ResStr = "36.8,0";
                // Under de-DE a dot is not the decimal separator, so reading 36.8 back shows the
                // reply is parsed independently of the thread's culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                Assert.Equal(36.8f, sensor.GetCurrentTemp((ThermoSensorID)1, ref status));
            });
        }

        [Fact]
        public void ErrorReplyRaisesTheCommandExceptionWithTheDeviceErrorCode()
        {
            WithDevice((remote, port) =>
            {
                var wheel = new Cv1k.DeviceFW(remote) { ReturnParam1 = 3 };
                // SetPos(1) runs once before the FW_POS,1 entry is fetched; the test relies on
                // that entry being in the dictionary at this point.
                wheel.SetPos(1);
                var entry = port.EmurateParams.CommandDictionary["FW_POS,1"];
                entry.ReturnsError = true;
                entry.ErrCode = "30004";

                // The error code "30004" set on the entry must come back as the integer 30004 in
                // the exception's result.
                var ex = Assert.Throws<RemoteDeviceBaseCommandException>(() => wheel.SetPos(2));

                Assert.Equal(30004, ex.Result.ErrorCode);
            });
        }

        /// <summary>
        /// The system board answers ERROR 20101 while it is calculating: that error is read as a
        /// state, any other error still raises.
        /// </summary>
        [Fact]
        public void SystemStateReadsErrorWhileCalculatingAsAStateAndRaisesOtherErrors()
        {
            WithDevice((remote, port) =>
            {
                var utility = new Cqv.DeviceUtility(remote);
                // The entry is replaced with one answering "2", which the test expects to read as
                // SystemState.Idle.
                port.EmurateParams.CommandDictionary["SYS_STATE,1"] = new CmdResAct { MatchStr = "SYS_STATE,1", ResStr = "2" };

                Assert.Equal(SystemState.Idle, utility.GetSystemState());

                // A query the device refuses is answered "SYS_STATE,1,ERROR,<code>".
                var entry = port.EmurateParams.CommandDictionary["SYS_STATE,1"];
                entry.ReturnsError = true;
                entry.ResStr = "20101";
                Assert.Equal(SystemState.State_InCalculation, utility.GetSystemState());

                // Any other error code, 20102 here, must still raise instead of mapping to a
                // state.
                entry.ResStr = "20102";
                Assert.Throws<RemoteDeviceBaseCommandException>(() => utility.GetSystemState());
            });
        }

        /// <summary>
        /// The CQV Z motor maps its named positions onto the device's position numbers both ways; a
        /// number it does not know reads as UNKNOWN.
        /// </summary>
        [Fact]
        public void ZMotorPositionsAreMappedToDeviceNumbersAndAnUnknownNumberReadsUnknown()
        {
            WithDevice((remote, port) =>
            {
                var zMotor = new Cqv.DeviceZMotor(remote, 5000);

                // SAVED2 goes to the device as position number 4, which the emulator keeps as its
                // ZM_POS,1 reply, and GetPos maps 4 back to SAVED2.
                zMotor.SetPos(IZMotor_Pos.SAVED2);
                Assert.Equal("4", port.EmurateParams.CommandDictionary["ZM_POS,1"].ResStr);
                Assert.Equal(IZMotor_Pos.SAVED2, zMotor.GetPos());

                // Sending ZM_POS,1,7 on the raw link sets the emulator's position to 7, a number
                // with no named position.
                remote.SendBaseCommand(out _, "ZM_POS,1,7");
                Assert.Equal(IZMotor_Pos.UNKNOWN, zMotor.GetPos());
            });
        }

        /// <summary>
        /// With a command time-out of its own, a device that does not answer ends the call at that
        /// time-out with the link's exception, instead of the link's two-minute default.
        /// </summary>
        [Fact]
        public void NoAnswerWithinTheCommandTimeoutRaisesTheLinkException()
        {
            WithDevice((remote, port) =>
            {
                var utility = new Icm.DeviceICMUtility(remote) { ReturnParam1 = 3 };
                // Once disconnected, the emulator gives no reply, so GetINT(1000) can end only
                // through its own time-out.
                port.EmurateParams.IsDisConnected = true;
                var started = DateTime.Now;

                Assert.Throws<RemoteDeviceException>(() => utility.GetINT(1000));
                // The 30 s bound lies well below two minutes, so passing shows the call's own
                // time-out ended it.
                Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(30));
            });
        }
    }
}
