/*
 * Builds the gate table shown for one GateSetting. Initialize walks GateInfoList in order,
 * creating a node view model for each gate and linking it to the node already built for its
 * ParentNode. The root node stands for the target node. Gates are grouped by GraphName, and each
 * group becomes one numbered row. A row's node stands for the group's parent, and the group's
 * gates are its children. For a Link target, a link-name-to-caption dictionary from
 * ProtocolProvider is passed to every gate node. Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Gate Table viewmodel.
    /// </summary>
    public class GateTableSettingViewModel : ViewModelBase, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Analysis Protocol
        /// </summary>
        public AnalysisProtocol Protocol { get; private set; }

        /// <summary>
        /// GateSetting
        /// </summary>
        public GateSetting Source
        {
            get => source;
            set
            {
                source = value;
                RaisePropertyChanged(nameof(Source));
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// GateTableItemViewModel List
        /// </summary>
        public ObservableCollection<GateTableItemViewModel> TableList
        {
            get => tableList;
            // No change notification is raised. Initialize sets this to null when there is no
            // GateSetting, and otherwise to a new collection.
            set => tableList = value;
        }

        /// <summary>
        /// Selected Item.
        /// </summary>
        public GateTableItemViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        #endregion
        #region Private Members

        private GateSetting source;
        private GateTableItemViewModel selectedItem;

        /// <summary>
        /// GateinfoViewModelList
        /// </summary>
        ObservableCollection<GateTableItemViewModel> tableList = new ObservableCollection<GateTableItemViewModel>();

        #endregion
        #region Public Methods

        /// <summary>
        /// Initialize GateTableSettingViewModel.
        /// </summary>
        /// <param name="protocol">Analysis Protocol</param>
        /// <param name="gateSetting">GateSetting</param>
        public void Initialize(AnalysisProtocol protocol, GateSetting gateSetting)
        {
            Protocol = protocol;
            Source = gateSetting;
            // With no gate setting, only Protocol and a null Source are stored and the table is
            // cleared to null.
            if (Source == null)
            {
                TableList = null;
                return;
            }
            Dictionary<string, string> linkNameToCaptionDic = null;
            // Link nodes need captions for link names; for any other node type the dictionary
            // stays null.
            if (gateSetting.TargetNodeType == NodeType.Link)
            {
                // The link is matched by the gate setting's TargetNode name. SingleOrDefault
                // throws if several links share that name.
                var linkSetting = protocol.ImagingAnalysisProtocol
                                          .ObjectLinkSettingList
                                          .SingleOrDefault(item => item.Name == gateSetting.TargetNode);
                linkNameToCaptionDic = ProtocolProvider.GetLinkNameToCaptionDic(linkSetting);
            }
            // The root sits first in the list, so gates whose ParentNode is the target node can
            // find it.
            GateRootNodeViewModel gateRootNodeViewModel = new GateRootNodeViewModel()
            {
                Name = gateSetting.TargetNode
            };

            TableList = new ObservableCollection<GateTableItemViewModel>();

            List<IGateNodeViewModel> gateNodeViewModelList = new List<IGateNodeViewModel>();
            gateNodeViewModelList.Add(gateRootNodeViewModel);

            Dictionary<string, List<GateInfo>> subTableDic = new Dictionary<string, List<GateInfo>>();
            // Each gate's ParentNode must be the target node or a gate listed earlier, because
            // Single only searches nodes built so far. It throws when there is no match or more
            // than one.
            foreach (var setting in Source.GateInfoList)
            {
                if (!subTableDic.ContainsKey(setting.GraphName))
                {
                    subTableDic.Add(setting.GraphName, new List<GateInfo>());
                }
                subTableDic[setting.GraphName].Add(setting);

                GateNodeViewModel gateNodeViewModel = new GateNodeViewModel();
                var findNode = gateNodeViewModelList.Single(item => item.Name == setting.ParentNode);
                gateNodeViewModel.Initialize(setting, findNode, linkNameToCaptionDic);
                gateNodeViewModelList.Add(gateNodeViewModel);
            }
            foreach (var graphNameNone in subTableDic.Keys)
            {
                if (subTableDic[graphNameNone].Count == 0)
                {
                    continue;
                }
                // A group's parent is taken from its first gate. For example, gates G2 and G3 in
                // graph "B", both with parent G1, make one row for G1.
                var parentNode = gateNodeViewModelList.Single(item => item.Name == subTableDic[graphNameNone].First().ParentNode);
                var findGateSetting = Source.GateInfoList.SingleOrDefault(item => item.Name == parentNode.Name);

                IGateNodeViewModel gateNodeVmSpan;
                // A parent that is not in GateInfoList is the target node itself, so the row gets
                // a fresh root node.
                if (findGateSetting == null)
                {
                    gateNodeVmSpan = new GateRootNodeViewModel()
                    {
                        Name = gateSetting.TargetNode
                    };
                }
                else
                {
                    gateNodeVmSpan = new GateNodeViewModel();
                    (gateNodeVmSpan as GateNodeViewModel).Initialize(findGateSetting, parentNode, linkNameToCaptionDic);
                }
                GateTableItemViewModel itemVM = new GateTableItemViewModel();
                itemVM.GateNodeViewModel = gateNodeVmSpan;
                // Rows are numbered from 1 in the order they are added: 1, 2, 3.
                itemVM.Number = TableList.Count + 1;
                foreach (var setting in subTableDic[graphNameNone])
                {
                    // Children are new node instances linked to the parent node from the list, not
                    // to the row's own node object.
                    GateNodeViewModel gateNodeViewModel = new GateNodeViewModel();
                    gateNodeViewModel.Initialize(setting, parentNode, linkNameToCaptionDic);
                    itemVM.GateNodeViewModel.Children.Add(gateNodeViewModel);
                }
                TableList.Add(itemVM);
            }

        }

        /// <summary>
        /// Dispose GateTableSettingViewModel.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
