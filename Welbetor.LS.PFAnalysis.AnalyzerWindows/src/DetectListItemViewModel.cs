/*
 * Wraps one object-detect setting for display in a list, adding the channel it is analysed on and
 * a flag for link data. Setting Source also raises change notifications for Name and Caption,
 * because both are read straight from the wrapped setting. Setting Channel raises notifications
 * for several channel-related property names. Caption is the only value that writes back into the
 * wrapped setting.
 */
using GalaSoft.MvvmLight;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 検出リスト表示用アイテムのViewModel
    /// </summary>
    public class DetectListItemViewModel : PF.ControlLibrary.ViewModelBase
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// 検出設定情報
        /// </summary>
        public ObjectDetectSetting Source 
        { 
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
                // Name and Caption have no fields of their own, so bindings only refresh if these
                // notifications follow every change of source.
                RaisePropertyChanged("Name");  
                RaisePropertyChanged("Caption");  

            }
        } 
        private ObjectDetectSetting source;

        /// <summary>
        /// オブジェクト名
        /// </summary>
        public string Name { get { return source == null ? null : source.Name; } }

        /// <summary>
        /// オブジェクト名(キャプション)
        /// </summary>
        public string Caption
        {
            get { return source == null ? null : source.Caption; }
            set
            {
                // With no source the value is dropped, so a later read still returns null, but the
                // notification is raised anyway.
                if (source != null)
                {
                    source.Caption = value;
                }
                RaisePropertyChanged("Caption");
            }
        } 

        /// <summary>
        /// テレセントリックCh情報
        /// </summary>
        public AnalysisChannel Channel 
        {
            get { return channel; }
            set
            {
                // Each channel-related name is notified here so that views bound to those names
                // refresh whenever the channel object is swapped.
                channel = value;
                RaisePropertyChanged("Channel");
                RaisePropertyChanged("MetaChannel");
                RaisePropertyChanged("ChannelNumber");
                RaisePropertyChanged("LightSourceList");
                RaisePropertyChanged("EmissionFilter");
            }
        }
        /// <summary>
        /// テレセントリックCh情報メンバーData
        /// </summary>
        private AnalysisChannel channel;

        /// <summary>
        /// 元データかどうか
        /// </summary>
        public bool IsLinkData
        {
            get { return isLinkData; }
            set
            {
                isLinkData = value;
                RaisePropertyChanged("IsLinkData");
            }
        }
        private bool isLinkData;

        #endregion
    }
}
