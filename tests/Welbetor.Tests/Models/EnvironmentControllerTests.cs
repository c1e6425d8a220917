using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The environment controller on a CQV, as the provider picks it from the temperature tables
    /// of its working folder, driving the temperature units of the CQV device manager on the
    /// device emulator.
    /// </summary>
    public class EnvironmentControllerTests : DeviceManagerSite
    {
        TestSiteEmulatedSerialPort port;

        EnvironmentControllerAsCQV Controller()
        {
            var eq = Saved(EquipmentConfiguration.GenDefaultCQV());
            var prevApp = AppModel.CurrentInstance;
            new AppModel { EquipmentProvider = new EquipmentProvider { Config = eq } };
            this.Cleanup.Add(() => AppModel.CurrentInstance = prevApp);
            var mgr = new DeviceCQVManager { Equipment = eq };
            var remote = OpenLink();
            mgr.CreateDeviceObjects(remote, true);
            this.port = Emulator(remote);

            var param = EnvironmentControlParameter.GenDefault();
            SaveAnalogHeaterTable(param);

            var result = EnvironmentControllerProvidor.Instace.GetController(new EnvironmentControllerGetterArgments
            {
                CoverType = param.CoverType, AttachmentType = param.AttachmentType, EnvironmentControlTableType = param.EnvironmentControlTableType,
            });
            Assert.False(result.HasError || result.HasWarning, result.Message);
            var controller = Assert.IsType<EnvironmentControllerAsCQV>(result.Controller);
            controller.TemperatureControlHeater = mgr.DeviceTemperatureControlHeater;
            controller.TemperatureControlBoard = mgr.DeviceTemperatureControlBoard;
            controller.TemperatureContorolSensor = mgr.DeviceTemperatureContorolSensor;
            controller.UtilityDevice = mgr.DeviceUtility;
            return controller;
        }

        [Fact]
        public void SetTemperatureSendsTheTableTargetToTheHeaterBeforeSwitchingItOn()
        {
            var controller = Controller();
            var writes = RecordHeater1Writes(this.port);

            controller.SetTemperature(37f);

            Assert.Equal(new[] { "TC_HTRTRGTTEMP,1=37.5", "TC_HTRCTRLON,1=1" }, writes);
            // Heaters without a formula are switched off and get no target.
            Assert.Equal("0", this.port.EmurateParams.CommandDictionary["TC_HTRCTRLON,2"].ResStr);
            Assert.False(this.port.EmurateParams.CommandDictionary.ContainsKey("TC_HTRTRGTTEMP,2"));
            // The board offset read on the way is what the sample estimate adds.
            Assert.Equal(1.5f, controller.TemperatureOffset);
        }

        /// <summary>
        /// On the first start the user folder has no temperature table: the provider copies those of
        /// the EnvironmentController folder beside the exe (the build leaves it empty) and gives its
        /// internal default, which the measurement's start saves with its result files.
        /// </summary>
        [Fact]
        public void FirstStart_GivesTheInternalDefaultController()
        {
            StartUpLoaderTests.WriteFirstStartFolder();
            var prevApp = AppModel.CurrentInstance;
            new AppModel().LoadSettingFromFile();
            EnvironmentControllerProvidor.Instace.WorkingDirectory = null;
            this.Cleanup.Add(() => { AppModel.CurrentInstance = prevApp; EnvironmentControllerProvidor.Instace.WorkingDirectory = null; });
            var param = EnvironmentControlParameter.GenDefault();

            var result = EnvironmentControllerProvidor.Instace.GetController(new EnvironmentControllerGetterArgments
            {
                CoverType = param.CoverType, AttachmentType = param.AttachmentType, EnvironmentControlTableType = param.EnvironmentControlTableType,
            });

            Assert.True(result.HasError);
            Assert.NotNull(result.Controller.Parameter);
        }

        /// <summary>
        /// Two released tables of the dish holder share their table type, and the protocol asks for
        /// another one: the provider falls back to a default with a warning.
        /// </summary>
        [Fact]
        public void TwoReleasedTablesOfOneTypeAndNoneOfTheProtocols_GiveAWarning()
        {
            var prevApp = AppModel.CurrentInstance;
            new AppModel { EquipmentProvider = new EquipmentProvider { Config = Saved(EquipmentConfiguration.GenDefaultCQV()) } };
            this.Cleanup.Add(() => AppModel.CurrentInstance = prevApp);
            var info = new EnvironmentProtocol().EnvironmentControlInfo;
            var param = EnvironmentControlParameter.GenDefault();
            param.AttachmentType = (int)EAttachmentType.Dish1;
            SaveAnalogHeaterTable(param);
            EnvironmentControlParameterIO.Save(param, Path.Combine(EnvironmentControllerProvidor.Instace.WorkingDirectory.FullName, "Table" + param.AttachmentType + "_2.xml"));

            var result = EnvironmentControllerProvidor.Instace.GetController(new EnvironmentControllerGetterArgments
            {
                CoverType = info.CoverType, AttachmentType = param.AttachmentType, EnvironmentControlTableType = info.EnvironmentControlTableType,
            });

            Assert.True(result.HasWarning, result.Message);
            Assert.NotNull(result.Controller.Parameter);
        }

        [Fact]
        public void ASensorInAlarmStopsTheSampleTemperatureReading()
        {
            var controller = Controller();
            var sensors = controller.Parameter.SelectedTemperatureTable.TemperatureControllerBoard.TemperatureSensors;
            sensors.ForEach(s => Reply(this.port, "TC_CURRTEMP," + s.Ch, "37,0"));
            Assert.Equal(37m, controller.CurrentSampleEstimationTemperature_degree);

            Reply(this.port, "TC_CURRTEMP," + sensors.Last().Ch, "37,-4");
            Assert.Throws<RiseErrorException>(() => controller.CurrentSampleEstimationTemperature_degree);
        }
    }
}
