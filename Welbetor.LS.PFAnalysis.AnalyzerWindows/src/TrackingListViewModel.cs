using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// トラッキング一覧のビューモデル
    /// </summary>
    public class TrackingListViewModel : ViewModelBase
    {
        /// <summary>
        /// トラッキング一覧
        /// </summary>
        ObservableCollection<TrackingListItemViewModel> trackingList = new ObservableCollection<TrackingListItemViewModel>();

        /// <summary>
        /// トラッキング一覧
        /// </summary>
        public ObservableCollection<TrackingListItemViewModel> TrackingList
        {
            get { return trackingList; }
            set
            {
                trackingList = value;
                RaisePropertyChanged("TrackingList");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="protocol">解析プロトコル</param>
        public void Initialize(AnalysisProtocol protocol)
        {
            // A null link setting keeps every tracking setting.
            Initialize(protocol, null);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="protocol">解析プロトコル</param>
        /// <param name="linkSetting">対象のリンク設定(nullの場合は全件)</param>
        public void Initialize(AnalysisProtocol protocol, ObjectLinkSetting linkSetting)
        {
            // Cleared first, so a null protocol leaves an empty list rather than old rows.
            trackingList.Clear();
            if (protocol == null) { return; }

            // Item1 is the tracking setting and Item2 its caption. Only rows whose TargetNode
            // equals the link's Name are kept, in the provider's order.
            var items = ProtocolProvider.GetTrackingSettingAndTargetCaptionList(protocol)
                .Where(item => linkSetting == null || linkSetting.Name == item.Item1.TargetNode);
            foreach (var item in items)
            {
                var itemViewModel = new TrackingListItemViewModel();
                itemViewModel.Initialize(item.Item1, item.Item2);
                TrackingList.Add(itemViewModel);
            }
        }
    }
}
