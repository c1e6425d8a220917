/*
 * Represents one position on one filter wheel and the emission filter chosen for it from a list.
 * The list holds the Nothing entry followed by a snapshot of the catalogue taken at construction.
 * Setting SelectedItem raises ChangeItem for the owning list's validation and refreshes every
 * value derived from the selection, including the EmissionFilter built for this wheel and
 * position.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class EmissionFilterViewModel : ViewModelBase
    {
        /// <summary>
        /// Starting with an empty handler lets ChangeItem be invoked without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action ChangeItem = () => { };
        EmissionFilterBase selectedItem;
        int filterWheelNumber;
        int filterWheelPosition;
        ObservableCollection<EmissionFilterBase> selectableList = new ObservableCollection<EmissionFilterBase>();
        bool isValid;

        public ObservableCollection<EmissionFilterBase> SelectableList
        {
            get
            {
                return selectableList;
            }
            set
            {
                selectableList = value;
                RaisePropertyChanged("SelectableList");
            }
        }

        /// <summary>
        /// The selectable list is copied entry by entry, so catalogue entries added later do not
        /// appear here. The row starts on the Nothing filter at index 0.
        /// </summary>
        public EmissionFilterViewModel(SelectableEmissionFilterList selectedList, int filterWheelNumber, int position)
        {
            FilterWheelNumber = filterWheelNumber;
            FilterWheelPosition = position;


            SelectableList.Add(SelectableEmissionFilterList.NothingFilter);
            foreach (EmissionFilterBase o in selectedList.EmissionFilterList)
            {
                SelectableList.Add(o);
            }
            SelectedItem = SelectableList[0];
        }

        public EmissionFilterBase SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                // ChangeItem fires after the field is set, so a handler that reads Name already
                // sees the new selection.
                ChangeItem();
                RaisePropertyChanged("SelectedItem");
                // These properties are all computed from SelectedItem, so each one must be
                // announced again.
                RaisePropertyChanged("IsEnable");
                RaisePropertyChanged("EmissionFilter");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("WaveLength_nm");
                RaisePropertyChanged("CharacteristicChartFileName");
            }
        }
        public bool IsEnable
        {
            get
            {
                // The comparison is by reference, so only the shared NothingFilter instance counts
                // as empty. A null selection also counts as not enabled.
                return SelectedItem != null && !ReferenceEquals(SelectedItem, SelectableEmissionFilterList.NothingFilter);
            }
        }
        public EmissionFilter EmissionFilter
        {
            get
            {
                if (!IsEnable) return null;
                // The conversion is given this row's wheel number and position.
                return SelectedItem.ToEmissionFilter(FilterWheelNumber, FilterWheelPosition);
            }
        }

        public int FilterWheelNumber
        {
            get
            {
                return filterWheelNumber;
            }
            set
            {
                filterWheelNumber = value;
                RaisePropertyChanged("FilterWheelNumber");
            }
        }

        public int FilterWheelPosition
        {
            get
            {
                return filterWheelPosition;
            }
            set
            {
                filterWheelPosition = value;
                RaisePropertyChanged("FilterWheelPosition");
            }
        }

        public string Name
        {
            get
            {
                // A null selection yields an empty string rather than null.
                if (SelectedItem == null) return "";
                return SelectedItem.Name;
            }
        }

        public string WaveLength_nm
        {
            get
            {
                if (SelectedItem == null) return "";
                return SelectedItem.WaveLength.ToString();
            }
        }

        public string CharacteristicChartFileName
        {
            get
            {
                if (SelectedItem == null) return "";
                return SelectedItem.CharacteristicChartFileName;
            }
        }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; RaisePropertyChanged("IsValid"); }
        }
    }
}
