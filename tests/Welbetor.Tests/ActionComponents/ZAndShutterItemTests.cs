using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;
using Cqv = Welbetor.LS.ICM.Devices.DeviceCQV;
using Cv1k = Welbetor.LS.ICM.Devices.DeviceCV1k;

namespace Welbetor.Tests
{
    /// <summary>
    /// The Z move, Z step, DPC and shutter items over the device emulator, as the action list maker
    /// joins them. Z positions are set up so that a ZPosition of v um is the pulse (1000 + v) / 0.1
    /// (AF zero at 1 mm, 0.1 um per pulse).
    /// </summary>
    public class ZAndShutterItemTests
    {
        static void WithZ(Action<Cqv.DeviceZMotor, ZMotorModel> test)
        {
            var remote = DeviceEmulatorSite.Open(out var port);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var micronParPulse = ZPositionMotorWrap.MicronParPulse;
            ZPositionMotorWrap.MicronParPulse = 0.1m;
            ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = 1m;
            try
            {
                test(new Cqv.DeviceZMotor(remote, 5000), new ZMotorModel());
            }
            finally
            {
                ZPositionMotorWrap.MicronParPulse = micronParPulse;
                ZPositionMotorWrap.CurrentFieldsAFZeroPosition_mm = null;
                Thread.CurrentThread.CurrentCulture = culture;
                remote.Close();
            }
        }

        static FootPrintCursor Cursor(ZSetting z, params Channel[] channels)
        {
            var cursor = new FootPrintCursor { CurrentChannel = channels[0], CurrentChannels = new List<Channel>(channels) };
            cursor.ZMovementMatrix = new ZMovementMatrix(cursor) { Channels = channels, ZSetting = z, PriorityMode = EPriorityMode.ZStakingPriority };
            cursor.ZMovementMatrix.UpdatePositions();
            return cursor;
        }

        static Channel Ch(int number, decimal zOffset, MethodType method = MethodType.EpiFluorescence)
        {
            return new Channel
            {
                Number = number, Method = method, ZParameter = new ZParameter { ZOffset = zOffset },
                DPCParameter = new DPCParameter { DPCMode = DPCModeType.Simple, DeltaZ = 0.5m },
            };
        }

        // Records the emulated motor's pulse and the cursor's Z each time it runs.
        private class ZProbe : ActionItem
        {
            public Func<string> Read;
            public readonly List<string> Seen = new List<string>();
            public override ExecResult Exec(int index)
            {
                Seen.Add(Read());
                return base.Exec();
            }
        }

        /// <summary>
        /// The bottom move goes to the lowest plane of the matrix, and each Z step then reaches its
        /// own plane; channel 2's 1 um offset gives uneven planes 0, 1, 2, 3 um over two slices.
        /// </summary>
        [Fact]
        public void BottomMoveThenZSteps_ReachEachPlaneOfTheMatrixOnTheZMotor()
        {
            WithZ((zMotor, model) =>
            {
                var cursor = Cursor(new ZSetting { Range = 2, Slices = 2 }, Ch(1, 0), Ch(2, 1));
                var bottom = new ActionItemZMoveToBottomOnTheCurrentField
                {
                    ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor, ZSetting = new ZSetting { Range = 2, Slices = 2 },
                };
                var probe = new ZProbe { Read = () => zMotor.GetMove() + "/Z" + cursor.Z };
                var loop = new ActionCompositeZSupressBasic { FootPrintCursor = cursor, IndexCount = 2 };
                loop.Add(new ActionItemZRel { ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor, NumberOfSlices = 2, Stepheight = 20 });
                loop.Add(probe);

                ActionComposite.ExecAction(0, bottom);
                Assert.Equal(10000, zMotor.GetMove());
                loop.Exec();

                Assert.Equal(new[] { "10000/Z1", "10010/Z1", "10020/Z2", "10030/Z2" }, probe.Seen);
                Assert.Equal(3m, cursor.CurrentZPosition.Value_um);
                Assert.Equal(3m, model.CurrentZPosition.Value.Value_um);
            });
        }

        /// <summary>
        /// Without a matrix (soft focus) the Z step rises by its step height per slice and refuses
        /// an index past its slices.
        /// </summary>
        [Fact]
        public void ZStepWithoutMatrix_RisesByTheStepHeightAndRefusesAnIndexPastTheSlices()
        {
            WithZ((zMotor, model) =>
            {
                var cursor = new FootPrintCursor();
                new ActionItemZMove { ZPos = new ZPosition { Value_um = 5 }, ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor }.Exec(0);
                var step = new ActionItemZRel { ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor, NumberOfSlices = 3, Stepheight = 25 };

                step.Exec(0);
                step.Exec(1);
                step.Exec(2);

                Assert.Equal(10050 + 50, zMotor.GetMove());
                Assert.Equal(3, cursor.Z);
                Assert.Equal(10m, cursor.CurrentZPosition.Value_um);
                Assert.Throws<ArgumentOutOfRangeException>(() => step.Exec(3));
            });
        }

