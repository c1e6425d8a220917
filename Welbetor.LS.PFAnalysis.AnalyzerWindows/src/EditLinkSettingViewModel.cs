/*
 * Edits one object link setting as a tree of nodes for a WPF view. Initialize builds the tree from
 * the setting's root and its flat sub-link list: sub-links are grouped by parent node name and
 * attached breadth-first. The add, edit and delete commands drive two reusable dialog view models.
 * Their OK handlers change the tree and then call the caller's protocol and caption validation
 * callbacks. The validation methods walk the tree, mark nodes with errors and set flags that
 * combine into IsValidSetting and SettingErrorMessage. GetObjectLinkSetting writes the tree back
 * into a clone of the source, so Initialize must run before any command, validation or write-back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Implements IDisposable so that the handlers the constructor attaches to the two dialog view
    /// models can be detached and the caller's callbacks released.
    /// </summary>
    public class EditLinkSettingViewModel : ViewModelBase, IDisposable
    {
        #region Private Field
        
        /// <summary>
        /// Holds at most one node, the root, because the TreeRoot setter clears the list before
        /// adding. It is a collection so that a tree control can bind to it as its item source.
        /// </summary>
        ObservableCollection<LinkSettingNodeViewModel> treeRootList = new ObservableCollection<LinkSettingNodeViewModel>();
        LinkSettingNodeViewModel selectedItem = null;
        bool doAddLinkSetting = false;
        /// <summary>
        /// Created once and reused for every add. The constructor wires its OK and Cancel events,
        /// and Dispose unwires them.
        /// </summary>
        EditLinkSettingNodeViewModel addLinkNodeViewModel = new EditLinkSettingNodeViewModel("Add Link");
        bool doEditLinkSetting = false;
        EditLinkSettingNodeViewModel editLinkNodeViewModel = new EditLinkSettingNodeViewModel("Edit Link");
        /// <summary>
        /// Starts true, so a freshly created view model reports a valid link until ValidateProtocol
        /// decides otherwise.
        /// </summary>
        bool isValidLink = true;
        bool isCaptionError = false;
        string captionErrorMessage = null;
        bool isSubNodeCaptionError = false;
        /// <summary>
        /// Set by Initialize and passed to ProtocolProvider.GetLinkName when a name is generated
        /// for a new sub-link.
        /// </summary>
        List<string> startedLinkName = null;
        ObjectLinkSetting source = null;
        ObjectDetectSettingList detectList = null;
        System.Func<AnalysisProtocol> getNameCheckingAnalysisProtocolFunc = null;
        System.Action validateCaptionAction = null;
        System.Action validateProtocolAction = null;

        #endregion Private Field

        #region Constructor
        public EditLinkSettingViewModel ()
        {
            this.addLinkNodeViewModel.OKEvent += this.addLinkSettingViewModel_OKEvent;
            this.addLinkNodeViewModel.CancelEvent += this.addLinkSettingViewModel_CancelEvent;
            this.editLinkNodeViewModel.OKEvent += this.editLinkSettingViewModel_OKEvent;
            this.editLinkNodeViewModel.CancelEvent += this.editLinkSettingViewModel_CancelEvent;
        }
        #endregion Constructor

        #region Public Property

        public ObjectLinkSetting Source {
            get { return this.source; }
            // Also raises Name and Caption, because both are read through source and change
            // whenever it is replaced.
            set { this.source = value; RaisePropertyChanged("Source"); RaisePropertyChanged("Name"); RaisePropertyChanged("Caption"); } }

        public string Name {
            get { return this.source == null ? null : this.source.Name; } }

        public string Caption {
            get { return this.source == null ? null : this.source.Caption; }
            set {
                if (this.source != null) {
                    // Only leading whitespace is removed here. Trailing whitespace stays until
                    // validation and GetObjectLinkSetting trim it. When source is null the
                    // assignment is ignored and no validation runs; otherwise
                    // ValidateCaptionAction must already be set by Initialize.
                    this.source.Caption = value.TrimStart(); RaisePropertyChanged("Caption");
                    this.ValidateCaptionAction.Invoke (); }
            }
        }

        /// <summary>リンク条件一覧</summary>
        public ObjectDetectSettingList DetectList {
            get { return this.detectList; }
            set { this.detectList = value; this.RaisePropertyChanged("DetectList"); }
        }

        /// <summary>ツリーのメインデータソース</summary>
        public ObservableCollection<LinkSettingNodeViewModel> TreeRootList {
            get { return this.treeRootList; }
            set { this.treeRootList = value; this.RaisePropertyChanged("TreeRootList"); }
        }

        public LinkSettingNodeViewModel TreeRoot {
            // Returns null when the list is empty, for example after Initialize was given a null
            // setting.
            get { return this.treeRootList.Count > 0 ? this.treeRootList.First() : null; }
            set {
                // Passing null leaves the list empty. The ObservableCollection reports the change
                // itself, so no property notification is raised here.
                this.treeRootList.Clear(); if (value != null) { treeRootList.Add(value); }
            }
        }

        public LinkSettingNodeViewModel SelectedItem {
            get { return this.selectedItem; }
            set {
                this.selectedItem = value; this.RaisePropertyChanged("SelectedItem");
                // The enable-state names are re-raised on every selection change so that bound
                // controls re-read them for the new node.
                this.RaisePropertyChanged("IsEnableAddNode");
                this.RaisePropertyChanged("IsEnableEditNode");
                this.RaisePropertyChanged("IsEnableDeleteNode");
            }
        }

        public bool DoAddLinkSetting {
            get { return this.doAddLinkSetting; }
            set { this.doAddLinkSetting = value; RaisePropertyChanged("DoAddLinkSetting"); }
        }

        public EditLinkSettingNodeViewModel AddLinkNodeViewModel {
            get { return this.addLinkNodeViewModel; }
            set { this.addLinkNodeViewModel = value; this.RaisePropertyChanged("AddLinkNodeViewModel"); }
        }

        public bool DoEditLinkSetting {
            get { return this.doEditLinkSetting; }
            set { this.doEditLinkSetting = value; RaisePropertyChanged("DoEditLinkSetting"); }
        }

        public EditLinkSettingNodeViewModel EditLinkNodeViewModel {
            get { return this.editLinkNodeViewModel; }
            set { this.editLinkNodeViewModel = value; this.RaisePropertyChanged("EditLinkNodeViewModel"); }
        }

        public bool IsValidSetting {
            // True only when the link check passed and neither the tree caption nor any node
            // caption has an error.
            get { return this.IsValidLink && !this.IsCaptionError && !this.IsSubNodeCaptionError; }
        }

        public string SettingErrorMessage {
            get {
                StringBuilder sb = new StringBuilder();
                if (this.isCaptionError) { sb.AppendLine(this.captionErrorMessage); }
                // A single generic line covers both invalid links and duplicate node captions. For
                // example, a caption error together with an invalid link yields two lines.
                if (!this.IsValidLink || this.IsSubNodeCaptionError) { sb.AppendLine("Link condition error."); }
                // Null rather than an empty string when nothing is wrong.
                return sb.Length > 0 ? sb.ToString() : null;
            }
        }

        /// <summary>リンクが正しいかどうかを表す</summary>
        public bool IsValidLink {
            get { return this.isValidLink; }
            set {
                this.isValidLink = value;
                RaisePropertyChanged("IsValidLink");
                // IsValidSetting and SettingErrorMessage are computed from the flags and have no
                // setters, so every flag setter must raise them itself.
                RaisePropertyChanged("IsValidSetting");
                RaisePropertyChanged("SettingErrorMessage");
            }
        }

        public bool IsCaptionError {
            get { return this.isCaptionError; }
            set {
                this.isCaptionError = value; this.RaisePropertyChanged("IsCaptionError");
                this.RaisePropertyChanged("IsValidSetting");
                this.RaisePropertyChanged("SettingErrorMessage");
            }
        }

        public string CaptionErrorMessage {
            get { return this.captionErrorMessage; }
            set { this.captionErrorMessage = value; this.RaisePropertyChanged("CaptionErrorMessage"); this.RaisePropertyChanged("SettingErrorMessage"); }
        }

        public bool IsSubNodeCaptionError {
            get { return this.isSubNodeCaptionError; }
            set { this.isSubNodeCaptionError = value; this.RaisePropertyChanged("IsSubNodeCaptionError"); this.RaisePropertyChanged("IsValidSetting"); this.RaisePropertyChanged("SettingErrorMessage"); }
        }

        public System.Func<AnalysisProtocol> GetNameCheckingAnalysisProtocolFunc {
            get { return this.getNameCheckingAnalysisProtocolFunc; }
            set { this.getNameCheckingAnalysisProtocolFunc = value; }
        }

        public System.Action ValidateCaptionAction {
            get { return validateCaptionAction; }
            set { this.validateCaptionAction = value; }
        }

        public System.Action ValidateProtocolAction {
            get { return validateProtocolAction; }
            set { this.validateProtocolAction = value; }
        }

        #endregion Public Property

        #region Add Node Setting Property

        RelayCommand openAddNodeViewCommand = null;
        public ICommand OpenAddNodeViewCommand {
            get {
                if (this.openAddNodeViewCommand == null) {
                    // Created lazily on first read, and the same instance is returned afterwards.
                    this.openAddNodeViewCommand = new RelayCommand(this.OpenAddNodeView_Exec, this.OpenAddNodeView_CanExecute);
                }
                return this.openAddNodeViewCommand;
            }
        }

        private bool OpenAddNodeView_CanExecute ()
        {
            // A node can get a new child only when it is one-to-one (the root, or a node sharing its
            // row; a one-to-many node takes no children) and has fewer than 29 children. For
            // example, 28 children allows one more, and 29 disables the command.
            return this.selectedItem != null && this.selectedItem.Relationship.HasValue && this.selectedItem.Relationship == RelationshipType.OneToOne && this.selectedItem.Children.Count < 29;
        }

        private void OpenAddNodeView_Exec ()
        {
            // The default detect setting is the one after the selected node's, clamped to the last
            // entry. With four entries, a node at index 1 gives index 2, and a node at index 3
            // gives 4, clamped to 3. When the node has no detect setting, IndexOf returns -1 and
            // the first entry is used.
            int defaultIndex = this.detectList.IndexOf(this.selectedItem.RefObjectDetectSetting) + 1;
            ObjectDetectSetting defaultDetectSetting = this.detectList[defaultIndex < this.detectList.Count ? defaultIndex : this.detectList.Count - 1];
            // The callback supplies the current protocol, which is used both to generate an unused
            // link name and to collect the captions already taken.
            AnalysisProtocol protocol = this.getNameCheckingAnalysisProtocolFunc.Invoke();
            SubLinkSetting startingSubLinkSetting = ProtocolProvider.GetDefaultSubLinkSetting(ProtocolProvider.GetLinkName(protocol, this.startedLinkName), defaultDetectSetting);
            // The parent's name is what links the new sub-link to its parent; Initialize and
            // ValidateProtocol depend on it to rebuild the parent-child relation.
            startingSubLinkSetting.ParentNode = this.selectedItem.Name;

            // This only prepares the add dialog. The tree itself changes in
            // addLinkSettingViewModel_OKEvent.
            this.AddLinkNodeViewModel.Parent = this.selectedItem;
            this.AddLinkNodeViewModel.Source = startingSubLinkSetting;
            this.AddLinkNodeViewModel.UsedNameList = ProtocolProvider.GetCaptionList (protocol, true, false, true, true, false);
        }

        #endregion Add Node Setting Property

        #region Edit Node Setting Property

        RelayCommand openOpenEditNodeViewViewCommand = null;
        public ICommand OpenEditNodeViewCommand {
            get {
                if (this.openOpenEditNodeViewViewCommand == null) {
                    this.openOpenEditNodeViewViewCommand = new RelayCommand(this.OpenEditNodeView_Exec, this.OpenEditNodeView_CanExecute);
                }
                return this.openOpenEditNodeViewViewCommand;
            }
        }

        private bool OpenEditNodeView_CanExecute ()
        {
            return this.selectedItem != null;
        }

        private void OpenEditNodeView_Exec ()
        {
            // The parent is passed rather than the node because the OK handler finds the edited
            // node among the parent's children by name. For the root this is null, and
            // UpdateRootLinkSetting uses TreeRoot instead.
            this.EditLinkNodeViewModel.Parent = this.selectedItem.Parent;
            // The dialog edits a clone, so Cancel leaves the node's source untouched; the clone
            // replaces it only on OK.
            this.EditLinkNodeViewModel.Source = ((ICloneable)this.selectedItem.Source).Clone() as ITargetNode;

            HashSet<string> usedNameList = ProtocolProvider.GetCaptionList (this.getNameCheckingAnalysisProtocolFunc.Invoke(), true, false, true, true, false);
            // Adds the caption of every other node in this tree. The edited node may keep its own
            // caption but cannot take one already used by a sibling or any other node.
            foreach (LinkSettingNodeViewModel item in this.GetNodeList())
                if (item != this.selectedItem)
                    usedNameList.Add (item.Caption);
            this.EditLinkNodeViewModel.UsedNameList = usedNameList;
        }

        #endregion Edit Node Setting Property

        #region DeleteNodeCommand

        RelayCommand deleteNodeCommand = null;
        public ICommand DeleteNodeCommand {
            get {
                if (this.deleteNodeCommand == null) {
                    this.deleteNodeCommand = new RelayCommand(this.DeleteNode_Exec, this.DeleteNode_CanExecute);
                }
                return this.deleteNodeCommand;
            }
        }

        private bool DeleteNode_CanExecute ()
        {
            // The root can never be deleted. Any other node is removed together with its whole
            // subtree.
            return this.selectedItem != null && !(this.selectedItem.Source is RootLinkSetting);
        }

        private void DeleteNode_Exec ()
        {
            // Checks again because Execute can be invoked without CanExecute having been queried.
            if (!this.DeleteNode_CanExecute()) { return; }
            // The settings of the node and all its descendants leave the source's sub-link list
            // first. Only then is the node detached from its parent's children.
            this.RemoveSettingNode (this.selectedItem);
            this.selectedItem.Parent.Children.Remove (this.selectedItem);

            // Validation runs after the tree change so that the error flags reflect the remaining
            // nodes.
            this.ValidateProtocolAction.Invoke ();
            this.ValidateCaptionAction.Invoke();
        }

        /// <summary>再帰的にツリーから設定情報を削除する</summary>
        private void RemoveSettingNode (LinkSettingNodeViewModel node)
        {
            // Removes by reference, then recurses depth-first into the children, so every sub-link
            // in the subtree leaves the list.
            this.source.SubLinkSettingList.Remove(node.Source as SubLinkSetting);
            foreach (LinkSettingNodeViewModel child in node.Children)
                this.RemoveSettingNode (child);
        }

        #endregion DeleteNodeCommand

        #region Method

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="detectSettingList">リンク条件一覧</param>
        /// <param name="linkSetting">リンク条件情報。新規の場合、null。</param>
        public void Initialize (ObjectDetectSettingList detectSettingList, ObjectLinkSetting linkSetting, List<string> startedLinkName, System.Func<AnalysisProtocol> getNameCheckingAnalysisProtocolFunc, Action validateCaptionAction, Action validateProtocolAction)
        {
            this.Source = linkSetting;
            this.DetectList = detectSettingList;
            this.startedLinkName = startedLinkName;
            this.getNameCheckingAnalysisProtocolFunc = getNameCheckingAnalysisProtocolFunc;
            this.validateCaptionAction = validateCaptionAction;
            this.validateProtocolAction = validateProtocolAction;

            // With no setting the tree stays empty, and the method returns before the dialog view
            // models are initialized.
            if (linkSetting == null) {
                this.TreeRoot = null;
                return;
            }

            // The detect setting is matched by name. SingleOrDefault gives null when no name
            // matches and throws when two detect settings share that name.
            this.TreeRoot = new LinkSettingNodeViewModel() {
                Source = linkSetting.RootLinkSetting,
                RefObjectDetectSetting = detectSettingList.SingleOrDefault (setting => setting.Name == linkSetting.RootLinkSetting.TrgetNode)
            };

            // 配下のノードを生成し、ツリーに追加する。
            Dictionary<string, List<SubLinkSetting>> subTable = new Dictionary<string, List<SubLinkSetting>>();
            // Groups sub-links by parent name. For example, A and B with parent R, and C with
            // parent A, give R: [A, B] and A: [C].
            foreach (SubLinkSetting subLink in linkSetting.SubLinkSettingList) {
                if (!subTable.ContainsKey (subLink.ParentNode)) { subTable.Add (subLink.ParentNode, new List<SubLinkSetting>()); }
                subTable[subLink.ParentNode].Add (subLink);
            }

            // Breadth-first attachment: in the example, R gets A and B, then A gets C. A sub-link
            // whose parent name matches no node reachable from the root is never placed in the
            // tree.
            var que = new Queue<LinkSettingNodeViewModel>();
            que.Enqueue (this.TreeRoot);
            while (que.Count > 0) {
                LinkSettingNodeViewModel node = que.Dequeue();
                if (subTable.ContainsKey (node.Name)) {
                    foreach (SubLinkSetting subLink in subTable[node.Name]) {
                        LinkSettingNodeViewModel childNode = new LinkSettingNodeViewModel() {
                            Source = subLink,
                            Parent = node,
                            RefObjectDetectSetting = detectSettingList.SingleOrDefault (setting => setting.Name == subLink.TrgetNode)
                        };
                        node.Children.Add (childNode);
                        que.Enqueue (childNode);
                    }
                }
            }
            // Both dialogs get the same detect list, and only after the tree has been built.
            this.addLinkNodeViewModel.Initialize (detectSettingList);
            this.editLinkNodeViewModel.Initialize (detectSettingList);
        }

        private void addLinkSettingViewModel_OKEvent ()
        {
            this.DoAddLinkSetting = false;
            // Pushes the dialog's edits into its Source before that object is read.
            this.addLinkNodeViewModel.UpdateSource();
            ITargetNode source = this.addLinkNodeViewModel.Source;

            var newNode = new LinkSettingNodeViewModel()
            {
                Source = source,
                Parent = this.addLinkNodeViewModel.Parent,
                RefObjectDetectSetting = this.addLinkNodeViewModel.SelectedDetectSetting
            };

            // Only the tree gains the node here; source.SubLinkSettingList is not touched.
            // GetObjectLinkSetting later rebuilds the list from the tree.
            this.addLinkNodeViewModel.Parent.Children.Add (newNode);

            // Protocol validation runs before caption validation, the same order used after an
            // edit or a delete.
            this.ValidateProtocolAction.Invoke ();
            this.ValidateCaptionAction.Invoke ();
        }
        private void addLinkSettingViewModel_CancelEvent ()
        {
            this.DoAddLinkSetting = false;
        }

        private void editLinkSettingViewModel_OKEvent ()
        {
            this.DoEditLinkSetting = false;

            // A root edit is applied through TreeRoot; a sub-link edit searches the parent's
            // children.
            if (this.editLinkNodeViewModel.Source is RootLinkSetting)
                this.UpdateRootLinkSetting();
            else
                this.UpdateSubLinkSetting();

            this.ValidateProtocolAction.Invoke();
            this.ValidateCaptionAction.Invoke ();
        }
        private void editLinkSettingViewModel_CancelEvent ()
        {
            this.DoEditLinkSetting = false;
        }

        private void UpdateRootLinkSetting ()
        {
            this.editLinkNodeViewModel.UpdateSource();
            ITargetNode source = this.editLinkNodeViewModel.Source;

            // The root node takes the edited clone as its source.
            LinkSettingNodeViewModel selectedlinkSettingNode = this.TreeRoot;
            selectedlinkSettingNode.Source = source;
            // 子ノードのSubLinkSetting.ParentNodeを書き換える必要あり
            foreach (LinkSettingNodeViewModel childNode in selectedlinkSettingNode.Children) {
                (childNode.Source as SubLinkSetting).ParentNode = source.Name;
                childNode.UpdateCaption();
            }
        }

        private void UpdateSubLinkSetting ()
        {
            this.editLinkNodeViewModel.UpdateSource();
            ITargetNode source = this.editLinkNodeViewModel.Source;

            // Matches by name among the parent's children. This relies on the edited clone keeping
            // the node's Name; First throws when no child matches.
            LinkSettingNodeViewModel selectedlinkSettingNode = this.editLinkNodeViewModel.Parent.Children.Where (child => child.Name == source.Name).First();
            // Changing a node's relationship to one-to-many (child) is the only case that discards its subtree,
            // and only when it has children. The user must confirm before anything changes.
            // Cancelling the prompt leaves both the tree and the settings untouched.
            bool doReomoveChildren = source.Relationship == RelationshipType.OneToMany && selectedlinkSettingNode.Children.Count > 0;
            bool doUpdate = true;
            if (doReomoveChildren)
                doUpdate = MessageBox.Show (ViewModelBase.GetTargetWindow (this), "The " + " child node will be deleted. Is it OK?", AppProvider.Current.SoftwareName, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK;

            if (doUpdate) {
                // The node's source and detect setting are replaced only after the user confirms,
                // or when no confirmation is needed.
                selectedlinkSettingNode.Source = source;
                selectedlinkSettingNode.RefObjectDetectSetting = this.editLinkNodeViewModel.SelectedDetectSetting;
                if (doReomoveChildren) {
                    // Each child subtree's settings are removed from the source list before the
                    // children are cleared from the tree.
                    foreach (LinkSettingNodeViewModel childNode in selectedlinkSettingNode.Children)
                        RemoveSettingNode (childNode);

                    selectedlinkSettingNode.Children.Clear();
                }
                else {
                    // When the children are kept, each one refreshes its caption after the
                    // parent's source is replaced.
                    foreach (LinkSettingNodeViewModel childNode in selectedlinkSettingNode.Children) {
                        childNode.UpdateCaption();
                    }
                }
            }
        }

        internal void ValidateProtocol (ObjectLinkSettingList linkSettingList)
        {
            bool isValidLink = true;
            // Validation runs on a setting rebuilt from the tree. Because the rebuilt setting
            // holds the nodes' own source objects, the result table can be indexed by each node's
            // Source.
            ObjectLinkSetting setting = this.GetObjectLinkSetting();
            var table = ProtocolProvider.CheckRelationOfTargetNode (setting, linkSettingList);
            Queue<LinkSettingNodeViewModel> que = new Queue<LinkSettingNodeViewModel>();
            que.Enqueue (this.TreeRoot);
            while (que.Count > 0) {
                LinkSettingNodeViewModel node = que.Dequeue();
                // Every node's source is expected to be a key in the table; a missing key throws.
                LinkValidationResult validationResult = table[node.Source];
                if (validationResult.HasError) {
                    isValidLink = false;
                    node.IsError = true;
                    // RefObjectDetectSetting comes from SingleOrDefault, so it is null when no
                    // detect setting has a matching name. In that case the node caption is used
                    // instead.
                    node.ErrorMessage = (node.RefObjectDetectSetting != null ? node.RefObjectDetectSetting.Caption : node.Caption) + " is " + validationResult.GetSingleErrorMessage(); }
                else {
                    node.IsError = false;
                    node.ErrorMessage = null;
                }
                if (node.Children != null)
                    foreach (LinkSettingNodeViewModel child in node.Children)
                        que.Enqueue (child);
            }
            // Assigned once at the end, so the notifications are raised once rather than once per
            // node.
            this.IsValidLink = isValidLink;
        }

        internal void ValidateCaption_TreeName (AnalysisProtocol protocol)
        {
            // Protocolからname重複チェック
            var nameList = ProtocolProvider.GetCaptionList (protocol, false, true, true, false, false);
            string errorMessage;
            // The tree caption is checked in three stages, and each later stage runs only when the
            // earlier ones passed, so at most one message remains.
            this.IsCaptionError = !ProtocolProvider.CheckCaptionOfLinkTree (this.Caption.Trim (), nameList, out errorMessage, 25);
            this.CaptionErrorMessage = errorMessage;
            if (!this.IsCaptionError) {
                foreach (ObjectLinkSetting linkSetting in protocol.ImagingAnalysisProtocol.ObjectLinkSettingList) {
                    // Looks for another link setting in the protocol with the same trimmed
                    // caption. The entry whose Name equals this one is skipped, so the setting
                    // does not clash with itself.
                    if (linkSetting.Name != this.Name && linkSetting.Caption.Trim () == this.Caption.Trim ())
                    {
                        this.IsCaptionError = true;
                        this.CaptionErrorMessage = ProtocolProvider.Error_SameName_Message;
                        break;
                    }
                }

            }
            // インスタンス内の重複チェック
            if (!this.IsCaptionError) {
                var que = new Queue<LinkSettingNodeViewModel>();
                que.Enqueue (this.TreeRoot);
                while (que.Count > 0) {
                    LinkSettingNodeViewModel node = que.Dequeue();
                    // The tree caption must also differ from every node caption in this tree, with
                    // both sides compared after trimming.
                    if (node.Caption.Trim () == this.Caption.Trim ()) {
                        this.IsCaptionError = true;
                        this.CaptionErrorMessage = ProtocolProvider.Error_SameName_Message;
                        break;
                    }
                    if (node.Children != null)
                        foreach (LinkSettingNodeViewModel child in node.Children)
                            que.Enqueue (child);
                }
            }
        }

        /// <summary>リンク条件ツリーの全ノードで重複名がないかチェック</summary>
        internal void ValidateCaption_AllNode (AnalysisProtocol protocol)
        {
            // 全ノードの重複チェック
            List<LinkSettingNodeViewModel> nodeList = this.GetNodeList();
            foreach (LinkSettingNodeViewModel node in nodeList) {
                bool isCaptionError = false;
                string captionErrorMessage = null;
                // Every pair of nodes is compared, without trimming. With captions X, Y and X, the
                // first and third nodes are flagged and the second is cleared.
                foreach (LinkSettingNodeViewModel compNode in nodeList) {
                    if (node != compNode && node.Caption == compNode.Caption) {
                        isCaptionError = true;
                        captionErrorMessage = ProtocolProvider.Error_SameName_Message;
                        break;
                    }
                }
                // Each node's flag and message are overwritten on every run, so a fixed duplicate
                // clears itself.
                node.IsCaptionError = isCaptionError;
                node.CaptionErrorMessage = captionErrorMessage;
            }
            bool isSubNodeCaptionError = false;
            // The view-level flag is set when any node carries a caption error.
            foreach (LinkSettingNodeViewModel node in nodeList) {
                if (node.IsCaptionError) {
                    isSubNodeCaptionError = true;
                    break;
                }
            }
            this.IsSubNodeCaptionError = isSubNodeCaptionError;
        }

        public ObjectLinkSetting GetObjectLinkSetting ()
        {
            // Works on a clone of source, replacing its caption, root and sub-link list. The node
            // sources are added as they are, not copied, so the result shares them with the tree.
            ObjectLinkSetting linkSetting = this.source.Clone() as ObjectLinkSetting;
            linkSetting.Caption = this.Caption.Trim();
            linkSetting.RootLinkSetting = this.TreeRoot.Source as RootLinkSetting;
            linkSetting.SubLinkSettingList.Clear();

            Queue<LinkSettingNodeViewModel> que = new Queue<LinkSettingNodeViewModel>();
            que.Enqueue (this.TreeRoot);
            while (que.Count > 0) {
                LinkSettingNodeViewModel node = que.Dequeue();
                // Breadth-first order puts parents before their children. A tree R, A, B, C yields
                // the list A, B, C; the root is kept separately in RootLinkSetting.
                if (node.Source is SubLinkSetting) { linkSetting.SubLinkSettingList.Add (node.Source as SubLinkSetting); }
                if (node.Children != null)
                    foreach (LinkSettingNodeViewModel child in node.Children)
                        que.Enqueue (child);
            }
            return linkSetting;
        }

        private List<LinkSettingNodeViewModel> GetNodeList ()
        {
            var nodeList = new List<LinkSettingNodeViewModel>();

            Queue<LinkSettingNodeViewModel> que = new Queue<LinkSettingNodeViewModel>();
            // Starts from TreeRoot and lists every node breadth-first, root included. The edit
            // command and ValidateCaption_AllNode both use this list.
            que.Enqueue (this.TreeRoot);
            while (que.Count > 0) {
                LinkSettingNodeViewModel node = que.Dequeue();
                nodeList.Add (node);
                if (node.Children != null)
                    foreach (LinkSettingNodeViewModel child in node.Children)
                        que.Enqueue (child);
            }
            return nodeList;
        }

        #endregion Method


        #region IDisposable

        public void Dispose ()
        {
            // Releases the callbacks supplied by Initialize so that this object no longer holds
            // the caller's delegates.
            this.getNameCheckingAnalysisProtocolFunc = null;
            this.validateCaptionAction = null;
            this.validateProtocolAction = null;

            // Detaches the same four handlers that the constructor attached.
            this.addLinkNodeViewModel.OKEvent -= this.addLinkSettingViewModel_OKEvent;
            this.addLinkNodeViewModel.CancelEvent -= this.addLinkSettingViewModel_CancelEvent;
            this.editLinkNodeViewModel.OKEvent -= this.editLinkSettingViewModel_OKEvent;
            this.editLinkNodeViewModel.CancelEvent -= this.editLinkSettingViewModel_CancelEvent;
        }

        #endregion IDisposable

    }
}
