/*
 * Backs an edit dialog for one link-setting node. It wraps the ITargetNode assigned to Source and
 * exposes that node's caption, target node, relationship and imaging method as bindable
 * properties, and it reports OK or Cancel through events. Assigning Source rebuilds the method
 * table from ProtocolProvider, raises change notifications, selects the matching detect setting
 * and validates the caption, with caption regeneration suspended the whole time. Later edits to
 * the relationship or the selected detect setting rewrite the node and regenerate its caption
 * through LinkSettingNodeViewModel.GetCaption. Call Initialize before setting Source, because the
 * selection is matched against the list that Initialize fills.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {

    public class EditLinkSettingNodeViewModel : ViewModelBase {

        /// <summary>
        /// Maps a (method type, relationship) pair to a method name, e.g. (Include, OneToMany) to
        /// IncludeToMany. Only OneToOne and OneToMany have entries, so any other relationship
        /// makes the lookups in the Relationship and MethodType setters throw
        /// KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>, string> methodKeyDic
            = new Dictionary<Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>, string> {
                {
                    new Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>(LinkSettingViewModel.LinkMethodType.Include, RelationshipType.OneToOne),
                    AnalysisMethodName.Include.ToString()
                },
                {
                    new Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>(LinkSettingViewModel.LinkMethodType.Include, RelationshipType.OneToMany),
                    AnalysisMethodName.IncludeToMany.ToString()
                },
                {
                    new Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>(LinkSettingViewModel.LinkMethodType.Neighbor, RelationshipType.OneToOne),
                    AnalysisMethodName.Neighbor.ToString()
                },
                {
                    new Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>(LinkSettingViewModel.LinkMethodType.Neighbor, RelationshipType.OneToMany),
                    AnalysisMethodName.NeighborToMany.ToString()
                }
            };

        /// <summary>
        /// Method name to ImagingMethod, rebuilt on every Source assignment. Each name that
        /// methodKeyDic yields must be a key here, or the setters' indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ImagingMethod> methodDic = new Dictionary<string, ImagingMethod>();
        private ITargetNode source = null;
        private string hederText = "Set Link";
        private LinkSettingNodeViewModel parent = new LinkSettingNodeViewModel();
        private ObservableCollection<ObjectDetectSetting> selectableDetectSettingList = new ObservableCollection<ObjectDetectSetting>();
        private ObjectDetectSetting selectedDetectSetting = null;
        /// <summary>
        /// True only while the Source setter runs, so that selecting the detect setting there does
        /// not overwrite the caption just loaded from the node.
        /// </summary>
        private bool suspendUpdateCaption = false;
        /// <summary>
        /// Names already taken, passed to ProtocolProvider.CheckCaption; null until UsedNameList is
        /// assigned.
        /// </summary>
        private HashSet<string> usedNameList = null;
        private bool isCaptionError = false;
        private string captionErrorMessage = "";
        /// <summary>
        /// Both events start with an empty handler, so Commit_Exec and Cancel_Exec can invoke them
        /// with no subscriber attached.
        /// </summary>
        public event Action OKEvent = () => { };
        public event Action CancelEvent = () => { };

        public EditLinkSettingNodeViewModel(string header) {
            HederText = header;
        }

        public string HederText {
            get { return hederText; }
            set {
                hederText = value;
                RaisePropertyChanged("HederText");
            }
        }

        public ITargetNode Source {
            get { return source; }
            set {
                this.suspendUpdateCaption = true;
                this.source = value;
                // The node's own ImagingMethod then replaces the default entry under its name.
                // Choosing the same method type and relationship again returns that existing
                // object, not a fresh one built from the definitions.
                this.methodDic = this.CreateSelectableMethodInfo();
                if (this.source is SubLinkSetting) {
                    var method = (this.source as SubLinkSetting).ImagingMethod;
                    this.methodDic[(this.source as SubLinkSetting).ImagingMethod.MethodName.ToString()] = method;
                }
                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Caption");
                RaisePropertyChanged("TrgetNode");
                RaisePropertyChanged("Relationship");
                RaisePropertyChanged("IsSubNode");
                RaisePropertyChanged("Method");
                RaisePropertyChanged("MethodType");
                // Routes through the SelectedDetectSetting setter, which writes TrgetNode back. If
                // no list entry matches the node's target, TrgetNode becomes null. The
                // UpdateCaption call inside that setter does nothing here because of the suspend
                // flag.
                this.UpdateSelecteDetectSetting();
                this.ValidateCaption();
                this.suspendUpdateCaption = false;
            }
        }
        public string Name {
            get {
                if (this.source == null) {
                    return null;
                }
                return this.source.Name;
            }
        }
        public string Caption {
            get {
                if (this.source == null) {
                    return null;
                }
                return this.source.Caption;
            }
            set {
                if (this.source != null) {
                    // Only leading whitespace is removed, so trailing spaces survive while the
                    // user types. ValidateCaption and UpdateSource apply the full trim.
                    this.source.Caption = value.TrimStart();
                    RaisePropertyChanged("Caption");
                    this.ValidateCaption();
                }
            }
        }
        public string TrgetNode {
            get {
                if (this.source == null) {
                    return null;
                }
                return this.source.TrgetNode;
            }
            set {
                if (this.source != null) {
                    this.source.TrgetNode = value;
                    RaisePropertyChanged("TrgetNode");
                }
            }
        }
        public RelationshipType? Relationship {
            get {
                if (this.source == null) {
                    return null;
                }
                return this.source.Relationship;
            }
            set {
                // Only SubLinkSetting nodes accept a relationship. For any other node, or a null
                // value, the assignment is ignored.
                if ((this.source is SubLinkSetting) && value.HasValue) {
                    (this.source as SubLinkSetting).Relationship = value.Value;
                    RaisePropertyChanged("Relationship");
                    if (this.MethodType.HasValue) {
                        // Example: with Method "NeighborToMany" and a new value of OneToOne, the
                        // key (Neighbor, OneToOne) maps to "Neighbor". The node then takes
                        // methodDic["Neighbor"], so the method type stays Neighbor and the
                        // relationship part follows the new value.
                        var key = new Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>(this.MethodType.Value, value.Value);
                        (this.source as SubLinkSetting).ImagingMethod = this.methodDic[methodKeyDic[key]];
                    }
                    this.UpdateCaption();
                }
            }
        }
        public string Method {
            get {
                var subSetting = this.source as SubLinkSetting;
                if (subSetting == null) {
                    // Returns an empty string rather than null for non-sub nodes. MethodType
                    // relies on this value.
                    return "";
                }
                return subSetting.ImagingMethod.MethodName.ToString();
            }
        }
        public LinkSettingViewModel.LinkMethodType? MethodType {
            get {
                // Method never returns null, so this branch is not reached. For a non-sub node the
                // empty string matches nothing and the getter yields Neighbor.
                if (this.Method == null) {
                    return null;
                }
                // Substring test: "Include" and "IncludeToMany" give Include, while "Neighbor" and
                // "NeighborToMany" fall through to Neighbor.
                if (this.Method.Contains(LinkSettingViewModel.LinkMethodType.Include.ToString())) {
                    return LinkSettingViewModel.LinkMethodType.Include;
                }
                return LinkSettingViewModel.LinkMethodType.Neighbor;
            }
            set {
                // Keeps the current relationship and swaps only the method type. Unlike the
                // Relationship setter, this setter does not regenerate the caption.
                if (this.Relationship.HasValue && value.HasValue) {
                    var key = new Tuple<LinkSettingViewModel.LinkMethodType, RelationshipType>(value.Value, this.Relationship.Value);
                    (this.source as SubLinkSetting).ImagingMethod = this.methodDic[methodKeyDic[key]];
                }
                RaisePropertyChanged("MethodType");
                RaisePropertyChanged("Method");
            }
        }
        public LinkSettingNodeViewModel Parent {
            // The field starts as a new LinkSettingNodeViewModel, so the node counts as a sub node
            // until Parent is set to null.
            get { return this.parent; }
            set {
                this.parent = value;
                RaisePropertyChanged("Parent");
                RaisePropertyChanged("ParentCaption");
                RaisePropertyChanged("IsSubNode");
            }
        }
        public string ParentCaption {
            get {
                if (this.parent == null) {
                    return null;
                }
                return this.parent.Caption;
            }
        }
        public bool IsRootNode {
            // A null parent marks a root node. ParentCaption is then null too.
            get { return (this.parent == null); }
        }
        public bool IsSubNode {
            get { return (this.parent != null); }
        }
        public ObservableCollection<ObjectDetectSetting> SelectableDetectSettingList {
            get { return this.selectableDetectSettingList; }
            set {
                this.selectableDetectSettingList = value;
                RaisePropertyChanged("SelectableDetectSettingList");
            }
        }
        public ObjectDetectSetting SelectedDetectSetting {
            get { return this.selectedDetectSetting; }
            set {
                this.selectedDetectSetting = value;
                RaisePropertyChanged("SelectedDetectSetting");
                // The target node follows the selection: the chosen setting's Name, or null when
                // the selection is cleared.
                this.TrgetNode = ((this.selectedDetectSetting != null) ? this.selectedDetectSetting.Name : null);
                // Regenerates the caption from the new target, unless the Source setter is
                // currently running.
                this.UpdateCaption();
            }
        }

        public HashSet<string> UsedNameList {
            get { return this.usedNameList; }
            set {
                this.usedNameList = value;
                RaisePropertyChanged("UsedNameList");
                // Caption uniqueness depends on this set, so the caption is revalidated whenever
                // the set is replaced.
                this.ValidateCaption();
            }
        }
        public bool IsCaptionError {
            get { return this.isCaptionError; }
            set {
                this.isCaptionError = value;
                RaisePropertyChanged("IsCaptionError");
            }
        }
        public string CaptionErrorMessage { get { return this.captionErrorMessage; } set { this.captionErrorMessage = value; RaisePropertyChanged("CaptionErrorMessage"); } }

        public void Initialize(ObjectDetectSettingList detectList) {
            // Refills the existing collection instead of replacing it, so views already bound to
            // the collection see the new items.
            this.SelectableDetectSettingList.Clear();
            foreach (var item in detectList) {
                this.SelectableDetectSettingList.Add(item);
            }
        }

        private void UpdateSelecteDetectSetting() {
            // Yields null when no setting matches the node's TrgetNode. If two settings share that
            // name, SingleOrDefault throws InvalidOperationException.
            this.SelectedDetectSetting = this.selectableDetectSettingList.SingleOrDefault((setting) => {
                return setting.Name == this.source.TrgetNode;
            });
        }

        private Dictionary<string, ImagingMethod> CreateSelectableMethodInfo() {
            // Only definitions of type Func_PFA_INHERITANCE_PARENTNODE are offered. A duplicate
            // MethodName among them makes dic.Add throw ArgumentException.
            var methodInfos = ProtocolProvider.GetImagingMethodInfoDefines().Where(methodInfo => {
                return methodInfo.MethodType == AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE;
            });
            var dic = new Dictionary<string, ImagingMethod>();
            foreach (var info in methodInfos) {
                dic.Add(info.MethodName, info.ToImagingMethod());
            }
            return dic;
        }

        private void UpdateCaption() {
            if (this.suspendUpdateCaption == false) {
                // The parent's caption is passed when there is a parent, otherwise null. Assigning
                // through the Caption property also revalidates the result.
                this.Caption = LinkSettingNodeViewModel.GetCaption(this.selectedDetectSetting, this.source, (this.Parent != null) ? this.Parent.Caption : null);
            }
        }

        private void ValidateCaption() {
            // Root nodes are exempt from caption checks, so any earlier error state is cleared.
            if (this.source is RootLinkSetting) {
                this.IsCaptionError = false;
                this.CaptionErrorMessage = null;
                return;
            }
            string temp;
            // The fully trimmed caption is checked against the used names and
            // AnalyzerWindowCommons.CaptionMaxLength. The message returned through the out
            // parameter becomes CaptionErrorMessage.
            var isSuccess = ProtocolProvider.CheckCaption(this.Caption.Trim(), this.usedNameList, out temp, AnalyzerWindowCommons.CaptionMaxLength);
            this.IsCaptionError = !isSuccess;
            this.CaptionErrorMessage = temp;
        }

        public void UpdateSource() {
            // Removes the trailing whitespace that the Caption setter leaves in place, for example
            // "Cell A  " becomes "Cell A". The setter then revalidates.
            this.Caption = this.Caption.Trim();
        }

        private ICommand commitCommand;
        public ICommand CommitCommand {
            get {
                // Created on first access and reused afterwards, so every binding shares one
                // command instance.
                if (commitCommand == null) {
                    commitCommand = new RelayCommand(
                        this.Commit_Exec,
                        this.Commit_CanExecute
                    );
                }
                return commitCommand;
            }
        }
        private bool Commit_CanExecute() {
            // Commit stays disabled while IsCaptionError is true. That flag is updated only by
            // ValidateCaption.
            return this.IsCaptionError == false;
        }
        private void Commit_Exec() {
            // Only raises OKEvent. Trimming the caption through UpdateSource is not part of this
            // step.
            this.OKEvent();
        }
        private ICommand cancelCommand;
        public ICommand CancelCommand {
            get {
                if (cancelCommand == null) {
                    cancelCommand = new RelayCommand(
                        this.Cancel_Exec,
                        this.Cancel_CanExecute
                    );
                }
                return cancelCommand;
            }
        }
        private bool Cancel_CanExecute() {
            // Cancel is never disabled, whatever the caption's state.
            return true;
        }
        private void Cancel_Exec() {
            this.CancelEvent();
        }
    }
}
