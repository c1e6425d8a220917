/*
 * Drives the SS2K cleaning screen through commands that open the incubator and sample-rack cover
 * doors and that start cleaning of the stage incubator or the sample rack. Before cleaning, each
 * target is checked for a mounted cleaning unit. If no unit is found, a message goes into
 * IncubatorText or SampleRackText and no cleaning runs. The two incubator functions are taken from
 * the SS2K manager's units through IncubatorFunctionSelector, and Open, Close and CheckConnection
 * handle the remote connections of both device managers.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.Function;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class SS2kCleaningViewModel : ViewModelBase, IComPortChangable
    {
        #region ・Contructor

        public SS2kCleaningViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable deviceManagerSS2k, SystemSetting setting, EquipmentProvider provider)
        {
            DeviceManager = deviceManager;
            DeviceManagerSS2k = deviceManagerSS2k;

            // The selector is built once from both SS2K units and the system setting, so
            // StageIncubator and SampleRack stay fixed for the lifetime of this view model.
            var selecter = new IncubatorFunctionSelector(DeviceManagerSS2k.StageIncubator, DeviceManagerSS2k.SampleRackUnit, setting);

            StageIncubator = selecter.Get(IncubatorType.StageIncubatorSS2K);
            SampleRack = selecter.Get(IncubatorType.SampleRack);

            Provider = provider;
        }

        #endregion

        #region ・Property

        public IDeviceManageable DeviceManager { get; private set; }
        public IHandlingDeviceManageable DeviceManagerSS2k { get; private set; }
        public EquipmentProvider Provider { get; private set; }

        public IncubatorFunction StageIncubator { get; }
        public IncubatorFunction SampleRack { get; }
        /// <summary>
        /// Status line for the incubator. It is cleared when a clean starts and holds a warning
        /// when no cleaning unit is detected. The setter raises PropertyChanged so bound views
        /// refresh.
        /// </summary>
        public string IncubatorText
        {
            get
            { return incubatorText;}
            set
            { incubatorText = value; RaisePropertyChanged("IncubatorText");}
        }
        private string incubatorText = string.Empty;
        public string SampleRackText
        {
            get
            { return sampleRackText; }
            set
            { sampleRackText = value; RaisePropertyChanged("SampleRackText"); }
        }
        private string sampleRackText = string.Empty;

        #endregion

        #region ・Command

        private RelayCommand incubatorCoverCommand;
        public RelayCommand IncubatorCoverCommand
        {
            get
            {
                // Built lazily on first access and cached, so bindings get the same instance each
                // time. The command can always execute.
                return incubatorCoverCommand ?? (incubatorCoverCommand = new RelayCommand(
                    () => OpenCloseIncubator(),
                    () => true));
            }
        }
        private RelayCommand sampleRackCoverCommand;
        public RelayCommand SampleRackCoverCommand
        {
            get
            {
                return sampleRackCoverCommand ?? (sampleRackCoverCommand = new RelayCommand(
                    () => OpenCloseSampleRack(),
                    () => true));
            }
        }
        private RelayCommand loadIncubatorBitCommand;
        public RelayCommand LoadIncubatorBitCommand
        {
            get
            {
                return loadIncubatorBitCommand ?? (loadIncubatorBitCommand = new RelayCommand(
                    () => { },
                    () => true));
            }
        }
        private RelayCommand loadSampleRackBitCommand;
        public RelayCommand LoadSampleRackBitCommand
        {
            get
            {
                return loadSampleRackBitCommand ?? (loadSampleRackBitCommand = new RelayCommand(
                    () => { },
                    () => true));
            }
        }

        private RelayCommand cleanIncubatorCommand;
        public RelayCommand CleanIncubatorCommand
        {
            get
            {
                return cleanIncubatorCommand ?? (cleanIncubatorCommand = new RelayCommand(
                    () => 
                    {
                        // The attachment check runs on every execution, so a unit removed after an
                        // earlier clean is still caught. The old message is cleared before
                        // cleaning so a stale warning does not linger.
                        if (HasIncubatorCleaningAttatcment())
                        {
                            IncubatorText = string.Empty;
                            StageIncubator.Clean();
                        }
                        else
                        {
                            IncubatorText = "Cleaning-unit is not mounted.";
                        }
                        
                    },
                    () => true));
            }
        }
        private RelayCommand cleanSampleRackCommand;
        public RelayCommand CleanSampleRackCommand
        {
            get
            {
                return cleanSampleRackCommand ?? (cleanSampleRackCommand = new RelayCommand(
                    () => 
                    {
                        // For the sample rack, detection uses a measured value checked against a
                        // configured height range rather than an attachment ID.
                        if (HasSampleRackCleaningAttatchment())
                        {
                            SampleRackText = string.Empty;
                            SampleRack.Clean();
                        }
                        else
                        {
                            SampleRackText = "Cleaning-unit is not mounted.";
                        }
                    },
                    () => true));
            }
        }

        #endregion

        #region ・Method

        private void OpenCloseIncubator()
        {
            try
            {
                DeviceManagerSS2k.Utility.OpenDoor(CoverDoorCh.Incubator);
            }
            catch (Exception ex)
            {
                // A device error is shown in a dialog instead of escaping the command. The inner
                // exception's message is shown when there is one, otherwise the outer message.
                System.Windows.MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception",System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        private void OpenCloseSampleRack()
        {
            try
            {
                DeviceManagerSS2k.Utility.OpenDoor(CoverDoorCh.SampleRack);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.InnerException == null ? ex.Message : ex.InnerException.Message, "Exception", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        private bool HasIncubatorCleaningAttatcment()
        {
            // The cleaning attachment is one of the additional attachments, read on their channel.
            var value = DeviceManagerSS2k.Attchment.GetAttachnmentType(AttachmentCh.AdditionalAttchment);

            // The raw type number is zero-padded to six digits before it is compared with the
            // cleaning ID string, e.g. 42 becomes "000042".
            return value.ToString("000000") == AdditionalAttachment.ID_Cleaning;
        }
        private bool HasSampleRackCleaningAttatchment()
        {
            // Reads a value at the collection-loading position and accepts the cleaning unit when
            // that value lies inside the inclusive height range configured for the cleaning
            // attachment. For example, with a range of 10 to 20, a reading of 15 passes and 21
            // fails.
            var value = DeviceManagerSS2k.Attchment.GetSampleRackType(SampleRackType.CollecitonLoading);
            var setting = Provider.AttachmentsInformation.AdditionalAttachmentList.FirstOrDefault(att => att.ID == AdditionalAttachment.ID_Cleaning).DetectionRangeOfHeight;

            return (float)setting.Min <= value && value <= (float)setting.Max;
        }

        #endregion

        #region ・Connect

        public bool CheckConnection()
        {
            // Delegates to the static check in SS2kFirmViewModel, passing both managers.
            return SS2kFirmViewModel.CheckConnection(DeviceManager, DeviceManagerSS2k);
        }

        /// <summary>
        /// Closes each connection only if it is open, so repeated calls skip devices that are
        /// already closed.
        /// </summary>
        public void Close()
        {
            if (DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.Close();
            }

            if (DeviceManagerSS2k.RemoteDevice.IsOpened)
            {
                DeviceManagerSS2k.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// Reopens each manager's connection only when it is closed and leaves one that is already
        /// open untouched.
        /// </summary>
        public void Open()
        {
            if (!DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }

            if (!DeviceManagerSS2k.RemoteDevice.IsOpened)
            {
                DeviceManagerSS2k.RemoteDevice.ReOpen();
            }
        }

        #endregion
    }
}
