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

        /// <summary>
        /// The magnification correction on a scale of clean two-level ticks: three dark bands 30
        /// pixels apart at 6.5 um per pixel and 10x are 19.5 um, two ticks of 9.75 um.
        /// </summary>
        [Fact]
        public void MagnificationCorrection_OfTwoLevelTicks_IsMeasured()
        {
            var image = new Welbetor.LS.ICM.ImageLib.Images.YCVImage { Width = 20, Height = 60, data = new ushort[20 * 60] };
            for (int y = 0; y < 60; y++)
            {
                for (int x = 0; x < 20; x++)
                {
                    image.data[x + 20 * y] = (ushort)((y - 10) % 15 < 3 && y >= 10 && y < 43 ? 100 : 1000);
                }
            }

            var ratio = Welbetor.LS.ICM.EngineeringTool.Model.MagnificationCalculator.Calc(10, 9.75, 6.5, image, new System.Windows.Rect(2, 2, 10, 50));

            Assert.Equal(1.0, ratio, 6);
        }
    }
}
