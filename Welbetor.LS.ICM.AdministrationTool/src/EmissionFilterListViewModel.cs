/*
 * Keeps the emission filter grid, with one row per wheel (camera port) and position, each choosing
 * a filter from a shared selectable catalogue. InitializeEmissionFilter records the sizes and
 * which ports are in use, then SetEmissionFilter syncs the catalogue, builds a fresh grid, applies
 * the given filters and hands it to the EmissionFilters setter. That setter hooks every row's
 * ChangeItem to Validation, which flags duplicate names on one wheel, and rebuilds the view of
 * rows on ports in use. The default command and the editor dialog both rebuild through
 * SetEmissionFilter, while CameraUseChanged edits the port view directly. InitializeEmissionFilter
 * must run before the others, since they index useCameraPort.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class EmissionFilterListViewModel : ViewModelBase
    {
        int maxFilters;
        int minCameraPort;
        int maxCameraPort;
        /// <summary>
        /// Indexed by port number minus one; true when that port is in use.
        /// </summary>
        bool[] useCameraPort;
        IEnumerable<EmissionFilter> defaultEmissionFilter;
        SelectableEmissionFilterList selectableEmissionFilterList;
        bool isValid;
        bool isMaintenanceMode;

        ObservableCollection<EmissionFilterViewModel> emissionFilters = new ObservableCollection<EmissionFilterViewModel>();
        ObservableCollection<EmissionFilterViewModel> emissionFiltersByUsePort = new ObservableCollection<EmissionFilterViewModel>();

        public ObservableCollection<EmissionFilterViewModel> EmissionFilters
        {
            get
            {
                return emissionFilters;
            }
            set
            {
                // Detaching the replaced rows means changes on discarded rows no longer run
                // Validation against the new grid.
                if (emissionFilters != null)
                {
                    foreach (var position in emissionFilters)
                    {
                        position.ChangeItem -= Validation;
                    }
                }
                emissionFilters = value;
                emissionFiltersByUsePort = new ObservableCollection<EmissionFilterViewModel>();
                if (emissionFilters != null)
                {
                    foreach (var position in emissionFilters)
                    {
                        position.ChangeItem += Validation;
                        // The length check skips rows whose wheel number lies beyond the port
                        // array.
                        if (position.FilterWheelNumber<= useCameraPort.Count() && useCameraPort[position.FilterWheelNumber - 1]) emissionFiltersByUsePort.Add(position);
                    }
                }
                // Rows selected before they were hooked up never triggered Validation, so it runs
                // once here for the whole grid.
                Validation();
                RaisePropertyChanged("EmissionFilters");
                RaisePropertyChanged("EmissionFilterByUsePort");
            }
        }
public ObservableCollection<EmissionFilterViewModel> EmissionFilterByUsePort
{
    get
    {
        return emissionFiltersByUsePort;
    }
}



public SelectableEmissionFilterList SelectableEmissionFilterList
{
    get
    {
        return selectableEmissionFilterList;
    }
    set
    {
        selectableEmissionFilterList = value;
    }
}

public bool IsValid
{
    get { return isValid; }
    set { isValid = value; RaisePropertyChanged("IsValid"); }
}

public bool IsMaintenanceMode
{
    get { return isMaintenanceMode; }
    set { isMaintenanceMode = value; RaisePropertyChanged("IsMaintenanceMode"); }
}

public void InitializeEmissionFilter(EquipmentConfiguration econfig, int maxCameraPort, int maxFilters, IEnumerable<EmissionFilter> defaultEmissionFilter, SelectableEmissionFilterList selectableEmissionFilterList)
{
    this.maxFilters = maxFilters;
    minCameraPort = 1;
    this.maxCameraPort = maxCameraPort;
    this.defaultEmissionFilter = defaultEmissionFilter;
    this.selectableEmissionFilterList = selectableEmissionFilterList;
    // The first CameraPortInfos.Count ports are marked in use. For example, with maxCameraPort 4
    // and two port infos the array is true, true, false, false.
    useCameraPort = new bool[maxCameraPort];
    for (int i = 0; i < maxCameraPort; i++)
    {
        useCameraPort[i] = i < econfig.CameraPortInfos.Count();
    }
    SetEmissionFilter(econfig.EmissionFilters);
}

private void SetEmissionFilter(IEnumerable<EmissionFilter> sourceFilter)
{
    //まずは余分なフィルターが無い状態にする
    SyncSelectableEmissionFilterList(sourceFilter);


    //ビューにデータ表示する段取り
    var emissionFilters = new ObservableCollection<EmissionFilterViewModel>();
    // Rows are built after the sync, so each row's copied selectable list already holds any
    // filters the sync added. Rows are laid out wheel by wheel, maxFilters rows per wheel.
    for (int filterWheelNumber = minCameraPort; filterWheelNumber <= maxCameraPort; filterWheelNumber++)
    {
        for (int position = 0; position < maxFilters; position++)
        {
            EmissionFilterViewModel filter = new EmissionFilterViewModel(selectableEmissionFilterList, filterWheelNumber, position + 1);
            emissionFilters.Add(filter);
        }
    }
    //与えられたフィルター情報で置き換え
    foreach (EmissionFilter filter in sourceFilter)
    {
        // Filters on a wheel outside 1 to maxCameraPort are ignored.
        if (filter.FilterWheelIndex >= minCameraPort && filter.FilterWheelIndex <= maxCameraPort)
        {
            // Example: with maxFilters 6, wheel 2 position 3 gives (2 - 1) * 6 + 3 - 1 = 8.
            int index = (filter.FilterWheelIndex - 1) * maxFilters + filter.FilterWheelPosition - 1;
            if (emissionFilters.Count > index)
            {
                // The sync above added this filter to the catalogue if Contains did not find it,
                // so the lookup resolves to the catalogue's own instance, which is also in the
                // row's list.
                var selectableIndex = selectableEmissionFilterList.EmissionFilterList.IndexOf(EmissionFilterBase.FromEmissionFilter(filter));
                emissionFilters[index].SelectedItem = selectableEmissionFilterList.EmissionFilterList[selectableIndex];
            }
        }
    }
    EmissionFilters = emissionFilters;
}

/// <summary>
/// Reloads the stored defaults through the same path, so any default filters missing from the
/// catalogue are added to it.
/// </summary>
void SetDefaultEmissionFilter()
{
    SetEmissionFilter(defaultEmissionFilter);
}

/// <summary>
/// Only adds entries that the list's Contains does not find, and never removes any. The list is
/// sorted after adding.
/// </summary>
void SyncSelectableEmissionFilterList(IEnumerable<EmissionFilter> emissionFilters)
{
    foreach (var filter in emissionFilters)
    {
        var f = EmissionFilterBase.FromEmissionFilter(filter);
        if (!selectableEmissionFilterList.EmissionFilterList.Contains(f))
        {
            selectableEmissionFilterList.EmissionFilterList.Add(f);
        }
    }
    selectableEmissionFilterList.SortList();
}

/// <summary>
/// Only enabled rows on ports in use are returned; a selection on an unused port is left out.
/// </summary>
public EmissionFilterList GetEmissionFilter()
{
    var ret = new EmissionFilterList();
    foreach (var item in EmissionFilters)
    {
        if (item.IsEnable && useCameraPort[item.FilterWheelNumber - 1]) ret.Add(item.EmissionFilter);
    }
    return ret;
}

public void ShowEmissionFilterListEditor()
{
    // The distinct names of the filters assigned in the grid are passed to the editor along with
    // the catalogue.
    var filterNames = from position in EmissionFilters where position.IsEnable select position.Name;
    var viewModel = new EmissionFilterListEditorViewModel(selectableEmissionFilterList.EmissionFilterList, filterNames.Distinct().ToList());
    var window = new EmissionFilterListWindow()
    {
        DataContext = viewModel
    };

    if (window.ShowDialog() == true)
    {
        // The catalogue's list is replaced by the edited one before the grid is rebuilt.
        selectableEmissionFilterList.EmissionFilterList = viewModel.GetEmissionFilterBaseList();

        // Each assigned name is matched to the edited entry that had it as its previous
        // name, so a rename carries over to the assignment. All matches are found before any
        // name changes, since rows can share one catalogue entry.
        var renames = EmissionFilters.Where(item => item.IsEnable).Select(item => new
        {
            Item = item,
            EmissionFilterItem = viewModel.EmissionFilters.Where(editFilter => { return editFilter.Used && editFilter.BeforeName == item.Name; }).SingleOrDefault()
        }).ToList();
        foreach (var rename in renames)
        {
            rename.Item.SelectedItem.Name = rename.EmissionFilterItem.Name;
        }

        // Reading the grid back and rebuilding gives new rows whose selectable lists copy the
        // edited catalogue. Rows on unused ports come back empty because GetEmissionFilter omitted
        // them.
        var sourceFilter = GetEmissionFilter();
        SetEmissionFilter(sourceFilter);
    }
}

/// <summary>
/// Groups rows by name and wheel. Example: if wheel 1 positions 2 and 5 both hold "GFP", that group
/// has two rows, so both rows are flagged invalid and IsValid becomes false.
/// </summary>
private void Validation()
{
    if (EmissionFilters == null) return;
    bool isValid = true;
    foreach (var filterGroup in EmissionFilters.GroupBy(item => new { item.Name, item.FilterWheelNumber }).ToArray())
    {
        int count = filterGroup.Count();
        bool filterGroupIsValid = true;

        // The Nothing filter may fill any number of positions on one wheel.
        if(filterGroup.Key.Name != SelectableEmissionFilterList.NothingFilter.Name && count > 1)
        {
            filterGroupIsValid = false;
        }

        foreach (var item in filterGroup)
        {
            item.IsValid = filterGroupIsValid;
        }
        // The grid is valid only if every group is.
        isValid &= filterGroupIsValid;
    }
    IsValid = isValid;
}

ICommand setDefaultCommand;
public ICommand SetDefaultCommand
{
    get
    {
        // The command is created on first access and reused after that.
        if (setDefaultCommand == null)
        {
            setDefaultCommand = new RelayCommand(() => { SetDefaultEmissionFilter(); });
        }
        return setDefaultCommand;
    }
}

ICommand viewEditFilterListCommand;
public ICommand ViewEditFilterListCommand
{
    get
    {
        if (viewEditFilterListCommand == null)
        {
            viewEditFilterListCommand = new RelayCommand(() => { ShowEmissionFilterListEditor(); });
        }
        return viewEditFilterListCommand;
    }
}

/// <summary>
/// cameraPort is 1-based.
/// </summary>
public void CameraUseChanged(int cameraPort, bool use)
{
    useCameraPort[cameraPort - 1] = use;
    if (use)
    {
        // The rows are appended at the end of the visible list, so a port that is turned on again
        // has its rows after those of the other ports rather than in port order.
        foreach (var emissionFilterModel in from item in EmissionFilters where item.FilterWheelNumber == cameraPort select item)
        {
            EmissionFilterByUsePort.Add(emissionFilterModel);
        }
    }
    else
    {
        EmissionFilterByUsePort.Where(item => item.FilterWheelNumber == cameraPort).ToList().ForEach(item => EmissionFilterByUsePort.Remove(item));
        // Turning a port off also resets its rows to the Nothing filter. Each reset fires
        // ChangeItem and so runs Validation.
        foreach (var emissionFilterModel in from item in EmissionFilters where item.FilterWheelNumber == cameraPort select item)
        {
            emissionFilterModel.SelectedItem = SelectableEmissionFilterList.NothingFilter;
        }
    }
    RaisePropertyChanged("EmissionFilterByUsePort");
}



    }
}
