/*
 * Shared state for the range setting editors. It holds the offered modes, the chosen mode, min/max
 * bounds, first/last/step values for Range mode, and selected and unselected value lists for
 * Selection mode. Setting SelectMode raises ChangeMode synchronously, which owners use to react to
 * mode switches. The OK button is enabled when the selected list is missing or holds at least
 * MinimunSelectCount values, and the setters of both raise IsEnableOKButton. Subclasses supply
 * Initialize, which loads from a protocol, and UpdateSource, which writes the edited values back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.ModelCommon;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class RangeSettingControlViewModel : ViewModelBase
    {
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        public MeasurementBlock Block
        {
            get { return block; }
            set { block = value; RaisePropertyChanged("Block"); }
        }
        private MeasurementBlock block;

        /// <summary>
        /// モードリスト
        /// </summary>
        public ObservableCollection<RangeSettingControl.ModeType> ModeList
        {
            get
            {
                return modeList;
            }
            set
            {
                modeList = value;
                RaisePropertyChanged("ModeList");
            }
        }
        /// <summary>
        /// The list starts with all three modes, and each subclass removes one. Because the field
        /// is per instance, a removal affects only that view model.
        /// </summary>
        private ObservableCollection<RangeSettingControl.ModeType> modeList = new ObservableCollection<RangeSettingControl.ModeType>()
        {
            RangeSettingControl.ModeType.All,
            RangeSettingControl.ModeType.Range,
            RangeSettingControl.ModeType.Selection,
        };

        /// <summary>
        /// 選択項目
        /// </summary>
        public RangeSettingControl.ModeType SelectMode
        {
            get { return selectMode; }
            set
            {
                selectMode = value;
                RaisePropertyChanged("SelectMode");

                // ChangeMode defaults to an empty handler, so Invoke is never called on null even
                // with no subscribers. It fires on every assignment, including when the value is
                // unchanged.
                ChangeMode.Invoke(selectMode);
            }
        }
        private RangeSettingControl.ModeType selectMode;
        public event Action<RangeSettingControl.ModeType> ChangeMode = (mode => { });

        /// <summary>
        /// レンジ設定用最小値
        /// </summary>
        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; RaisePropertyChanged("MinValue"); }
        }
        /// <summary>
        /// Min and max default to 1 until a subclass loads real bounds.
        /// </summary>
        private int minValue = 1;

        /// <summary>
        /// レンジ設定用最大値
        /// </summary>
        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; RaisePropertyChanged("MaxValue"); }
        }
        private int maxValue = 1;

        /// <summary>
        /// レンジ設定用スタート値
        /// </summary>
        public int FirstValue
        {
            get { return firstValue; }
            set { firstValue = value; RaisePropertyChanged("FirstValue"); }
        }
        private int firstValue;

        /// <summary>
        /// レンジ設定用エンド値
        /// </summary>
        public int LastValue
        {
            get { return lastValue; }
            set { lastValue = value; RaisePropertyChanged("LastValue"); }
        }
        private int lastValue;

        /// <summary>
        /// レンジ設定用ステップ値
        /// </summary>
        public int StepValue
        {
            get { return stepValue; }
            set { stepValue = value; RaisePropertyChanged("StepValue"); }
        }
        private int stepValue = 1;


        /// <summary>
        /// 選択状態数
        /// </summary>
        public int MinimunSelectCount
        {
            get
            {
                return minimunSelectCount;
            }
            set
            {
                minimunSelectCount = value;
                RaisePropertyChanged("MinimunSelectCount");
                RaisePropertyChanged("IsEnableOKButton");
            }
        }
        /// <summary>
        /// One selected value is enough by default; RangeZViewModel raises this to 2 for a 3D
        /// target.
        /// </summary>
        private int minimunSelectCount = 1;

        /// <summary>
        /// 使用中値リスト
        /// </summary>
        public ObservableCollection<int> SelectedValueList
        {
            get
            {
                return selectedValueList;
            }
            set
            {
                selectedValueList = value;
                RaisePropertyChanged("SelectedValueList");
                RaisePropertyChanged("IsEnableOKButton");
            }
        }
        private ObservableCollection<int> selectedValueList;

        /// <summary>
        /// 未使用中値リスト
        /// </summary>
        public ObservableCollection<int> UnselectedValueList
        {
            get
            {
                return unselectedValueList;
            }
            set
            {
                unselectedValueList = value;
                RaisePropertyChanged("UnselectedValueList");
            }
        }
        private ObservableCollection<int> unselectedValueList;

        /// <summary>
        /// OKボタン有効ステータス
        /// </summary>
        public bool IsEnableOKButton
        {
            get
            {
                // A null list, which has not been initialised yet, leaves OK enabled. For example,
                // with MinimunSelectCount 2 and one selected value, the button is disabled.
                if (SelectedValueList == null) return true;
                return SelectedValueList.Count >= MinimunSelectCount;
            }
        }

        /// <summary>
        /// 選択リスト変更操作
        /// </summary>
        public Action OnChangeSelectedListEventAct
        {
            get
            {
                return onChangeSelectedListEventAct;
            }
            set
            {
                onChangeSelectedListEventAct = value;
                RaisePropertyChanged("OnChangeSelectedListEventAct");
            }
        }
        /// <summary>
        /// The no-op default lets subclasses call it unconditionally after a user change.
        /// </summary>
        private Action onChangeSelectedListEventAct = (() => { });

        #region 実行処理
        /// <summary>
        /// 相補集合リストを取得します。
        /// </summary>
        /// <param name="src"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static ObservableCollection<int> GetComplementList(ObservableCollection<int> src, int min, int max)
        {
            // Returns every integer from min to max that is not in src, in ascending order, and an
            // empty list when min > max. src is walked in step with i, so it must be sorted
            // ascending and lie within range. Example: src [2, 5] with 1..6 gives [1, 3, 4, 6],
            // but src [5, 2] gives [1, 2, 3, 4, 6], and a value below min stops any later value
            // from being skipped.
            var items = new ObservableCollection<int>();
            int j = 0;//srcのindex 
            for (int i = min; i <= max; i++)
            {
                //引数のリストが空の場合はすべて相補集合になります。
                if (src.Count > 0 && j < src.Count && src[j] == i)
                {
                    j++;
                    continue;
                }

                items.Add(i);
            }

            return items;
        }
        #endregion

        public void Validation()
        {
            // Adding or removing items in SelectedValueList does not call its setter, so callers
            // use this to make bindings re-read IsEnableOKButton after editing the list in place.
            RaisePropertyChanged("IsEnableOKButton");
        }
        #region 抽象メソッド
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="useClone"></param>
        public abstract void Initialize(AnalysisProtocol protocol, bool useClone = true);

        /// <summary>
        /// 画面設定項目を制御オブジェクトに格納します。
        /// </summary>
        public abstract void UpdateSource();
        #endregion
    }
}
