using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ネットワーキング設定の ViewModel を表します
    /// </summary>
    public class NetworkingSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// ネットワークプロパティ一覧の VM を取得または設定します
        /// </summary>
        public List<NetworkPropertyViewModel> NetworkPropertyList { get; set; }

        /// <summary>
        /// リモートネットワークプロパティの VM を取得または設定します
        /// </summary>
        public List<RemoteNetworkPropertyViewModel> RemoteNetworkProperty { get; set; }
    }
}
