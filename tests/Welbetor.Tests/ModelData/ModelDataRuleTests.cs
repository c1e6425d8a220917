using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    public class ModelDataRuleTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mdr-" + Guid.NewGuid().ToString("N"));

        public ModelDataRuleTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Always writes to the same Protocol.xml, so a second call in one test overwrites the
        /// first file.
        /// </summary>
        private string SaveProtocol(MeasurementProtocol protocol)
        {
            var path = Path.Combine(dir, "Protocol.xml");
            protocol.Save(path);
            return path;
        }

        /// <summary>
        /// Writes dir/name with save, then takes out the element that elementPath names (element
        /// names from the root down), so that it reads as a file written before that element came.
        /// </summary>
        private string SavedWithout(string name, Action<string> save, params string[] elementPath)
        {
            var path = Path.Combine(dir, name);
            save(path);
            var root = XElement.Load(path);
            var element = root;
            foreach (var elementName in elementPath)
            {
                // A name that is not found gives null, and the next step then throws, so a wrong
                // path fails the test instead of saving the file unchanged.
                element = element.Element(ICMSchemaUtil.NS + elementName);
            }
            // With an empty path this would remove the root itself, which throws because the root
            // has no parent.
            element.Remove();
            root.Save(path);
            return path;
        }

        [Fact]
        public void OlderProtocolWithoutIsValid_LoadsAsValid_AndIsSavedInTheCurrentStructure()
        {
            var path = SaveProtocol(new MeasurementProtocol() { IsValid = false });
            var root = XElement.Load(path);
            // Dropping IsValid and stamping Struct_Version3 makes the file read as one written in
            // that older structure.
            root.Attribute(ICMSchemaUtil.NS + "IsValid").Remove();
            root.SetAttributeValue(ICMSchemaUtil.NS + "StructVersion", MeasurementProtocol.Struct_Version3);
            root.Save(path);

            var loaded = MeasurementProtocol.Load(path);
            // A missing IsValid loads as true even though false was saved.
            Assert.True(loaded.IsValid);
            // The loaded object keeps the version it read until it is saved again; saving then
            // writes the current Struct_Version.
            Assert.Equal(MeasurementProtocol.Struct_Version3, loaded.StructVersion);

            loaded.Save(path);
            Assert.Equal(MeasurementProtocol.Struct_Version, (string)XElement.Load(path).Attribute(ICMSchemaUtil.NS + "StructVersion"));
        }

        [Fact]
        public void PostProcessList_BuildsEntriesByElementName_AndAnUnknownOneBecomesNull()
        {
            var protocol = new MeasurementProtocol() { PostProcessList = new PostProcessList() { new CVPPPostProcess() { ToAnalysis = true, IsValid = false } } };
            var path = SaveProtocol(protocol);
            var root = XElement.Load(path);
            // An element name that no post-process type answers to.
            root.Element(ICMSchemaUtil.NS + "PostProcessList").Add(new XElement(ICMSchemaUtil.NS + "NoSuchPostProcess"));
            root.Save(path);

            var list = MeasurementProtocol.Load(path).PostProcessList;

            // The unknown entry keeps its place as a null, so the count stays 2 and the order is
            // kept; code that walks the list must allow for null entries.
            Assert.Equal(2, list.Count);
            var cvpp = Assert.IsType<CVPPPostProcess>(list[0]);
            Assert.True(cvpp.ToAnalysis);
            Assert.False(cvpp.IsValid);
            Assert.Null(list[1]);
        }

        [Fact]
        public void MissingOrUnreadableEquipmentConfiguration_GivesTheDefault()
        {
            var path = Path.Combine(dir, "EquipmentConfiguration.xml");

            // With no file at the path, the default is returned and also written there.
            var created = ICMSchemaUtil.ReadAndCreateDefaultFile<EquipmentConfiguration>(path, true);
            Assert.True(File.Exists(path));
            Assert.Equal(created.ProductInformation.Model, EquipmentConfiguration.Load(path).ProductInformation.Model);

            // The unclosed tag makes the file unreadable XML.
            File.WriteAllText(path, "<EquipmentConfiguration");
            var fallback = ICMSchemaUtil.ReadAndCreateDefaultFile<EquipmentConfiguration>(path, true);
            Assert.Equal(created.ProductInformation.Model, fallback.ProductInformation.Model);
            // The fallback returns the default but leaves the broken file as it was.
            Assert.Equal("<EquipmentConfiguration", File.ReadAllText(path));

            // Load itself has no fallback: a missing file throws.
            Assert.Throws<FileNotFoundException>(() => SystemSetting.Load(Path.Combine(dir, "none.xml")));
        }

        [Fact]
        public void SystemSettingFromAnOlderFile_KeepsTheDefaultsOfTheMissingSettings()
        {
            var setting = SystemSetting.GenDefault();
            // These are not the default values, so the first load shows they are saved; once their
            // elements are removed, the defaults 0 and true come back.
            setting.OtherSystemParameters.StageCenterOffsetX = -179;
            setting.OtherSystemParameters.OptimalLensRestrictionForContainerAF = false;
            var path = Path.Combine(dir, "SystemSetting.xml");
            setting.Save(path);
            Assert.Equal(-179m, SystemSetting.Load(path).OtherSystemParameters.StageCenterOffsetX);

            var root = XElement.Load(path);
            var other = root.Element(ICMSchemaUtil.NS + "OtherSystemParameters");
            other.Element(ICMSchemaUtil.NS + "StageCenterOffsetX").Remove();
            other.Element(ICMSchemaUtil.NS + "OptimalLensRestrictionForContainerAF").Remove();
            root.Save(path);

            var loaded = SystemSetting.Load(path).OtherSystemParameters;
            Assert.Equal(0m, loaded.StageCenterOffsetX);
            Assert.True(loaded.OptimalLensRestrictionForContainerAF);
        }

        [Fact]
        public void SystemSettingFromAFileWithoutExternalControl_IsSavedAgain()
        {
            var path = SavedWithout("SystemSetting.xml", SystemSetting.GenDefault().Save, "ExternalControlSetting");

            var loaded = SystemSetting.Load(path);
            // A missing ExternalControlSetting stays null, and saving then writes no element for
            // it instead of a default.
            Assert.Null(loaded.ExternalControlSetting);
            loaded.Save(path);

            Assert.Null(XElement.Load(path).Element(ICMSchemaUtil.NS + "ExternalControlSetting"));
        }

        [Fact]
        public void OlderContainerWithoutMediumRefractiveIndex_LoadsWithTheDefaultIndex()
        {
            var path = SavedWithout("Container.xml", Microplate.GenDefault_BD353224().Save, "MediumRefractiveIndex");

            var loaded = SampleContainer.Load(path);

            Assert.IsType<Microplate>(loaded);
            // Load returns the concrete container type, and an index missing from the file comes
            // back as 1.3.
            Assert.Equal(1.3m, loaded.MediumRefractiveIndex);
        }

        [Fact]
        public void UserSettingWithoutAFolderHistory_LoadsWithAnEmptyHistory()
        {
            var path = SavedWithout("UserSetting.xml", UserSetting.GenDefault().Save, "UserFolderInfo", UserFolderInfo.RootPathHistory_Element_Name);

            // A missing history loads as an empty collection, not null.
            Assert.Empty(UserSetting.Load(path).UserFolderInfo.RootPathHistory);
        }

        [Fact]
        public void UserSettingWithoutTheTargetSearchAutoSave_IsSavedAgainWithItsDefault()
        {
            var path = SavedWithout("UserSetting.xml", UserSetting.GenDefault().Save, TargetSearchParameter.Element_Name, TargetSearchAutoSaveSetting.Element_Name);

            // Unlike ExternalControlSetting, a missing auto-save setting is filled with its
            // default and written on the next save.
            UserSetting.Load(path).Save(path);

            Assert.NotNull(XElement.Load(path).Element(ICMSchemaUtil.NS + TargetSearchParameter.Element_Name).Element(ICMSchemaUtil.NS + TargetSearchAutoSaveSetting.Element_Name));
        }

        [Fact]
        public void EnvironmentCalibration_SavesInTheSchemaNamespace_AndLoadsBackOverTheDefaults()
        {
            var saved = EnvironmentCalibration.GenDefault(EHandlingMachineType.Nothing);
            saved.CO2GasMixerCalibration.ControlExpression = "(concentration) => concentration";
            var path = Path.Combine(dir, "EnvironmentCalibration.xml");
            saved.Save(path);
            Assert.Equal(ICMSchemaUtil.NS, XElement.Load(path).Name.Namespace);

            // This Load reads into an existing object, so it starts from the defaults and keeps
            // them for anything the file lacks.
            var loaded = EnvironmentCalibration.GenDefault(EHandlingMachineType.Nothing);
            loaded.Load(path);

            Assert.Equal("(concentration) => concentration", loaded.CO2GasMixerCalibration.ControlExpression);
            Assert.Equal(saved.GetElement().ToString(), loaded.GetElement().ToString());
        }

        [Fact]
        public void MicroplateCorrectedBottomOffset_IsStoredWithoutTheGlass_ThroughTheBaseType()
        {
            SampleContainer plate = Microplate.GenDefault_BD353224();
            var glass = plate.CoverGlassThickness_mm;

            // Set through the base type, the value is stored less the cover glass: 1.2 reads back
            // as 1.2 minus CoverGlassThickness_mm.
            plate.AFCorrectedBottomOffset_mm = 1.2m;
            Assert.Equal(1.2m - glass, plate.AFCorrectedBottomOffset_mm);

            // Zero is not stored as zero minus the glass; it reads back as BottomOffset_mm.
            plate.AFCorrectedBottomOffset_mm = 0m;
            Assert.Equal(plate.BottomOffset_mm, plate.AFCorrectedBottomOffset_mm);
        }
    }
}
