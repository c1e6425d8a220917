/*
 * Builds one row view model per input channel of a deep-learning parameter, pairing each
 * training-time channel description from the header with a channel picked from the channels the
 * protocol can use for the block. Initialize fills the rows, and InputChannelList reads each row's
 * chosen virtual channel number back in row order. Initialize must therefore run before
 * InputChannelList is read. Every row shares the single canUseChannelList collection built in
 * Initialize as its list of choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using static Welbetor.LS.PFAnalysis.Model.DeepParameterBinary;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{

    /// <summary>
    /// Deep学習用インプットチャンネルパラメータ設定画面
    /// </summary>
    public class EditDeepInputChannelParameterViewModel : ViewModelBase
    {

        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        /// <summary>
        /// Rebuilt on every Initialize call from ProtocolProvider.GetCanUseChannel, and handed by
        /// reference to every row as its selectable channels.
        /// </summary>
        private ObservableCollection<AnalysisChannel> canUseChannelList;

        /// <summary>
        /// Recomputed on each read, not cached; entry i is the virtual channel number chosen for
        /// the row with Index i + 1.
        /// </summary>
        public List<int> InputChannelList
        {
            get
            {
                return GetInputChannelList();
            }
        }


        private ObservableCollection<EditMLGateDeepImageChannelItemViewModel> inputChannelVMList = new ObservableCollection<EditMLGateDeepImageChannelItemViewModel>();

        public ObservableCollection<EditMLGateDeepImageChannelItemViewModel> InputChannelVMList
        {
            get { return inputChannelVMList; }
            set
            {
                inputChannelVMList = value;
                RaisePropertyChanged("InputChannelVMList");
            }
        }


        private EditMLGateDeepImageChannelItemViewModel selectedCh;
        public EditMLGateDeepImageChannelItemViewModel SelectedCh
        {
            get { return selectedCh; }
            set
            {
                selectedCh = value;
                RaisePropertyChanged("SelectedObject");
            }
        }




        /// <summary>
        /// The channel for each row is picked in this order: the usable channel whose virtual
        /// number equals sourceInputChannelList[i]; then, when auto-select is on and the row's
        /// keyword is among the train channel descriptions, the usable channel at that
        /// description's position; and if still none, the last usable channel. For example, with
        /// source numbers [3, 5] and usable channels numbered 1 and 3, row 1 gets channel 3, and
        /// row 2 (no channel 5) also falls back to channel 3. The fallback needs canUseChannelList
        /// to be non-empty, or the indexer throws.
        /// </summary>
        public void Initialize(List<int> sourceInputChannelList, HeaderInformation header, AnalysisProtocol protocol, MeasurementBlock block, bool isAutoSelect = false, List<TrainChannel> trainChannels = null)
        {
            canUseChannelList = new ObservableCollection<AnalysisChannel>(ProtocolProvider.GetCanUseChannel(protocol, block.ChannelList));
            // Holds each TrainChannel's ToString text in trainChannels order, so a description's
            // position can be used as a channel position below; null when no train channels are
            // given.
            var descriptionList = (trainChannels != null) ? trainChannels.Select(item => item.ToString()).ToList() : null;

            // The existing collection is emptied and refilled in place, so observers get
            // ObservableCollection Reset and Add notifications rather than a property change.
            inputChannelVMList.Clear();
            for (int i = 0; i < sourceInputChannelList.Count; i++)
            {
                var model = new EditMLGateDeepImageChannelItemViewModel();

                // The keyword stays empty when the header has fewer descriptions than there are
                // source channels.
                string keyword = "";
                if (header.InputChannelDescriptions.Count > i)
                {
                    keyword = header.InputChannelDescriptions[i];
                }

                // SingleOrDefault gives null when no usable channel has this number, and throws if
                // two usable channels share it.
                var channel = canUseChannelList.SingleOrDefault(item => item.VirtualCh.Number == sourceInputChannelList[i]);

                if (isAutoSelect && descriptionList.Contains(keyword))
                {
                    // IndexOf returns the first matching description, and that index is applied to
                    // canUseChannelList, relying on both lists having the same order.
                    channel = canUseChannelList[descriptionList.IndexOf(keyword)];
                }

                if (channel == null)
                {
                    channel = canUseChannelList[canUseChannelList.Count - 1];
                }

                // Row indexes are 1-based for display.
                model.Initialize(i + 1, keyword, canUseChannelList, channel, isAutoSelect);
                inputChannelVMList.Add(model);
            }
        }


        

        /// <summary>
        /// Reads SelectedChannel of every row, so each row needs a selection; Initialize gives
        /// every row one.
        /// </summary>
        private List<int> GetInputChannelList()
        {
            List<int> channelIndexList = new List<int>();
            foreach (var item in inputChannelVMList)
            {
                channelIndexList.Add(item.SelectedChannel.VirtualCh.Number);
            }

            return channelIndexList;
        }




        /// <summary>
        /// One row of the channel table, holding its 1-based index, the training keyword, the
        /// shared list of choices and the current choice; each setter raises PropertyChanged under
        /// its own property name.
        /// </summary>
        public class EditMLGateDeepImageChannelItemViewModel : ViewModelBase
        {
            private int index;
            public int Index
            {
                get { return index; }
                set
                {
                    index = value;
                    RaisePropertyChanged("Index");
                }
            }


            private ObservableCollection<AnalysisChannel> canUseChannelList;
            public ObservableCollection<AnalysisChannel> CanUseChannelList
            {
                get { return canUseChannelList; }
                set
                {
                    canUseChannelList = value;
                    RaisePropertyChanged("CanUseChannelList");
                }
            }


            private AnalysisChannel selectedChannel;
            public AnalysisChannel SelectedChannel
            {
                get { return selectedChannel; }
                set
                {
                    selectedChannel = value;
                    RaisePropertyChanged("SelectedChannel");
                }
            }

            private string trainKeyword;
            public string TrainKeyword
            {
                get { return trainKeyword; }
                set
                {
                    trainKeyword = value;
                    RaisePropertyChanged("TrainKeyword");
                }
            }



            /// <summary>
            /// Values go through the public setters so that each raises its change notification.
            /// </summary>
            public void Initialize(int index, string keyword, ObservableCollection<AnalysisChannel> chList, AnalysisChannel selectedChannel, bool isAutoSelect)
            {
                this.Index = index;
                this.CanUseChannelList = chList;
                this.TrainKeyword = keyword;

                this.SelectedChannel = selectedChannel;
            }
        }
    }
}
