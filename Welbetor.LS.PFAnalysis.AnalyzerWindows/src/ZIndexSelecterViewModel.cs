/*
 * Builds a list of Z plane items from a measurement block and lets them be selected either one at
 * a time or several at once, depending on Mode. Initialize clears the previous state, builds the
 * items, marks which planes are shown and can apply a first selection. Every SelectZ overload
 * looks up a handler for the current mode in a dictionary and calls it. Each handler asks
 * CanChangeValFunc before changing an item, then reports the change through ChangeZAct unless
 * reporting is suppressed. The items read their fill and border brushes back from this object.
 */
#region using

using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

#endregion using

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ZIndexSelecterViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
        #region enum

        public enum EMode
        {
            Single,     //単一
            Multi,      //複数
        }

        #endregion enum

        #region dictionaries

        /// <summary>
        /// There is one handler table for each SelectZ overload. Lookups use the current mode, so
        /// every EMode value in use needs an entry, or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<EMode, Action<ZIndexSelecterItemViewModel, bool>> selectZFuncDic_VM;
        private Dictionary<EMode, Action<int, bool>> selectZFuncDic_Int;
        private Dictionary<EMode, Action<HashSet<int>, bool>> selectZFuncDic_List;

        #endregion dictionaries

        #region fields

        /// <summary>
        /// While this is true, RaiseChangeZ does not call ChangeZAct. Callers save the old value
        /// and restore it instead of resetting it to false, so a suppression set by an outer call
        /// survives nested ones.
        /// </summary>
        private bool suspendRaiseChangeZ;

        #endregion fields

        public ZIndexSelecterViewModel()
        {
            // In Single mode setVal is ignored: the target is always selected and every other item
            // is deselected.
            selectZFuncDic_VM = new Dictionary<EMode, Action<ZIndexSelecterItemViewModel, bool>>()
            {
                { EMode.Single, (target, setVal) => SelectZ_Single(target)},
                { EMode.Multi, (target, setVal) => SelectZ_Multi(target, setVal)},
            };
            selectZFuncDic_Int = new Dictionary<EMode, Action<int, bool>>()
            {
                { EMode.Single, (target,setVal) => SelectZ_Single(target)},
                { EMode.Multi, (target, setVal) => SelectZ_Multi(target, setVal)},
            };
            // Single mode cannot take a set, so it selects the smallest index; for example {4, 2,
            // 7} selects plane 2. SelectZ(HashSet) returns early on an empty set, so Min is never
            // called on an empty set.
            selectZFuncDic_List = new Dictionary<EMode, Action<HashSet<int>, bool>>()
            {
                { EMode.Single, (target, setVal) => SelectZ_Single(target.Min())},
                { EMode.Multi, (target, setVal) => SelectZ_Multi(target, setVal)},
            };

        }

        #region properties

        private EMode mode;
        /// <summary>
        /// ZIndexの選択モード
        /// </summary>
        public EMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
                RaisePropertyChanged(nameof(Mode));
            }
        }

        private MeasurementDataProvider measurementData;
        public MeasurementDataProvider MeasurementData
        {
            get
            {
                return measurementData;
            }
            set
            {
                measurementData = value;
                RaisePropertyChanged(nameof(MeasurementData));
            }
        }

        private MeasurementBlock block;
        public MeasurementBlock Block
        {
            get
            {
                return block;
            }
            set
            {
                block = value;
                RaisePropertyChanged(nameof(Block));
            }
        }

        private List<ZIndexSelecterItemViewModel> zList;
        public List<ZIndexSelecterItemViewModel> ZList
        {
            get
            {
                return zList;
            }
            set
            {
                zList = value;
                RaisePropertyChanged(nameof(ZList));
            }
        }

        private int zCount;
        public int ZCount
        {
            get
            {
                return zCount;
            }
            set
            {
                zCount = value;
                RaisePropertyChanged(nameof(ZCount));
            }
        }

        /// <summary>
        /// 呼び出し元にて定義し、コマンド実行時に呼び出される
        /// </summary>
        public Action<int, bool> changeZAct = (z, changeVal) => { };
        /// <summary>
        /// Receives the index and the new value of each item whose selection actually changed. It
        /// may be null, and then nothing is reported.
        /// </summary>
        public Action<int, bool> ChangeZAct
        {
            get
            {
                return changeZAct;
            }
            set
            {
                changeZAct = value;
                RaisePropertyChanged(nameof(ChangeZAct));
            }
        }

        public Func<int, bool, bool> canChangeValFunc = (z, changeVal) => { return true; };
        /// <summary>
        /// Asked before any item changes. Returning false leaves that item unchanged and makes no
        /// callback for it. The default allows every change.
        /// </summary>
        public Func<int, bool, bool> CanChangeValFunc
        {
            get
            {
                return canChangeValFunc;
            }
            set
            {
                canChangeValFunc = value;
                RaisePropertyChanged(nameof(CanChangeValFunc));
            }
        }

        /// <summary>
        /// The fill brushes reuse the channels of the named red and green colors at alpha 75 of
        /// 255, which makes them semi-transparent.
        /// </summary>
        private Brush selectedColor = new SolidColorBrush(new Color() { A = 75, R = Colors.Red.R, G = Colors.Red.G, B = Colors.Red.B });
        public Brush SelectedColor
        {
            get
            {
                return selectedColor;
            }
            set
            {
                selectedColor = value;
                RaisePropertyChanged(nameof(SelectedColor));
            }
        }

        private Brush unselectedColor = new SolidColorBrush(new Color() { A = 75, R = Colors.Green.R, G = Colors.Green.G, B = Colors.Green.B });
        public Brush UnselectedColor
        {
            get
            {
                return unselectedColor;
            }
            set
            {
                unselectedColor = value;
                RaisePropertyChanged(nameof(UnselectedColor));
            }
        }
        private Brush selectedBorderColor = Brushes.Red;
        public Brush SelectedBorderColor
        {
            get
            {
                return selectedBorderColor;
            }
            set
            {
                selectedBorderColor = value;
                RaisePropertyChanged(nameof(SelectedBorderColor));
            }
        }
        private Brush unselectedBorderColor = Brushes.Green;
        public Brush UnselectedBorderColor
        {
            get
            {
                return unselectedBorderColor;
            }
            set
            {
                unselectedBorderColor = value;

                RaisePropertyChanged(nameof(UnselectedBorderColor));
            }
        }

        #endregion properties

        /// <summary>
        /// The set is selected after the base Initialize has restored the suppression flag. Unless
        /// suppression was already active, these changes are reported through changeZAct.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, ZTargetEnum zTarget, IEnumerable<int> canSelectZlist, HashSet<int> selectedZlist, EMode mode, Action<int, bool> changeZAct)
        {
            Initialize(measurementData, zTarget, canSelectZlist, mode, changeZAct);
            if (selectedZlist != null)
            {
                SelectZ(selectedZlist);
            }
        }

        /// <summary>
        /// The single index is selected after suppression is lifted, so it is reported the same way
        /// as the set overload.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, ZTargetEnum zTarget, IEnumerable<int> canSelectZlist, int? selectedZ, EMode mode, Action<int, bool> changeZAct)
        {
            Initialize(measurementData, zTarget, canSelectZlist, mode, changeZAct);

            if (selectedZ.HasValue)
            {
                SelectZ(selectedZ.Value);
            }
        }

        /// <summary>
        /// Rebuilds the whole selector. measurementData is dereferenced directly to read its block,
        /// so it must not be null.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, ZTargetEnum zTarget, IEnumerable<int> canSelectZlist, EMode mode, Action<int, bool> changeZAct)
        {
            var tmpSupend = suspendRaiseChangeZ;
            suspendRaiseChangeZ = true;  // UIを更新する間はコールバック呼び元に通知しない

            // The old callback and list are dropped first, before the new list is built.
            RsetItem();

            MeasurementData = measurementData;
            Block = measurementData.MeasurementBlock;
            Mode = mode;
            ChangeZAct = changeZAct;

            // The list must exist before visibility is applied, because UpdateVisibleZ does
            // nothing while zList is null.
            UpdateZList(zTarget);
            UpdateVisibleZ(canSelectZlist);

            suspendRaiseChangeZ = tmpSupend;
        }

        private void RsetItem()
        {
            ChangeZAct = null;
            ZList = null;
        }

        /// <summary>
        /// Refreshes an existing list: it re-applies visibility and, if an index is given, selects
        /// it with reporting suppressed. UpdateVisibleZ(list, int) differs here, because its
        /// selection does reach ChangeZAct.
        /// </summary>
        public void UpdateZList(IEnumerable<int> selectedZlist, int? selectedZ)
        {
            if (Block == null)
            {
                return;
            }

            UpdateVisibleZ(selectedZlist);

            if (selectedZ.HasValue)
            {
                var tmpSupend = suspendRaiseChangeZ;
                suspendRaiseChangeZ = true;  // UIを更新する間はコールバック呼び元に通知しない

                SelectZ(selectedZ.Value);

                suspendRaiseChangeZ = tmpSupend;
            }
        }

        private void UpdateZList(ZTargetEnum zTarget)
        {
            // Without a source or a block there are no planes. A null list makes every SelectZ and
            // UpdateVisibleZ call return early.
            if (measurementData == null || measurementData.Source == null || Block == null)
            {
                ZList = null;
                return;
            }

            // A 2D target always shows a single plane with index 1. Otherwise the block's full Z
            // range is used, inclusive.
            int zMin = zTarget == ZTargetEnum.TwoD ? 1 : Block.ZMin;
            int zMax = zTarget == ZTargetEnum.TwoD ? 1 : Block.ZMax;

            var tmpList = new List<ZIndexSelecterItemViewModel>();

            // Inserting at the front reverses the order, so the highest Z comes first; for example
            // ZMin 1 and ZMax 3 give items 3, 2, 1. If ZMin is greater than ZMax the loop never
            // runs and the list is empty.
            for (int i = zMin; i <= zMax; i++)
            {
                var vm = new ZIndexSelecterItemViewModel();
                vm.Initialize(this, i);
                tmpList.Insert(0, vm);

            }
            ZList = tmpList;
            ZCount = tmpList.Count;
        }

        /// <summary>
        /// This selection is not suppressed, so any change reaches ChangeZAct.
        /// </summary>
        public void UpdateVisibleZ(IEnumerable<int> selectedZlist, int selectedZ)
        {
            UpdateVisibleZ(selectedZlist);
            SelectZ(selectedZ);
        }

        private void UpdateVisibleZ(IEnumerable<int> selectedZlist)
        {
            if (zList == null)
            {
                return;
            }

            // A null list means no restriction, so every plane is shown. Visibility sets only
            // IsVisible; the selection handlers do not check it, so hidden items can still be
            // selected by index.
            Func<int, bool> visibleFunc;
            if (selectedZlist == null)
            {
                visibleFunc = (val) => true;
            }
            else
            {
                visibleFunc = (val) => selectedZlist.Contains(val);
            }

            foreach (var item in zList)
            {
                item.IsVisible = visibleFunc(item.Index);
            }
        }

        public void SelectZ(ZIndexSelecterItemViewModel target, bool setVal = true)
        {
            if (zList == null || target == null)
            {
                return;
            }

            // The handler is chosen by the current mode, so changing Mode changes how later calls
            // behave.
            selectZFuncDic_VM[mode](target, setVal);
        }

        public void SelectZ(int targetIndex, bool setVal = true)
        {
            if (zList == null)
            {
                return;
            }

            selectZFuncDic_Int[mode](targetIndex, setVal);
        }

        public void SelectZ(HashSet<int> targetList, bool setVal = true)
        {
            if (zList == null || targetList == null || targetList.Count == 0)
            {
                return;
            }

            selectZFuncDic_List[mode](targetList, setVal);
        }

        /// <summary>
        /// Both checks are needed: one for suppression during rebuilds, and one because RsetItem
        /// and callers can leave ChangeZAct null.
        /// </summary>
        private void RaiseChangeZ(int fieldIndex, bool changeVal)
        {
            if (!suspendRaiseChangeZ && ChangeZAct != null)
            {
                ChangeZAct(fieldIndex, changeVal);
            }
        }

        private void SelectZ_Single(ZIndexSelecterItemViewModel target)
        {
            SelectZ_Single(target.Index);
        }

        /// <summary>
        /// Walks all items, selecting the matching index and deselecting the rest. An item changes
        /// only if its value differs and CanChangeValFunc agrees. For example, with items 3, 2, 1,
        /// plane 2 selected and target 3, item 3 becomes true and item 2 becomes false, and each
        /// change is reported. An index that is not in the list deselects every item that is
        /// allowed to change.
        /// </summary>
        private void SelectZ_Single(int targetIndex)
        {
            foreach (var item in zList)
            {
                bool selectVal = targetIndex == item.Index;
                if (item.IsSelected != selectVal && CanChangeValFunc(item.Index, selectVal))
                {
                    item.IsSelected = selectVal;
                    RaiseChangeZ(item.Index, selectVal);
                }
            }
        }

        /// <summary>
        /// Multi mode changes only the target, leaving other selections as they are. Setting a
        /// value the item already has does nothing and reports nothing.
        /// </summary>
        private void SelectZ_Multi(ZIndexSelecterItemViewModel target, bool setVal = true)
        {
            if (target.IsSelected != setVal && CanChangeValFunc(target.Index, setVal))
            {
                target.IsSelected = setVal;
                RaiseChangeZ(target.Index, setVal);
            }
        }

        /// <summary>
        /// This overload is public and has no null check of its own, so zList must be set before it
        /// is called directly.
        /// </summary>
        public void SelectZ_Multi(int targetIndex, bool setVal = true)
        {
            foreach (var item in zList.Where(item => item.Index == targetIndex))
            {
                SelectZ_Multi(item, setVal);
            }
        }

        /// <summary>
        /// Indexes in the set with no matching item are ignored, and each matching item goes
        /// through the same check and report as a single target.
        /// </summary>
        private void SelectZ_Multi(HashSet<int> targetIndexList, bool setVal = true)
        {
            foreach (var item in zList.Where(item => targetIndexList.Contains(item.Index)))
            {
                SelectZ_Multi(item, setVal);
            }
        }
    }
}
