using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Utility.CV8kMetadataCreator;
using Xunit;
using CV8k = Welbetor.LS.ICM.Utility.CV8kMetadataCreator.CV8kMetadataCreator;

namespace Welbetor.Tests
{
    // The .mes, .mrf and .mlf writers (MeasurementSettingCreator, MeasurementDetailCreator and
    // MeasurementLogCreator, which reaches MeasurementSettingCreator's static ColorConverter) need
    // WPF's PresentationCore, which Mono lacks; these tests cover the plate files and the rules.
    public class MetadataCreatorTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "cv8k-" + Guid.NewGuid().ToString("N"));

        public MetadataCreatorTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Two wells share one setting. Each fieldsPerArea entry adds an area with that many fields
        /// spaced 100 apart in X, so (1, true, false, 1, 4) gives a one-field area and a four-field
        /// area. SUM images are never saved.
        /// </summary>
        private static MeasurementProtocol MakeProtocol(int slices, bool slice, bool mip, params int[] fieldsPerArea)
        {
            var sameWell = new Well { Areas = new List<Area>() };
            foreach (var count in fieldsPerArea)
            {
                var area = new Area();
                for (int i = 0; i < count; i++)
                {
                    area.Fields.Add(new Field { X = 100 * i, Y = 0 });
                }
                sameWell.Areas.Add(area);
            }
            // The two wells carry no areas of their own; the shared SameSetting holds them.
            var wells = new Wells { UsesSameSettingParWell = true, SameSetting = sameWell };
            wells.Add(new Well { Number = 1, Column = 1, Row = 1 });
            wells.Add(new Well { Number = 2, Column = 2, Row = 1 });
            return new MeasurementProtocol
            {
                ImagingProtocol = new ImagingProtocol
                {
                    Wells = wells,
                    ZSetting = new ZSetting { Slices = slices, Range = 10 },
                    ImageFileInfo = new SaveImageFileInfo { ExistsSlice = slice, ExistsMIP = mip, ExistsSUM = false },
                },
            };
        }

        private static SystemSetting MakeSystem(CVMetadataOutputTarget target)
        {
            var system = new SystemSetting();
            system.CVMetadataSystemParameter.OutputTarget = target;
            return system;
        }

        private static UserSetting MakeUser()
        {
            // Output is on and folder dividing is off, so each test trips only the rule it sets up
            // itself.
            var user = new UserSetting { CV8kMetadataParameter = CV8kMetadataParameter.GenDefault(), OtherUserParameters = new OtherUserParameters() };
            user.CV8kMetadataParameter.IsOutput = true;
            user.OtherUserParameters.FolderDividingMethod = EFolderDividingMethod.None;
            return user;
        }

        [Fact]
        public void PlateFiles_WrittenIntoMeasurementFolder_LoadBack()
        {
            var protocol = MakeProtocol(1, true, false, 1);
            // A Measurement target yields exactly one parameter, for the measurement folder.
            var parameter = CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(protocol, MakeSystem(CVMetadataOutputTarget.Measurement), MakeUser(), null).Single();
            Assert.Equal(OutputFolderType.Measurement, parameter.OutputFolderType);

            var container = new Microplate
            {
                ID_Number = "96", Manufacturer = "Maker", ProductID = "P1",
                ColumnCount = 12, RowCount = 8, Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.35m,
                ColumnPitch_mm = 9, RowPitch_mm = 9, WellShape = ShapeType.Rectangle,
                CoverGlassMaterial = MaterialType.Glass,
            };
            // As the instrument program does at measurement start: product, then plate.
            var wpp = CV8k.CreateWellPlateProduct(container, null, null);
            string wppPath = Path.Combine(dir, CV8k.GetWellPlateProductFileName(container));
            wpp.SaveFile(wppPath, true, parameter.IsValidateXML);
            // With this parameter's suffix the name stays "Plate01", as the file list below shows.
            string plateName = CV8k.GetPlateName("Plate01", parameter.WPINameSuffix);
            var wpi = CV8k.CreateWellPlate(plateName, "test plate", wpp);
            string wpiPath = Path.Combine(dir, CV8k.GetWellPlateFileName(plateName));
            wpi.SaveFile(wpiPath, parameter.IsValidateXML);

            // The product file is named from ID_Number, Manufacturer and ProductID: "96", "Maker"
            // and "P1" give 96_Maker_P1.wpp.
            Assert.Equal(new[] { "96_Maker_P1.wpp", "Plate01.wpi" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            var loadedProduct = WellPlateProduct.LoadFile(wppPath, true);
            // The numeric ID_Number "96" becomes ProductID; the string ProductID "P1" appears only
            // in the file name.
            Assert.Equal(96, loadedProduct.ProductID);
            Assert.Equal(12, loadedProduct.Columns);
            Assert.Equal(8, loadedProduct.Rows);
            // The decimal millimetres come back as a double, so they are compared to 6 decimal
            // places.
            Assert.Equal(127.76, loadedProduct.Width, 6);
            Assert.Equal("Rectangle", loadedProduct.WellShape);
            Assert.Equal("Glass", loadedProduct.BottomMaterial);
            var loadedPlate = WellPlate.LoadFile(wpiPath, true);
            Assert.Equal("Plate01", loadedPlate.Name);
            Assert.Equal(96, loadedPlate.ProductID);
            Assert.Equal(12, loadedPlate.Columns);
        }

        [Fact]
        public void MissingPlateID_NamesSettingAndPlateFilesDifferently()
        {
            // Without a plate ID the .mes falls back to a fixed name, while the .wpi uses
            // NoPlateID.
            Assert.Equal("MeasurementProtocol.mes", CV8k.GetMeasurementSettingFileName(null));
            Assert.Equal("NoPlateID.wpi", CV8k.GetWellPlateFileName(""));
            // The placeholder itself counts as no plate ID.
            Assert.Equal("MeasurementProtocol.mes", CV8k.GetMeasurementSettingFileName("NoPlateID"));
            Assert.Equal("P7.mes", CV8k.GetMeasurementSettingFileName("P7"));
        }

        [Fact]
        public void OutputTarget_ZStackWithoutSlices_BlocksImageOutputButKeepsProjection()
        {
            var user = MakeUser();
            var noSlices = MakeProtocol(5, false, true, 1);

            var imageSystem = MakeSystem(CVMetadataOutputTarget.Image);
            // The Image target with a 5-slice Z stack but only MIP saved gives the projection
            // caution, and no parameter is created at all.
            Assert.Equal(AlarmDefines.CV8k_METADATA_OUTPUT_PROJECTION_CAUTION, CV8k.CheckOutputCVFormat(imageSystem, user, noSlices, 0, 0));
            Assert.Empty(CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(noSlices, imageSystem, user, null));

            var bothSystem = MakeSystem(CVMetadataOutputTarget.ImageAndProjection);
            // ImageAndProjection keeps only the projection output, with no suffix because it is
            // the only output.
            var projectionOnly = CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(noSlices, bothSystem, user, null);
            Assert.Collection(projectionOnly, p => Assert.Equal(OutputFolderType.Projection, p.OutputFolderType));
            Assert.Equal("", projectionOnly[0].WPINameSuffix);

            // With slices saved too, Image comes first and Projection gets the duplicate suffix.
            var both = CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(MakeProtocol(5, true, true, 1), bothSystem, user, null);
            Assert.Collection(both, p => Assert.Equal(OutputFolderType.Image, p.OutputFolderType), p => Assert.Equal(OutputFolderType.Projection, p.OutputFolderType));
            Assert.Equal(bothSystem.CVMetadataSystemParameter.Option.WPINameSuffixWithDuplicate, both[1].WPINameSuffix);
        }

        [Fact]
        public void Checker_ErrorsBlockOutput_OverlapMismatchOnlyWarns()
        {
            var system = MakeSystem(CVMetadataOutputTarget.Measurement);
            // Disabled, so a protocol whose interval varies is flagged.
            system.CVMetadataSystemParameter.Condition.IsEnableVariableTimelapse = false;

            // Variable timelapse: an event that triggers before the last iteration changes the interval.
            var variable = MakeProtocol(1, true, false, 1);
            variable.ImagingProtocol.TimelapsSetting.Iteration = 5;
            variable.ImagingProtocol.TimelapsSetting.TimelapsEventList.Add(new TimelapsEvent { NumberTrigger = 0 });
            // With only a trigger of 0 nothing is reported; the event at 3, added below, is what
            // trips the caution.
            Assert.Null(CV8k.CheckOutputCVFormat(system, MakeUser(), variable, 0, 0));
            variable.ImagingProtocol.TimelapsSetting.TimelapsEventList.Add(new TimelapsEvent { NumberTrigger = 3 });
            Assert.Equal(AlarmDefines.CV8k_METADATA_VARIABLETIMELAPSE_CAUTION, CV8k.CheckOutputCVFormat(system, MakeUser(), variable, 0, 0));

            // Images divided into folders.
            var divided = MakeUser();
            divided.OtherUserParameters.FolderDividingMethod = EFolderDividingMethod.ByWell;
            Assert.Equal(AlarmDefines.CV8k_METADATA_DIVIDEFOLDER_CAUTION, CV8k.CheckOutputCVFormat(system, divided, MakeProtocol(1, true, false, 1), 0, 0));
            // A caution here blocks output entirely: no parameter is created.
            Assert.Empty(CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(MakeProtocol(1, true, false, 1), system, divided, null));

            // Tiled fields with unequal X and Y overlap: a warning, and the metadata is still written.
            var tiled = MakeProtocol(1, true, false, 1, 4);
            // The last two arguments are the X and Y overlap, and 10 against 20 differ. The
            // four-field area is the tiled one.
            Assert.Equal(AlarmDefines.CV8k_METADATA_EACHOVERLAPXY_ALARM, CV8k.CheckOutputCVFormat(system, MakeUser(), tiled, 10, 20));
            Assert.Null(CV8k.CheckOutputCVFormat(system, MakeUser(), tiled, 10, 10));
            // Unlike the cautions above, this alarm still yields a parameter.
            Assert.Single(CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(tiled, system, MakeUser(), null));
        }

        [Fact]
        public void WellPlateProduct_DishWithNonNumericID_DerivesLayoutAndFallsBackToProductID1()
        {
            var dish = new Dish
            {
                ID_Number = "D-35", Manufacturer = "Maker", ProductID = "Dish35",
                OuterDiameter_mm = 35, ObservableCircleDiameter_mm = 20, CoverGlassMaterial = MaterialType.Plastic,
            };

            var wpp = CV8k.CreateWellPlateProduct(dish, null, null);

            // "D-35" does not parse as a number, so ProductID falls back to 1.
            Assert.Equal(1, wpp.ProductID);
            Assert.Equal(1, wpp.Columns);
            Assert.Equal(1, wpp.Rows);
            // A dish is one round well: the outer diameter 35 gives the width and pitch, and the
            // observable circle 20 gives the well bottom.
            Assert.Equal(35.0, wpp.Width);
            Assert.Equal(35.0, wpp.ColumnPitch);
            Assert.Equal(20.0, wpp.WellBottomWidth);
            Assert.Equal("Round", wpp.WellShape);
            Assert.Equal("Plastic", wpp.BottomMaterial);
        }
    }
}
