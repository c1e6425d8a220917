/*
 * Builds a fixed number of light-source slots, numbered 1 to maxCount. Each slot offers the
 * candidates of one type from a shared selectable list and is preselected from a configuration.
 * Whenever a slot raises ChangeItem, the model checks that no named source is chosen in two slots.
 * InitializeLightSource must be called before anything else, because it stores the slot count, the
 * slot types, the defaults and the shared list. SetDefaultCommand rebuilds the slots from the
 * defaults, and GetLightSourceList collects the enabled slots.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class LightSourceListViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of slots to build. selectionLightSource must hold at least this many entries.
        /// </summary>
        private int maxCount;

        private IEnumerable<ILightSource> defaultLightSources;

        /// <summary>
        /// Entry i is the type of light source that slot i+1 accepts.
        /// </summary>
        private List<System.Type> selectionLightSource;

        /// <summary>
        /// Shared candidate pool. SyncSelectablLightSourceList adds clones to it and re-sorts it.
        /// </summary>
        private SelectableLightSourceList selectableLightSourceList;

        private ObservableCollection<LightSourceViewModel> lightSources = new ObservableCollection<LightSourceViewModel>();

        /// <summary>
        /// The setter moves the ChangeItem subscriptions from the old slots to the new ones, so
        /// that discarded slots no longer trigger validation. It then validates before raising the
        /// change notification.
        /// </summary>
        public ObservableCollection<LightSourceViewModel> LightSources
        {
            get
            {
                return this.lightSources;
            }

            set
            {
                if (this.lightSources != null)
                {
                    foreach (var item in this.lightSources)
                    {
                        item.ChangeItem -= this.Validation;
                    }
                }

                this.lightSources = value;

                if (this.lightSources != null)
                {
                    foreach (var item in this.lightSources)
                    {
                        item.ChangeItem += this.Validation;
                    }
                }

                this.Validation();
                this.RaisePropertyChanged("LightSources");
            }
        }

        public SelectableLightSourceList SelectableLightSourceList
        {
            get { return this.selectableLightSourceList; }
            set { this.selectableLightSourceList = value; }
        }

        private bool isValid;

        public bool IsValid
        {
            get { return this.isValid; }
            set
            {
                this.isValid = value;
                this.RaisePropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// The configuration's LightSourceList supplies the initial selections.
        /// </summary>
        public void InitializeLightSource(
            EquipmentConfiguration econfig,
            int maxCount,
            List<System.Type> selectionList,
            IEnumerable<ILightSource> defaultList,
            SelectableLightSourceList selectableLightSourceList)
        {
            this.maxCount = maxCount;
            this.defaultLightSources = defaultList;
            this.selectableLightSourceList = selectableLightSourceList;
            this.selectionLightSource = selectionList;
            this.SetLightSource(econfig.LightSourceList);
        }

        /// <summary>
        /// A slot's candidates are shared-list items of its type whose LightSourceIndex is below 1
        /// (unassigned) or equal to the slot number. For example, with maxCount 3, a source item
        /// with LightSourceIndex 2 preselects slot 2 (view[1]). Items with index 0, or with index
        /// 5, are not preselected, because 5-1=4 is not below view.Count 3.
        /// </summary>
        private void SetLightSource(IEnumerable<ILightSource> source)
        {
            // Syncing first puts into the shared pool any source items it lacks, before the slots
            // read their candidates from it.
            this.SyncSelectablLightSourceList(source);

            var view = new ObservableCollection<LightSourceViewModel>();

            for (int index = 0; index < this.maxCount; ++index)
            {
                int lightSourceIndex = index + 1;
                var lsv = new LightSourceViewModel(
                              this.selectableLightSourceList.LightSource.Where(
                                  item => item.GetType() == this.selectionLightSource[index]
                                 && (item.LightSourceIndex < 1 || item.LightSourceIndex == lightSourceIndex)),
                              lightSourceIndex);

                view.Add(lsv);
            }

            foreach (var ls in source)
            {
                int index = ls.LightSourceIndex - 1;

                if (ls.LightSourceIndex > 0)
                {
                    if (view.Count > index)
                    {
                        // SelectedItem is set to the pool's own instance found by IndexOf, not to
                        // the source item itself.
                        int viewModelIndex = this.selectableLightSourceList.LightSource.IndexOf(ls);
                        view[index].SelectedItem = this.selectableLightSourceList.LightSource[viewModelIndex];
                    }
                }
            }

            // Assigning through the property wires up ChangeItem and runs validation.
            this.LightSources = view;
        }

        private void SetDefaultLightSource()
        {
            this.SetLightSource(this.defaultLightSources);
        }

        private void SyncSelectablLightSourceList(IEnumerable<ILightSource> itemList)
        {
            foreach (ILightSource item in itemList)
            {
                if (!this.selectableLightSourceList.LightSource.Contains(item))
                {
                    // The clone's index is reset to 0 so that it passes the unassigned filter and
                    // appears in every slot of its type.
                    ILightSource additem = item.Clone() as ILightSource;
                    additem.LightSourceIndex = 0;
                    this.selectableLightSourceList.LightSource.Add(additem);
                }
            }

            this.selectableLightSourceList.SortList();
        }

        /// <summary>
        /// Slots that are not enabled are skipped, and the result keeps slot order.
        /// </summary>
        public LightSourceList GetLightSourceList()
        {
            LightSourceList lsl = new LightSourceList();
            foreach (LightSourceViewModel item in this.LightSources)
            {
                if (item.IsEnable)
                {
                    lsl.Add(item.LightSource);
                }
            }

            return lsl;
        }

        /// <summary>
        /// Slots are grouped by Name, and any name other than the Nothing entry that appears in
        /// more than one slot marks every slot of that group invalid. For example, names A, A,
        /// Nothing, Nothing give two invalid A slots, two valid Nothing slots and IsValid false. An
        /// empty collection gives true; a null collection leaves IsValid unchanged.
        /// </summary>
        private void Validation()
        {
            if (this.LightSources == null)
            {
                return;
            }

            var result = true;

            var groupList = this.LightSources.GroupBy(item => item.Name);

            foreach (var gitem in groupList)
            {
                var count = gitem.Count();
                var gResult = true;

                if (gitem.Key != SelectableLightSourceList.NothingLightSource.Name)
                {
                    if (count > 1)
                    {
                        gResult = false;
                    }
                }

                foreach (var item in gitem)
                {
                    item.IsValid = gResult;
                }

                result &= gResult;
            }

            this.IsValid = result;
        }

        private RelayCommand setDefaultCommand;

        public System.Windows.Input.ICommand SetDefaultCommand
        {
            get
            {
                // Created once on first access and reused afterwards.
                if (this.setDefaultCommand == null)
                {
                    // Discards the current selections and rebuilds all slots from the defaults
                    // given to InitializeLightSource.
                    this.setDefaultCommand = new RelayCommand(() => this.SetDefaultLightSource());
                }

                return this.setDefaultCommand;
            }
        }
    }
}
