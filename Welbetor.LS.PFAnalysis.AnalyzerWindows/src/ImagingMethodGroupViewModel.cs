/*
 * Collects the imaging methods that match one grouping rule into an observable list owned by an
 * object-detection setting. SetSource fills the list, wires each item's selection callback and
 * filters the offered methods by the rule's types and the enabled options. MethodSelected records
 * the selected item, which AddCommand uses as its insertion point. The add, remove and move
 * commands each change the list, refresh the first and last flags, then ask the owner to renumber
 * methods, refresh usable working images and recheck input reference order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.Model;
using Prov = Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImagingMethodGroupViewModel : System.Collections.ObjectModel.ObservableCollection<ImagingMethodViewModel>
    {
        public ImagingMethodGroupViewModel()
        {
        }

        /// <summary>
        /// owned must be non-null, since its method list is read here. The group opens when the
        /// rule's last method type is DotFileInput, or when any method in the owner reports an
        /// error, not only a method in this group.
        /// </summary>
        public ImagingMethodGroupViewModel(GroupingRule groupingRule, ObjectDetectSettingViewModel owned)
        {
            this.Owned = owned;
            this.groupingRule = groupingRule;

            if (this.AnalysisMethodTypeName.Equals(AnalysisMethodType.DotFileInput.ToString()))
            {
                this.IsOpened = true;
            }
            if (this.Owned.ImagingMethodViewModels.Where(item => item.IsErrorOccurring).Count() > 0)
            {
                this.IsOpened = true;
            }
        }

        /// <summary>
        /// 所有しているオブジェクト
        /// </summary>
        public ObjectDetectSettingViewModel Owned { get; set; }


        #region UIが触っているところ

        private bool isOpened;
        public bool IsOpened
        {
            get { return this.isOpened; }
            set
            {
                this.isOpened = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("IsOpened"));
            }
        }

        #endregion

        #region Model

        private GroupingRule groupingRule;
        public string AnalysisMethodTypeName
        {
            // Takes the rule's last method type, so it throws on an empty type list. For the
            // default rule this is "Detection", and with three items the caption below reads
            // "Detection (3)".
            get { return this.groupingRule.AnalysisMethodTypes.Last().ToString(); }
        }

        public string AnalysisMethodTypeTypeNameAndCount
        {
            get { return this.AnalysisMethodTypeName + " (" + this.Count + ")"; }
        }

        /// <summary>
        /// Grouping Ruleより生成。
        /// </summary>
        public IEnumerable<AnalysisMethodType> AnalysisMethodTypes
        {
            get { return this.groupingRule.AnalysisMethodTypes; }
        }

        private bool isLastItem;
        /// <summary>
        /// グループリストの最後のメンバーを示す
        /// </summary>
        public bool IsLastItem
        {
            get { return this.isLastItem; }
            set { this.isLastItem = value; }
        }

        /// <summary>
        /// Raised only by add and remove, since moves keep the count.
        /// </summary>
        public bool IsItemsCount0 { get => this.Count == 0; }

        /// <summary>
        /// 利用可能なWorkingDataViewModelのコレクションを返す。
        /// </summary>
        public Func<IEnumerable<WorkingDataViewModel>> GetLocalWorkingImages { get; set; }

        public Prov.SettingProvider SettingProvider => Prov.AppProvider.Current.SettingProvider;

        /// <summary>
        /// DeepLearning制御フラグ。
        /// </summary>
        public bool EnableDeepLearning => SettingProvider.ActivateOptionSetting.EnableDeepLearning;

        /// <summary>
        /// MachineLearning制御フラグ。
        /// </summary>
        public bool EnableMachineLearning => SettingProvider.ActivateOptionSetting.EnableMachineLearning;

        /// <summary>
        /// DeepAreaFinder制御フラグ。
        /// </summary>
        public bool EnableDeepAreaFinder => SettingProvider.ActivateOptionSetting.EnableDeepAreaFinder;

        /// <summary>
        /// DeepCellDetector制御フラグ。
        /// </summary>
        public bool EnableDeepCellDetector => SettingProvider.ActivateOptionSetting.EnableDeepDetection;

        /// <summary>
        /// UI上で選択されているメソッド。
        /// ユーザーが編集するとsetがCallされる
        /// </summary>
        ImagingMethodViewModel selected;

        /// <summary>
        /// UI上で選択されているメソッド。
        /// ユーザーが編集するとsetがCallされる
        /// </summary>
        public ImagingMethodViewModel SelectedImagingMethodViewModel
        {
            get { return this.selectedImagingMethodViewModel; }
            set
            {
                this.selectedImagingMethodViewModel = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedImagingMethodViewModel"));
            }
        }

        /// <summary>
        /// This is separate from the selected field that MethodSelected sets. AddCommand reads that
        /// field, not this property.
        /// </summary>
        private ImagingMethodViewModel selectedImagingMethodViewModel;

        private IEnumerable<ImagingMethodViewModel> selectableMethods;
        /// <summary>
        /// このCategoryのMethodで選択可能なメソッドたち
        /// </summary>
        public IEnumerable<ImagingMethodViewModel> SelectableMethods
        {
            get { return this.selectableMethods; }
            private set
            {
                this.selectableMethods = value;
            }
        }
        #endregion

        #region Command

        System.Windows.Input.ICommand addCommand;
        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                // vm_ is a method offered in SelectableMethods. The new item wraps a clone of its
                // Source, so the offered template itself is never placed in the list. Before
                // insertion, the new item receives this group's selection callback and the owner's
                // working-image and work accessors.
                return this.addCommand ?? (this.addCommand = new RelayCommand<ImagingMethodViewModel>((vm_) =>
                {
                    ImagingMethodViewModel newItem = new ImagingMethodViewModel(
                        vm_.Source.Clone() as ImagingMethod);
                    newItem.NotifyOnSelected = this.MethodSelected;
                    newItem.GetLocalWorkingImages = this.Owned.GetLocalWorkingImages;
                    newItem.GetPreviousItemType = this.Owned.GetPreviousItemType;
                    newItem.OwnedObjectDetectSetting = this.Owned;
                    newItem.GetWork = this.Owned.GetWork;
                    newItem.GetGlovalWorkingImages = this.Owned.GetGlovalWorkingImages;


                    // IndexOf returns -1 when nothing is selected or the selected item belongs to
                    // another group, so the new item goes to index 0. With the item at index 2
                    // selected, the new item goes to index 3.
                    var idx = this.IndexOf(selected);
                    this.Insert(idx + 1, newItem);




                    this.UpdateFirstLastInGroupFlag();


                    // The owner is updated after the insertion and flag refresh, so renumbering,
                    // working images and reference checks see the new order.
                    Owned.ReAssignMethodsIndex();
                    Owned.RaiseUpdateUsableWorkingImages();
                    this.Owned.CheckOrderInputReference();
                    this.OnPropertyChanged(new PropertyChangedEventArgs("IsItemsCount0"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("AnalysisMethodTypeTypeNameAndCount"));
                }, (vm) =>
                {
                    // MaxOccurs is Infinity (-1) for unlimited groups, which always take one more.
                    return this.groupingRule.MaxOccurs == GroupingRule.Infinity || this.Count < this.groupingRule.MaxOccurs;
                }));
            }
        }


        System.Windows.Input.ICommand removeCommand;
        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                // The guard keeps at least MinOccurs items; with MinOccurs 1, the last item cannot
                // be removed. After removal, the owner also drops global input references to the
                // removed item's output before refreshing working images.
                return this.removeCommand ?? (this.removeCommand = new RelayCommand<ImagingMethodViewModel>(vm =>
                {
                    this.Remove(vm);

                    this.UpdateFirstLastInGroupFlag();

                    Owned.ReAssignMethodsIndex();
                    Owned.RaiseRemoveGlovalInputReference(vm.Output);
                    Owned.RaiseUpdateUsableWorkingImages();
                    this.Owned.CheckOrderInputReference();
                    this.OnPropertyChanged(new PropertyChangedEventArgs("IsItemsCount0"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("AnalysisMethodTypeTypeNameAndCount"));
                }, vm => this.Count > this.groupingRule.MinOccurs));
            }
        }

        System.Windows.Input.ICommand moveUpCommand;
        public System.Windows.Input.ICommand MoveUpCommand
        {
            get
            {
                // Disabled for the first item, where IndexOf minus one falls below zero. An item
                // absent from the group gives -2 and is disabled too.
                return this.moveUpCommand ?? (this.moveUpCommand = new RelayCommand<ImagingMethodViewModel>(vm =>
                {
                    var oldIndex = this.IndexOf(vm);
                    var newIndex = oldIndex - 1;

                    this.MoveItem(oldIndex, newIndex);

                    this.UpdateFirstLastInGroupFlag();

                    Owned.ReAssignMethodsIndex();
                    Owned.RaiseUpdateUsableWorkingImages();
                    this.Owned.CheckOrderInputReference();
                }, vm => ((this.IndexOf(vm) - 1) >= 0)));
            }
        }


        System.Windows.Input.ICommand moveDownCommand;
        public System.Windows.Input.ICommand MoveDownCommand
        {
            get
            {
                // Disabled for the item at Count - 1. Moves leave the count unchanged, so no count
                // notifications are raised.
                return this.moveDownCommand ?? (this.moveDownCommand = new RelayCommand<ImagingMethodViewModel>(vm =>
                {
                    var oldIndex = this.IndexOf(vm);
                    var newIndex = oldIndex + 1;
                    this.MoveItem(oldIndex, newIndex);

                    this.UpdateFirstLastInGroupFlag();

                    Owned.ReAssignMethodsIndex();
                    Owned.RaiseUpdateUsableWorkingImages();
                    this.Owned.CheckOrderInputReference();
                }, vm => ((this.IndexOf(vm) + 1) < this.Count)));
            }
        }

        #endregion

        #region method
        /// <summary>
        /// Only opens an empty group; a non-empty group keeps its current state.
        /// </summary>
        public void SetExpanderForCount()
        {
            if (this.Count == 0)
            {
                this.IsOpened = true;
            }

        }

        /// <summary>
        /// 初期化に使う。
        /// </summary>
        public void SetSource(IEnumerable<ImagingMethodViewModel> source,
            Func<IEnumerable<WorkingDataViewModel>> getLocalWorkingImages,
            IEnumerable<ImagingMethodViewModel> selectableMethodsAll)
        {
            // Items are added before their callbacks are set, and any items already in the group
            // stay in place.
            foreach (var item in source)
            {
                this.Add(item);
                item.NotifyOnSelected = MethodSelected;
            }
            this.GetLocalWorkingImages = getLocalWorkingImages;
            // Where is deferred, so the filter runs on each enumeration and reads the option flags
            // at that time. A method is offered when its type is in the rule and each learning
            // kind it belongs to is enabled. For example, a deep-learning method is hidden while
            // EnableDeepLearning is false.
            this.SelectableMethods = selectableMethodsAll
                .Where(met =>
                {
                    if (this.groupingRule.AnalysisMethodTypes.Contains(met.AnalysisMethodType))
                    {
                        if ((!met.IsDeepLearning || this.EnableDeepLearning) &&
                            (!met.IsMachineLearning || this.EnableMachineLearning) &&
                            (!met.IsDeepAreaFinder || this.EnableDeepAreaFinder) &&
                            (!met.IsDeepCellDetector || this.EnableDeepCellDetector))
                        {
                            return true;
                        }
                    }
                    return false;
                });


            this.UpdateFirstLastInGroupFlag();
        }


        /// <summary>
        /// Clears both flags on every item, then marks the last and first items. A single item gets
        /// both flags, and an empty group gets neither.
        /// </summary>
        private void UpdateFirstLastInGroupFlag()
        {

            foreach (var im in this)
            {
                im.IsFirstItem = false;
                im.IsLastItem = false;
            }

            var lastIm = this.LastOrDefault();
            if (lastIm != null)
            {
                lastIm.IsLastItem = true;
            }

            var firstIm = this.FirstOrDefault();
            if (firstIm != null)
            {
                firstIm.IsFirstItem = true;
            }
        }

        /// <summary>
        /// カテゴリ要素のリストビュー上で現在選択されている要素が変更された場合に呼ばれる。
        /// </summary>
        /// <param name="selected"></param>
        public void MethodSelected(ImagingMethodViewModel selected)
        {
            // Stored as AddCommand's insertion point. It raises no property change.
            this.selected = selected;
        }

        public override string ToString()
        {
            return this.AnalysisMethodTypes + " group " + base.ToString();
        }
        #endregion
    }
}
