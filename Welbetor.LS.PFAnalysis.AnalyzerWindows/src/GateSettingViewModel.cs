/*
 * Turns a gate setting's flat list of gates into a tree of node view models for a TreeView.
 * Initialize creates a single root named after the target node and groups the gates by parent
 * name. It then attaches children breadth-first, starting at the root. TreeRootList exists only so
 * the tree control has a collection to bind to, and it holds at most one root. CalcTreeDepthValue
 * measures a node's depth by walking its Parent links.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 詳細設定リストのViewModel
    /// </summary>
    public class GateSettingViewModel : ViewModelBase
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// プロトコル情報
        /// </summary>
        public AnalysisProtocol Protocol
        {
            get { return protocol; }
            // The setter is private and raises no notification; Protocol is only assigned inside
            // Initialize.
            private set
            {
                protocol = value;
            }
        }
        private AnalysisProtocol protocol;

        /// <summary>
        /// 詳細設定情報
        /// </summary>
        public GateSetting Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Caption");
            }
        }
        private GateSetting source;

        // 詳細設定情報ノード
        public ObservableCollection<GateRootNodeViewModel> TreeRootList
        {
            get { return treeRootList; }
            set
            {
                treeRootList = value;
                RaisePropertyChanged("TreeRootList");
            }
        }
        private ObservableCollection<GateRootNodeViewModel> treeRootList = new ObservableCollection<GateRootNodeViewModel>();

        // 木構造の根(詳細設定のデータ構造は木構造となる)
        public GateRootNodeViewModel TreeRoot
        {
            // The root is kept inside a one-element collection; an empty collection means there is
            // no tree.
            get { return treeRootList.Count > 0 ? treeRootList.First() : null; }
            set
            {
                // Assigning replaces any previous root. Bindings see the collection change,
                // because this setter raises no property notification itself.
                treeRootList.Clear();
                if (value != null)
                {
                    treeRootList.Add(value);
                }
            }
        }

        // 選択ノード
        public IGateNodeViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }
        private IGateNodeViewModel selectedItem;
        #endregion

        #region メソッド

        public void Initialize(AnalysisProtocol protocol, GateSetting gateSetting)
        {
            Protocol = protocol;
            Source = gateSetting;
            if (Source == null)
            {
                TreeRoot = null;
                return;
            }

            Dictionary<string, string> linkNameToCaptioDic = null;
            // Only link targets get a caption map; for other targets the nodes receive null and
            // show axis captions without a link caption.
            if (gateSetting.TargetNodeType == NodeType.Link)
            {
                var leafNode = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == gateSetting.TargetNode);
                linkNameToCaptioDic = ProtocolProvider.GetLinkNameToCaptionDic(leafNode);
            }
            // (木構造の)ルート
            TreeRoot = new GateRootNodeViewModel() { Name = gateSetting.TargetNode };

            // キー：親オブジェクト名、値：親オブジェクト名を持つノードのリスト
            Dictionary<string, List<GateInfo>> parentNodeList = new Dictionary<string, List<GateInfo>>();
            // Groups gates by ParentNode, keeping the list order. A null ParentNode would make
            // ContainsKey throw.
            foreach (var item in Source.GateInfoList)
            {
                if (!parentNodeList.ContainsKey(item.ParentNode))
                {
                    parentNodeList.Add(item.ParentNode, new List<GateInfo>());
                }
                parentNodeList[item.ParentNode].Add(item);
            }

            // TreeViewのためのViewModelの組み立て処理
            // ルートから幅優先で木構造のViewModelを組み立てる。
            Queue<IGateNodeViewModel> queue = new Queue<IGateNodeViewModel>();
            queue.Enqueue(TreeRoot);
            while (queue.Count > 0)
            {
                var parent = queue.Dequeue();
                // A node becomes a parent when some gate's ParentNode equals its Name. Gates whose
                // parent name is never reached from the root are left out of the tree.
                if (parentNodeList.ContainsKey(parent.Name))
                {
                    foreach (var node in parentNodeList[parent.Name])
                    {
                        GateNodeViewModel vm = new GateNodeViewModel();
                        // Parent is set at creation, so IsRoot and Description are already correct
                        // when the node is added.
                        vm.Initialize(node, parent, linkNameToCaptioDic);
                        parent.Children.Add(vm);
                        queue.Enqueue(vm);
                    }
                }
            }
        }

        /// <summary>
        /// 木構造の深さを計算する
        /// </summary>
        /// <returns></returns>
        public int CalcTreeDepthValue(IGateNodeViewModel item)
        {
            if (item == null)
            {
                // A null item gives -1, which keeps it apart from the root's depth of 0.
                return -1;
            }
            else
            {
                IGateNodeViewModel current = item;
                int result = 0;
                // Each step up adds one level: a gate under a gate under the root returns 2.
                while (current.Parent != null)
                {
                    result++;
                    current = current.Parent;
                }
                return result;
            }
        }
        #endregion
    }
}
