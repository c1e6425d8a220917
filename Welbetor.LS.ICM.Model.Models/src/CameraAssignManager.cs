using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Gives the channels of the imaging protocol the cameras of their camera ports (matched by
    /// port number), opened through CameraProvider; with UseDummyCamera every port gets a dummy
    /// camera. Written from its callers (AppModel, ImagingProtocolProvider, FlatFieldCorrection,
    /// ImageAcquisition, the loader and the administration and engineering tools); no part holds it.
    /// </summary>
    public class CameraAssignManager
    {
        private const int DEFAULT_RETRY_COUNT = 3;

        private static readonly CameraAssignManager current = new CameraAssignManager();

        /// <summary>Camera parameters of the camera ports, by port number.</summary>
        private readonly Dictionary<int, CameraParameter> cameraParameters = new Dictionary<int, CameraParameter>();

        /// <summary>One dummy parameter per port, so the same dummy camera is found again.</summary>
        private readonly Dictionary<int, CameraParameter> dummyParameters = new Dictionary<int, CameraParameter>();

        public static CameraAssignManager Current
        {
            get { return current; }
        }

        /// <summary>The imaging protocol whose channels get cameras when none is given.</summary>
        public Func<ImagingProtocol> GetCurrentMeasurementSettingDelig { get; set; }

        public bool UseDummyCamera { get; set; }

        /// <summary>Raised with the protocol after its channels got their cameras.</summary>
        public event Action<ImagingProtocol> AssignedCameraToChannel = protocol => { };

        /// <summary>
        /// Takes the camera parameters of the camera ports of the equipment configuration of
        /// AppModel. With isTemporary (the administration tool) or without an AppModel (the
        /// engineering tool) they are those of the saved equipment configuration.
        /// </summary>
        public void LoadCameraParameterList(bool isTemporary = false)
        {
            var ports = isTemporary || AppModel.CurrentInstance == null
                ? EquipmentConfiguration.Load(System.IO.Path.Combine(Util.FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml")).CameraPortInfos
                : AppModel.CurrentInstance.EquipmentProvider.Config.CameraPortInfos;
            this.cameraParameters.Clear();
            foreach (var port in ports)
            {
                this.cameraParameters.Add(port.Number, port.CameraParameter);
            }
        }

        /// <summary>Parameters of the real (not dummy, not unassigned) cameras of the ports.</summary>
        public List<CameraParameter> GetRealCameraList()
        {
            return this.cameraParameters.Values
                .Where(p => p.Camera.Name != CameraProviderItems.CameraName.DUMMY && p.Camera.Name != CameraProviderItems.CameraName.NotAssigned)
                .ToList();
        }

        /// <summary>
        /// Opens (or finds) the camera of the parameter, trying up to retryCount times; the last
        /// failure is thrown.
        /// </summary>
        public CameraAccessor GetCameraWithRetry(CameraParameter cameraParameter, int retryCount = DEFAULT_RETRY_COUNT)
        {
            Exception lastException = null;
            for (int i = 0; i < Math.Max(retryCount, 1); i++)
            {
                try
                {
                    return CameraProvider.Instace.GetCamera(cameraParameter, IsRunCalibration);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    Provider.Current.WriteLog(new TraceLog { ClassName = nameof(CameraAssignManager), MethodName = nameof(GetCameraWithRetry), Information = $"Retry {i + 1}: {ex.Message}" });
                }
            }
            throw lastException;
        }

        /// <summary>Whether the camera of the port can be opened.</summary>
        public bool CameraHasConnected(CameraPortInformation port)
        {
            try
            {
                return this.GetCameraWithRetry(port.CameraParameter, 1) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Every channel of the protocol (the current one when null) gets the camera of its port.
        /// </summary>
        public void AssignCameraToEachChannel(ImagingProtocol protocol)
        {
            protocol = protocol ?? this.GetCurrentMeasurementSettingDelig?.Invoke();
            if (protocol == null)
            {
                return;
            }
            foreach (var channel in protocol.ChannelList)
            {
                int port = channel.CameraSetting.Number;
                var parameter = this.UseDummyCamera ? this.GetDummyParameter(port) : this.cameraParameters[port];
                channel.CameraSetting.Camera = this.GetCameraWithRetry(parameter);
            }
            this.AssignedCameraToChannel(protocol);
        }

        /// <summary>
        /// Every channel of the current protocol gets an accessor without a camera.
        /// </summary>
        public void SetNotAssignedCameraToEachChannel()
        {
            var protocol = this.GetCurrentMeasurementSettingDelig?.Invoke();
            if (protocol == null)
            {
                return;
            }
            foreach (var channel in protocol.ChannelList)
            {
                channel.CameraSetting.Camera = new CameraAccessor();
            }
        }

        public void CloseAllCamera()
        {
            CameraProvider.Instace.CloseAllCamera();
        }

        /// <summary>
        /// Aborts the device interfaces; at camera shutdown the cameras are also dropped and the
        /// device libraries shut down.
        /// </summary>
        public void AbortDeviceInterface(bool isCameraShutdown)
        {
            CameraProvider.Instace.AbortDeviceInterface();
            if (isCameraShutdown)
            {
                CameraProvider.Instace.CleanupAllCamera();
            }
        }

        private CameraParameter GetDummyParameter(int port)
        {
            CameraParameter parameter;
            if (!this.dummyParameters.TryGetValue(port, out parameter))
            {
                parameter = CameraParameterFactory.CreateDummyCameraParameter();
                this.dummyParameters.Add(port, parameter);
            }
            return parameter;
        }

        private static bool IsRunCalibration()
        {
            return AppModel.CurrentInstance?.SettingProvider?.StitchParameter?.IsRunCalibration == true;
        }
    }
}
