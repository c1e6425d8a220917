/*
 * Turns one ObjectLinkSetting into a tree of node view models for the link setting screen. The
 * root node comes from RootLinkSetting, and each sub-link setting is placed under the node whose
 * Name matches its ParentNode. Each node is paired with the protocol's detect setting whose Name
 * equals the node's target node. Initialize must run before UpdateRefObjectDetectSetting, which
 * walks the built tree breadth-first to pair detect settings again and recompute captions from the
 * top down.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Util;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFLibrary.Model;
using System.Collections.Generic;
using Welbetor.HQ.Common.Framework;
using Welbetor.LS.PFLibrary.Common;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    /// <summary>
    /// LinkSetting設定画面のViewModelクラス
    /// </summary>
    public class LinkSettingViewModel : ViewModelBase {
        #region LinkMethodType enum
        /// <summary>
        ///  解析方法(包含／近傍)
        /// </summary>
        public enum LinkMethodType {
            /// <summary>
            /// 包含
            /// </summary>
            Include,
            /// <summary>
            /// 近傍
            /// </summary>
            Neighbor,
        }

        #endregion

        #region Property
        /// <summary>
        /// プロトコル
        /// </summary>
        private AnalysisProtocol protocol;
        public AnalysisProtocol Protocol {
            get {
                return this.protocol;
            }
            // Set only by Initialize, and raises no change notification.
            private set {
                this.protocol = value;
            }
        }

        /// <summary>
        /// リンク設定
        /// </summary>
        private ObjectLinkSetting source;
        public ObjectLinkSetting Source {
            get {
                return this.source;
            }
            set {
                this.source = value;

                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Caption");
            }
        }
        /// <summary>
        /// 物体分画名
        /// </summary>
        public string Name {
            get {
                if (source == null) {
                    return null;
                }
                return this.source.Name;
            }
        }

        /// <summary>
        /// リンク名
        /// </summary>
        public string Caption {
            get {
                if (source == null) {
                    return null;
                }
                return this.source.Caption;
            }
        }

        /// <summary>
        /// ツリーの根要素リスト
        /// </summary>
        private ObservableCollection<LinkSettingNodeViewModel> treeRootList = new ObservableCollection<LinkSettingNodeViewModel>();
        public ObservableCollection<LinkSettingNodeViewModel> TreeRootList {
            get {
                return this.treeRootList;
            }
            set {
                this.treeRootList = value;

                RaisePropertyChanged("TreeRootList");
            }
        }

        /// <summary>
        /// TreeRoot is the first element of TreeRootList. The setter clears the list and adds the
        /// new root, so through this path the list holds at most one node; a null value leaves it
        /// empty, and the list's own collection events notify bound views.
        /// </summary>
        public LinkSettingNodeViewModel TreeRoot {
            get {
                if (treeRootList.Count <= 0) {
                    return null;
                }

                return treeRootList.First<LinkSettingNodeViewModel>();
            }
            set {
                treeRootList.Clear();
                if (value != null) {
                    treeRootList.Add(value);
                }
            }
        }

        /// <summary>
        /// 選択されているアイテム
        /// </summary>
        private LinkSettingNodeViewModel selectedItem;
        public LinkSettingNodeViewModel SelectedItem {
            get {
                return this.selectedItem;
            }
            set {
                this.selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// 解析方法列表示か
        /// </summary>
        private Visibility nameVisiblity;
        public Visibility NameVisiblity {
            get {
                return this.nameVisiblity;
            }
            set {
                this.nameVisiblity = value;
                RaisePropertyChanged("NameVisiblity");
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="protocol">対象プロトコル</param>
        /// <param name="linkSetting">LinkSetting</param>
        public void Initialize(AnalysisProtocol protocol, ObjectLinkSetting linkSetting) {
            this.Protocol = protocol;
            // A null protocol yields no detect settings; then, as with a null link setting, the
            // tree is cleared.
            ObjectDetectSettingList detectSettingList = protocol == null ? null : protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            this.Source = linkSetting;
            if (Source == null || detectSettingList == null) {
                TreeRoot = null;
                return;
            }

            // 根要素を生成
            TreeRoot = new LinkSettingNodeViewModel() {
                Source = Source.RootLinkSetting,
                RefObjectDetectSetting = detectSettingList.SingleOrDefault((ObjectDetectSetting setting) => {
                    // SingleOrDefault gives null when no detect setting has that name, and throws
                    // when more than one does.
                    return setting.Name == Source.RootLinkSetting.TrgetNode;
                })
            };

            // 根要素以外をセット
            Dictionary<string, List<SubLinkSetting>> dic = new Dictionary<string, List<SubLinkSetting>>();
            foreach (SubLinkSetting subLinkSetting in Source.SubLinkSettingList) {
                // 親のノードで分ける
                if (!dic.ContainsKey(subLinkSetting.ParentNode)) {
                    dic.Add(subLinkSetting.ParentNode, new List<SubLinkSetting>());
                }
                dic[subLinkSetting.ParentNode].Add(subLinkSetting);
            }

            Queue<LinkSettingNodeViewModel> myQueue = new Queue<LinkSettingNodeViewModel>();
            myQueue.Enqueue(TreeRoot);
            // Breadth-first build: each dequeued node gets as children all sub-links grouped under
            // its Name, and each child is queued in turn. Sub-links whose ParentNode names no node
            // reached from the root are left out of the tree. E.g. root R with sub-links X (parent
            // R) and Y (parent X) gives X under R, then Y under X.
            while (myQueue.Count > 0) {
                LinkSettingNodeViewModel node = myQueue.Dequeue();
                
                if (dic.ContainsKey(node.Name)) {
                    foreach (SubLinkSetting subLink in dic[node.Name]) {
                        LinkSettingNodeViewModel child = new LinkSettingNodeViewModel() {
                            Source = subLink,
                            Parent = node,
                            RefObjectDetectSetting = detectSettingList.SingleOrDefault((ObjectDetectSetting setting) => {
                                return setting.Name == subLink.TrgetNode;
                            })
                        };

                        node.Children.Add(child);

                        myQueue.Enqueue(child);
                    }
                }
            }
        }

        /// <summary>
        /// ObjectDetectSettingを更新する
        /// </summary>
        public void UpdateRefObjectDetectSetting() {
            ObjectDetectSettingList detectSettingList = protocol == null ? null : protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            if (TreeRoot == null || detectSettingList == null) {
                return;
            }

            Queue<LinkSettingNodeViewModel> myQueue = new Queue<LinkSettingNodeViewModel>();
            myQueue.Enqueue(TreeRoot);
            // Breadth-first order updates a parent's Caption before any of its children read it
            // through GetCaption, so composed captions use the latest parent text.
            while (myQueue.Count > 0) {
                LinkSettingNodeViewModel node = myQueue.Dequeue();

                node.RefObjectDetectSetting = detectSettingList.SingleOrDefault((ObjectDetectSetting setting) => {
                    return setting.Name == node.TrgetNode;
                });

                // Captions are recomputed here but not in Initialize, where nodes show the
                // captions already stored in the link settings.
                node.Caption = LinkSettingNodeViewModel.GetCaption(node.RefObjectDetectSetting, node.Source, node.Parent != null ? node.Parent.Caption : null);

                foreach (LinkSettingNodeViewModel child in node.Children) {
                    myQueue.Enqueue(child);
                }
            }
        }
        #endregion
    }
}
