/*
 * Checks that the SS2K overlay dialog's Set command writes its edited detection parameters to the
 * settings file, and that Cancel restores the last set values in both the view model and the file.
 * The view model is built over a manager that has only a camera reporting no valid, open or live
 * device, so no hardware is needed.
 */
using System.Drawing;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The SS2K tip-rack panel's overlay dialog (the panel itself hosts the camera's WinForms
    /// control in WPF, which Mono lacks). The settings folder is the temporary one of
    /// DeviceManagerSite.
    /// </summary>
    public class AdjustOverlayTests : DeviceManagerSite
    {
        /// <summary>A tip-rack camera with no device: the previews do nothing.</summary>
        class NoCamera : ITipRackCamera
        {
            public bool DeviceValid => false;
            public bool IsLiveRunning => false;
            public bool IsDummy => true;
            public bool IsOpen => false;
            public void InitDevice() { }
            public void SelectDevice() { }
            public object GetDevice() => null;
            public void StartLive() { }
            public void StopLive() { }
            public void LivePrepare() { }
            public void SizeChange() { }
            public void UpdateOverlay(DetectionParameters param) { }
            public Bitmap GetImage(bool saveImage = false) => null;
            public void Connect(string portName = null) { }
            public void Disconnect() { }
        }

        [Fact]
        public void SetSavesTheEditedSettingsAndCancelDropsLaterEdits()
        {
            // Every camera member reports no device or does nothing, so any preview the view model
            // starts has no effect; nothing else in the manager is set.
            var vm = new AdjustOverlayViewModel(new SS2kDeviceManager { TipRackCamera = new NoCamera() });
            vm.TopLeftX = 111;
            vm.WidthB = 150;
            vm.ThresholdBufferCover = 0.55;
            // Only Set writes the file. The three reads below go through LoadOrDefault, so they
            // check what reached disk, not the view model's fields.
            vm.SetParameterCommand.Execute(null);

            var saved = DetectionParameters.LoadOrDefault();
            Assert.Equal(111, saved.TipRackPosition.TopLeftX);
            Assert.Equal(150, saved.BufferBPosition.Width);
            Assert.Equal(0.55, saved.ThresholdBufferCover);

            // 222 is never Set, so Cancel is expected to put 111 back in the view model and leave
            // the saved 111 as it was.
            vm.TopLeftX = 222;
            vm.CancelCommand.Execute(null);
            Assert.Equal(111, vm.TopLeftX);
            Assert.Equal(111, DetectionParameters.LoadOrDefault().TipRackPosition.TopLeftX);
        }
    }
}
