using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>The AppModel cluster of Model.Models: equipment, settings, image delivery, target search protocols.</summary>
    public class ModelsClusterTests : IDisposable
    {
        static readonly object LoggerReady = FrameWorkServiceTests.Fw;
        readonly string dir = Path.Combine(Path.GetTempPath(), "mc-" + Guid.NewGuid().ToString("N"));

        public ModelsClusterTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// An IOException during cleanup is ignored so that a file still held in the folder does
        /// not fail a test that already passed.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        [Fact]
        public void EquipmentProvider_LoadsTheConfigurationTheTestWrote_AndTurnsItsZLimitIntoPulses()
        {
            var config = EquipmentProvider.GenDefaultEquipmentConfigurationICM();
            config.MotorsSpecification.ZMotorLimit = 7.5m;
            config.MotorsSpecification.ZMotorResolution = 0.5m;
            var configPath = Path.Combine(dir, "EquipmentConfiguration.xml");
            config.Save(configPath);

            Directory.CreateDirectory(Path.Combine(dir, "UserContainer"));
            var provider = new EquipmentProvider();
            provider.LoadEquipmentFiles(configPath, Path.Combine(dir, "Attachment"), Path.Combine(dir, "Container"), Path.Combine(dir, "UserContainer"),
                Path.Combine(dir, "ObjectiveLensCalibrationList.xml"), Path.Combine(dir, "AutoFocusParameterList.xml"), Path.Combine(dir, "LaserCalibrationList.xml"),
                useDummyCamera: true, doCreateDefaultFile: true);

            // The default configuration differs from this value, so matching 7.5 shows the
            // provider read the file the test wrote.
            Assert.Equal(7.5m, provider.Config.MotorsSpecification.ZMotorLimit);
            // 7.5 mm = 7500 um at 0.5 um per pulse; without a container the normal limit applies.
            Assert.Equal(15000, provider.GetZMotorLimit_pulse());
        }

        [Fact]
        public void SettingProvider_HandsTheDriveMarginsOfTheSystemSettingToTheEstimates()
        {
            var system = SystemSetting.GenDefault();
            system.OtherSystemParameters.SystemDriveMarginGB = 1.5;
            system.OtherSystemParameters.DataDriveMarginGB = 2.5;

            // The provider itself is dropped. Assigning System is enough to push the margins into
            // EstimateIndexCalculater as bytes: 1.5 GB becomes 1.5e9.
            new SettingProvider { System = system };

            Assert.Equal(1.5e9, EstimateIndexCalculater.FreeMarginSystemDrive);
            Assert.Equal(2.5e9, EstimateIndexCalculater.FreeMarginDataDrive);
        }

        [Fact]
        public void ImageDeliverer_HandsImagesOn_InTheOrderTheyWereAcquired()
        {
            var context = new MeasurementContextViewModel(new MeasurementContext());
            using (var deliverer = new ImageDeliverer(context, null, null))
            {
                var first = new FootPrintCursor();
                var second = new FootPrintCursor();
                // The queue holds the acquisition order. A delivery waits until its own cursor is
                // at the head.
                deliverer.alignmentQueue.Enqueue(first);
                deliverer.alignmentQueue.Enqueue(second);

                // The second image is processed first: it has to wait for the first.
                var late = Task.Run(() => deliverer.DeliverNewImage(new DelivererDataPackage(), null, second));
                // If the call finished within 200 ms, it did not wait for the first image.
                Assert.False(late.Wait(200));

                deliverer.DeliverNewImage(new DelivererDataPackage(), null, first);
                Assert.True(late.Wait(5000));
                // Each delivery removes its cursor, so both are gone once the two have been handed
                // on.
                Assert.Empty(deliverer.alignmentQueue);
            }
        }

        [Fact]
        public void TargetSearchProtocolProvider_SavesUnderTheProtocolName_AndKeepsTheCreationOnResave()
        {
            var provider = new TargetSearchProtocolProvider();
            // Saving to a folder names the file after the protocol, TargetSearchProtocol.tpr.
            provider.Save(dir);
            var path = Path.Combine(dir, "TargetSearchProtocol.tpr");
            var saved = TargetSearchProtocol.Load(path);
            Assert.Equal("TargetSearchProtocol", saved.ProtocolInformation.Name);

            // The pause keeps the re-save's LastUpdateTime strictly after the creation time, even
            // with a coarse clock.
            Thread.Sleep(20);
            provider.Save(path, "second run");
            var resaved = TargetSearchProtocol.Load(path);

            Assert.Equal("second run", resaved.ProtocolInformation.Description);
            // A re-save must keep the first CreateTime and only move LastUpdateTime.
            Assert.Equal(saved.ProtocolInformation.CreateTime, resaved.ProtocolInformation.CreateTime);
            Assert.True(resaved.ProtocolInformation.LastUpdateTime > saved.ProtocolInformation.CreateTime);
        }

        /// <summary>
        /// The stub only counts loads, so the test can see how many jobs the run reached.
        /// </summary>
        class LoadCommand : ILoadMeasurementProtocol
        {
            public int Count;
            public CommandResult LoadMeasurementProtocolResultAtLast { get; } = new CommandResult();
            public void LoadMeasurementProtocolFromInstance(MeasurementProtocol loaded, bool suppressMessageWindow, bool changeOperationMode) { Count++; }
        }

        class RecordCommand : IStartRecordingCommand
        {
            public int Count;
            public event EventHandler CanExecuteChanged = delegate { };
            public event Action ExitRecording = delegate { };
            public CommandResult ResultAtLast { get; } = new CommandResult();
            public void ResetCommandResult() { ResultAtLast.Reset(); }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter)
            {
                // The second recording fails: the run has to end there.
                if (++Count == 2) ResultAtLast.UpdateResult(CommandResultType.Error, "camera lost");
            }
        }

        [Fact]
        public void TargetSearchProvider_RecordsTheJobsInTurn_AndEndsTheRunAtAFailedRecording()
        {
            var protocol = TargetSearchProtocol.GenDefault();
            // Three jobs are added. Because the second recording fails, the third is never loaded
            // or recorded, and both counts stop at 2.
            for (int i = 0; i < 3; i++) protocol.MeasurementJobSettingList.Add(MeasurementJobSetting.GenDefault());
            var provider = new TargetSearchProvider();
            provider.ProtocolProvider.SetProtocol(protocol);
            var load = new LoadCommand();
            var record = new RecordCommand();
            provider.Initialize(load, (a, b, c) => { }, record, null, null);
            var ended = new ManualResetEventSlim();
            // Waiting on this event is the only sign that the run has ended, since Start runs the
            // jobs off the test thread.
            provider.EndSequentialMeasurementEvent += ended.Set;

            provider.Start();

            Assert.True(ended.Wait(5000));
            Assert.Equal(2, load.Count);
            Assert.Equal(2, record.Count);
            // The failed recording's result and message become the provider's result.
            Assert.False(provider.ResultAtLast.IsCompleted);
            Assert.Equal("camera lost", provider.ResultAtLast.Message);
            // After a failure, the provider must be idle again so that a new run can start.
            Assert.True(provider.IsIdle);
        }

        [Fact]
        public void CVPostprocessController_RefusesJobs_WhileThePostProcessorIsNotConnected()
        {
            var controller = new CVPostprocessController();
            controller.Initialize();

            // Initialize without a connected post processor leaves IsInstallede false.
            Assert.False(controller.IsInstallede);
            // A null post process passes with no message. Only a real job needs the post
            // processor.
            Assert.Equal(Tuple.Create(true, (string)null), controller.Validate(dir, null));
            Assert.Equal(Tuple.Create(false, "Failed to access CV PostProcessor"), controller.Validate(dir, CVPPPostProcess.GenDefault()));
            Assert.False(controller.AddJob(dir, CVPPPostProcess.GenDefault(), p => { }).Item1);
        }
    }
}
