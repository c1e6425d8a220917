/*
 * Backs a picker of measurement blocks. Initialize wraps each MeasurementBlock in an item view
 * model, passes each one the same container, publishes the finished list and preselects its first
 * entry. The select button is enabled only while the chosen item's block has at least one well.
 * SelectBlock also raises the change for IsEnableSelectButton, so that binding is re-read on every
 * selection change.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.UserControlViews;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.ModelCommon;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementBlockSelectorViewModel : ViewModelBase
    {
        #region プロパティ
        /// <summary>
        /// ブロック一覧
        /// </summary>
        public List<MeasurementBlockSelectorItemViewModel> BlockList
        {
            get { return blockList; }
            set { blockList = value; RaisePropertyChanged("BlockList"); }
        }
        private List<MeasurementBlockSelectorItemViewModel> blockList;

        /// <summary>
        /// 選択中ブロック
        /// </summary>
        public MeasurementBlockSelectorItemViewModel SelectBlock
        {
            get { return selectBlock; }
            // IsEnableSelectButton is computed and has no setter of its own, so raising it here is
            // what makes bindings re-evaluate it when the selection moves.
            set { selectBlock = value; RaisePropertyChanged("SelectBlock"); RaisePropertyChanged("IsEnableSelectButton"); }
        }
        private MeasurementBlockSelectorItemViewModel selectBlock;

        /// <summary>
        /// サンプルコンテナ
        /// </summary>
        public SampleContainer Container
        {
            get { return container; }
            set { container = value; RaisePropertyChanged("Container"); }
        }
        private SampleContainer container;

        /// <summary>
        /// 選択ボタン有効ステータス
        /// </summary>
        public bool IsEnableSelectButton
        {
            get
            {
                // A null selection, or a block whose WellList is empty, disables selection; for
                // example, a chosen block with 0 wells yields false.
                return selectBlock != null && selectBlock.Block.WellList.Count > 0;
            }
        }

        /// <summary>
        /// ロガー
        /// </summary>
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        /// <summary>
        /// プロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        #endregion
        #region 実行処理
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="blockList"></param>
        /// <param name="container"></param>
        public void Initialize(List<MeasurementBlock> blockList, SampleContainer container)
        {
            // Container is assigned before the items are built, and each item receives it in its
            // own Initialize call.
            Container = container;

            var blockViewmodelList = new List<MeasurementBlockSelectorItemViewModel>();
            foreach (var item in blockList)
            {
                var viewModel = new MeasurementBlockSelectorItemViewModel();
                viewModel.Initialize(item, container);
                blockViewmodelList.Add(viewModel);
            }
            // The plain List is filled completely before it is assigned, so bindings see one
            // BlockList change instead of needing per-item notifications.
            BlockList = blockViewmodelList;

            // An empty blockList leaves SelectBlock null, which in turn keeps the select button
            // disabled.
            SelectBlock = blockViewmodelList.Count > 0 ? blockViewmodelList.First() : null;
        }
        #endregion
    }
}
