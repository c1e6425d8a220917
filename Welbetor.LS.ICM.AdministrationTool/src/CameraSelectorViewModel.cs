/*
 * Builds the camera list for a selection control and tracks which entry is chosen. SetSource
 * rebuilds CameraList from the given port information and picks the entry whose camera name,
 * grabber name and image rotation match the source. When no entry matches, it falls back to a
 * shared "Manual" entry. The Manual entry is one static item with no camera: it is added when it
 * is selected or when maintenance mode is on, and it is removed when maintenance mode turns off
 * unless it is the current selection. Setting SelectedCamera invokes UpdateCameraSettingAction,
 * except inside SetSource, where a flag holds the callback back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.LS.ICM.AdministrationTool;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Control;
using Welbetor.LS.ICM.Models.ModelData.CoreData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// This provides us a way to select a camera from a list of selectable devices
    /// </summary>
    public class CameraSelectorViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// AddManualMode adds the static manual_mode item only when it is absent, so that path
        /// never puts it in the list twice.
        /// </summary>
        ObservableCollection<CameraSelectorItemViewModel> cameraList = new ObservableCollection<CameraSelectorItemViewModel>();

        /// <summary>
        /// True only while SetSource runs, so that assigning SelectedCamera there does not invoke
        /// the callback.
        /// </summary>
        bool susspendUpdateCameraSettingAction = false;

        bool isMaintenanceMode;
        CameraSelectorItemViewModel selectedCamera;
        /// <summary>
        /// The default is a no-op, so SelectedCamera can call it before any action has been
        /// assigned.
        /// </summary>
        Action<CameraSelectorItemViewModel> updateCameraSettingAction = (selectedItem) => { return; };
        public bool IsMaintenanceMode
        {
            get
            {
                return isMaintenanceMode;
            }
            // This runs even when the value is unchanged; AddManualMode ignores a repeat, and
            // RemoveManualMode keeps Manual while it is selected.
            set
            {
                isMaintenanceMode = value;

                RaisePropertyChanged(nameof(IsMaintenanceMode));
                if (isMaintenanceMode)
                {
                    AddManualMode();
                }
                else
                {
                    RemoveManualMode();
                }
            }
        }

        public ObservableCollection<CameraSelectorItemViewModel> CameraList
        {
            get
            {
                return cameraList;
            }
            set
            {
                cameraList = value;
                RaisePropertyChanged(nameof(CameraList));
            }
        }

        /// <summary>
        /// Current camera information. It shows which camera device is selected now.
        /// </summary>
        public CameraSelectorItemViewModel SelectedCamera
        {
            get
            {
                return selectedCamera;
            }
            set
            {
                selectedCamera = value;
                RaisePropertyChanged(nameof(SelectedCamera));
                // The callback receives the new value, which can be manual_mode, whose Camera is
                // null.
                if (!susspendUpdateCameraSettingAction)
                {
                    UpdateCameraSettingAction(selectedCamera);
                }
            }
        }

        /// <summary>
        /// Returns true if Manual mode exists on CameraList
        /// </summary>
        public bool HasManualMode
        {
            get
            {
                // Contains compares against the single static instance, so only that object counts
                // as the Manual entry.
                return this.CameraList.Contains(CameraSelectorItemViewModel.manual_mode);
            }
        }

        /// <summary>
        /// Set an action that changes viewModel images when SelectedCamera changed.
        /// </summary>
        public Action<CameraSelectorItemViewModel> UpdateCameraSettingAction
        {
            get
            {
                return updateCameraSettingAction;
            }
            set
            {
                updateCameraSettingAction = value;
                RaisePropertyChanged(nameof(UpdateCameraSettingAction));
            }
        }

        /// <summary>
        /// Set source camera and useCameraList to viewModel.
        /// Set manual mode if source camera is not exist in the useCameraList.
        /// </summary>
        /// <param name="source">Using Camera setting</param>
        /// <param name="useCameraList">standard information of useCamera list</param>
        public void SetSource(CameraPortInformation source, List<CameraPortInformation> useCameraList)
        {
            // Set before SelectedCamera is assigned below, so only the final selection is stored
            // and the callback is skipped.
            susspendUpdateCameraSettingAction = true;
            // Clearing also removes the Manual entry; it is added again below if it is needed.
            CameraList.Clear();
            if (useCameraList != null)
            {
                foreach (CameraPortInformation info in useCameraList)
                {
                    CameraSelectorItemViewModel item = new CameraSelectorItemViewModel { Camera = info };
                    CameraList.Add(item);
                }
            }

            CameraSelectorItemViewModel selectedItem = GetSelectedCameraPortInformation(source);
            // For example, if no listed camera matches, manual_mode is returned and appended to
            // the end of the list. In maintenance mode, Manual is added even when a real camera
            // matched.
            if (selectedItem == CameraSelectorItemViewModel.manual_mode || isMaintenanceMode)
            {
                AddManualMode();
            }

            // The selection is assigned only after the list is final, so the selected item is
            // always one of its entries.
            SelectedCamera = selectedItem;
            susspendUpdateCameraSettingAction = false;
        }

        /// <summary>
        /// Returns the first non-manual item whose camera name, grabber name and rotation all equal
        /// the source's. Two entries that share camera and grabber but differ in rotation are told
        /// apart by ImageRotation.Equals.
        /// </summary>
        CameraSelectorItemViewModel GetSelectedCameraPortInformation(CameraPortInformation source)
        {
            CameraSelectorItemViewModel selectedItem = CameraSelectorItemViewModel.manual_mode;
            foreach (CameraSelectorItemViewModel item in CameraList)
            {
                // The Manual entry is skipped because its Camera is null and reading its
                // parameters would throw.
                if (!item.IsManual)
                {
                    if (source.CameraParameter.Camera.Name == item.Camera.CameraParameter.Camera.Name &&
                        source.CameraParameter.Grabber.Name == item.Camera.CameraParameter.Grabber.Name &&
                        source.CameraParameter.ImageRotation.Equals(item.Camera.CameraParameter.ImageRotation))
                    {
                        selectedItem = item;
                        break;
                    }
                }
            }

            return selectedItem;
        }

        void AddManualMode()
        {
            if (!CameraList.Contains(CameraSelectorItemViewModel.manual_mode))
            {
                CameraList.Add(CameraSelectorItemViewModel.manual_mode);
                // HasManualMode is computed rather than stored, so its change has to be announced
                // explicitly here.
                RaisePropertyChanged(nameof(HasManualMode));

            }

        }

        void RemoveManualMode()
        {
            // Keeps Manual in the list while it is selected, so the selection still refers to a
            // listed item.
            if (SelectedCamera != CameraSelectorItemViewModel.manual_mode)
            {
                CameraList.Remove(CameraSelectorItemViewModel.manual_mode);
                RaisePropertyChanged(nameof(HasManualMode));
            }
        }
    }

    /// <summary>
    /// Each item used in CameraSelectorViewModel.CameraList
    /// </summary>
    public class CameraSelectorItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// One instance is shared by every selector; it is recognised by reference and by having no
        /// camera.
        /// </summary>
        public static CameraSelectorItemViewModel manual_mode = new CameraSelectorItemViewModel();
        CameraPortInformation camera;
        public CameraPortInformation Camera
        {
            get
            {
                return camera;
            }
            set
            {
                // Name and IsManual are both derived from camera, so they are announced together
                // with it.
                camera = value;
                RaisePropertyChanged(nameof(Camera));
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsManual));
            }
        }

        public string Name
        {
            get
            {
                // A missing camera marks the Manual entry, which is shown by the fixed label.
                if (camera == null)
                {
                    return "Manual";
                }
                else
                {
                    return camera.CameraParameter.Camera.Name.ToString();
                }
            }
        }

        public bool IsManual
        {
            get
            {
                return camera == null;
            }
        }
    }
}
