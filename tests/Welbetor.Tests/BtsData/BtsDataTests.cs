using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.BTS.Measurement.Data.Dispense;
using Welbetor.LS.BTS.Portal;
using Xunit;
using BtsTargetWell = Welbetor.LS.BTS.Measurement.Data.TargetWell;

namespace Welbetor.Tests
{
    public class BtsDataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose removes.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bts-" + Guid.NewGuid().ToString("N"));

        public BtsDataTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private static MeasurementSetting MakeSetting()
        {
            // Three columns and two rows make target well (2,3) the last well of the plate.
            var ms = new MeasurementSetting { ProductID = 3, Application = "Test", Columns = 3, Rows = 2 };
            ms.LightSourceList.LightSource.Add(new LightSource { Name = "488nm", Type = "Laser", WaveLength = 488, Power = 50 });
            var ch = new Channel { Ch = 1, Target = "Nucleus", Objective = "10x", Method = "Confocal", Acquisition = "Camera1", ExposureTime = 100, Color = "#ff0000ff" };
            ch.LightSourceName.Add("488nm");
            ms.ChannelList.Channel.Add(ch);

            var tl = new Timeline { Name = "T1", InitialTime = 0, Period = 100, Interval = 30, ExpectedTime = 10, Color = "#ff00ff00" };
            tl.WellSequence.IsSelected = true;
            tl.WellSequence.TargetWell.Add(new BtsTargetWell { Row = 2, Column = 3 });
            var fp = new FixedPosition();
            fp.Point.Add(new Point { X = 1.5, Y = -2 });
            tl.PointSequence.FixedPosition.Add(fp);
            var acquire = new ActionAcquire { XOffset = 1, ZOffset = 2 };
            acquire.Ch.Add(1);
            var acquire3D = new ActionAcquire3D { TopDistance = 5, BottomDistance = -5, SliceLength = 2, ImageProcessing = ImageProcessing.MAXIMUM };
            acquire3D.Ch.Add(1);
            tl.ActionList.ActionItem.Add(acquire);
            tl.ActionList.ActionItem.Add(acquire3D);
            ms.Timelapse.Timeline.Add(tl);
            return ms;
        }

        [Fact]
        public void MeasurementSetting_SavedWithValidation_LoadsBackEqual()
        {
            var ms = MakeSetting();
            string path = Path.Combine(dir, "setting" + MeasurementSetting.FILE_EXTENSION);

            // True validates against the schema on both save and load.
            ms.SaveFile(path, true);
            var loaded = MeasurementSetting.LoadFile(path, true);

            // Comparing the serialized XML checks every field at once, including the two action
            // kinds.
            Assert.True(XNode.DeepEquals(ms.SerializeToXml(), loaded.SerializeToXml()));
            var actions = loaded.Timelapse.Timeline[0].ActionList.ActionItem;
            Assert.Equal(ImageProcessing.MAXIMUM, ((ActionAcquire3D)actions[1]).ImageProcessing);
            // Only channel 1 is defined, so it is the only image channel.
            Assert.Equal(new[] { 1 }, loaded.GetImageChannels().Select(c => c.Ch));
        }

