/*
 * Shows one feature in the feature list, along with display values taken from its parameters and
 * from its analysis channel. FeatureInfo is a typed view of the base class's Source. MetaChannel,
 * ChannelNumber, LightSourceList, EmissionFilter, VirtualChannel and ProjectionStr are all
 * computed from the single channel field, so the Channel setter raises a notification for each of
 * them. Initialize sets the channel before running the base initialisation. It then either resets
 * or refreshes link captions, depending on whether a feature was given.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// フィーチャリスト表示用アイテムのViewModel
    /// </summary>
    public class FeatureListItemViewModel : FeatureListItemBaseViewModel
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// フィーチャ情報
        /// </summary>
        public FeatureInfo FeatureInfo 
        { 
            // Returns null when Source holds something other than a FeatureInfo, such as an
            // expression feature set through the base class.
            get { return Source as FeatureInfo; }
            set 
            { 
                // MaskSize is derived from the feature's parameters, so its notification is raised
                // here as well.
                Source = value;
                RaisePropertyChanged("FeatureInfo");  
                RaisePropertyChanged("MaskSize"); 
            }
        } 

        /// <summary>
        /// テキスチャフィーチャのマスクサイズ
        /// </summary>
        public double? MaskSize
        {
            get
            {
                double? result = null;
                if (FeatureInfo != null)
                {
                    // SingleOrDefault throws if two parameters share the mask-size name, and
                    // yields null if there is none.
                    var parameter = FeatureInfo.ParameterList.SingleOrDefault(item => item.Name == ProtocolProvider.TextureFeatureParameter_MaskSize);
                    // The check needs a boxed double: a parameter holding a boxed int such as 5
                    // fails it and gives null, not 5.0.
                    if (parameter != null && parameter.ValueObj is double)
                    {
                        result = (double)parameter.ValueObj;   
                    }
                }
                return result;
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
                // All seven notified properties read from this one field, so each one must be
                // raised here or its bindings go stale.
                channel = value;
                RaisePropertyChanged(nameof(Channel));
                RaisePropertyChanged(nameof(MetaChannel));
                RaisePropertyChanged(nameof(ChannelNumber));
                RaisePropertyChanged(nameof(LightSourceList));
                RaisePropertyChanged(nameof(EmissionFilter));
                RaisePropertyChanged(nameof(VirtualChannel));
                RaisePropertyChanged(nameof(ProjectionStr));
            }
        }
        /// <summary>
        /// テレセントリックCh情報メンバーData
        /// </summary>
        private AnalysisChannel channel;

        /// <summary>
        /// テレセントリックCh情報
        /// </summary>
        public PFData.MetaData.Channel MetaChannel { get { return channel == null ? null : channel.MetaCh; } }

        /// <summary>
        /// Ch番号
        /// </summary>
        public int? ChannelNumber { get { return MetaChannel == null ? null : (int?)MetaChannel.Index; } }

        /// <summary>
        /// 光源リスト
        /// </summary>
        public List<System.Tuple<LightSource, LightSourceParameter>> LightSourceList
        {
            get { return MetaChannel == null ? null: MetaChannel.LightSourceList; }
        }

        /// <summary>
        /// 蛍光フィルタ
        /// </summary>
        public EmissionFilter EmissionFilter { get { return MetaChannel == null ? null : MetaChannel.EmissionFilter; } }

        /// <summary>
        /// 仮想Ch情報
        /// </summary>
        public Model.Channel VirtualChannel { get { return channel == null ? null : channel.VirtualCh; } }

        /// <summary>
        /// 投影情報文字列
        /// </summary>
        public string ProjectionStr
        {
            get
            {
                // No virtual channel gives null, but a virtual channel with all three projections
                // None gives an empty string.
                if (VirtualChannel == null)
                {
                    return null;
                }
                else
                {
                    // Each projection that is not None adds a leading space and its axis letter,
                    // always in the order F, T, Z. With only F and Z set, the result is " F:<F
                    // value> Z:<Z value>".
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    if (VirtualChannel.FProjection != ProjectionType.None)
                    {
                        builder.Append(" F:" + VirtualChannel.FProjection);
                    }
                    if (VirtualChannel.TProjection != ProjectionType.None)
                    {
                        builder.Append(" T:" + VirtualChannel.TProjection);
                    }
                    if (VirtualChannel.ZProjection != ProjectionType.None)
                    {
                        builder.Append(" Z:" + VirtualChannel.ZProjection);
                    }
                    return builder.ToString();
                }
            }
        }

        #endregion

        #region メソッド

        public void Initialize(FeatureInfo info, AnalysisChannel ch, ITargetNode target, Dictionary<string, string> linkNameToCaptioDic, Dictionary<string, string> objectToCaption)
        {
            // Channel is set before the null check, but Reset clears it again when info is null,
            // so it survives only for a real feature.
            Channel = ch;
            Initialize(info, target);
            if (info == null)
            {
                Reset();
                return;
            }
            // Link captions are refreshed only after a feature exists; both dictionaries may be
            // null when called from the single-object path.
            UpdateLinkName(linkNameToCaptioDic, objectToCaption);
        }

        public override void Reset()
        {
            // The base state is cleared first, and then the channel; setting it to null also
            // raises notifications for every channel-derived property.
            base.Reset();
            Channel = null;
        }

        #endregion
    }
}
