/*
 * Unit tests for several model helpers, each test standalone. They cover the continuation-task XML
 * that carries robot alarms and the answer chosen for them, and the SiLA command and parameter
 * checkers. They also cover laser and optical-slice calculations, the experiment-folder fallback,
 * a three-point peak fit, an LU solver, and OME XML serialization. The rest cover the map
 * directory index, Z movement positions, attachment filtering by machine type, and the robot state
 * tables. The test that changes the current directory and an environment variable restores both in
 * a finally block, because they are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    public class ModelModelsTests
    {
        /// <summary>The controller's answer, written into the task document as it comes back.</summary>
        private static string Choose(string continuationTaskXml, string taskType)
        {
            var doc = XDocument.Parse(continuationTaskXml);
            // Single throws when the document has no SelectedTask or more than one, or when its
            // TaskType is missing or repeated, so the helper also checks the shape of the
            // generated XML.
            doc.Descendants().Single(e => e.Name.LocalName == "SelectedTask")
               .Elements().Single(e => e.Name.LocalName == "TaskType").Value = taskType;
            return doc.ToString();
        }

        [Fact]
        public void RobotAlarm_GoesOutAsContinuationTask_AndTheChosenTaskComesBackAsItsButton()
        {
            var alarm = new Caution
            {
                Info = new AlarmInfo { Code = 42, Title = "Door", Message = "Door {0} open", Action = "Close it" },
                MsgArgs = new[] { "A" },
                DialogButtons = new[] { EDialogButton.Retry, EDialogButton.Abort },
            };

            // The message template "Door {0} open" is filled from MsgArgs, giving "Door A open".
            // The Retry and Abort buttons become the offered tasks RETRY and ABORT, in button
            // order.
            string xml = ContinuationTaskUtil.GetContinuationTaskXmlDocumentString(alarm);

            var doc = XDocument.Parse(xml);
            Assert.Equal("CAUTION", doc.Descendants().Single(e => e.Name.LocalName == "Level").Value);
            Assert.Equal("Door A open", doc.Descendants().Single(e => e.Name.LocalName == "Message").Value);
            Assert.Equal(new[] { "RETRY", "ABORT" },
                doc.Descendants().Where(e => e.Name.LocalName == "PossibleTask")
                   .Select(t => t.Elements().Single(e => e.Name.LocalName == "TaskType").Value));
            // A fresh task has no choice yet.
            Assert.Null(ContinuationTaskUtil.GetSelectedButton(xml, alarm.DialogButtons));

            // After the chosen task is written as ABORT, reading it back against the same buttons
            // maps it to the Abort button.
            Assert.Equal(EDialogButton.Abort, ContinuationTaskUtil.GetSelectedButton(Choose(xml, "ABORT"), alarm.DialogButtons));
        }

        [Fact]
        public void ContinuationTask_OnlyOfferedTasksCount_AndBrokenAnswersGiveNoChoice()
        {
            var buttons = new[] { EDialogButton.Retry, EDialogButton.Abort };
            var alarm = new Alarm { Info = new AlarmInfo { Code = 1 }, DialogButtons = buttons };
            string xml = ContinuationTaskUtil.GetContinuationTaskXmlDocumentString(alarm);

            // STOP is a known task type but was not offered for these buttons.
            Assert.Null(ContinuationTaskUtil.GetSelectedButton(Choose(xml, "STOP"), buttons));
            // Text that is not XML gives no choice rather than an exception.
            Assert.Null(ContinuationTaskUtil.GetSelectedButton("<not a task", buttons));

            // An alarm without buttons still offers CLOSE alone.
            var noButtons = new Alarm { Info = new AlarmInfo { Code = 2 } };
            string closeOnly = ContinuationTaskUtil.GetContinuationTaskXmlDocumentString(noButtons);
            Assert.Equal(new[] { "CLOSE" },
                XDocument.Parse(closeOnly).Descendants().Where(e => e.Name.LocalName == "PossibleTask")
                   .Select(t => t.Elements().Single(e => e.Name.LocalName == "TaskType").Value));
            // With no buttons passed at all, the CLOSE answer still maps to the Close button.
            Assert.Equal(EDialogButton.Close, ContinuationTaskUtil.GetSelectedButton(Choose(closeOnly, "CLOSE"), null));
        }

        [Fact]
        public void RobotCommand_OnlyDeclaredCommandsAndCheckedParametersPass()
        {
            var maker = new ReturnValueMaker();
            SiLAReturnValue ok = maker.MakeReturnValue(ReturnCodes.Success, "", TimeSpan.Zero);
            // Only SetGripper has a checker registered, and it always returns the success value
            // made above.
            var methods = new MethodInfoChecker
            {
                ReturnValueMaker = maker,
                Chekers = new Dictionary<string, Func<SiLAReturnValue>> { { "SetGripper", () => ok } },
            };

            // CheckMethodName accepts a declared command and gives Error for a name the device
            // does not declare.
            Assert.Equal((int)ReturnCodes.Success, methods.CheckMethodName("SetGripper").returnCode);
            Assert.Equal((int)ReturnCodes.Error, methods.CheckMethodName("MakeCoffee").returnCode);
            // A declared command without a registered checker fails.
            Assert.Equal((int)ReturnCodes.Error, methods.CheckMethodParameter("SetLinear").returnCode);
            Assert.Equal((int)ReturnCodes.Success, methods.CheckMethodParameter("SetGripper").returnCode);

            // The GripperPos checker returns Success only for the value "Open"; any other value
            // gives ParameterError.
            var parameters = new ParamInfoChecker
            {
                ReturnValueMaker = maker,
                Chekers = new Dictionary<string, Func<Parameter, SiLAReturnValue>>
                {
                    { "GripperPos", p => maker.MakeReturnValue((string)p.Item == "Open" ? ReturnCodes.Success : ReturnCodes.ParameterError, "bad position", TimeSpan.Zero) },
                },
            };
            // A local helper that builds a string GripperPos parameter with the given value.
            Parameter gripper(string v) => new Parameter { name = "GripperPos", parameterType = AllowedType.String, Item = v };

            Assert.Equal((int)ReturnCodes.Success, parameters.CheckParameter(new ParameterSet { Parameter = new[] { gripper("Open") } }).returnCode);
            // Any code other than Success counts as a failure, so only inequality is asserted.
            Assert.NotEqual((int)ReturnCodes.Success, parameters.CheckParameter(new ParameterSet { Parameter = new[] { gripper("Sideways") } }).returnCode);
            // A parameter the device does not declare makes the whole set fail.
            var unknown = new Parameter { name = "Colour", parameterType = AllowedType.String, Item = "red" };
            Assert.NotEqual((int)ReturnCodes.Success, parameters.CheckParameter(new ParameterSet { Parameter = new[] { gripper("Open"), unknown } }).returnCode);
        }

        [Fact]
        public void LaserParameter_WithNoCalibrationRatio_KeepsPowerAndExposure()
        {
            var config = EquipmentConfiguration.GenDefaultICM();
            var laser = config.LightSourceList.OfType<Laser>().First();
            var channels = new ChannelList { new Channel { LightSource = new LightSourceParameter { Name = laser.Name, Power = 40, Exposure = 100, Target = laser } } };

            // The calibration list is empty, so no ratio applies to the laser and the power of 40
            // and exposure of 100 stay as they were.
            new ChannelUtil(config).UpdateLaserParameter(channels, new LaserCalibrationList());

            Assert.Equal(40m, channels[0].LightSource.Power);
            Assert.Equal(100, channels[0].LightSource.Exposure);
        }

        [Fact]
        public void OpticalSliceThickness_OfANonFluorescentChannel_TakesItsFixed600nmInMicrometres()
        {
            var lens = EquipmentConfiguration.GenDefaultICM().ObjectiveLenses.First();
            var phase = new Channel { Method = MethodType.PhaseContrast, Emission = new EmissionFilterSetting() };
            var fluorescence600 = new Channel { Method = MethodType.Fluorescence, Emission = new EmissionFilterSetting { Target = new EmissionFilter { WaveLength = 600 } } };

            // The phase contrast channel has no emission filter, yet its thickness equals that of
            // a fluorescence channel filtered at 600 nm, which shows that 600 nm stands in for
            // non-fluorescent methods.
            Assert.Equal(OMEMeasurementResultMaker.CalcOpticalSliceThickness_um(null, lens, fluorescence600),
                OMEMeasurementResultMaker.CalcOpticalSliceThickness_um(null, lens, phase));
        }

        [Fact]
        public void ExperimentFolder_ThatExistsOnNoListedDrive_FallsBackToTheSystemDrivesDefault()
        {
            // A relative path has no drive root, so it lies on no valid drive.
            var system = Path.Combine(Path.GetTempPath(), "expfolder-" + Guid.NewGuid().ToString("N"));
            // "Stored" exists relative to the new current directory, so the folder is found on
            // disk even though its path names no drive.
            Directory.CreateDirectory(Path.Combine(system, "Stored"));
            var oldDirectory = Environment.CurrentDirectory;
            var oldDrive = Environment.GetEnvironmentVariable("SystemDrive");
            try
            {
                // The current directory and SystemDrive are process-wide; both are saved above and
                // restored in finally.
                Environment.CurrentDirectory = system;
                Environment.SetEnvironmentVariable("SystemDrive", system);

                // The expected value is the default experiment folder under the system root
                // folder, computed by the same helpers the fallback uses.
                Assert.Equal(UserFolderInfo.GetDefaultExperimentFolder(FolderUtil.GetSystemRootFolder()), Experiment.DependExperimentFolder("Stored"));
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
                Environment.SetEnvironmentVariable("SystemDrive", oldDrive);
                Directory.Delete(system, true);
            }
        }

        [Fact]
        public void FocusPeak_IsTheVertexOfTheParabolaThroughThreeSamples()
        {
            // y = 4 - (x - 1)^2 sampled at 0, 1.5 and 3.
            Point peak = FindMaxFrom3Point.GetMaxpoint(new Point(0, 3), new Point(1.5, 3.75), new Point(3, 0), 0, out double range);

            // The last argument is the number of decimal places compared, allowing for
            // floating-point rounding.
            Assert.Equal(1.0, peak.X, 9);
            Assert.Equal(4.0, peak.Y, 9);
            // Width of the parabola at height 0: the roots are -1 and 3.
            Assert.Equal(4.0, range, 9);
        }

        [Fact]
        public void LUSolve_SolvesTheLinearSystem()
        {
            // The system reads 2x + y + z = 5, 4x - 6y = -2 and -2x + 7y + 2z = 9. Putting in x =
            // 1, y = 1, z = 2 gives 2 + 1 + 2 = 5, 4 - 6 = -2 and -2 + 7 + 4 = 9.
            var a = new double[,] { { 2, 1, 1 }, { 4, -6, 0 }, { -2, 7, 2 } };
            var b = new[] { 5.0, -2.0, 9.0 };

            // The 3 is the size of the system; the dump text is not checked.
            double[] x = LUSolve.GetAnswer(a, b, 3, out string dump);

            Assert.Equal(1.0, x[0], 9);
            Assert.Equal(1.0, x[1], 9);
            Assert.Equal(2.0, x[2], 9);
        }

        [Fact]
        public void MeasurementResultMetadata_PlateImagesAndInstrument_RoundTripThroughOmeXml()
        {
            // Items is a mixed array, so the round trip must bring back each element as its own
            // class in its original order.
            var ome = new OME.OME
            {
                UUID = "urn:uuid:1",
                Items = new object[]
                {
                    new OME.Instrument { ID = "Instrument:0" },
                    new OME.Image { ID = "Image:0", Name = "A01" },
                    new OME.Plate { ID = "Plate:0", Name = "plate", Rows = 8, RowsSpecified = true },
                    new OME.StructuredAnnotations(),
                },
            };

            string xml = StringSerializer<OME.OME>.EncodeToXML(ome);
            var back = StringSerializer<OME.OME>.DecodeFromXML(xml);

            Assert.Equal(new[] { typeof(OME.Instrument), typeof(OME.Image), typeof(OME.Plate), typeof(OME.StructuredAnnotations) },
                back.Items.Select(i => i.GetType()));
            Assert.Equal("A01", ((OME.Image)back.Items[1]).Name);
            // RowsSpecified follows the XmlSerializer Specified pattern: without it the optional
            // Rows value would not be written and would read back unset.
            Assert.Equal(8, ((OME.Plate)back.Items[2]).Rows);
            // The plate is written in the SPW schema, as OME readers expect.
            Assert.Contains("http://www.openmicroscopy.org/Schemas/SPW/2013-06", XDocument.Parse(xml).Descendants().Single(e => e.Name.LocalName == "Plate").Name.NamespaceName);
        }

        /// <summary>
        /// Builds a channel with a number, method and Z offset, plus an optional DPC parameter.
        /// </summary>
        private static Channel ZChannel(int number, MethodType method, decimal zOffset, DPCParameter dpc = null)
        {
            return new Channel { Number = number, Method = method, ZParameter = new ZParameter { ZOffset = zOffset }, DPCParameter = dpc };
        }

        [Fact]
        public void MapDirIndex_SavedTwiceForOneRecordFolder_ReadsBackEveryWell()
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mapdir-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                var data = new MapDirData();
                foreach (var well in new[] { 1, 2 })
                {
                    // Each well is added, given its intensity and saved in turn. The second save
                    // has to keep well 1's entry in the index file and add well 2's.
                    data.AddMapDir(well, false, 10m, "W" + well);
                    data.SetMapIntensity(1, 0, 100 * well, well);
                    data.SaveMapDirIndex("Rec", folder);
                }

                var read = new MapPreDir();
                read.ReadMapDirXML(System.IO.Path.Combine(folder, MapPreDir.MAP_DIRECTORY_XML_FILE_NAME));
                // Each entry's DirPath joins the record folder with the well's map folder name by
                // a backslash, and the maximum intensity for key 1 is 100 times the well number.
                Assert.Equal(new[] { "1 Rec\\W1 100", "2 Rec\\W2 200" }, read.ListMapIndex.Select(m => m.WellIndex + " " + m.DirPath + " " + m.MaxIntensityDic[1]));
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ZPositions_OffsetsCountOnlyInZStackPriority_AndDpcAddsPlanesAroundEachSlice()
        {
            var z = new ZSetting { Range = 2, Slices = 2 };   // slices at 0 and 2 um
            var channels = new[] { ZChannel(1, MethodType.EpiFluorescence, 0), ZChannel(2, MethodType.EpiFluorescence, 1) };

            // In Z-stack priority each slice is imaged once per channel at slice plus offset:
            // slice 0 gives 0 and 1, slice 2 gives 2 and 3. SubCursor numbers every position in
            // turn.
            var zStack = ZMovementMatrix.GetPositions(channels, z, false, EPriorityMode.ZStakingPriority);
            Assert.Equal(new[] { 0m, 1m, 2m, 3m }, zStack.Select(p => p.Position));
            Assert.Equal(new[] { 0, 1, 2, 3 }, zStack.Select(p => p.SubCursor));

            // Channel priority drops the offsets: both channels share each plane.
            var channelFirst = ZMovementMatrix.GetPositions(channels, z, false, EPriorityMode.ChannelPriority);
            // Here SubCursor counts slices rather than positions.
            Assert.Equal(new[] { 0m, 0m, 2m, 2m }, channelFirst.Select(p => p.Position));
            Assert.Equal(new[] { 0, 0, 1, 1 }, channelFirst.Select(p => p.SubCursor));

            // A DPC channel images -DeltaZ and +DeltaZ around each slice, but only when DPC is on.
            var dpc = new[] { ZChannel(1, MethodType.CEBrightField, 0, new DPCParameter { DPCMode = DPCModeType.Simple, DeltaZ = 0.5m }) };
            // With DeltaZ 0.5, slice 0 gives -0.5 and 0.5 and slice 2 gives 1.5 and 2.5. The slice
            // planes themselves are not imaged.
            Assert.Equal(new[] { -0.5m, 0.5m, 1.5m, 2.5m }, ZMovementMatrix.GetPositions(dpc, z, true, EPriorityMode.ZStakingPriority).Select(p => p.Position));
            Assert.Equal(new[] { 0m, 2m }, ZMovementMatrix.GetPositions(dpc, z, false, EPriorityMode.ZStakingPriority).Select(p => p.Position));
        }

        [Fact]
        public void Attachments_DefaultsWrittenToTheConfigurationFolderLoadBack_AndEachMachineSeesOnlyItsKinds()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h044-att-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                // The defaults are written for a CQ with no handling machine, yet the folder also
                // holds the ICM attachments read below.
                AttachmentsInformation.GenDefault(folder, EMachineType.CQ, EHandlingMachineType.Nothing);

                var loaded = new AttachmentsInformation { FilterMode = EMachineType.ICM };
                loaded.LoadAttachments(folder);
                Assert.Equal(EAttachmentType.ICMAttachment, loaded.GetAttachmentFromID("1").AttachmentType);
                // ID 0 is both the ICM and the CQ environment attachment; each machine sees its own.
                Assert.Equal(EAttachmentType.ICMAttachmentEnviroment, loaded.GetAttachmentFromID("0").AttachmentType);

                // Changing FilterMode after loading changes what lookups return without reading
                // the folder again.
                loaded.FilterMode = EMachineType.CQ;
                Assert.Null(loaded.GetAttachmentFromID("1"));
                Assert.Equal(EAttachmentType.CQAttachmentEnviroment, loaded.GetAttachmentFromID("0").AttachmentType);
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RobotStateTables_TriggersAreTheStatesTheyLeadTo_AndUnlistedTriggersThrow()
        {
            // ResetMgr puts the machine in Startup before any trigger.
            var main = new SilaStateManager();
            main.ResetMgr();
            Assert.Equal("Startup", main.ActiveState.State);

            // The device manager's debug setter fires (int)State.X; each must land in X.
            foreach (var state in new[] { State.Resetting, State.Standby, State.Initializing, State.Idle, State.Busy, State.ErrorHandling })
            {
                // Each trigger is accepted from the state the previous one reached, so the loop
                // depends on this order of states.
                main.ChangeState(this, new RobotStateEventArgs((int)state));
                Assert.Equal(state.ToString(), main.ActiveState.State);
            }
            // ErrorHandling accepts no Pause: the state stays.
            Assert.Throws<KeyNotFoundException>(() => main.ChangeState(this, new RobotStateEventArgs((int)TransitionState.Pause)));
            // The throw comes from the transition table lookup, and the active state is left
            // unchanged.
            Assert.Equal("ErrorHandling", main.ActiveState.State);

            var sub = new SilaSubStateManager();
            sub.ResetMgr();
            Assert.Equal("Processing", sub.ActiveState.State);
            // Processing goes through PauseRequested to AsynchPaused, and Wake returns it to
            // Processing.
            sub.ChangeState(this, new RobotStateEventArgs((int)Substate.PauseRequested));
            sub.ChangeState(this, new RobotStateEventArgs((int)Substate.AsynchPaused));
            Assert.Equal("AsynchPaused", sub.ActiveState.State);
            sub.ChangeState(this, new RobotStateEventArgs((int)TransitionSubstate.Wake));
            Assert.Equal("Processing", sub.ActiveState.State);
        }
    }
}
