/*
 * Checks that the administration tool's equipment editors write edits back into a default ICM
 * configuration, and that it saves to a temporary XML file. The constructor sets up the light
 * source, emission filter and objective lens view models from one configuration, with a second
 * default copy supplying their default lists. Each test then either edits the view models and
 * checks their validity, or saves and reloads the configuration to compare. xUnit builds a new
 * instance for each test, so no test sees another's edits, and Dispose deletes the temporary file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.AdministrationTool;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The administration tool's equipment editors beneath its views: the light source, emission
    /// filter and objective lens lists are set up from an ICM configuration, edited, put back into
    /// the configuration as the equipment view model's UpdateSource does, and saved to the file
    /// that Save writes (the registry, netsh and fsutil steps of Save are not run).
    /// </summary>
    public class EquipmentEditTests : IDisposable
    {
        /// <summary>
        /// A new GUID in the name keeps runs from sharing a file.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), "admin-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Edited by the tests and saved.
        /// </summary>
        readonly EquipmentConfiguration config = EquipmentProvider.GenDefaultEquipmentConfigurationICM();
        /// <summary>
        /// Built by a separate call; only its lists are handed to the editors as their defaults.
        /// </summary>
        readonly EquipmentConfiguration defaults = EquipmentProvider.GenDefaultEquipmentConfigurationICM();
        readonly LightSourceListViewModel lights = new LightSourceListViewModel();
        readonly EmissionFilterListViewModel filters = new EmissionFilterListViewModel();
        readonly ObjectiveLensListViewModel lenses = new ObjectiveLensListViewModel();

        public EquipmentEditTests()
        {
            // The ICM machine definition supplies the slot, port and filter counts that each
            // Initialize call takes.
            var machine = MachineDataDefine.ICM;
            lights.InitializeLightSource(config, machine.MaxLightSource, machine.SettingLightSourceTypeList, defaults.LightSourceList,
                SelectableLightSourceList.GenDefault(EMachineType.ICM, LightSourceList.GetAllLightSourceICM()));
            filters.InitializeEmissionFilter(config, machine.MaxCameraPort, machine.MaxEmissionFilter, defaults.EmissionFilters,
                SelectableEmissionFilterList.GenDefault(EMachineType.ICM, EmissionFilterList.GetAllFilterICM()));
            lenses.InitializeObjectiveLens(config, machine.MaxObjectiveLens, defaults.ObjectiveLenses,
                SelectableObjectiveLensList.GenDefault(EMachineType.ICM, EquipmentConfiguration.GetAllObjectiveLensesICM()));
        }

        public void Dispose()
        {
            File.Delete(this.path);
        }

        [Fact]
        public void EditedLightSourceFilterAndLensAreSavedAndLoadBack()
        {
            // Each light source slot offers its own source or none: the edit takes one out.
            var light = lights.LightSources[3];
            // Kept so the reloaded file can be checked for its absence.
            var removedLight = light.SelectedItem;
            light.SelectedItem = SelectableLightSourceList.NothingLightSource;
            var filter = filters.EmissionFilters[1];
            // The pick must differ from the current filter and the nothing entry, and share no
            // name with a filter on the same wheel, so the IsValid assertion can hold.
            var newFilter = filter.SelectableList.First(item => item != filter.SelectedItem && item != SelectableEmissionFilterList.NothingFilter
                && !filters.EmissionFilters.Where(f => f.FilterWheelNumber == filter.FilterWheelNumber).Any(f => f.Name == item.Name));
            filter.SelectedItem = newFilter;
            var lens = lenses.ObjectiveLenses[0];
            // Likewise the lens must not already sit at any position, since one lens in two
            // positions makes the list invalid.
            var newLens = lens.SelectableList.First(item => item != lens.SelectedItem && item != SelectableObjectiveLensList.NothingLens
                && !lenses.ObjectiveLenses.Any(l => l.Name == item.ProductInformation.Name));
            lens.SelectedItem = newLens;
            Assert.True(lights.IsValid && filters.IsValid && lenses.IsValid);

            config.LightSourceList = lights.GetLightSourceList();
            config.EmissionFilters = filters.GetEmissionFilter();
            config.ObjectiveLenses = lenses.GetObjectiveLensList();
            // Saving and loading back shows the edits survive the XML round trip, not just the
            // in-memory lists.
            config.Save(path);
            var loaded = EquipmentConfiguration.Load(path);

            // A slot set to the nothing entry is expected to drop out, leaving one entry fewer
            // than the editor's slots.
            Assert.Equal(lights.LightSources.Count - 1, loaded.LightSourceList.Count());
            Assert.DoesNotContain(loaded.LightSourceList, l => l.Name == removedLight.Name);
            // Filters are matched by wheel index and position, lenses by revolver position.
            Assert.Equal(newFilter.Name, loaded.EmissionFilters.Single(f => f.FilterWheelIndex == filter.FilterWheelNumber && f.FilterWheelPosition == filter.FilterWheelPosition).Name);
            Assert.Equal(newLens.ProductInformation.Name, loaded.ObjectiveLenses.Single(l => l.RevolverPosition == lens.Position).ProductInformation.Name);
        }

        [Fact]
        public void ALensChosenInTwoPositionsMakesTheListInvalid()
        {
            // The OK command (Save) can run only while every list is valid.
            lenses.ObjectiveLenses[1].SelectedItem = lenses.ObjectiveLenses[0].SelectedItem;
            Assert.False(lenses.IsValid);

            // The nothing entry does not count as a duplicate, so clearing one position restores
            // validity.
            lenses.ObjectiveLenses[1].SelectedItem = SelectableObjectiveLensList.NothingLens;
            Assert.True(lenses.IsValid);
        }

        [Fact]
        public void TwoEditedLensesWithOneNameAndTheirOwnBitValuesMakeTheEditorInvalid()
        {
            // The lens editor (Edit of the lens list) checks names first, then bit values.
            var editor = new ObjectiveLensListEditorViewModel(EquipmentConfiguration.GetAllObjectiveLensesICM().Take(2), new System.Collections.Generic.List<string>());
            var first = editor.ObjectiveLenses[0];
            var second = editor.ObjectiveLenses[1];
            // Equal immersion and distinct bit values make the pair valid first, so the later
            // failure can come only from the shared name.
            first.Immersion = second.Immersion = ImmersionType.Dry;
            first.BitValue = 1;
            second.BitValue = 2;
            Assert.True(editor.IsValid);

            second.ProductName = first.ProductName;

            Assert.False(editor.IsValid);
        }

        [Fact]
        public void EachCameraPortKeepsItsOwnEntry()
        {
            // As SetSource builds the ports (it also opens the camera-check dialog, WPF).
            var vm = new EquipmentConfigurationViewModel { EmissionFilterListViewModel = filters };
            // Emptied so the two ports are built from scratch; the 2 passed next is the port
            // count, giving positions 1 and 2.
            config.CameraPortInfos.Clear();
            typeof(EquipmentConfigurationViewModel).GetMethod("SetCameraPortInformation", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, new object[] { config, 2, EquipmentProvider.GetCameraListICM() });

            // The wrapped CameraPortInformation is private, so reflection reads it.
            var source = typeof(CameraPortInformationViewModel).GetField("_source", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(new[] { 1, 2 }, vm.CameraPortInfos.Select(port => ((CameraPortInformation)source.GetValue(port)).CameraParameter.CameraPosition.Position));

            // The same listed camera chosen for both ports.
            var camera = new CameraSelectorItemViewModel { Camera = EquipmentProvider.GetCameraListICM()[0] };
            vm.CameraPortInfos[0].UpdateCameraSetting(camera);
            vm.CameraPortInfos[1].UpdateCameraSetting(camera);
            // Giving both ports the same selector item must not make them share one
            // CameraPortInformation object.
            Assert.NotSame(source.GetValue(vm.CameraPortInfos[0]), source.GetValue(vm.CameraPortInfos[1]));
        }
    }
}
