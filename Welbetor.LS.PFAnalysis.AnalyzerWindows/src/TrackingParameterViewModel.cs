/*
 * Turns an object tracking setting into caption/value rows for a read-only parameter list. Every
 * setting yields a Series row. Object-region tracking that has parameters adds the target object's
 * caption and the tracking options, with numeric values formatted without decimals and suffixed
 * with their units.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ObjectTracking Setting - Parameters 用ViewModel
    /// </summary>
    public class TrackingParameterViewModel : ViewModelBase
    {
        #region Property
        private ObjectTrackingSetting source = null;
        /// <summary>
        /// ObjectTrackingSetting
        /// </summary>
        public ObjectTrackingSetting Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                RaisePropertyChanged(() => this.Source);
            }
        }

        private List<Tuple<string, string>> parameterList;
        /// <summary>
        /// トラッキングパラメータリスト
        /// </summary>
        public List<Tuple<string, string>> ParameterList
        {
            get { return this.parameterList; }
            set
            {
                this.parameterList = value;
                RaisePropertyChanged(() => this.ParameterList);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 指定した設定情報で初期化
        /// </summary>
        /// <param name="source"></param>
        public void Initialize(ObjectTrackingSetting source, ObjectLinkSetting linkSetting)
        {
            this.Source = source;
            // The first row always names the tracking type.
            List<Tuple<string, string>> parameterList = new List<Tuple<string, string>> { new Tuple<string, string>("Series", source.TTarget.ToString()) };

            if (source.TTarget == TimeAnalysisType.ObjectRegionTracking
                && source.ObjectRegionTrackingParameter != null)
            { 
                ObjectRegionTrackingParameter otp = source.ObjectRegionTrackingParameter;
                // Maps link target nodes to their captions, covering the root link plus every
                // one-to-many sub-link, so the target object can be shown by caption.
                var linkList = new Dictionary<string, string>() { { linkSetting.RootLinkSetting.TrgetNode, linkSetting.RootLinkSetting.Caption } };
                foreach (var l in linkSetting.SubLinkSettingList)
                {
                    if (l.Relationship == RelationshipType.OneToMany)
                    {
                        // Dictionary.Add throws if two of these links share a target node.
                        linkList.Add(l.TrgetNode, l.Caption);
                    }
                }

                // The indexer throws KeyNotFoundException when the target object is not among the
                // mapped nodes.
                parameterList.Add(new Tuple<string, string>("Target", linkList[otp.TargetObjectName])); 
                parameterList.Add(new Tuple<string, string>("Include New Object", otp.NewRegionAddition.ToString())); 
                parameterList.Add(new Tuple<string, string>("Track Cell Division", otp.Division.ToString())); 
                parameterList.Add(new Tuple<string, string>("Motion Prediction", otp.IsEstimateNextPosition.ToString())); 
                // N0 rounds to no decimals and adds group separators, e.g. 1500 shows as "1,500
                // [um]" under a culture that groups with commas.
                parameterList.Add(new Tuple<string, string>("Search Range", otp.MaximumSearchRange.ToString("N0") + " [um]")); 
                parameterList.Add(new Tuple<string, string>("Acceptable Shape Difference", otp.MinimumMatchingRatioOfScore.ToString("N0") + " [%]")); 
                parameterList.Add(new Tuple<string, string>("Acceptable Size", otp.MaximumMatchingRatioOfSize.ToString("N0") + " [%]")); 
                parameterList.Add(new Tuple<string, string>("Memory For Cells Lost", otp.TimeOfTheFilledTracking.ToString("N0") + " [time]")); 
                parameterList.Add(new Tuple<string, string>("Daughter Cell Size", otp.MatchingRatioOfDividedSize.ToString("N0") + " [%]")); 
                parameterList.Add(new Tuple<string, string>("Nearness", otp.WeightOfDistanceScore.ToString("N0") + " [%]"));     
            }
            // The list is built locally and assigned once, so the property setter raises a single
            // notification with the complete list.
            ParameterList = parameterList;
        }
        #endregion
    }
}
