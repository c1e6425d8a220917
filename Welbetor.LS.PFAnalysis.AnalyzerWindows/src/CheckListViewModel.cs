using System.Collections.ObjectModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// View model of CheckListWindow: a list of items to tick (the log files of the system analysis report)
    /// and the options to add system information, images of the open measurement.
    /// </summary>
    public class CheckListViewModel : ViewModelBase
    {
        /// <summary>
        /// One tickable item.
        /// </summary>
        public class CheckItem : ViewModelBase
        {
            private string item;
            public string Item
            {
                get { return item; }
                set { item = value; RaisePropertyChanged("Item"); }
            }

            private bool isChecked;
            public bool Checked
            {
                get { return isChecked; }
                set { isChecked = value; RaisePropertyChanged("Checked"); }
            }
        }

        private string ationText;
        /// <summary>
        /// Text shown above the list.
        /// </summary>
        public string AtionText
        {
            get { return ationText; }
            set { ationText = value; RaisePropertyChanged("AtionText"); }
        }

        private readonly ObservableCollection<CheckItem> selectableItems = new ObservableCollection<CheckItem>();
        public ObservableCollection<CheckItem> SelectableItems
        {
            get { return selectableItems; }
        }

        private bool isSystemInfo;
        public bool IsSystemInfo
        {
            get { return isSystemInfo; }
            set { isSystemInfo = value; RaisePropertyChanged("IsSystemInfo"); }
        }

        private bool isImage;
        public bool IsImage
        {
            get { return isImage; }
            set { isImage = value; RaisePropertyChanged("IsImage"); }
        }

        private bool measurementEnable;
        /// <summary>
        /// True when a measurement is open, so that its images can be added.
        /// </summary>
        public bool MeasurementEnable
        {
            get { return measurementEnable; }
            set { measurementEnable = value; RaisePropertyChanged("MeasurementEnable"); }
        }

        public void AddItem(string item, bool isChecked)
        {
            this.SelectableItems.Add(new CheckItem { Item = item, Checked = isChecked });
        }
    }
}
