/*
 * Presents a channel setting for the projection preferences view: its analysis dimension and one
 * ChannelSettingItemViewModel for each channel it contains. Initialize stores the setting and
 * measurement block, then rebuilds the list, resolving each channel's reference against the
 * block's channel list.
 */
using System.Collections.ObjectModel;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ViewMeasurement Projection Preferences
    /// </summary>
    public class ChannelSettingViewModel : ViewModelBase
    {
        #region Property
        private ChannelSetting source;
        /// <summary>
        /// ChannelSetting
        /// </summary>
        public ChannelSetting Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                RaisePropertyChanged(() => this.Source);
                // The dimension is read from the setting, so a new setting refreshes it.
                RaisePropertyChanged(() => this.AnalysisDimension);
            }
        }

        private MeasurementBlock block;
        /// <summary>
        /// MeasurementBlock
        /// </summary>
        public MeasurementBlock Block
        {
            get { return this.block; }
            set
            {
                this.block = value;
                RaisePropertyChanged(() => this.Block);
            }
        }

        /// <summary>
        /// 解析次元
        /// </summary>
        public ZTargetEnum? AnalysisDimension
        {
            // Without a setting the dimension reads as null.
            get { return this.source != null ? this.source.ZTarget : (ZTargetEnum?)null; }
            set
            {
                // A null value or a missing setting leaves everything unchanged and raises no
                // notification.
                if (this.source != null && value != null)
                {
                    this.source.ZTarget = value.Value;
                    RaisePropertyChanged(() => this.AnalysisDimension);
                }
            }
        }

        private ObservableCollection<ChannelSettingItemViewModel> chList = new ObservableCollection<ChannelSettingItemViewModel>();
        /// <summary>
        /// ChannelSetting List
        /// </summary>
        public ObservableCollection<ChannelSettingItemViewModel> ChList
        {
            get { return this.chList; }
            set
            {
                this.chList = value;
                RaisePropertyChanged(() => this.ChList);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 指定したChannelSettingで初期化
        /// </summary>
        /// <param name="setting"></param>
        public void Initialize(ChannelSetting setting, MeasurementBlock block)
        {
            // Source must be set before the loop, which enumerates this.source. Block must be
            // non-null because its channel list is read for every channel.
            this.Source = setting;
            this.Block = block;

            // The existing collection is cleared and refilled in place, so a view bound to it sees
            // the removals and additions without the list instance changing.
            this.ClearChList();
            foreach (var ch in this.source)
            {
                var item = new ChannelSettingItemViewModel();
                item.Initialize(ch, block.ChannelList);
                this.chList.Add(item);
            }
        }

        /// <summary>
        /// チャンネルリストをクリアする
        /// </summary>
        private void ClearChList()
        {
            this.chList.Clear();
        }
        #endregion
    }
}
