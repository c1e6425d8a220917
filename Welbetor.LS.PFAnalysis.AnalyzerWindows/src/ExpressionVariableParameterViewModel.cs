/*
 * Backs one variable cell of an arithmetic expression column: a number, a variable name built from
 * a prefix and that number, the features it may refer to, and the feature chosen. Setting
 * SelectedFeature recomputes IsSelected and then calls SelectChangeAction. Initialize first clears
 * the callback and the selection so the previous owner is not notified. It then installs the new
 * callback before choosing the previously selected feature, or the shared dummy feature, so that
 * final choice does notify the new owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 四則演算のExpressionColumnのセル入力値ViewModelクラス
    /// </summary>
    public class ExpressionVariableParameterViewModel : ViewModelBase
    {
        #region Number
        private int number;
        public int Number
        {
            get { return this.number; }
            set 
            {
                this.number = value;
                this.RaisePropertyChanged(() => Number);
            }
        }
        #endregion

        #region VariableName
        private string variableName;
        public string VariableName
        {
            get { return this.variableName; }
            set
            {
                this.variableName = value;
                RaisePropertyChanged(() => VariableName);
            }
        }
        #endregion

        #region IsSelected
        private bool isSelected;
        public bool IsSelected
        {
            get { return this.isSelected; }
            // Set only inside the assembly; SelectedFeature keeps it in step with the current
            // choice.
            internal set
            {
                this.isSelected = value;
                RaisePropertyChanged(()=>this.IsSelected);
            }
        }
        #endregion

        #region UsingFeatureList
        private List<PreviewFeatureRowViewModel> usingFeatureList;
        /// <summary>
        /// 使用可能な特徴量候補一覧
        /// </summary>
        public List<PreviewFeatureRowViewModel> UsingFeatureList
        {
            get { return this.usingFeatureList; }
            set
            {
                this.usingFeatureList = value;
                RaisePropertyChanged(() => this.UsingFeatureList);
            }
        }
        #endregion

        #region SelectedFeature
        private PreviewFeatureRowViewModel selectedFeature;
        public PreviewFeatureRowViewModel SelectedFeature
        {
            get { return this.selectedFeature; }
            set 
            {
                this.selectedFeature = value;
                RaisePropertyChanged(() => this.SelectedFeature);
                // The shared dummy feature is a placeholder row, so choosing it counts as no
                // selection, the same as null.
                this.IsSelected = this.selectedFeature!=null && !ReferenceEquals(this.selectedFeature, ExpressionTableViewModel.dummyFeature);

                // Needed because Initialize clears the callback before resetting the selection.
                if (this.selectChangeAction != null)
                {
                    this.selectChangeAction();
                }
            }
        }
        #endregion
        
        #region SelectChangeAction
        private Action selectChangeAction;

        /// <summary>
        /// 選択状態が変更された際に呼ばれるアクション
        /// </summary>
        public Action SelectChangeAction
        {
            get { return this.selectChangeAction; }
            set
            {
                this.selectChangeAction = value;
                RaisePropertyChanged(() => this.SelectChangeAction);
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// ViewModelの初期化を行います
        /// </summary>
        public void Initialize(int number ,FeatureInfo selectedItem, List<PreviewFeatureRowViewModel> featureList, Action selectChangeAction)
        {
            // Clearing the callback first means resetting SelectedFeature to null below does not
            // notify the previous owner.
            this.SelectChangeAction = null;
            this.SelectedFeature = null;

            this.Number = number;
            // For example, number 3 gives the prefix followed by "3".
            this.VariableName = ProtocolProvider.UserExpressionPropertyPrefix + number;

            // featureList must contain the dummy feature exactly once, because it is the fallback
            // selection below.
            this.UsingFeatureList = featureList;

            this.SelectChangeAction = selectChangeAction;

            // 選択されていた特徴量があるか
            var selected = selectedItem != null
                ? featureList.SingleOrDefault(item => item.Info.Equals(selectedItem))
                : null;

            // 選択がない場合はダミーを選択する
            selected = selected ?? featureList.Single(item => item == ExpressionTableViewModel.dummyFeature);

            // The new callback is already in place, so this assignment notifies it once with the
            // restored or dummy feature.
            this.SelectedFeature = selected;
        }

        #endregion
    }
}
