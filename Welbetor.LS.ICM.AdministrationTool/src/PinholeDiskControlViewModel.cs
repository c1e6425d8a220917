/*
 * Holds the allowed pinhole disk sets and the one currently chosen. SetPinholeDisk selects the
 * first set whose disks all appear in the configuration, compared with the set's own comparer, and
 * GetPiholeDisk returns that choice as a list. A selector counts as mounted when the chosen set
 * holds more than one disk.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class PinholeDiskControlViewModel : ViewModelBase
    {
        private List<PinholeDiskCombiViewModel> pinholeDiskSetSelection;

        public List<PinholeDiskCombiViewModel> PinholeDiskSetSelection
        {
            get { return pinholeDiskSetSelection; }
            set { pinholeDiskSetSelection = value; RaisePropertyChanged("PinholeDiskSetSelection"); }
        }

        private PinholeDiskCombiViewModel selectedPinholeDiskSet;

        public PinholeDiskCombiViewModel SelectedPinholeDiskSet
        {
            get { return selectedPinholeDiskSet; }
            set { selectedPinholeDiskSet = value; RaisePropertyChanged("SelectedPinholeDiskSet"); RaisePropertyChanged("IsPinholeDiskSelecterMounted"); }
        }

        public bool IsPinholeDiskSelecterMounted
        {
            get { return (selectedPinholeDiskSet != null && selectedPinholeDiskSet.Count > 1)?true:false; }
        }
        public void SetPinholeDisk(EquipmentConfiguration econfig, EquipmentConfiguration econfingDef)
        {
            var comp = new PinholeDiskCombiViewModel.PinholeDiskComparer();
            var matchingSets = PinholeDiskSetSelection.Where(combivm => combivm.Except(econfig.PinholeDisks, comp).Count() == 0);
            // First throws when no set matches, and the query needs PinholeDiskSetSelection to be
            // assigned before this call.
            SelectedPinholeDiskSet = matchingSets.First();
        }

        public List < PinholeDisk > GetPiholeDisk()
        {
            return SelectedPinholeDiskSet.ToList();

        }

    }
}
