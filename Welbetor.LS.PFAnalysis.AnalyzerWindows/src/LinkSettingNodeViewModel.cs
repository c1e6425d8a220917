/*
 * Wraps one node of a link setting tree for a tree view: either the root link setting or a
 * sub-link, with its parent node, its child nodes, the detect setting named by its target node,
 * and UI state such as selection, expansion and error flags. Most displayed values are read from
 * Source each time they are requested. For that reason the setters of Source,
 * RefObjectDetectSetting and Parent raise change notifications for every property derived from
 * them. GetCaption builds a node's caption from its detect setting and its parent's caption, so
 * captions depend on parents being updated first.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Util;
using Welbetor.LS.PFLibrary.Common;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    /// <summary>
    /// LinkSetting編集用のNode情報を格納するクラス
    /// </summary>
    public class LinkSettingNodeViewModel : ViewModelBase, LinkNodeTemplateSelector.ILinkNodeTemplate {
        #region ILinkNodeTemplate メンバ
        private ITargetNode source;
        /// <summary>
        /// Announces every property computed from Source after a replacement, including
        /// Description, so bound views refresh all of them at once.
        /// </summary>
        public ITargetNode Source {
            get {
                return this.source;
            }
            set {
                this.source = value;

                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Caption");
                RaisePropertyChanged("TrgetNode");
                RaisePropertyChanged("Relationship");
                RaisePropertyChanged("Method");
                RaisePropertyChanged("MethodType");
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// 解析リンク名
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
        /// 参照物体分画名
        /// </summary>
        public string Caption {
            get {
                if (source == null) {
                    return null;
                }

                return this.source.Caption;
            }
            // Writes through to Source; with no Source the value is dropped and no change is
            // raised.
            set {
                if (source != null) {
                    source.Caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }
        /// <summary>
        /// ターゲットノード名
        /// </summary>
        public string TrgetNode {
            get {
                if (source == null) {
                    return null;
                }

                return this.source.TrgetNode;
            }
        }


        /// <summary>
        /// 関係
        /// </summary>
        public RelationshipType? Relationship {
            get {
                if (source == null) {
                    return null;
                }

                return source.Relationship;
            }
        }

        /// <summary>
        /// 解析方法
        /// </summary>
        public AnalysisMethodName? Method {
            // Only SubLinkSetting sources carry an imaging method; a root or other node type
            // yields null.
            get {
                SubLinkSetting subLinkSetting = source as SubLinkSetting;

                if (subLinkSetting == null) {
                    return null;
                }

                return subLinkSetting.ImagingMethod.MethodName;
            }
        }

        /// <summary>
        /// 解析方法(包含/近傍)
        /// </summary>
        public LinkSettingViewModel.LinkMethodType? MethodType {
            // Classifies by the method's text: a method whose enum name contains the name Include
            // maps to Include, and every other method maps to Neighbor. A null Method gives null.
            get {
                if (Method == null) {
                    return null;
                }

                if (Method.ToString().Contains(LinkSettingViewModel.LinkMethodType.Include.ToString())) {
                    return LinkSettingViewModel.LinkMethodType.Include;
                }

                return LinkSettingViewModel.LinkMethodType.Neighbor;
            }
        }

        private ObjectDetectSetting refObjectDetectSetting;
        /// <summary>
        /// The target caption and Description both read from this setting, so both are announced
        /// when it changes.
        /// </summary>
        public ObjectDetectSetting RefObjectDetectSetting {
            get {
                return refObjectDetectSetting;
            }
            set {
                refObjectDetectSetting = value;

                RaisePropertyChanged("RefObjectDetectSetting");
                RaisePropertyChanged("Description");
                RaisePropertyChanged("TrgetNodeCaption");
            }
        }

        /// <summary>
        /// ターゲットノード分画名
        /// </summary>
        public string TrgetNodeCaption {
            get {
                if (refObjectDetectSetting == null) {
                    return null;
                }

                return refObjectDetectSetting.Caption;
            }
        }

        private LinkSettingNodeViewModel parent;
        /// <summary>
        /// IsRoot is derived from Parent, so a node with no Parent counts as the root; Description
        /// also changes because only non-root nodes show Method and Relation.
        /// </summary>
        public LinkSettingNodeViewModel Parent {
            get {
                return this.parent;
            }
            set {
                this.parent = value;

                RaisePropertyChanged("Parent");
                RaisePropertyChanged("IsRoot");
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// ルートか
        /// </summary>
        public bool IsRoot {
            get {
                return Parent == null;
            }
        }

        /// <summary>
        /// Filled by LinkSettingViewModel while it builds the tree; replacing the whole collection
        /// raises Children.
        /// </summary>
        private ObservableCollection<LinkSettingNodeViewModel> children = new ObservableCollection<LinkSettingNodeViewModel>();
        /// <summary>
        /// 関連部リスト
        /// </summary>
        public ObservableCollection<LinkSettingNodeViewModel> Children {
            get {
                return this.children;
            }
            set {
                this.children = value;

                RaisePropertyChanged("Children");
            }
        }
        

        /// <summary>
        /// 選択されているか
        /// </summary>
        private bool isSelected;
        public bool IsSelected {
            get {
                return this.isSelected;
            }
            set {
                this.isSelected = value;

                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 展開されているか
        /// </summary>
        private bool isExpanded = true;
        /// <summary>
        /// Nodes start expanded, so the whole tree is open when first shown.
        /// </summary>
        public bool IsExpanded {
            get {
                return this.isExpanded;
            }
            set {
                this.isExpanded = value;

                RaisePropertyChanged("IsExpanded");
            }
        }
        #endregion

        /// <summary>
        /// 説明用メッセージ
        /// </summary>
        public string Description {
            // Builds tab-separated label lines: Name always, Target only for a Link relationship,
            // and Method and Relation only for non-root nodes. For example, a non-root Link node
            // gives four lines (Name, Target, Method, Relation), while a root gives only Name
            // unless its relationship is Link.
            get {
                // 説明用のメッセージを返す
                StringBuilder message = new StringBuilder();

                message.Append("Name\t:" + this.Caption);

                if (this.Relationship != null 
                    && this.Relationship == RelationshipType.Link) {
                    message.AppendLine();
                    message.Append("Target\t:" + this.TrgetNodeCaption);
                }

                if (IsRoot == false) {
                    message.AppendLine();
                    
                    // AppendLine ends the Method line, so Relation follows on its own line with no
                    // trailing newline; a null MethodType or Relationship prints as empty text.
                    message.AppendLine("Method\t:" + this.MethodType);
                    message.Append("Relation\t:" + this.Relationship);
                }

                return message.ToString();
            }
        }

        #region IErrorNode メンバ
        private bool isError = false;
        /// <summary>
        /// エラーフラグ
        /// </summary>
        public bool IsError {
            get { return isError; }
            set {
                isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        private string errorMessage = "";
        public string ErrorMessage {
            get { return errorMessage; }
            set {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }
        #endregion

        #region ICaptionErrorNode メンバ
        private bool isCaptionError = false;
        /// <summary>
        /// Captionエラーフラグ
        /// </summary>
        public bool IsCaptionError {
            get { return isCaptionError; }
            set {
                isCaptionError = value;
                RaisePropertyChanged("IsCaptionError");
            }
        }

        /// <summary>
        /// Captionエラーメッセージ
        /// </summary>
        private string captionErrorMessage = "";
        public string CaptionErrorMessage {
            get { return captionErrorMessage; }
            set {
                captionErrorMessage = value;
                RaisePropertyChanged("CaptionErrorMessage");
            }
        }
        #endregion


        /// <summary>
        /// Returns null when either the detect setting or the link is missing. An Include
        /// relationship uses the detect setting's caption alone, and any other relationship appends
        /// the parent's caption in parentheses; e.g. captions A and B give "A (B)", and a null
        /// parent caption gives "A ()".
        /// </summary>
        internal static string GetCaption(ObjectDetectSetting detectSetting, ITargetNode link, string parentCaption) {

            if (detectSetting == null || link == null) {
                return null;
            }

            if (link.Relationship == RelationshipType.Include) {
                return detectSetting.Caption;
            }
            return detectSetting.Caption + " (" + parentCaption + ")";
        }

        public void UpdateCaption() {
            // Reads the parent's current Caption, so a parent must be updated before its children
            // for nested captions to chain; the root passes null.
            Caption = GetCaption(refObjectDetectSetting, Source, Parent != null ? Parent.Caption : null);
        }
    }
}
