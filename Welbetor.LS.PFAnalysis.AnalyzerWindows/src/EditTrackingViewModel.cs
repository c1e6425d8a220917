/*
 * Holds the editable state of a time-series analysis setting for one link tree and turns it back
 * into an ObjectTrackingSetting. Initialize must run first. It stores the source setting, the link
 * setting and a validation callback, builds the target caption list and the caption-to-name map,
 * then copies any saved tracking parameters through the property setters. Every numeric setter
 * rounds to DecimalPlaces and invokes the callback, which is meant to call ValidateRange.
 * GetObjectTrackingSetting later reads the same properties to build the result, attaching tracking
 * parameters only for the Tracking series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Prov = Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class EditTrackingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Starts with all three series. The SeriesList getter removes entries that the option
        /// setting disables, so this list shrinks in place and nothing here refills it.
        /// </summary>
        private List<TimeAnalysisType> seriesList = new List<TimeAnalysisType>
        {
            TimeAnalysisType.TimeIndependent,
            TimeAnalysisType.TimeInSameRegion,
            TimeAnalysisType.Tracking
        };
        /// <summary>
        /// These values are the defaults used when Initialize finds no saved tracking parameters:
        /// search range 30, score 0 (the field default), size 150, 5 frames, divided size 50 and
        /// distance weight 65. Each default lies inside its MinMax pair, so ValidateRange passes
        /// before any edit.
        /// </summary>
        private bool newRegionAddition = true;
        private bool division = true;
        private decimal maximumSearchRange = 30;
        /// <summary>
        /// Bounds are inclusive in RangeCheck. With Min 1 and Max 1000, both 1 and 1000 pass, while
        /// 0.5 and 1000.5 fail.
        /// </summary>
        private MinMax<decimal> maximumSearchRangeMinMax = new MinMax<decimal>
        {
            Min = 1,
            Max = 1000
        };
        private MinMax<decimal> minimumMatchingRatioOfScoreMinMax = new MinMax<decimal>
        {
            Min = 0,
            Max = 100
        };
        private decimal maximumMatchingRatioOfSize = 150;
        private MinMax<decimal> maximumMatchingRatioOfSizeMinMax = new MinMax<decimal>
        {
            Min = 100,
            Max = 1000
        };
        private int timeOfTheFailedTracking = 5;
        private MinMax<int> timeOfTheFailedTrackingMinMax = new MinMax<int>
        {
            Min = 0,
            Max = 100
        };
        private decimal matchingRatioOfDividedSize = 50;
        private MinMax<decimal> matchingRatioOfDividedSizeMinMax = new MinMax<decimal>
        {
            Min = 0,
            Max = 100
        };
        private decimal weightOfDistanceScore = 65;
        private MinMax<decimal> weightOfDistanceScoreMinMax = new MinMax<decimal>
        {
            Min = 0,
            Max = 100
        };

        /// <summary>
        /// Read through the provider on each access, so SeriesList filtering follows the option
        /// setting that is current at the time of the read.
        /// </summary>
        public ActivateOptionSetting ActivateOptionSetting => Prov.AppProvider.Current.SettingProvider.ActivateOptionSetting;

        /// <summary>
        /// Holds the setting passed to Initialize. GetObjectTrackingSetting clones it and reads
        /// TargetNode from it, so it must be non-null by the time that method runs.
        /// </summary>
        private ObjectTrackingSetting source;
        /// <summary>
        /// Tracking解析の設定(編集前)
        /// </summary>
        public ObjectTrackingSetting Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                this.RaisePropertyChanged("Source");
                this.RaisePropertyChanged("TreeName");
            }
        }

        private ObjectLinkSetting linkSetting;
        /// <summary>
        /// リンクの設定(編集前)
        /// </summary>
        public ObjectLinkSetting LinkSetting
        {
            get { return this.linkSetting; }
            set
            {
                this.linkSetting = value;
                this.RaisePropertyChanged("LinkSetting");
                this.RaisePropertyChanged("TreeName");
            }
        }
        /// <summary>
        /// 確認(Tracking)対象(左側)のTreeNode
        /// </summary>
        public string TreeName { get => this.linkSetting?.Name; }
        /// <summary>
        /// Both names are null until a link setting is assigned. GetObjectTrackingSetting compares
        /// Source.TargetNode with TreeName.
        /// </summary>
        public string TreeCaption { get => this.linkSetting?.Caption; }

        /// <summary>
        /// Each read removes TimeInSameRegion and Tracking when their options are off. List.Remove
        /// on an absent item does nothing, so repeated reads are harmless. The removal changes the
        /// list object itself, and a list given to the setter is filtered the same way on its next
        /// read.
        /// </summary>
        public List<TimeAnalysisType> SeriesList
        {
            get
            {
                if (!ActivateOptionSetting.EnableTimeInSameRegion)
                    this.seriesList.Remove(TimeAnalysisType.TimeInSameRegion);
                if (!ActivateOptionSetting.EnableTracking)
                    this.seriesList.Remove(TimeAnalysisType.Tracking);
                return this.seriesList;
            }
            set
            {
                this.seriesList = value;
                this.RaisePropertyChanged("SeriesList");
            }
        }
        private TimeAnalysisType selectedSeries;
        /// <summary>
        /// 時系列解析(種類)
        /// </summary>
        public TimeAnalysisType SelectedSeries
        {
            get { return this.selectedSeries; }
            // Raises IsParameter as well, because that value derives from the selected series. The
            // validation callback must already be set, since invoking a null delegate throws
            // NullReferenceException.
            set
            {
                selectedSeries = value;
                this.RaisePropertyChanged("SelectedSeries");
                this.RaisePropertyChanged("IsParameter");

                this.ValidateRangeAction.Invoke();
            }
        }
        private List<string> targetList;
        /// <summary>
        /// Tracking対象の候補リスト
        /// </summary>
        public List<string> TargetList
        {
            get { return this.targetList; }
            set
            {
                this.targetList = value;
                this.RaisePropertyChanged("TargetList");
            }
        }/// <summary>
         /// Tracking対象の候補リスト
         /// </summary>
        private Dictionary<string, string> targetDic;
        /// <summary>
        /// Maps each caption shown in TargetList to the node name that is stored as
        /// TargetObjectName in the tracking parameter.
        /// </summary>
        public Dictionary<string, string> TargetDic
        {
            get { return this.targetDic; }
            set { this.targetDic = value; }
        }
        private string selectedTarget;
        /// <summary>
        /// Tracking対象(選択)
        /// </summary>
        public string SelectedTarget
        {
            get { return this.selectedTarget; }
            set
            {
                this.selectedTarget = value;
                this.RaisePropertyChanged("SelectedTarget");
            }
        }
        /// <summary>
        /// 新規Regionの追加を許可する
        /// </summary>
        public bool NewRegionAddition
        {
            get { return this.newRegionAddition; }
            set
            {
                this.newRegionAddition = value;
                this.RaisePropertyChanged("NewRegionAddition");
            }
        }
        /// <summary>
        /// 分裂・統合を判定する
        /// </summary>
        public bool Division
        {
            get { return this.division; }
            set
            {
                this.division = value;
                this.RaisePropertyChanged("Division");
            }
        }
        /// <summary>
        /// 次の位置を予測する
        /// </summary>
        private bool isEstimateNextPosition;
        /// <summary>
        /// 次の位置を予測する
        /// </summary>
        public bool IsEstimateNextPosition
        {
            get { return this.isEstimateNextPosition; }
            set
            {
                this.isEstimateNextPosition = value;
                this.RaisePropertyChanged("IsEstimateNextPosition");
            }
        }
        /// <summary>
        /// 探索する座標の最大距離
        /// </summary>
        public decimal MaximumSearchRange
        {
            get => maximumSearchRange;
            set
            {
                // The comparison uses the raw value before rounding. With DecimalPlaces 1, a
                // stored 30 and an incoming 30.04 differ, so 30.0 is stored and the change is
                // still raised. Math.Round on decimal rounds midpoints to even, so 65.25 with one
                // place becomes 65.2.
                if (this.maximumSearchRange != value)
                {
                    maximumSearchRange = Math.Round(value, DecimalPlaces);
                    this.RaisePropertyChanged("MaximumSearchRange");
                    this.ValidateRangeAction.Invoke();
                }
            }
        }
        /// <summary>
        /// 探索する座標の最大距離の最大・最小値
        /// </summary>
        public MinMax<decimal> MaximumSearchRangeMinMax
        {
            get { return this.maximumSearchRangeMinMax; }
            set { this.maximumSearchRangeMinMax = value; }
        }
        private decimal minimumMatchingRatioOfScore;
        /// <summary>
        /// Trackingに必要とされるスコアの最低値
        /// </summary>
        public decimal MinimumMatchingRatioOfScore
        {
            get { return this.minimumMatchingRatioOfScore; }
            set
            {
                // Uses the same compare-then-round steps as MaximumSearchRange. The field starts
                // at 0, the lowest value its range allows.
                if (this.minimumMatchingRatioOfScore != value)
                {
                    minimumMatchingRatioOfScore = Math.Round(value, DecimalPlaces);
                    this.RaisePropertyChanged("MinimumMatchingRatioOfScore");
                    this.ValidateRangeAction.Invoke();
                }
            }
        }
        /// <summary>
        /// Trackingに必要とされるスコアの最低値の最大・最小値
        /// </summary>
        public MinMax<decimal> MinimumMatchingRatioOfScoreMinMax
        {
            get { return this.minimumMatchingRatioOfScoreMinMax; }
            set { this.minimumMatchingRatioOfScoreMinMax = value; }
        }
        /// <summary>
        /// Trackingに基づくRegionの大きさの比率の上限値
        /// </summary>
        public decimal MaximumMatchingRatioOfSize
        {
            get { return this.maximumMatchingRatioOfSize; }
            set
            {
                if (this.maximumMatchingRatioOfSize != value)
                {
                    maximumMatchingRatioOfSize = Math.Round(value, DecimalPlaces);
                    this.RaisePropertyChanged("MaximumMatchingRatioOfSize");
                    this.ValidateRangeAction.Invoke();
                }
            }
        }
        /// <summary>
        /// Trackingに基づくRegionの大きさの比率の上限値の最大・最小値
        /// </summary>
        public MinMax<decimal> MaximumMatchingRatioOfSizeMinMax
        {
            get { return this.maximumMatchingRatioOfSizeMinMax; }
            set { this.maximumMatchingRatioOfSizeMinMax = value; }
        }
        /// <summary>
        /// Regionが消失したとみなすまでのフレーム数
        /// </summary>
        public int TimeOfTheFailedTracking
        {
            get { return this.timeOfTheFailedTracking; }
            set
            {
                // An int value needs no rounding, so it is compared, stored and validated as
                // given.
                if (this.timeOfTheFailedTracking != value)
                {
                    this.timeOfTheFailedTracking = value;
                    this.RaisePropertyChanged("TimeOfTheFailedTracking");
                    this.ValidateRangeAction.Invoke();
                }
            }
        }
        /// <summary>
        /// Regionが消失したとみなすまでのフレーム数の最大・最小値
        /// </summary>
        public MinMax<int> TimeOfTheFailedTrackingMinMax
        {
            get { return this.timeOfTheFailedTrackingMinMax; }
            set { this.timeOfTheFailedTrackingMinMax = value; }
        }
        /// <summary>
        /// 分裂・統合におけるRegionの大きさの比率の限界。指定値を超えていた場合は分裂している
        /// </summary>
        public decimal MatchingRatioOfDividedSize
        {
            get { return this.matchingRatioOfDividedSize; }
            set
            {
                if (this.matchingRatioOfDividedSize != value)
                {
                    matchingRatioOfDividedSize = Math.Round(value, DecimalPlaces);
                    this.RaisePropertyChanged("MatchingRatioOfDividedSize");
                    this.ValidateRangeAction.Invoke();
                }
            }
        }
        /// <summary>
        /// 分裂・統合におけるRegionの大きさの比率の限界の最大・最小値
        /// </summary>
        public MinMax<decimal> MatchingRatioOfDividedSizeMinMax
        {
            get { return this.matchingRatioOfDividedSizeMinMax; }
            set { this.matchingRatioOfDividedSizeMinMax = value; }
        }
        /// <summary>
        /// スコア計算における座標の比重
        /// </summary>
        public decimal WeightOfDistanceScore
        {
            get { return this.weightOfDistanceScore; }
            set
            {
                if (this.weightOfDistanceScore != value)
                {
                    this.weightOfDistanceScore = Math.Round(value, DecimalPlaces);
                    this.RaisePropertyChanged("WeightOfDistanceScore");
                    this.ValidateRangeAction.Invoke();
                }
            }
        }
        /// <summary>
        /// スコア計算における座標の比重の最大・最小値
        /// </summary>
        public MinMax<decimal> WeightOfDistanceScoreMinMax
        {
            get { return this.weightOfDistanceScoreMinMax; }
            set { this.weightOfDistanceScoreMinMax = value; }
        }
        /// <summary>
        /// Defaults to 0, so until a caller sets it every decimal setter rounds to whole numbers;
        /// for example, 50.6 becomes 51.
        /// </summary>
        private int decimalPlaces;
        public int DecimalPlaces
        {
            get { return this.decimalPlaces; }
            set { this.decimalPlaces = value; }
        }

        /// <summary>
        /// True only for the Tracking series. Every other series leaves the tracking parameters out
        /// of GetObjectTrackingSetting.
        /// </summary>
        public bool IsParameter
        {
            get { return this.SelectedSeries == TimeAnalysisType.Tracking ? true : false; }
        }
        /// <summary>
        /// Invoked after each changed numeric value and after each series selection. Initialize
        /// assigns it before the first of those setters runs.
        /// </summary>
        private Action validateRangeAction;

        public Action ValidateRangeAction
        {
            get { return this.validateRangeAction; }
            set { this.validateRangeAction = value; }
        }

        /// <summary>
        /// Order matters here: ValidateRangeAction is assigned before SelectedSeries and the
        /// numeric setters, which invoke it. linkSetting must be non-null, because its root and sub
        /// settings are read without null checks.
        /// </summary>
        public void Initialize(ObjectTrackingSetting objectTrackingSetting, ObjectLinkSetting linkSetting, Action ValidateRangeAction)
        {
            this.Source = objectTrackingSetting;
            this.LinkSetting = linkSetting;
            this.ValidateRangeAction = ValidateRangeAction;
            // Source may be null here, so the lines that follow read Source members null-safely.
            this.SelectedSeries = this.Source?.TTarget ?? TimeAnalysisType.TimeIndependent;// ObjectTrackingSettingが無い場合は"なし"
            // The root caption always comes first, followed by the captions of one-to-one sub
            // settings in list order. Dictionary.Add throws ArgumentException if two of these
            // share a caption.
            var trackingList = new List<string>();
            var dic = new Dictionary<string, string>();
            trackingList.Add(linkSetting.RootLinkSetting.Caption); // rootは無条件で登録
            dic.Add(linkSetting.RootLinkSetting.Caption, linkSetting.RootLinkSetting.Name);
            foreach (var sub in linkSetting.SubLinkSettingList)
            {
                // 直列Treeの場合にListに追加
                if (sub.Relationship == RelationshipType.OneToOne)
                {
                    trackingList.Add(sub.Caption);
                    dic.Add(sub.Caption, sub.LinkNode);
                }
            }
            this.TargetList = trackingList;
            this.TargetDic = dic;
            // With saved tracking parameters the saved target name is used; otherwise the first
            // value the map yields is used. Single then throws InvalidOperationException when no
            // entry, or more than one entry, has that name, since several captions can map to the
            // same name.
            var objName = Source?.ObjectRegionTrackingParameter != null ? Source.ObjectRegionTrackingParameter.TargetObjectName : TargetDic.Values.First();

            this.SelectedTarget = TargetDic.Single(target => target.Value == objName).Key;

            // Saved parameters are copied only when the saved series is Tracking; otherwise the
            // field defaults remain. Each assignment goes through its setter, so values are
            // rounded to DecimalPlaces and the callback runs once per changed value.
            if (this.Source?.TTarget == TimeAnalysisType.Tracking)
            {
                if (this.Source.ObjectRegionTrackingParameter != null)
                {
                    this.NewRegionAddition = this.Source.ObjectRegionTrackingParameter.NewRegionAddition;
                    this.Division = this.Source.ObjectRegionTrackingParameter.Division;
                    this.MaximumSearchRange = this.Source.ObjectRegionTrackingParameter.MaximumSearchRange;
                    this.MinimumMatchingRatioOfScore = this.Source.ObjectRegionTrackingParameter.MinimumMatchingRatioOfScore;
                    this.MaximumMatchingRatioOfSize = this.Source.ObjectRegionTrackingParameter.MaximumMatchingRatioOfSize;
                    this.TimeOfTheFailedTracking = this.Source.ObjectRegionTrackingParameter.TimeOfTheFilledTracking;
                    this.MatchingRatioOfDividedSize = this.Source.ObjectRegionTrackingParameter.MatchingRatioOfDividedSize;
                    this.IsEstimateNextPosition = this.Source.ObjectRegionTrackingParameter.IsEstimateNextPosition;
                    this.WeightOfDistanceScore = this.Source.ObjectRegionTrackingParameter.WeightOfDistanceScore;
                }
            }
        }

        /// <summary>
        /// Requires Source to be non-null. The result is built from Source.Clone(), with TTarget
        /// replaced by the selected series.
        /// </summary>
        public ObjectTrackingSetting GetObjectTrackingSetting()
        {
            ObjectTrackingSetting setting = this.Source.Clone() as ObjectTrackingSetting;
            // Tracking parameters are attached only when Tracking is selected and
            // Source.TargetNode equals TreeName. The target name is looked up by the selected
            // caption, and Single throws if SelectedTarget is not a key in TargetDic.
            setting.TTarget = SelectedSeries;
            // ObjectTrackingSettingにObjectRegionTrackingParameterを渡して、
            // TTargetがTrackingの場合はTrackingの設定、他の場合はnullを渡す
            if (setting.TTarget == TimeAnalysisType.Tracking && this.Source.TargetNode == this.TreeName)
            {
                // 追跡対象がSourceのObjectの場合に渡す
                setting.ObjectRegionTrackingParameter = new ObjectRegionTrackingParameter
                {
                    TargetObjectName = this.TargetDic.Single(target => target.Key == this.SelectedTarget).Value,
                    NewRegionAddition = this.NewRegionAddition,
                    Division = this.Division,
                    MaximumSearchRange = this.MaximumSearchRange,
                    MinimumMatchingRatioOfScore = this.MinimumMatchingRatioOfScore,
                    MaximumMatchingRatioOfSize = this.MaximumMatchingRatioOfSize,
                    TimeOfTheFilledTracking = this.TimeOfTheFailedTracking,
                    MatchingRatioOfDividedSize = this.MatchingRatioOfDividedSize,
                    IsEstimateNextPosition = this.IsEstimateNextPosition,
                    WeightOfDistanceScore = this.WeightOfDistanceScore
                };
            }
            else
            {
                // Any other series, or a source whose TargetNode differs from the tree, clears the
                // parameter so the result carries no tracking values from Source.
                setting.ObjectRegionTrackingParameter = null;
            }
            return setting;
        }

        /// <summary>
        /// Checks the values in property order and returns false at the first one out of range.
        /// TimeOfTheFailedTracking uses the int overload. For example, a WeightOfDistanceScore of
        /// 120 against 0–100 fails after all earlier defaults pass.
        /// </summary>
        public bool ValidateRange()
        {
            if (!this.RangeCheck(this.MaximumSearchRange, this.MaximumSearchRangeMinMax))
                return false;
            if (!this.RangeCheck(this.MinimumMatchingRatioOfScore, this.MinimumMatchingRatioOfScoreMinMax))
                return false;
            if (!this.RangeCheck(this.MaximumMatchingRatioOfSize, this.MaximumMatchingRatioOfSizeMinMax))
                return false;
            if (!this.RangeCheck(this.TimeOfTheFailedTracking, this.TimeOfTheFailedTrackingMinMax))
                return false;
            if (!this.RangeCheck(this.MatchingRatioOfDividedSize, this.MatchingRatioOfDividedSizeMinMax))
                return false;
            if (!this.RangeCheck(this.WeightOfDistanceScore, this.WeightOfDistanceScoreMinMax))
                return false;
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive, so a value equal to Min or Max is accepted.
        /// </summary>
        private bool RangeCheck(decimal value, MinMax<decimal> minmax)
        {
            bool returnValue = true;
            if (value < minmax.Min || minmax.Max < value)
            {
                returnValue = false;
            }
            return returnValue;
        }
        private bool RangeCheck(int value, MinMax<int> minmax)
        {
            bool returnValue = true;
            if (value < minmax.Min || minmax.Max < value)
            {
                returnValue = false;
            }
            return returnValue;
        }

        public void Dispose()
        {
        }
    }
}
