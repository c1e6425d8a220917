using System.Linq;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The engineering tool's first camera window, on the ICM the first start writes: the tool holds
    /// no AppModel, so the camera parameter list it loads first is the saved configuration's.
    /// (The window and its view model name WPF types Mono lacks.)
    /// </summary>
    public class EngineeringToolCameraTests : DeviceManagerSite
    {
        [Fact]
        public void CameraParameterList_WithoutAnAppModel_IsTheSavedConfigurations()
        {
            StartUpLoaderTests.WriteFirstStartFolder();
            var appModel = AppModel.CurrentInstance;
            AppModel.CurrentInstance = null;
            this.Cleanup.Add(() => AppModel.CurrentInstance = appModel);

            CameraAssignManager.Current.LoadCameraParameterList();

            var saved = EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
            Assert.Equal(saved.CameraPortInfos.Select(port => port.CameraParameter.Camera.Name), CameraAssignManager.Current.GetRealCameraList().Select(p => p.Camera.Name));
        }
    }
}
