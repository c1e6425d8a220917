/*
 * Edits the object-link trees of the protocol being edited. Initialize clones the protocol's link
 * list into Source, wraps each root link setting in an EditLinkSettingViewModel, and hands every
 * tree callbacks into this class, so an edit in any tree re-runs protocol and caption validation
 * across all trees and folds the results into CanCommit. Name checks run against a separately
 * cloned protocol whose link list is rebuilt from the current trees before each caption pass.
 * AddTree and RemoveTree change the tree collection and re-validate. Tree edits reach Source only
 * when UpdateSource runs, and Dispose releases every tree and clears the next-command state.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Provider.Extensions;
using Welbetor.LS.PFAnalysis.Util;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AssembleLinkViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Upper bound used only by IsEnableAddButton: with five trees the add button is disabled,
        /// with four it is enabled.
        /// </summary>
        private int MaxTreeCount = 5;
        /// <summary>
        /// Cloned protocol used only for name checks; its link list is replaced with the current
        /// trees before each caption validation.
        /// </summary>
        private AnalysisProtocol nameCheckingAnalysisProtocol;
        /// <summary>
        /// Names of every root and sub link present when Initialize ran; nothing here adds to or
        /// removes from it afterwards.
        /// </summary>
        private List<string> startedLinkName;
        private ObservableCollection<EditLinkSettingViewModel> linkTreeList = new ObservableCollection<EditLinkSettingViewModel>();
        private ObjectLinkSettingList source;
        private ObjectDetectSettingList objectDetectSettingList;
        private EditLinkSettingViewModel selectedTree;
        private bool canCommit = true;
        private Tuple<string, ICommand> nextCommand;
        private List<Tuple<string, ICommand>> nextCommandList;
        private Tuple<string, ICommand> selectedNextCommand;
        private bool isClickNext;

        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }
        public ObjectLinkSettingList Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged(() => Source);
            }
        }
        public ObjectDetectSettingList ObjectDetectSettingList
        {
            get { return objectDetectSettingList; }
            set
            {
                objectDetectSettingList = value;
                RaisePropertyChanged(() => ObjectDetectSettingList);
            }
        }
        public ObservableCollection<EditLinkSettingViewModel> LinkTreeList
        {
            get { return linkTreeList; }
            set
            {
                linkTreeList = value;
                RaisePropertyChanged(() => LinkTreeList);
            }
        }
        public EditLinkSettingViewModel SelectedTree
        {
            get { return selectedTree; }
            set
            {
                selectedTree = value;
                RaisePropertyChanged(() => SelectedTree);
                // The remove button depends on the selection, so its enabled state is re-raised
                // here.
                RaisePropertyIsEnabled();
            }
        }
        public bool CanCommit
        {
            get { return canCommit; }
            set
            {
                canCommit = value;
                RaisePropertyChanged(() => CanCommit);
            }
        }
        public bool IsEnableAddButton
        {
            get { return linkTreeList.Count < MaxTreeCount; }
        }
        public bool IsEnableRemoveButton
        {
            // Needs a selection and at least two trees, so the button can never remove the last
            // tree.
            get { return (SelectedTree != null) && (linkTreeList.Count > 1); }
        }
        public Tuple<string, ICommand> NextCommand
        {
            get { return nextCommand; }
            set
            {
                nextCommand = value;
                RaisePropertyChanged(() => NextCommand);
                // Setting NextCommand also makes it the selected command.
                SelectedNextCommand = value;
            }
        }
        public List<Tuple<string, ICommand>> NextCommandList
        {
            get { return nextCommandList; }
            set
            {
                nextCommandList = value;
                RaisePropertyChanged(() => NextCommandList);
            }
        }
        public Tuple<string, ICommand> SelectedNextCommand
        {
            get { return selectedNextCommand; }
            set
            {
                selectedNextCommand = value;
                RaisePropertyChanged(() => SelectedNextCommand);
            }
        }
        public bool IsClickNext
        {
            get { return isClickNext; }
            set
            {
                isClickNext = value;
                RaisePropertyChanged(() => IsClickNext);
            }
        }

        /// <summary>
        /// Loads from the protocol currently held in WindowItemProvider.EditProtocol.
        /// </summary>
        public void Initialize(string selectedName = null)
        {
            this.Initialize(this.WindowItemProvider.EditProtocol.Source, selectedName);
        }

        private void Initialize(AnalysisProtocol protocol, string selectedName = null)
        {
            // Source holds a clone, so tree edits written back by UpdateSource change this copy
            // rather than the protocol's own list.
            this.Source = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Clone() as ObjectLinkSettingList;
            this.ObjectDetectSettingList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            this.nameCheckingAnalysisProtocol = protocol.Clone() as AnalysisProtocol;
            this.startedLinkName = new List<string>();
            // Collects the names of root links and their sub links before any tree view model
            // exists.
            foreach (var setting in (List<ObjectLinkSetting>)this.Source)
            {
                this.startedLinkName.Add(setting.Name);
                foreach (var subSetting in setting.SubLinkSettingList)
                {
                    this.startedLinkName.Add(subSetting.Name);
                }
            }
            // One tree view model per root link setting; the delegates let each tree fetch the
            // current name-checking protocol and trigger validation here.
            foreach (var settting in (List<ObjectLinkSetting>)this.source)
            {
                var item = new EditLinkSettingViewModel();
                item.Initialize(this.ObjectDetectSettingList, settting, this.startedLinkName, this.GetNameCheckingAnalysisProtocol, this.ValidateCaption, this.ValidateProtocol);
                this.linkTreeList.Add(item);
            }

            // A null selectedName matches nothing, so selection falls back to the first tree, or
            // null when there are no trees.
            var selectedItems = this.linkTreeList.Where(item => selectedName != null && item.Source.Name == selectedName);
            if (selectedItems.Count() > 0)
            {
                this.SelectedTree = selectedItems.First();
            }
            else
            {
                this.SelectedTree = this.linkTreeList.FirstOrDefault();
            }

            // Each pass overwrites CanCommit from the trees' IsValidSetting, so the value left
            // after the caption pass is the one the UI sees.
            this.ValidateProtocol();
            this.ValidateCaption();
        }

        /// <summary>
        /// Gives each tree a freshly built list of all trees' settings; CanCommit stays true only
        /// if every tree is valid, and is true when there are no trees.
        /// </summary>
        private void ValidateProtocol()
        {
            var canCommit = true;
            foreach (var item in this.linkTreeList)
            {
                item.ValidateProtocol(this.GetLinkSettingList());
                canCommit = canCommit && item.IsValidSetting;
            }
            this.CanCommit = canCommit;
        }

        private void ValidateCaption()
        {
            // Refreshes the clone first so names are compared against the trees as currently
            // edited.
            this.UpdateNameCheckingAnalysisProtocol();
            var canCommit = true;
            foreach (var item in this.linkTreeList)
            {
                item.ValidateCaption_TreeName(this.nameCheckingAnalysisProtocol);
                item.ValidateCaption_AllNode(this.nameCheckingAnalysisProtocol);
                canCommit = canCommit && item.IsValidSetting;
            }
            this.CanCommit = canCommit;
        }

        private void UpdateNameCheckingAnalysisProtocol()
        {
            this.nameCheckingAnalysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList = this.GetLinkSettingList();
        }
        /// <summary>
        /// Passed as a delegate so each tree reads the clone at call time rather than keeping a
        /// reference captured at initialization.
        /// </summary>
        private AnalysisProtocol GetNameCheckingAnalysisProtocol()
        {
            return this.nameCheckingAnalysisProtocol;
        }

        public void AddTree()
        {
            // Name generation gets the clone and the names recorded at start, so names that
            // existed when editing began are part of its input even after their tree is removed.
            string name = ProtocolProvider.GetLinkTreeName(this.nameCheckingAnalysisProtocol, this.startedLinkName);
            var caption = ProtocolProvider.GetLinkTreeCaption(this.nameCheckingAnalysisProtocol);
            var setting = ProtocolProvider.GetDefaultObjectLinkSetting(name, caption, this.GetRootTargetSetting());
            var item = new EditLinkSettingViewModel();

            item.Initialize(this.objectDetectSettingList, setting, this.startedLinkName, this.GetNameCheckingAnalysisProtocol, this.ValidateCaption, this.ValidateProtocol);
            this.linkTreeList.Add(item);
            this.ValidateProtocol();
            this.ValidateCaption();

            this.RaisePropertyIsEnabled();
        }
        /// <summary>
        /// Picks a detection target for a new tree's root. A target counts as used when it is some
        /// tree's root target or a one-to-many sub-link target. The first unused detection setting
        /// is returned, otherwise the first setting overall, or null when the detection list is
        /// empty. Example: detections A, B, C with one tree rooted at A and a one-to-many sub link
        /// to B gives C; if A, B and C are all used, A is returned.
        /// </summary>
        private ObjectDetectSetting GetRootTargetSetting()
        {
            var settingList = this.GetLinkSettingList();
            var useTarget = new HashSet<string>();
            foreach (var setting in (List<ObjectLinkSetting>)settingList)
            {
                useTarget.Add(setting.RootLinkSetting.TrgetNode);
                foreach (var subSetting in setting.SubLinkSettingList)
                {
                    // Only one-to-many (child) sub-links count as a used target. Other relationships leave their
                    // target free for a new root.
                    if (subSetting.Relationship == RelationshipType.OneToMany)
                    {
                        useTarget.Add(subSetting.TrgetNode);
                    }
                }
            }

            // Fallback when every detection setting is already in use.
            var result = this.objectDetectSettingList.FirstOrDefault();

            foreach (var setting in (List<ObjectDetectSetting>)objectDetectSettingList)
            {
                if (!useTarget.Contains(setting.Name))
                {
                    result = setting;
                    break;
                }
            }
            return result;
        }

        public void RemoveTree()
        {
            // The index is taken before removal so the item that shifts into that slot becomes the
            // new selection. Example: with three trees, removing index 1 selects the former third
            // tree; removing index 2 leaves index 2 equal to the count of 2, so the last tree,
            // index 1, is selected.
            int index = this.linkTreeList.IndexOf(this.selectedTree);
            var last = this.selectedTree;
            this.LinkTreeList.Remove(this.selectedTree);
            // The removed tree is disposed only after it has left the collection.
            last.Dispose();
            if (this.linkTreeList.Count > 0)
            {
                this.SelectedTree = (index < this.linkTreeList.Count) ? this.linkTreeList[index] : this.linkTreeList[this.linkTreeList.Count - 1];
            }

            this.ValidateProtocol();
            this.ValidateCaption();
            this.RaisePropertyIsEnabled();
        }

        /// <summary>
        /// Builds a new list on every call from each tree's current state, in tree order;
        /// validation, root-target selection and the name-checking clone all read this.
        /// </summary>
        internal ObjectLinkSettingList GetLinkSettingList()
        {
            var result = new ObjectLinkSettingList();
            foreach (var item in this.linkTreeList)
            {
                result.Add(item.GetObjectLinkSetting());
            }
            return result;
        }

        /// <summary>
        /// Clears and refills Source in tree order without raising a property change, so bindings
        /// to Source are not notified.
        /// </summary>
        internal void UpdateSource()
        {
            this.source.Clear();
            foreach (var item in this.linkTreeList)
            {
                source.Add(item.GetObjectLinkSetting());
            }
        }

        /// <summary>
        /// Both button properties are computed and have no setters, so callers must raise these
        /// after any change to the tree count or selection.
        /// </summary>
        private void RaisePropertyIsEnabled()
        {
            this.RaisePropertyChanged(() => this.IsEnableAddButton);
            this.RaisePropertyChanged(() => this.IsEnableRemoveButton);
        }

        /// <summary>
        /// Disposes every tree. Nulling NextCommand also nulls SelectedNextCommand through its
        /// setter, and both are notified.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in this.LinkTreeList)
            {
                item.Dispose();
            }

            NextCommand = null;
            NextCommandList = null;
            SelectedNextCommand = null;
        }
    }
}
