/*
 * Lets the user pick which per-object features feed a classifier and ranks them by a Fisher-style
 * separation score computed from grouped object data. Initialize builds one FeatureCheckViewModel
 * for each feature listed for the target node and marks those already in the parameter's feature
 * setting. When scoring is allowed, CalcScoreParaemter normalizes each feature over all groups,
 * scores it and reorders the bound collection by descending score. Every item calls back into
 * CheckDeteteImageAndRebuildFlag, so any change to an item's use flag recomputes whether the
 * selection differs from its starting state, and OK then rebuilds Source from the checked items.
 */
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.DBManager.Common;
using Welbetor.LS.PFAnalysis.DBManager.DBService;
using Welbetor.LS.PFAnalysis.Local;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;

using System.Windows;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    ///  MLGateSVMFeatureParameterViewModelクラス
    /// </summary>
    public class MLGateSVMFeatureParameterViewModel:ViewModelBase,IDisposable
    {

        /// <summary>
        /// 選択中の解析プロトコル情報を管理するPROVIDERを取得する
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                // Reads through to the application-wide provider on every access; nothing is
                // cached here.
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// Working copy of the feature setting: Initialize stores a clone of the parameter's
        /// setting, and OK replaces it with a new setting, leaving the setting inside
        /// MLFeatureParameter untouched.
        /// </summary>
        private FeatureSetting source;

        public FeatureSetting Source
        {
            get { return source; }
            set { source = value; }
        }

        private MLFeatureParameter mlFeatureParameter;

        public MLFeatureParameter MLFeatureParameter
        {
            get { return mlFeatureParameter; }
            set { mlFeatureParameter = value; }
        }
        /// <summary>
        /// Keeps items in creation order and is the list that OK, scoring and the change check
        /// walk; FeatureCheckVMCollection holds the same instances in display order, re-sorted by
        /// score.
        /// </summary>
        private List<FeatureCheckViewModel> featureCheckVMList = new List<FeatureCheckViewModel>();

        public List<FeatureCheckViewModel> FeatureCheckVMList
        {
            get { return featureCheckVMList; }
            set { featureCheckVMList = value; }
        }

        private ObservableCollection<FeatureCheckViewModel> featureCheckVMCollection = new ObservableCollection<FeatureCheckViewModel>();

        public ObservableCollection<FeatureCheckViewModel> FeatureCheckVMCollection
        {
            get { return featureCheckVMCollection; }
            set { featureCheckVMCollection = value; }
        }


        /// <summary>
        /// True when at least one item's use flag differs from its value at Initialize.
        /// </summary>
        private bool isDeteteImageAndRebuildFlag;

        public bool IsDeteteImageAndRebulidFlag
        {
            get { return isDeteteImageAndRebuildFlag; }
            set { isDeteteImageAndRebuildFlag = value;this.RaisePropertyChanged(nameof(IsDeteteImageAndRebulidFlag)); }
        }

        private bool isDisableCalcFisherScore;

        /// <summary>
        /// Calucuterボタンが利用可能であるか否か
        /// </summary>
        public bool IsDisableCalcFisherScore
        {
            get { return isDisableCalcFisherScore; }
            set { isDisableCalcFisherScore = value; this.RaisePropertyChanged(nameof(IsDisableCalcFisherScore)); }
        }


        /// <summary>
        /// Number of leading items, in displayed order, that AutoTopSelect marks as used.
        /// </summary>
        private int autoParameterCount = 5;

        public int AutoParameterCount
        {
            get { return autoParameterCount; }
            set { autoParameterCount = value; RaisePropertyChanged(nameof(AutoParameterCount)); }
        }

        /// <summary>
        /// Precondition: exactly one object-table pair must have SourceName equal to targetNode, or
        /// Single throws, and each feature's TargetObjectName must be a key of the naming
        /// dictionary. Each int key of objectDataDic is treated as one class when scoring.
        /// </summary>
        public void Initialize(MLFeatureParameter paramter, string targetNode,bool canCalcFisherScore,Dictionary<int, Dictionary<long, IFeatureData>> objectDataDic)
        {

            this.MLFeatureParameter = paramter;
            this.ObjectDataDic = objectDataDic;
            IsDisableCalcFisherScore = !canCalcFisherScore;
            //分類器に利用する特徴量のみを取得する
            this.Source = paramter.FeatureSetting.Clone() as FeatureSetting;

            //抽出パラメーターを選別するため、抽出パラメータを取得する。
            var protocol = WindowItemProvider.EditProtocol.Source;
            var objectFeaturePairs = ProtocolProvider.GetObjectTablesPairs(protocol);
            var featurePair = objectFeaturePairs.Keys.Single(item=>item.SourceName == targetNode);
            var features = objectFeaturePairs[featurePair];
            var namingDic = ProtocolProvider.GetLinkNameToCaptionDic(protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == targetNode));
            foreach (var feature in features)
            {
                var featureInfo = feature.Item1;
                // A feature counts as in use if it equals an entry in either the plain or the
                // expression list of the cloned setting.
                bool isUse = Source.FeatureInfoList.Any(f => f.Equals(featureInfo));
                bool isUseExpression = Source.ExpressionFeatureInfoList.Any(f => f.Equals(featureInfo));

                // The callback is set in the initializer so the IsUse assignment below already
                // runs it; IsUseBefore then records the starting state that CheckValue compares
                // against. Score starts at 0 when scoring follows, NaN otherwise.
                var featureCheckVM = new FeatureCheckViewModel()
                {
                    FeatureInfo = featureInfo,
                    LinkName = namingDic[featureInfo.TargetObjectName],
                    CheckAllValue = CheckDeteteImageAndRebuildFlag,
                    Score = canCalcFisherScore?0:double.NaN,
                };
                featureCheckVM.IsUse = isUse || isUseExpression;
                featureCheckVM.IsUseBefore = featureCheckVM.IsUse;
                FeatureCheckVMList.Add(featureCheckVM);
                FeatureCheckVMCollection.Add(featureCheckVM);
            }
            if (canCalcFisherScore)
            {
                // Scoring and sorting run only after every item is in both lists.
                CalcScoreParaemter();
            }
        }
        public void CheckDeteteImageAndRebuildFlag()
        {
            // Any stops at the first item that differs from its starting state; an empty list
            // gives false.
            var isChanged = FeatureCheckVMList.Any(item => item.CheckValue());
            this.IsDeteteImageAndRebulidFlag = isChanged;
        }

        public void OK()
        {
            //全リストをチェックして、フラグが変更されているかをチェックする
            CheckDeteteImageAndRebuildFlag();

            // A fresh setting is built rather than editing Source, so unchecked features drop out;
            // items whose FeatureInfo is not the FeatureInfo type go to the expression list.
            FeatureSetting featureSetting = new FeatureSetting();
            foreach (var item in this.FeatureCheckVMList)
            {
                if (item.IsUse)
                {
                    if (item.FeatureInfo is FeatureInfo)
                    {
                        featureSetting.FeatureInfoList.Add(item.FeatureInfo as FeatureInfo);
                    }
                    else {
                        featureSetting.ExpressionFeatureInfoList.Add(item.FeatureInfo as ExpressionFeatureInfo);
                    }
                }
            }
            this.Source = featureSetting;
        }

        public class FeatureCheckViewModel : ViewModelBase
        {
            private IFeatureInfo featureInfo;

            public IFeatureInfo FeatureInfo
            {
                get { return featureInfo; }
                set { featureInfo = value;RaisePropertyChanged(nameof(FeatureInfo)); }
            }

            private string linkName = "";
            public string LinkName
            {
                get { return linkName; }
                set { linkName = value; }
            }



            public string Caption
            {
                get
                {
                    // Recomputed on every read; no change notification is raised for Caption when
                    // FeatureInfo or LinkName change.
                    return FeatureInfo.ToCaption(LinkName);
                }
            }

            private bool isUse;

            public bool IsUse
            {
                get { return isUse; }
                // Every assignment, even of the same value, invokes the owner's callback, which
                // rescans the whole list.
                set { isUse = value; RaisePropertyChanged(nameof(IsUse));CheckAllValue(); }
            }

            private bool isUseBefore;

            public bool IsUseBefore
            {
                get { return isUseBefore; }
                set { isUseBefore = value; RaisePropertyChanged(nameof(IsUse)); }
            }

            private double score;
            public double Score
            {
                get { return score; }
                set { score = value;this.RaisePropertyChanged(nameof(Score)); }
            }

            public bool CheckValue()
            {
                // Example: recorded false at Initialize and now true gives true.
                return isUse != isUseBefore;
            }

            public Action CheckAllValue { get; set; }
        }

        public void AutoTopSelect()
        {
            int index = 0;
            foreach (var c in FeatureCheckVMCollection)
            {
                // Walks the displayed order, which after scoring is by descending score; with the
                // default of 5 and eight items the first five become used and the other three
                // unused, and a count of zero or less clears all.
                c.IsUse = index < AutoParameterCount;
                ++index;
            }
        }


        public Dictionary<int, Dictionary<long, IFeatureData>> ObjectDataDic
        {
            get { return objectDataDic; }
            set { objectDataDic = value; }
        }
        private Dictionary<int, Dictionary<long, IFeatureData>> objectDataDic = new Dictionary<int, Dictionary<long, IFeatureData>>();

        public void CalcScoreParaemter()
        {
            WaitTimeWindow wtw = new WaitTimeWindow();            
            wtw.Owner = ViewModelBase.GetTargetWindow(this);
            wtw.Title = "Caluculating";
            wtw.Message = "Caluculating score now. Please wait";
            wtw.Width = 250;
            Action Operation = () => {
                CalcScoreParaemterBase();
            };
            // Scoring runs through the wait window's ShowDialog, owned by the window found for
            // this view model.
            wtw.ShowDialog(Operation);
        }

        private void CalcScoreParaemterBase()
        {
            foreach (var item in FeatureCheckVMList)
            {
                var featureInfo = item.FeatureInfo;
                var featureName = featureInfo.ToName(featureInfo.TargetObjectName);
                // Any exception while reading, converting or scoring this feature marks the item
                // NaN and the loop moves on; double division by zero yields Infinity or NaN
                // without throwing, so such results are stored as they are.
                try
                {
                    var fisherScore = CacFisherScore(featureName);
                    item.Score = fisherScore;
                }
                catch
                {
                    item.Score = double.NaN;
                }
            }
            // The collection rebuild goes through the application dispatcher with Invoke, which
            // waits until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The query reads FeatureCheckVMList, not the collection, so clearing the
                // collection before this lazy query is enumerated loses nothing. Double comparison
                // ranks NaN below every number, so failed items land last; equal scores keep list
                // order.
                var grabList = FeatureCheckVMList.OrderByDescending(a => a.Score);
                FeatureCheckVMCollection.Clear();
                foreach (var g in grabList)
                {
                    FeatureCheckVMCollection.Add(g);
                }
            });
            
        }

        /// <summary>
        /// With k groups, returns k/(k-1) times the sum of squared gaps between each group mean and
        /// the overall mean, divided by the sum of group variances; for one group the factor is 0.
        /// Example: groups {0.2, 0.4} and {0.6, 0.8} give means 0.3 and 0.7, overall mean 0.5,
        /// variances 0.02 each, so (0.08 / 0.04) * 2 * 1 = 4.
        /// </summary>
        private double CacFisherScore(string featureName)
        {
            Dictionary<int, List<double>> valuesDic = DataNormalize(featureName);
            var avgStvDic = CalcAVGSTV(valuesDic);
            double avg = 0, S1,S2,S3,all = 0;
            foreach(var item in avgStvDic.Values)
            {
                avg += item.Item1;
                all += item.Item4;
            }
            // Item1 holds group sums and Item4 group counts, so this is the mean over all values,
            // not the mean of group means.
            avg /= all;
            S1 = avgStvDic.Values.Count;
            S2 = S1 != 1 ? (1 / (S1 - 1)) : 0;
            S3 = 0;
            // S1 is reused: first the group count, now the sum of squared standard deviations.
            S1 = 0;
            foreach(var item in avgStvDic.Values)
            {
                S3 += ((avg - item.Item2)) * (avg - item.Item2);
                S1 += (item.Item3 * item.Item3);
            }
            // If every group has zero spread, S1 is 0 and the result is Infinity or NaN.
            return (S3 / S1) * avgStvDic.Values.Count * S2 ;
        }
        /// <summary>
        /// Scales the feature across all groups together so group values stay comparable: values
        /// are centered on the overall mean and divided by the larger of max minus mean and mean
        /// minus min.
        /// </summary>
        private Dictionary<int, List<Double>> DataNormalize(string featureName)
        {
            double sum = 0;//合計値
            double min = double.MaxValue;//最小値
            double max = double.MinValue;//最大値
            var size = 0;//全データ数
            foreach (var kv in objectDataDic)
            {
                size += kv.Value.Count;
                foreach(var v in kv.Value.Values)
                {
                    var value =(double) Convert.ChangeType(v.DataDic[featureName], typeof(double));
                    sum += value;
                    if (min > value) min = value;
                    if (max < value) max = value;
                }
            }
            // With no objects at all, size is 0 and the mean is NaN; if all values are equal, the
            // scale below is 0 and every normalized value is NaN.
            sum /= size;
            var topNomalLength = max - sum;
            var bottomNomalLength = sum - min;
            var nomal = (topNomalLength > bottomNomalLength) ? topNomalLength:bottomNomalLength;
            Dictionary<int, List<double>> nomalizedDataDic = new Dictionary<int, List<double>>();
            // Every group key gets a list even if it holds no objects; such a group later has a
            // NaN mean.
            foreach(var key in ObjectDataDic.Keys)
            {
                nomalizedDataDic.Add(key, new List<double>());
            }
            //最大値最小値を-1　から1の間に正規化   2で割ることによって1 - -1 = 2 →　1　- -1 / 2　= 1に調整
            //　　で-0.5　が調整されるので　+ 0.5することで０から1に調整する
            foreach (var kv in objectDataDic)
            {
                foreach (var v in kv.Value.Values)
                {
                    var value = (double)Convert.ChangeType(v.DataDic[featureName], typeof(double));
                    // Example: values 2, 4 and 9 give mean 5 and scale max(4, 3) = 4, so 9 maps to
                    // 1.0, 4 to 0.375 and 2 to 0.125; the mean maps to 0.5.
                    var nomalizedValue = ((((value - sum) / nomal)/2) + 0.5);
                    nomalizedDataDic[kv.Key].Add(nomalizedValue);
                }
            }
            return nomalizedDataDic;
        }


        /// <summary>
        /// Returns per group a tuple of sum, mean, sample standard deviation and count, which
        /// CacFisherScore reads by item position.
        /// </summary>
        private Dictionary<int, Tuple<double, double, double, int>> CalcAVGSTV(Dictionary<int, List<double>> datas)
        {
            Dictionary<int, Tuple<double, double, double, int>> retDic = new Dictionary<int, Tuple<double,double,double, int>>();
            foreach(var kv in datas)
            {
                double sum = 0;
                double sqsum = 0;
                double avg = 0;
                double stv = 0;
                double size = kv.Value.Count;
                foreach(var v in kv.Value)
                {
                    //合計値
                    sum += v;
                    //二乗合計値
                    sqsum += (v * v);
                }
                //平均値
                avg = sum / size;

                // Sample correction: variance is (sqsum/n - mean²) * n/(n-1), and a single value
                // gets 0. Example: {0.2, 0.4} gives (0.1 - 0.09) * 2 = 0.02.
                var biasCorrection = size == 1f ? 0 : (1 / (size - 1));
                stv = ((sqsum / size) - (avg * avg)) * size * biasCorrection;
                // Rounding can push the variance slightly below zero; clamping keeps Sqrt from
                // returning NaN for that reason.
                if (stv < 0) stv = 0;
                //標準偏差
                stv = Math.Sqrt(stv);

                retDic.Add(kv.Key, new Tuple<double, double, double, int>(sum, avg, stv, (int)size));
            }
            return retDic;
        }

        public void Dispose()
        {
            // Clearing each item's callback drops the items' references back to this view model.
            foreach (var fcvm in FeatureCheckVMList)
            {
                fcvm.CheckAllValue = null;
            }
        }
    }
}
