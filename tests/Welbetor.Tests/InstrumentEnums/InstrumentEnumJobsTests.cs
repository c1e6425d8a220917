using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.AdministrationTool;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Jobs of the instrument program and its tools whose comparisons named enum members that
    /// nothing sets; they now compare the members the code sets for those states.
    /// </summary>
    public class InstrumentEnumJobsTests : DeviceManagerSite
    {
        static readonly object LoggerReady = FrameWorkServiceTests.Fw;

        /// <summary>
        /// On an instrument with the SS2000 handler the start makes the handler's collection
        /// attachments and loads them.
        /// </summary>
        [Fact]
        public void SS2000Instrument_StartLoadsTheCollectionAttachments()
        {
            Saved(EquipmentConfiguration.GenDefaultSS2000());
            StartUpLoaderTests.WriteFirstStartFolder();

            var appModel = new AppModel();
            appModel.LoadSettingFromFile();

            var equipment = appModel.EquipmentProvider;
            Assert.Equal(EHandlingMachineType.SS2000, equipment.Config.HandlingMachineType);
            Assert.Contains(equipment.AttachmentsInformation.CollectionAttachmentList,
                a => a.UsableContainerTypeList.Contains(EHandlingSampleContainerType.DirectMS));
        }

        /// <summary>
        /// The administration tool's deploy settings name the alarm definition file by the AlmDef
        /// resource.
        /// </summary>
        [Fact]
        public void AdministrationTool_DeploySettingsGiveTheAlarmDefinitionFile()
        {
            string previous = Provider.AlarmDefineFile;
            this.Cleanup.Add(() => Provider.AlarmDefineFile = previous);
            var deploy = DeploySetting.GenDefault();
            deploy.ResourceSet.Single(r => r.Name == EResourceFeature.AlmDef.ToString()).FileName = "AlarmDefineSite.xml";

            new OptionUnitSettingViewModel { SourceDeploy = deploy };

            Assert.Equal("AlarmDefineSite.xml", Provider.AlarmDefineFile);
        }

        /// <summary>
        /// A recording with soft focus at the first time point only reuses the offset found at a
        /// stage position instead of focusing there again.
        /// </summary>
        [Fact]
        public void Recording_SoftFocusOfTheFirstTimePointIsReused()
        {
            var stage = new StageModel();
            var key = new Coord<int> { X = 3, Y = 4 };
            Assert.True(ActionItemSoftFocus.IsExecImageAF(false, ERecordingMode.Rec, stage, key));

            stage.CoordSoftFocusOffsetDic[key] = new ZPosition();

            Assert.False(ActionItemSoftFocus.IsExecImageAF(false, ERecordingMode.Rec, stage, key));
            Assert.True(ActionItemSoftFocus.IsExecImageAF(true, ERecordingMode.Rec, stage, key));
        }

        /// <summary>
        /// Without a Z stack the channel step moves to the channel's Z offset in Z-priority order and
        /// stays at the focus in channel-priority order, as the Z stack's positions do.
        /// </summary>
        [Fact]
        public void ChannelStep_AppliesTheChannelZOffsetByThePriorityMode()
        {
            decimal previous = ZPositionMotorWrap.CurrentChannelZOffset_um;
            this.Cleanup.Add(() => ZPositionMotorWrap.CurrentChannelZOffset_um = previous);
            ChannelItemTests.WithItem((item, fw, cursor) =>
            {
                item.ChList[0].ZParameter.ZOffset = 1.5m;

                item.PriorityMode = EPriorityMode.ZStakingPriority;
                item.Exec(0);
                Assert.Equal(1.5m, ZPositionMotorWrap.CurrentChannelZOffset_um);

                item.PriorityMode = EPriorityMode.ChannelPriority;
                item.Exec(0);
                Assert.Equal(0m, ZPositionMotorWrap.CurrentChannelZOffset_um);
            });
        }

        /// <summary>
        /// A job that takes its areas from the previous job's analysis makes that job the detecting
        /// one and itself the measurement of the detected objects, which the validator checks.
        /// </summary>
        [Fact]
        public void TargetSearch_AnalyzedAreaJobFollowsADetectingJob()
        {
            var protocol = TargetSearchProtocol.GenDefault();
            protocol.MeasurementJobSettingList.Add(MeasurementJobSetting.GenDefault());
            protocol.MeasurementJobSettingList.Add(MeasurementJobSetting.GenDefault());
            protocol.MeasurementJobSettingList[1].UpdateProtocolOption.Mode = ProtocolUpdateMode.AnalyzedArea;
            var provider = new TargetSearchProtocolProvider();
            provider.SetProtocol(protocol);

            var items = new TargetSearchProtocolValidator().GetCkeckItemList(provider);

            Assert.Equal(TargetSearchProtocolValidator.MeasurementPurpose.DetectingObject, items[0].MeasurementPurpose);
            Assert.Equal(TargetSearchProtocolValidator.MeasurementPurpose.MeasureOfDetectedObject, items[1].MeasurementPurpose);
        }

        /// <summary>
        /// Before an exposure the acquisition sets the camera to the channel's exposure, gain (a
        /// value gain's value, a select gain's index: the default channels' gain) and binning.
        /// </summary>
        [Theory]
        [InlineData(false, 30)]
        [InlineData(true, 2)]
        public void Acquisition_SetsTheChannelsGainOnTheCamera(bool selected, int gain)
        {
            CameraAccessor camera = CameraFactory.CreateInstance(CameraParameterFactory.CreateDummyCameraParameter(), () => true);
            camera.IFunction.Open();
            this.Cleanup.Add(camera.IFunction.Close);
            var channel = new Channel
            {
                CameraSetting = new CameraSetting
                {
                    Camera = camera, Binning = 2,
                    Gain = selected ? (IGainParameter)new GainSelectParameter { Index = gain } : new GainValueParameter { Value = gain },
                },
                LightSource = new LightSourceParameter { Exposure = 50 },
            };
            var setterType = typeof(ImageAcquisition).GetNestedType("AcquisitionParamSetter", BindingFlags.NonPublic);
            var done = new ManualResetEvent(false);
            var setter = Activator.CreateInstance(setterType, channel, done, null, null, null);

            setterType.GetMethod("ThreadPoolCallback").Invoke(setter, new object[] { null });

            Assert.True(done.WaitOne(0));
            Assert.Equal(gain, camera.IProperty.Gain);
            Assert.Equal(2, camera.IProperty.Binning);
            Assert.Equal(50000u, camera.IProperty.ExposureTime_us);
        }
    }
}