        [Fact]
        public void FreshAcquire3D_IsNotWritten3D_WithoutHanging()
        {
            // Slice length zero, top equal to bottom: one slice.
            var read = Task.Run(() => new ActionAcquire3D().IsWirte3D);
            // Waiting with a timeout turns a hang in IsWirte3D into a failed test instead of a
            // stalled run.
            Assert.True(read.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(read.Result);
        }

        [Fact]
        public void WellPlateProduct_SavedAgainToALoadedPath_LoadsTheSavedData()
        {
            string path = Path.Combine(dir, "plate" + WellPlateProduct.FILE_EXTENSION);
            new WellPlateProduct { Name = "P", Manufacturer = "M", WellShape = WellPlateProduct.WELLSHAPE_ROUND, BottomMaterial = WellPlateProduct.MATERIAL_GLASS, Columns = 12, Rows = 8 }.SaveFile(path, false);
            var product = WellPlateProduct.LoadFile(path, false);

            // Saving back to the path just loaded must replace the file, and the reload must see
            // the new value rather than the old one.
            product.Columns = 24;
            product.SaveFile(path, false);

            Assert.Equal(24, WellPlateProduct.LoadFile(path, false).Columns);
        }

        [Fact]
        public void MeasurementData_LogWrittenByFastWriter_LoadsWithLoadFile()
        {
            string path = Path.Combine(dir, MeasurementData.FILE_NAME);
            var records = new[]
            {
                new MeasurementRecord { Type = "IMG", Time = new DateTime(2020, 1, 2, 3, 4, 5), Row = 1, Column = 2, Ch = 1, Value = "W0001F0001T0001Z001C1.tif" },
                new MeasurementRecord { Type = "IMG", Time = new DateTime(2020, 1, 2, 3, 4, 6), Row = 1, Column = 2, Ch = 1, ZImageProcessing = ImageProcessing.MAXIMUM, Value = "W0001F0001T0001Z000C1.tif" },
            };

            // One record per writer, as a log grows over a measurement: the second reopens the file.
            foreach (var rec in records)
            {
                // Each writer reopens the file; SeekToTail has to land where the previous writer
                // closed the root so that the second record goes inside it.
                using (var writer = new MeasurementData.FastWriter(path))
                {
                    writer.SeekToTail();
                    writer.WriteLine(rec.SerializeToXml().ToString(SaveOptions.DisableFormatting));
                    // The root is closed after every record, so the file is complete XML whenever
                    // a writer is closed.
                    writer.WriteCloseRoot();
                }
            }

            var data = MeasurementData.LoadFile(path, true);

            // Both records must come back in the order written.
            Assert.Equal(2, data.MeasurementRecord.Count);
            for (int i = 0; i < records.Length; i++)
            {
                Assert.True(XNode.DeepEquals(records[i].SerializeToXml(), data.MeasurementRecord[i].SerializeToXml()));
            }
        }

        [Fact]
        public void LoadFile_MissingFile_Throws()
        {
            Assert.Throws<FileNotFoundException>(() => MeasurementSetting.LoadFile(Path.Combine(dir, "none.mes"), false));
        }

        [Fact]
        public void MeasurementSetting_WrongContent_IsRejected()
        {
            // A root the schema does not declare fails validation.
            string wrongRoot = Path.Combine(dir, "wrongroot.mes");
            // The file is well formed XML; only the schema check rejects it, which needs
            // validation on.
            new XDocument(new XElement(XmlUtil.NS + "NotASetting")).Save(wrongRoot);
            Assert.Throws<InvalidMeasurementSettingException>(() => MeasurementSetting.LoadFile(wrongRoot, true));

            // An action element of unknown kind stops the load.
            var element = MakeSetting().SerializeToXml();
            // The unknown action is added to the only action list; the error message names it.
            element.Descendants(ActionList.ELEMENT_NAME).Single().Add(new XElement(XmlUtil.NS + "ActionTeleport"));
            var ex = Assert.Throws<InvalidMeasurementSettingException>(() => new MeasurementSetting().DeserializeFromXml(element));
            Assert.Contains("ActionTeleport", ex.Message);
        }

        [Fact]
        public void OlderSettingWithoutLaterAttributes_LoadsWithFallbacks()
        {
            var element = MakeSetting().SerializeToXml();
            // These attributes are removed to imitate a file written before they existed.
            element.Descendants(Timeline.ELEMENT_NAME).Single().Attribute(XmlUtil.NS + "OverrideExpectedTime").Remove();
            var acquireElement = element.Descendants(ActionAcquire.ELEMENT_NAME).Single();
            acquireElement.Attribute(XmlUtil.NS + "IgnoreSoftFocus").Remove();
            acquireElement.Attribute(XmlUtil.NS + "ConnectedAction").Remove();
            // A well value that is not a boolean.
            element.Descendants(BtsTargetWell.ELEMENT_NAME).Single().Value = "yes";

            var ms = new MeasurementSetting();
            ms.DeserializeFromXml(element);

            var tl = ms.Timelapse.Timeline[0];
            Assert.False(tl.OverrideExpectedTime);
            var acquire = (ActionAcquire)tl.ActionList.ActionItem[0];
            Assert.False(acquire.IgnoreSoftFocus);
            // A missing ConnectedAction reads as -2, and the missing flags read as false.
            Assert.Equal(-2, acquire.ConnectedAction);
            // A well flag that is not a boolean reads as not selected.
            Assert.False(tl.WellSequence.TargetWell[0].Value);
        }

        [Fact]
        public void Timeline_MergeWith_ShiftsPastOccupiedTimeAndInsertsInOrder()
        {
            var first = new Timeline { Name = "A", InitialTime = 0, Period = 100, Interval = 30, ExpectedTime = 10 };
            // Points at 0, 30, 60 and 90 fall within the period of 100, so there are four.
            Assert.Equal(4, first.TimePointCount);
            var timepoints = first.Segmentalize(); // 0-10, 30-40, 60-70, 90-100

            var second = new Timeline { Name = "B", InitialTime = 5, Period = 40, Interval = 20, ExpectedTime = 10 };
            // MergeWith returns true when it had to move the start, and inserts B's segments into
            // the list in time order.
            bool moved = second.MergeWith(timepoints);

            Assert.True(moved);
            // 5 collides with A 0-10, so B moves to 10; then its 30-40 collides, so it moves to 20.
            Assert.Equal(20, second.InitialTime);
            // B keeps two points, 20 apart, so after the move it takes 20-30 and 40-50 between A's
            // slots.
            Assert.Equal(new[] { "A:0->10", "B:20->30", "A:30->40", "B:40->50", "A:60->70", "A:90->100" },
                timepoints.Select(s => s.ToString()));
        }

        [Fact]
        public void CheckDispenseWell_AcceptsOnlyTargetWellsThatAreDispensed()
        {
            var ds = new DispenseSetting();
            var dest = new DestinationWellMapping { Rows = 2, Columns = 3 };
            dest.DestinationWell.Add(new DestinationWell { Row = 1, Column = 1, Index = 1 });
            dest.DestinationWell.Add(new DestinationWell { Row = 2, Column = 3, Index = 1 });
            ds.DestinationWellMapping.Add(dest);
            var src = new SourceWellMapping { Rows = 1, Columns = 1 };
            src.SourceWell.Add(new SourceWell { Row = 1, Column = 1, Index = 1 });
            ds.SourceWellMapping.Add(src);
            var op = new OperationParameter { Rows = 2, Columns = 3 };
            op.TargetWell.Add(new Welbetor.LS.BTS.Measurement.Data.Dispense.TargetWell { Row = 1, Column = 1 });
            op.TargetWell.Add(new Welbetor.LS.BTS.Measurement.Data.Dispense.TargetWell { Row = 2, Column = 3 });
            ds.OperationParameter.Add(op);
            var util = new MultipleDispenseUtil();
            util.Add("reagent", ds);
            // Arrange runs once all settings are added and before any check.
            util.Arrange();

            var ms = MakeSetting();
            var tl = ms.Timelapse.Timeline[0];
            // The action names the setting by the key given to util.Add; 0 selects this timeline.
            tl.ActionList.ActionItem.Add(new ActionDispense { DispenseSettingName = "reagent" });
            Assert.True(util.CheckDispenseWell(ms, 0)); // target (2,3) is dispensed

            // (1,2) lies in the plate but is not among the operation's target wells (1,1) and
            // (2,3).
            tl.WellSequence.TargetWell.Add(new BtsTargetWell { Row = 1, Column = 2 });
            Assert.False(util.CheckDispenseWell(ms, 0)); // (1,2) is not
        }
    }
}