        /// <summary>
        /// In the Z-priority loop a channel set to the single (centre) slice still steps Z on every
        /// slice, but takes its image only on the centre one.
        /// </summary>
        [Fact]
        public void ZPriorityCentreSlice_StepsZOnEverySliceAndExposesOnlyAtTheCentre()
        {
            WithZ((zMotor, model) =>
            {
                var cursor = new FootPrintCursor();
                var ch = Ch(1, 0);
                ch.ZParameter.ZStackMode = EChannelZStackMode.Center1;
                new ActionItemZMove { ZPos = new ZPosition(), ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor }.Exec(0);
                var probe = new ZProbe { Read = () => zMotor.GetMove().ToString() };
                var loop = new ActionCompositeZSupressForZPriority
                {
                    FootPrintCursor = cursor, IndexCount = 3, ChannelModel = new SelectedChannelModel { CurrentChannel = ch },
                };
                loop.Add(new ActionItemZRel { ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor, NumberOfSlices = 3, Stepheight = 40 });
                loop.Add(probe);

                loop.Exec();

                Assert.Equal(new[] { "10040" }, probe.Seen);
                Assert.Equal(10080, zMotor.GetMove());
            });
        }

        /// <summary>
        /// A snap Z move (with backlash) reaches its position; a DPC channel's composite then steps
        /// to its second plane (2 x DeltaZ up) and runs the exposure cycle there once, while for a
        /// plain channel it runs nothing.
        /// </summary>
        [Fact]
        public void SnapMoveThenDpc_TakesTheSecondPlaneOnlyForADpcChannel()
        {
            WithZ((zMotor, model) =>
            {
                var dpcCh = Ch(1, 0, MethodType.CEBrightField);
                var cursor = Cursor(new ZSetting { Range = 4, Slices = 1 }, dpcCh);
                var snap = new ActionItemZMove
                {
                    ZPos = new ZPosition { Value_um = 2 }, ZMotorModel = model, DeviceZMotor = zMotor, FootPrintCursor = cursor,
                    DoZBackLashControl = true, ZBackDistance_pulse = 300,
                };
                var probe = new ZProbe { Read = () => zMotor.GetMove() + "@" + cursor.CurrentZPosition.Value_um.ToString("0.##") };
                var receptor = new ActionComposite();
                receptor.Add(probe);
                var dpc = new ActionCompositeDPC(model, zMotor, cursor, receptor);

                ActionComposite.ExecAction(0, snap);
                Assert.Equal(10020, zMotor.GetMove());
                dpc.Exec();
                Assert.Equal(new[] { "10030@3" }, probe.Seen);

                var plain = Cursor(new ZSetting { Range = 4, Slices = 1 }, Ch(2, 0));
                new ActionCompositeDPC(model, zMotor, plain, receptor).Exec();
                Assert.Single(probe.Seen);
            });
        }

        /// <summary>
        /// The shutter item opens and closes the beam-combiner shutter of the channel it is given
        /// and records the emission state.
        /// </summary>
        [Fact]
        public void Shutter_OpensAndClosesTheLaserShutterOfItsChannel()
        {
            var remote = DeviceEmulatorSite.Open(out var port);
            try
            {
                var beam = new Cv1k.DeviceBeamCombiner(remote) { ReturnParam1 = 3 };
                var beams = new BeamModel { Beams = new Dictionary<int, EachBeamModel> { { 2, new EachBeamModel() } } };
                var ch = new Channel { LightSource = new LightSourceParameter { Type = LightSourceType.Laser, LightSourceIndex = 2, Target = new Laser { LightSourceIndex = 2 } } };
                var shutter = new ActionItemShutter { BeamModel = beams, DeviceBeamCombiner = beam, ChangeChannel = ch, IsOpen = true };

                shutter.Exec(0);
                Assert.Equal(1, beam.GetSH(2));
                Assert.True(beams.Beams[2].UnderEmission);

                shutter.IsOpen = false;
                shutter.Exec(0);
                Assert.Equal(0, beam.GetSH(2));
                Assert.False(beams.Beams[2].UnderEmission);
            }
            finally
            {
                remote.Close();
            }
        }
    }
}
