/*
 * Builds editable child view models for light sources, emission filters, objective lenses, camera
 * ports and the COM port from a TargetEquipmentInfo, and UpdateSource writes the edited values
 * back into the same object. Setting Source runs SetSource, which rebuilds every child, then
 * builds the camera ports, then scans for online cameras. The camera scan collects the serials of
 * connected cameras and merges them with serials from the configuration and the current
 * selections. It then refills each port's choice list and runs CameraSerialValidation, which marks
 * in-use ports that share a serial. The emission filter view model must exist before the ports are
 * built, because each port is handed its CameraUseChanged handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.ImageLib.CaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;
using Welbetor.LS.ICM.Utility.WpfControlLibrary.Message;
using static Welbetor.LS.ICM.Models.ModelData.Schema.EquipmentConfiguration;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class EquipmentConfigurationViewModel : ViewModelBase
    {
        public const string CameraSerialPrefix = "S.No.";
        /// <summary>
        /// Marks a port with no camera serial: UpdateSource writes it when a port has no selection,
        /// and SetCameraPortInformation never adds it to CameraSerialsFromConfig.
        /// </summary>
        public const string CameraSerialPlaceHolder = CameraSerialPrefix + "xxx";
        //field
        private TargetEquipmentInfo source;

        private LightSourceListViewModel lightSourceListViewModel;
        private EmissionFilterListViewModel emissionFilterListViewModel;
        private ObjectiveLensListViewModel objectiveLenses;
        private ObservableCollection<CameraPortInformationViewModel> cameraPortInfos;
        private COMPortSettingViewModel comPortSettingViewModel;
        private bool isMaintenanceMode = false;

        /// <summary>
        /// Serials read from the configuration while ports are built. Nothing in this class clears
        /// it, so each SetSource call adds to it, and UpdateCameras offers every entry on every
        /// port even when no camera with that serial is online.
        /// </summary>
        private List<string> CameraSerialsFromConfig = new List<string>();

        public TargetEquipmentInfo Source
        {
            get { return source; }
            set
            {
                source = value;
                // Runs before the notifications so that bindings refreshed by them already see the
                // rebuilt child view models.
                SetSource();
                RaisePropertyChanged("Source");
                // Raised here because COMPortSettingVisibility is computed from Source.
                RaisePropertyChanged("COMPortSettingVisibility");
            }
        }

        /// <summary>
        /// 光源ビューモデル取得取得
        /// </summary>
        public LightSourceListViewModel LightSourceListViewModel
        {
            get
            {
                return lightSourceListViewModel;
            }
            set
            {
                lightSourceListViewModel = value;
                RaisePropertyChanged("LightSourceListViewModel");
            }
        }

        /// <summary>
        /// エミッションフィルターリストビューモデル取得
        /// </summary>
        public EmissionFilterListViewModel EmissionFilterListViewModel
        {
            get
            {
                return emissionFilterListViewModel;
            }
            set
            {
                emissionFilterListViewModel = value;
                RaisePropertyChanged("EmissionFilterListViewModel");
            }
        }

        /// <summary>
        /// 対物レンズリスト取得取得
        /// </summary>
        public ObjectiveLensListViewModel ObjectiveLenses
        {
            get
            {
                return objectiveLenses;
            }
            set
            {
                objectiveLenses = value;
                RaisePropertyChanged("ObjectiveLenses");
            }
        }

        /// <summary>
        /// カメラポート情報取得取得
        /// </summary>
        public ObservableCollection<CameraPortInformationViewModel> CameraPortInfos
        {
            get
            {
                return cameraPortInfos;
            }
            set
            {
                cameraPortInfos = value;
                RaisePropertyChanged("CameraPortInfos");
            }
        }

        /// <summary>
        /// COMポート設定ビューモデル取得取得
        /// </summary>
        public COMPortSettingViewModel ComPortSettingViewModel
        {
            get
            {
                return comPortSettingViewModel;
            }
            set
            {
                comPortSettingViewModel = value;
                RaisePropertyChanged("ComPortSettingViewModel");
            }
        }
        public Visibility COMPortSettingVisibility
        {
            get
            {
                // Collapsed while no source is set or while the source does not allow editing the
                // COM port.
                if (Source == null || !Source.IsEditComPort)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public bool IsMaintenanceMode
        {
            get => isMaintenanceMode;
            set
            {
                isMaintenanceMode = value;
                RaisePropertyChanged(nameof(IsMaintenanceMode));
                // Needs SetSource to have run with a non-null source, because the child view
                // models and cameraPortInfos are used here without null checks.
                EmissionFilterListViewModel.IsMaintenanceMode = isMaintenanceMode;
                ObjectiveLenses.IsMaintenanceMode = isMaintenanceMode;
                foreach (var camera in cameraPortInfos)
                {
                    camera.CameraSelectorViewModel.IsMaintenanceMode = isMaintenanceMode;
                }
            }
        }
        //method
        /// <summary>
        /// ソースをビューモデルに変換しセットする
        /// </summary>
        public void SetSource()
        {
            // With a null source the previous child view models stay as they were.
            if (source == null)
            {
                return;
            }

            //光源リストビューモデル作成
            LightSourceListViewModel = new LightSourceListViewModel();
            LightSourceListViewModel.InitializeLightSource(source.Config, source.MachineData.MaxLightSource, source.MachineData.SettingLightSourceTypeList, source.DefaultConfig.LightSourceList, source.SelectableLightSourceList);
            //エミッションフィルターリストビューモデル作成
            EmissionFilterListViewModel = new EmissionFilterListViewModel() { IsMaintenanceMode = isMaintenanceMode };
            EmissionFilterListViewModel.InitializeEmissionFilter(source.Config, source.MachineData.MaxCameraPort, source.MachineData.MaxEmissionFilter, source.DefaultConfig.EmissionFilters, source.SelectableEmissionFilterList);
            //対物レンズリストビューモデル作成
            ObjectiveLenses = new ObjectiveLensListViewModel() { IsMaintenanceMode = isMaintenanceMode };
            ObjectiveLenses.InitializeObjectiveLens(source.Config, source.MachineData.MaxObjectiveLens, source.DefaultConfig.ObjectiveLenses, source.SelectableObjectiveLensList);
            //カメラポート情報ビューモデル作成
            SetCameraPortInformation(source.Config, source.MachineData.MaxCameraPort, source.UsableCameraList);
            // Scans for online cameras right away; false leaves the wait window without an owner
            // window.
            ShowCameraUpdateDialog(false);

            //COMポート設定
            COMPort comPort = new()
            {
                Name = source.SerialCommunication.SerialPort,
                Caption = source.SerialCommunication.Name
            };
            // Wraps the source's serial port name and caption so the COM port view model can offer
            // them as the current choice.
            ComPortSettingViewModel = new COMPortSettingViewModel(comPort);
        }

        /// <summary>
        /// ビューモデルの値をソースに反映する
        /// </summary>
        public void UpdateSource(bool isSilent)
        {
            if (source == null) { return; }

            source.Config.LightSourceList = LightSourceListViewModel.GetLightSourceList();
            source.SelectableLightSourceList = LightSourceListViewModel.SelectableLightSourceList;
            source.Config.EmissionFilters = EmissionFilterListViewModel.GetEmissionFilter();
            source.SelectableEmissionFilterList = EmissionFilterListViewModel.SelectableEmissionFilterList;
            source.Config.ObjectiveLenses = ObjectiveLenses.GetObjectiveLensList();
            source.Config.ObjectiveLensAutomaticDetection = ObjectiveLenses.IsAutomaticDetection;
            source.SelectableObjectiveLensList = ObjectiveLenses.SelectableObjectiveLensList;
            // When isSilent is true, Config.CameraPortInfos is not rebuilt from the view models,
            // and the loop below writes into the existing list by index instead.
            if (!isSilent)
            {
                source.Config.CameraPortInfos = GetCameraPortInformation();
            }
            source.SerialCommunication.SerialPort = ComPortSettingViewModel.SelectComPort.Name;
            source.SerialCommunication.Name = ComPortSettingViewModel.SelectComPort.Caption;

            // Ports not in use are left out of Config.CameraPortInfos, so only the ports in use are
            // numbered, in the same order.
            foreach ((CameraPortInformationViewModel camera, int Index) in CameraPortInfos.Where(c => c.IsUse).Select((CameraPortInformationViewModel camera, int Index) => (camera, Index)))
            {
                // Example: ports 1 and 3 in use give index 0 "Port1" and index 1 "Port3", and a
                // port with no selected serial gets "S.No.xxx".
                source.Config.CameraPortInfos[Index].CameraConnectionInfo.Port = string.Format("Port{0}", camera.PortNo);
                source.Config.CameraPortInfos[Index].CameraConnectionInfo.SerialNo = camera.SelectedCameraSerial ?? CameraSerialPlaceHolder;
            }
        }

        public void ShowCameraUpdateDialog(bool setOwner = true)
        {
            // The wait window's work runs UpdateCameras through the application dispatcher with
            // Invoke, so the scan itself runs on the UI thread.
            new WaitProgressWindow(false)
            {
                Owner = setOwner ? App.Current.MainWindow : null,
                SizeToContent = SizeToContent.Manual,
                ViewBoxMode = true,
                Width = 250,
                Height = 100,
                Percentage = 0,
                Message = "Checking Online Cameras...",
            }.ShowDialog(()=>
            {
                Application.Current.Dispatcher.Invoke(UpdateCameras);
            });
        }

        public void UpdateCameras()
        {
            var cameraSerials = new List<string>();

            // Stays true unless the first port is an OrcaFlash4 with a found ini file whose
            // feature settings load. Then it is true only when InterprocessCommunication has a
            // value and that value is true, so a missing value gives false.
            bool isEnableDcamIpc = true;
            // Only the first port's camera type and ini file decide the IPC setting.
            var firstPort = CameraPortInfos.FirstOrDefault();
            string cameraName = firstPort?.SelectedCamera;
            // Finds the entry in the first port's camera list whose camera name matches the
            // selected camera and takes its ini file path. The result is null when there is no
            // port or no match.
            string confFilePath = firstPort?.CameraSelectorViewModel.CameraList.FirstOrDefault(item => item.Camera?.CameraParameter.Camera.Name.ToString() == cameraName)?.Camera.CameraParameter.Camera.CamIniFile;
            if (cameraName == CameraProviderItems.CameraName.OrcaFlash4.ToString() && confFilePath != null)
            {
                var parameterParser = new ParameterParser<OrcaFlash4Parameter>();
                var parameter = parameterParser.Load(confFilePath);
                var featureSetting = parameter?.OrcaFeatureSettings;
                if (featureSetting != null)
                {
                    isEnableDcamIpc = featureSetting.InterprocessCommunication.HasValue && featureSetting.InterprocessCommunication.Value;
                }
            }
            // A static field, so the setting applies to every CameraPortInformationViewModel at
            // once.
            CameraPortInformationViewModel.IsDcamIPC = isEnableDcamIpc;
            // 機器構成画面で設定されたカメラポート数を一時的に保持して、ポート数は機器構成画面設定値で統一するように変更
            CameraUtility.equipmentConfigCameraCount = CameraPortInfos.Count; 
            try
            {
                var cameras = CameraParameterFactory.GetDcamCameraParameter(true, isEnableDcamIpc);
                cameraSerials.Clear();
                foreach (var cameraParameter in cameras)
                {
                    // Each camera found gets one retry, and its serial is stored with the prefix,
                    // for example "S.No." plus the serial number.
                    var camera = CameraAssignManager.Current.GetCameraWithRetry(cameraParameter, retryCount: 1);
                    cameraSerials.Add(string.Concat(CameraSerialPrefix, camera.IProperty.SerialNumber));
                }
            }
            catch (DllNotFoundException ex)
            {
                // A missing DLL and a KeyNotFoundException are only logged, and the method goes on
                // with whatever serials it collected before the failure. The ports then still list
                // the serials from the configuration and the current selections.
                FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.TraceLog() { ClassName = GetType().ToString(), Information = string.Concat(ex.GetType().Name, ": ", ex.Message) });
            }
            catch (KeyNotFoundException)
            {
                FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.TraceLog() { ClassName = GetType().ToString(), Information = $"Camera Get Error" });
            }
            catch (Exception ex)
            {
                // Any other exception shows an error and returns, which leaves every port's list
                // unchanged and skips validation.
                App.ShowError("Camera Get Error", ex);
                return;
            }
            var selectableCameraSerials = new List<string>();
            // The merged list starts with the configuration serials, then adds current selections
            // and then online serials, skipping any already present. It is sorted later, so this
            // order does not reach the display.
            CameraSerialsFromConfig.ForEach(serial =>
            {
                selectableCameraSerials.Add(serial);
            });
            foreach (string serial in from item in CameraPortInfos where item.SelectedCameraSerial != null select item.SelectedCameraSerial)
            {
                if (!selectableCameraSerials.Contains(serial))
                {
                    selectableCameraSerials.Add(serial);
                }
            }
            foreach (var availavleSerial in cameraSerials)
            {
                if (!selectableCameraSerials.Contains(availavleSerial))
                {
                    selectableCameraSerials.Add(availavleSerial);
                }
            }

            foreach (var camPort in CameraPortInfos)
            {
                // Clearing the list may clear the bound selection, so the selection is saved first
                // and set again after the list is refilled.
                var oldSelectedCamera = camPort.SelectedCameraSerial;
                camPort.SelectableCameraSerials.Clear();
                selectableCameraSerials.Sort();
                selectableCameraSerials.Distinct().ToList().ForEach(item =>
                {
                    camPort.SelectableCameraSerials.Add(item);
                });
                camPort.SelectedCameraSerial = oldSelectedCamera;
            }
            // Runs after every selection is restored, so duplicates are judged on the final
            // choices.
            CameraSerialValidation();
        }


        /// <summary>
        /// カメラポートに割り当てるCameraのシリアルがかぶっていないかチェックする
        /// </summary>
        public void CameraSerialValidation()
        {
            if (CameraPortInfos == null) return;

            foreach (var camPort in CameraPortInfos)
            {
                if (camPort.IsUse)
                {
                    // Only in-use ports are reset and checked, and an unused port keeps whatever
                    // IsValid it had. Example: ports 1 and 2 in use with "S.No.5" both become
                    // invalid, while an unused port 3 with "S.No.5" is not counted.
                    camPort.IsValid = true;
                    // Cameraが割り当てられていて同じCameraが割り当てられているポートがあった場合に選択されているポートがエラー表示
                    if (camPort.SelectedCameraSerial != null && CameraPortInfos.Where(cam => cam.IsUse && cam.PortNo != camPort.PortNo && cam.SelectedCameraSerial != null).Count(cam => cam.SelectedCameraSerial.Equals(camPort.SelectedCameraSerial)) > 0)
                    {
                        camPort.IsValid = false;
                    }
                }
            }
        }
        /// <summary>
        /// 機器構成のカメラポート情報からビューモデル作成
        /// </summary>
        private void SetCameraPortInformation(EquipmentConfiguration econfig, int portCount, List<CameraPortInformation> cameraList)
        {
            ObservableCollection<CameraPortInformationViewModel> camPortViewModelList = new();
            // Port numbers run from 1 to portCount, and each one is matched against the
            // configuration's Number.
            for (int i = 0; i < portCount; i++)
            {
                bool isCameraDefine = false;
                CameraPortInformation cameraInfo = new();
                foreach (var camera in econfig.CameraPortInfos)
                {
                    // エレベータ付きカメラ機構は除いて、CameraPortInfosからCameraの情報を取得する
                    if (camera.CameraParameter.Camera.Name != CameraProviderItems.CameraName.ZMotorControlFeatureComputeCamera &&
                        camera.CameraParameter.Camera.Name != CameraProviderItems.CameraName.ZMotorControlOrcaVirtual &&
                        camera.Number == i + 1)
                    {
                        // The first matching entry wins, and any later entry with the same number
                        // is ignored.
                        cameraInfo = camera;
                        isCameraDefine = true;
                        break;
                    }
                }
                if (isCameraDefine == false) // コンフィグに無い場合はCameraListを使用
                {
                    if (cameraList.Count > 0)
                    {
                        // Each port with no config entry gets its own copy of cameraList[0], so
                        // setting its position leaves the other ports and the list unchanged.
                        cameraInfo = CameraPortInformation.GetInstance(cameraList[0].GetElement());
                        cameraInfo.CameraParameter.CameraPosition.Position = i + 1;
                    }
                    else
                    {
                        // With no configured entry and no usable cameras, the port gets an empty
                        // CameraParameter so the view model has a parameter object to read.
                        cameraInfo = new CameraPortInformation();
                        cameraInfo.CameraParameter = new CameraParameter();
                    }
                }

                var cameraSerial = cameraInfo.CameraConnectionInfo.SerialNo;    // カメラからではなくConfigからシリアルを取得
                // Each serial is added once, skipping the placeholder. Example: ports with
                // "S.No.7", "S.No.7" and "S.No.xxx" add only "S.No.7".
                if (CameraSerialsFromConfig.Contains(cameraSerial) == false && cameraSerial.Equals(CameraSerialPlaceHolder) == false) { CameraSerialsFromConfig.Add(cameraSerial); }
                // isCameraDefine tells the port view model whether its data came from the
                // configuration or from the usable camera list.
                camPortViewModelList.Add(
                    new CameraPortInformationViewModel(
                        cameraInfo,
                        i + 1,
                        isCameraDefine,
                        cameraList,
                        econfig.MachineType,
                        econfig.HandlingMachineType,
                        CameraSerialValidation,
                        EmissionFilterListViewModel.CameraUseChanged)
                );
            }
            // The whole collection is assigned at once, so a single CameraPortInfos notification
            // is raised after every port is built.
            CameraPortInfos = camPortViewModelList;
        }

        /// <summary>
        /// ビューモデルのカメラポート情報を機器構成情報に変更する
        /// </summary>
        private List<CameraPortInformation> GetCameraPortInformation()
        {
            List<CameraPortInformation> cameraPortInformations = new();
            // Unused ports are dropped, so later ports move up in the list. The index loop in
            // UpdateSource relies on this order.
            foreach (var camPort in CameraPortInfos)
            {
                if (camPort.IsUse)
                {
                    cameraPortInformations.Add(camPort.GetSource);
                }
            }
            return cameraPortInformations;
        }

        private RelayCommand updateCameraCommand;
        public ICommand UpdateCameraCommand
        {
            get
            {
                if (updateCameraCommand == null)
                {
                    // Created on first use and reused afterwards; it runs the camera scan with the
                    // main window as owner.
                    updateCameraCommand = new RelayCommand(() => { ShowCameraUpdateDialog(true); });
                }
                return updateCameraCommand;
            }
        }
   }
}
