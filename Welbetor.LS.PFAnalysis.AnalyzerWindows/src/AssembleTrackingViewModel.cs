/*
 * Edits a copy of the protocol's object-tracking settings, with one editor view model per tracking
 * setting. Initialize clones the settings from the current edit protocol, pairs each one with the
 * object-link setting of the same name, and selects an editor. Each editor calls ValidateRange
 * back. ValidateRange sets IsRange and ErrorMessage, which require every editor's range to be
 * valid and TimeInSameRegion to be chosen by all editors or by none. GetObjectTrackingSettingList
 * rebuilds a settings list from the editors.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AssembleTrackingViewModel : ViewModelBase, IDisposable
    {
        #region #### プロパティ ####

        /// <summary>プロバイダ アカウント</summary>
        public AccountProvider AccountProvider
        {
            // These provider properties read AppProvider.Current each time they are accessed.
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>プロバイダ 設定</summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        /// <summary>プロバイダ ステータス</summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>プロバイダ ログ</summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>プロバイダ 単一解析状態</summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>プロバイダ バッチジョブ</summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>プロバイダ 自動解析</summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>プロバイダ ウインドウアイテム</summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        private ObjectTrackingSettingList source;
        /// <summary>
        /// Holds a clone made by Initialize, so edits don't reach the edit protocol until
        /// GetObjectTrackingSettingList is used.
        /// </summary>
        public ObjectTrackingSettingList Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
                RaisePropertyChanged("Source");
            }
        }

        private List<EditTrackingViewModel> editTrackingViewModels;
        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        public List<EditTrackingViewModel> EditTrackingViewModels
        {
            get
            {
                return this.editTrackingViewModels;
            }
            set
            {
                this.editTrackingViewModels = value;
            }
        }

        private EditTrackingViewModel selectedEditTrackingViewModel;
        public EditTrackingViewModel SelectedEditTrackingViewModel
        {
            get
            {
                return selectedEditTrackingViewModel;
            }
            set
            {
                this.selectedEditTrackingViewModel = value;
                RaisePropertyChanged("SelectedEditTrackingViewModel");
            }
        }

        /// <summary>
        /// Written by ValidateRange; false when any editor's range is invalid or the
        /// TimeInSameRegion rule fails.
        /// </summary>
        private bool isRange = true;
        public bool IsRange
        {
            get
            {
                return this.isRange;
            }
            set
            {
                this.isRange = value;
                RaisePropertyChanged("IsRange");
            }
        }
        /// <summary>
        /// Set only by ValidateTimeAnalysisType, so it is empty whenever the TimeInSameRegion rule
        /// passed on the last check that reached it.
        /// </summary>
        private string errorMessage = "";
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }
        /// <summary>NEXT移動ボタン</summary>
        private Tuple<string, System.Windows.Input.ICommand> nextCommand;
        public Tuple<string, System.Windows.Input.ICommand> NextCommand
        {
            get
            {
                return this.nextCommand;
            }
            set
            {
                this.nextCommand = value;
                RaisePropertyChanged("NextCommand");
                // Setting the command also makes it the selected next command.
                SelectedNextCommand = value;
            }
        }

        /// <summary>NEXT移動ボタン</summary>
        private List<Tuple<string, System.Windows.Input.ICommand>> nextCommandList;
        public List<Tuple<string, System.Windows.Input.ICommand>> NextCommandList
        {
            get
            {
                return this.nextCommandList;
            }
            set
            {
                this.nextCommandList = value;
                RaisePropertyChanged("NextCommandList");
            }
        }

        /// <summary>次の項目</summary>
        private Tuple<string, System.Windows.Input.ICommand> selectedNextCommand;
        public Tuple<string, System.Windows.Input.ICommand> SelectedNextCommand
        {
            get
            {
                return this.selectedNextCommand;
            }
            set
            {
                this.selectedNextCommand = value;
                RaisePropertyChanged("SelectedNextCommand");
            }
        }

        /// <summary>NEXTクリックフラグ</summary>
        private bool isClickNext = false;
        public bool IsClickNext
        {
            get
            {
                return this.isClickNext;
            }
            set
            {
                this.isClickNext = value;
                RaisePropertyChanged("IsClickNext");
            }
        }
        #endregion
        #region ### コンストラクタ ###
        /// <summary>
        /// selectedName picks the editor whose TreeName matches; without a match the first editor
        /// is selected.
        /// </summary>
        public void Initialize(string selectedName=null)
        {
            AnalysisProtocol clone = (AnalysisProtocol)WindowItemProvider.EditProtocol.Source.Clone();
            ImagingAnalysisProtocol imagingSetting = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol; 
            // Source is a clone of the edit protocol's tracking list, and the object-link lookups
            // below read the live protocol.
            Source = imagingSetting.ObjectTrackingSettingList.Clone() as ObjectTrackingSettingList;
            ProtocolProvider.GetTrackingSettingAndTargetCaptionList(clone);
            
            List<EditTrackingViewModel> gList = new List<EditTrackingViewModel>();
            foreach (ObjectTrackingSetting setting in Source)
            {
                //ImageName参照
                ObjectLinkSetting objectLinkSetting = imagingSetting.ObjectLinkSettingList.SingleOrDefault(item => { return item.Name == setting.TargetNode; });

                //TrackingConditionのTarget
                ObjectTrackingSetting trackingSetting = Source.SingleOrDefault(item => { return item.TargetNode == setting.TargetNode; });
                EditTrackingViewModel gItem = new EditTrackingViewModel();
                // ValidateRange is passed in so that editor changes revalidate the whole set.
                gItem.Initialize(trackingSetting, objectLinkSetting, ValidateRange);
                gList.Add(gItem);
            }
            this.EditTrackingViewModels = gList;
            // When selectedName is null this matches nothing, so the first editor is chosen. With
            // no settings the selection is null.
            var filtered = gList.Where(item => { return selectedName != null && item.TreeName == selectedName; });
            if (filtered.Count() > 0)
            {
                SelectedEditTrackingViewModel = filtered.First();
            }
            else
            {
                SelectedEditTrackingViewModel = gList.FirstOrDefault();
            }
            // Checks the initial state once all editors exist.
            ValidateRange();
        }
        #endregion

        /// <summary>
        /// EditTrackingViewModel.SourceからObjectTrackingSettingを返す
        /// </summary>
        /// <returns></returns>
        public ObjectTrackingSettingList GetObjectTrackingSettingList()
        {
            // Clones and then clears Source, so the result keeps whatever list-level data Clone
            // copies. Its items come from the editors in their order.
            ObjectTrackingSettingList returnList = source.Clone() as ObjectTrackingSettingList;
            returnList.Clear();
            foreach (var item in this.EditTrackingViewModels)
            {
                returnList.Add(item.GetObjectTrackingSetting());
            }
            return returnList;
        }

        private void ValidateRange()
        {
            // Editors can call this back before Initialize has assigned the list, and then it does
            // nothing.
            if (EditTrackingViewModels == null)
            {
                return;
            }

            int count = 0;
            foreach (EditTrackingViewModel vm in EditTrackingViewModels)
            {
                // Stops at the first editor with an invalid range. ErrorMessage is left as it was.
                if (!vm.ValidateRange())
                {
                    IsRange = false;
                    return;
                }

                if (vm.SelectedSeries == TimeAnalysisType.TimeInSameRegion)
                {
                    count++;
                }
            }

            IsRange = ValidateTimeAnalysisType(count);
        }

        /// <summary>
        /// TimeInSameRegionが0個か全部であるか調査
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private bool ValidateTimeAnalysisType(int count)
        {
            // Passes with zero or with all editors set to TimeInSameRegion. With 3 editors and a
            // count of 1 it fails and the message is shown.
            bool bResult = count == 0 || count == EditTrackingViewModels.Count;
            ErrorMessage = bResult ? "" : "Please select all \"TimeInSameRegion\" or no \"TimeInSameRegion\". ";
            
            return bResult;
        }

        public void Dispose()
        {
            // Clearing NextCommand also clears SelectedNextCommand through its setter, and each
            // reset raises its change notification.
            this.NextCommand = null;
            NextCommandList = null;
            SelectedNextCommand = null;

        }
    }
}
