/*
 * Holds a COM port setting view model for binding. SetSource replaces it with a new one built
 * around a COMPort that carries the given name and caption.
 */
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class ComPortSettingWrapperViewModel : ViewModelBase
    {
        private COMPortSettingViewModel comPortSettingViewModel;

        public void SetSource(string name, string caption)
        {
            var item = new COMPort { Name = name, Caption = caption };
            // Assigning through the property raises the change notification, so bound views switch
            // to the new instance.
            ComPortSettingViewModel = new COMPortSettingViewModel(item);
        }

        public COMPortSettingViewModel ComPortSettingViewModel
        {
            get => comPortSettingViewModel;
            set
            {
                comPortSettingViewModel = value;
                RaisePropertyChanged(nameof(ComPortSettingViewModel));
            }
        }

    }
}
