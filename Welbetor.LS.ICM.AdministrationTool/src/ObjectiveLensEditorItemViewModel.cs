/*
 * Wraps one ObjectiveLens model for editing. Setting Source copies the model's shape list and
 * collar position list into observable collections of row view models. Reading Source writes those
 * collections back into the model before returning it. The remaining properties read and write the
 * model directly, and edits to product name, immersion or bit value re-run validation and raise
 * ChangeKeyValue. Commands add and remove rows in the two collections, and removal is enabled only
 * while a row is selected. Source must be assigned before any model-backed property is used, since
 * they all dereference it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class ObjectiveLensEditorItemViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Starts with an empty handler so the setters can invoke it without a null check; once
        /// Dispose sets it to null, invoking it from those setters throws a NullReferenceException.
        /// </summary>
        public event Action ChangeKeyValue = () => { };

        /// <summary>
        /// Inclusive bit value ranges that Validation enforces: dry lenses 1 to 15, water lenses 16
        /// to 31. A bit value of 0 is not range-checked at all.
        /// </summary>
        public const int DRY_BITVALUE_MIN = 1;
        public const int DRY_BITVALUE_MAX = 15;
        public const int WATER_BITVALUE_MIN = 16;
        public const int WATER_BITVALUE_MAX = 31;

        ObjectiveLens source;
        public ObjectiveLens Source 
        {   
            get
            {
                // The getter has side effects: every read rebuilds the model's shape and collar
                // lists from the editing collections, so the returned model reflects the current
                // rows.
                GetSourceProcess();
                return source;
            }
            set
            {
                // The field is assigned first because SetSourceProcess, CreateKeyString and
                // Validation all read through it; a null value fails inside SetSourceProcess.
                source = value;
                SetSourceProcess();
                // Records the key string of the model as it was when assigned, before any edits
                // made through this view model.
                BeforeKey = value.CreateKeyString();
                IsValid = Validation();
                RaisePropertyChanged("Source");
            }
        }

        bool used;
        public bool Used
        {
            get { return used; }
            set
            {
                used = value;
                RaisePropertyChanged("Used");
            }
        }

        string beforeKey;
        public string BeforeKey 
        {
            get { return beforeKey; }
            // Unlike most setters here, this one raises no change notification.
            set { beforeKey = value; }
        }

        private bool isValid = true;
        public bool IsValid 
        {
            get { return isValid; }
            set
            {
                isValid = value;
                RaisePropertyChanged("IsValid");
            }
        }

        public string[] Magnifications
        {
            // A new array is built on every read, so the list offered for selection is always
            // these six values.
            get { return new string[] { "4", "10", "20", "40", "60", "100" }; }
        }

        public ImmersionType[] Immersions
        {
            get { return (ImmersionType[])Enum.GetValues(typeof(ImmersionType)); }
        }

        public PurposeType[] Purposes
        {
            get { return (PurposeType[])Enum.GetValues(typeof(PurposeType)); }
        }



        bool isCorrectionCollarMounted;
        public bool IsCorrectionCollarMounted
        {
            get { return isCorrectionCollarMounted; }
            set
            {
                isCorrectionCollarMounted = value;
                RaisePropertyChanged("IsCorrectionCollarMounted");
            }
        }
        /// <summary>
        /// Defaults to 5; SetSourceProcess overwrites it only when the model has a collar list, so
        /// otherwise the previous value stays.
        /// </summary>
        private int correctionCollarMotorChannelNumber = 5;
        public int CorrectionCollarMotorChannelNumber
        {
            get { return correctionCollarMotorChannelNumber; }
            set
            {
                correctionCollarMotorChannelNumber = value;
                RaisePropertyChanged("CorrectionCollarMotorChannelNumber");
            }
        }
        public int[] CorrectionCollarMotorChannelNumberList
        {
            // The motor channels offered for selection are only 5 and 6.
            get { return new int[] { 5, 6 }; }
        }

        #region 対物レンズ情報

        #region 一覧
        public ObservableCollection<ObjectiveLensShapeViewModel> ObjectiveLensShapeInfos { get; set; }

        ObjectiveLensShapeViewModel selectedObjectiveLensShapeInfo;
        public ObjectiveLensShapeViewModel SelectedObjectiveLensShapeInfo
        {
            get { return selectedObjectiveLensShapeInfo; }
            set
            {
                selectedObjectiveLensShapeInfo = value;
                RaisePropertyChanged("SelectedObjectiveLensShapeInfo");
                // The computed flag depends on the selection, so it gets its own notification
                // here; bindings to it would not refresh otherwise.
                RaisePropertyChanged("IsRemoveObjectiveLensShapeInfo");
            }
        }
        public bool IsRemoveObjectiveLensShapeInfo
        {
            get { return SelectedObjectiveLensShapeInfo != null; }
        }
        #endregion



        #endregion

        #region 補正リング位置情報
        public ObservableCollection<CorrectionCollarPositionViewModelViewModel> CorrectionCollarPositions { get; set; }

        CorrectionCollarPositionViewModelViewModel selectedCorrectionCollarPosition;
        public CorrectionCollarPositionViewModelViewModel SelectedCorrectionCollarPosition
        {
            get { return selectedCorrectionCollarPosition; }
            set
            {
                selectedCorrectionCollarPosition = value;
                RaisePropertyChanged("SelectedCorrectionCollarPosition");
                // Same pattern as the shape selection: the computed removal flag changes whenever
                // the selection does.
                RaisePropertyChanged("IsRemoveCorrectionCollar");
            }
        }
        public bool IsRemoveCorrectionCollar
        {
            get { return SelectedCorrectionCollarPosition != null; }
        }
        #endregion

        #region For ComboBox
        public string ProductName 
        {
            get { return source.ProductInformation.Name; }
            set
            {
                    // The name feeds both validation and the key, so it is revalidated and
                    // ChangeKeyValue fires before the notification for the property itself.
                    source.ProductInformation.Name = value;
                    IsValid = Validation();
                    ChangeKeyValue();
                    RaisePropertyChanged("ProductName");
            }        
        }
        public string Maker 
        {
            get { return source.ProductInformation.Manufacturer; }
            set
            {
                    source.ProductInformation.Manufacturer = value;
                    RaisePropertyChanged("Maker");
            }        
        }
        public string Magnification
        {
            get { return source.Magnification.ToString(); }
            set
            {
                decimal result;
                // Text that does not parse leaves the model unchanged, but the notification is
                // still raised so a bound control re-reads the old value; for example "abc"
                // reverts the display to the previous magnification.
                if(decimal.TryParse(value, out result))
                {
                    source.Magnification = result;
                }
                RaisePropertyChanged("Magnification");
            }        
        }
        public ImmersionType Immersion 
        { 
            get { return source.Immersion; }
            set
            {
                    // Immersion decides which bit range applies, so changing it can turn a valid
                    // bit value invalid, as with 5 once the immersion becomes Water.
                    source.Immersion = value;
                    IsValid = Validation();
                    ChangeKeyValue();
                    RaisePropertyChanged("Immersion");
            }        
        }
        public decimal NA
        {
            get { return source.NA; }
            set
            {
                    source.NA = value;
                    RaisePropertyChanged("NA");
            }        
        }
        public decimal WorkingDistance_mm 
        {
            get { return source.WorkingDistance; }
            set
            {
                    source.WorkingDistance = value;
                    RaisePropertyChanged("WorkingDistance_mm");
            }        
        }
        public bool IsLongWorkingDistance
        {
            get { return source.IsLongLens; }
            set
            {
                    source.IsLongLens = value;
                    RaisePropertyChanged("IsLongWorkingDistance");
            }
        }
        public PurposeType Purpose 
        {
            get { return source.Purpose; }
            set
            {
                    source.Purpose = value;
                    RaisePropertyChanged("Purpose");
            }        
        }

        public decimal CoverGlassThickness_mm 
        {
            get { return source.TargetCoverGlassThickness; }
            set
            {
                    source.TargetCoverGlassThickness = value;
                    RaisePropertyChanged("CoverGlassThickness_mm");
            }        
        }
        public decimal LensHeight_mm 
        {
            get { return source.LensHeight; }
            set
            {
                    source.LensHeight = value;
                    RaisePropertyChanged("LensHeight_mm");
            }
        }
        public decimal FocalLength_mm 
        {
            get { return source.FocalLength; }
            set
            {
                    source.FocalLength = value;
                    RaisePropertyChanged("FocalLength_mm");
            }        
        }
        public decimal FN 
        {
            get { return source.FN; }
            set
            {
                    source.FN = value;
                    RaisePropertyChanged("FN");
            }        
        }
        public int BitValue
        {
            get { return source.BitValue; }
            set
            {
                    // Revalidated on every change; ChangeKeyValue fires even when the new value is
                    // invalid.
                    source.BitValue = value;
                    IsValid = Validation();
                    ChangeKeyValue();
                    RaisePropertyChanged("BitValue");
            }        
        }
        #endregion

        public bool Validation()
        {
            // The name must be non-null, non-empty and different from the name of
            // SelectableObjectiveLensList.NothingLens.
            var result = (ProductName != null && ProductName != "" && ProductName != SelectableObjectiveLensList.NothingLens.ProductInformation.Name);
            // Worked cases: Water with bit value 20 gives min 16 and max 31, so it is valid; Water
            // with 5 fails because 5 < 16; Dry with 5 is valid; bit value 0 passes whenever the
            // name does.
            if(result && BitValue != 0)
            {
                var min = Immersion == ImmersionType.Water ? WATER_BITVALUE_MIN : DRY_BITVALUE_MIN;
                var max = Immersion == ImmersionType.Water ? WATER_BITVALUE_MAX : DRY_BITVALUE_MAX;

                if (BitValue < min || max < BitValue)
                    result = false;
            }
            return result;
        }

        public static ObjectiveLens GetDefaultObjectiveLens()
        {
            // A fresh instance is built on every call, so callers can modify it freely; its shape
            // list starts empty.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation { Manufacturer = "Unknown", Name = "Unknown" },
                Immersion = ImmersionType.Dry,
                Purpose = PurposeType.Standard,
                Magnification = 10,
                NA = 0.5M,
                WorkingDistance = 1.0M,
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>(),
            };
        }
        #region Update ObservableCollection
        void SetSourceProcess()
        {
                // New collections are assigned with a change notification for each, so bindings
                // made to the old collections move to the new ones.
                var shapeInfos = new ObservableCollection<ObjectiveLensShapeViewModel>();
                if (source.ObjectiveLensShapeInfoList != null)
                {
                    foreach (var p in source.ObjectiveLensShapeInfoList)
                    {
                        shapeInfos.Add(new ObjectiveLensShapeViewModel() { Source = p });
                    }
                }
                ObjectiveLensShapeInfos = shapeInfos;
                RaisePropertyChanged("ObjectiveLensShapeInfos");

                // The collar collection is replaced even when the model has no collar list, so
                // rows left over from a previous Source are dropped.
                CorrectionCollarPositions = new ObservableCollection<CorrectionCollarPositionViewModelViewModel>();
                RaisePropertyChanged("CorrectionCollarPositions");
                // When the model has no collar list, the mounted flag is cleared and the channel
                // keeps the value it already had on this view model.
                if (source.CorrectionCollarPositionList != null)
                {
                    //Add isCorrectionCollarMounted & correctionCollarMotorChannelNumber
                    IsCorrectionCollarMounted = source.IsCorrectionCollarMounted;
                    // The channel number comes from the list itself, not from the lens.
                    CorrectionCollarMotorChannelNumber = source.CorrectionCollarPositionList.MotorChannelNumber;

                    foreach (var p in source.CorrectionCollarPositionList)
                    {
                        CorrectionCollarPositions.Add(new CorrectionCollarPositionViewModelViewModel() { Source = p });
                    }
                }
                else
                {
                    IsCorrectionCollarMounted = false;
                }
        }
        /// <summary>
        /// Copies the editing collections back into the model; existing lists are cleared and
        /// refilled in place, so anything else holding the same list object sees the new contents.
        /// </summary>
        void GetSourceProcess()
        {
            if (source.ObjectiveLensShapeInfoList == null)
            {
                source.ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>();
            }
            else
            {
                source.ObjectiveLensShapeInfoList.Clear();
            }

            // Each row contributes its own wrapped object, so edits made on a row are already in
            // the object that gets added.
            foreach (var p in ObjectiveLensShapeInfos)
            {
                source.ObjectiveLensShapeInfoList.Add(p.Source);
            }
            if (IsCorrectionCollarMounted)
            {
                if (source.CorrectionCollarPositionList == null)
                {
                    source.CorrectionCollarPositionList = new CorrectionCollarPositionList();
                }
                else
                {
                    source.CorrectionCollarPositionList.Clear();
                }

                // The channel number is written from the backing field together with the rows, so
                // both always come from this view model's current state.
                source.CorrectionCollarPositionList.MotorChannelNumber = correctionCollarMotorChannelNumber;
                foreach (var p in CorrectionCollarPositions)
                {
                    source.CorrectionCollarPositionList.Add(p.Source);
                }
            }
            else
            {
                // When the collar is not mounted, the model loses its collar list on every read of
                // Source; the rows stay in CorrectionCollarPositions, so mounting again before the
                // next read restores them.
                source.CorrectionCollarPositionList = null;
            }
        }
        #endregion

        #region 補正リング位置
        void AddCorrectionCollar()
        {
            // The new row wraps a default-constructed position; it reaches the model only on the
            // next read of Source.
            CorrectionCollarPositions.Add(new CorrectionCollarPositionViewModelViewModel() { Source = new CorrectionCollarPosition() });
        }
        void RemoveCorrectionCollar()
        {
            // Guards against execution without a selection, for example when the command is
            // invoked without its CanExecute being checked.
            if (IsRemoveCorrectionCollar == false)
                return;

            // Removes by reference; the selection field is not cleared here.
            CorrectionCollarPositions.Remove(selectedCorrectionCollarPosition);
        }
        #endregion
        #region 対物レンズ情報

        void AddObjectiveLensShape()
        {
            // As with collar rows, the new shape row reaches the model only when Source is next
            // read.
            ObjectiveLensShapeInfos.Add(new ObjectiveLensShapeViewModel() { Source = new ObjectiveLensShapeInfo() });
        }
        void RemoveObjectiveLensShape()
        {
            if (IsRemoveObjectiveLensShapeInfo == false)
                return;

            // Removes the selected row by reference, leaving the selection field itself unchanged.
            ObjectiveLensShapeInfos.Remove(selectedObjectiveLensShapeInfo);
        }
        #endregion


        #region ボタン
        RelayCommand addObjectiveLensShapeCommand;
        public ICommand AddObjectiveLensShapeCommand
        {
            get
            {
                // Each command is created on first access and cached, so bindings always get the
                // same instance.
                if (addObjectiveLensShapeCommand == null)
                {
                    addObjectiveLensShapeCommand = new RelayCommand(() => AddObjectiveLensShape());
                }

                return addObjectiveLensShapeCommand;
            }
        }
        RelayCommand removeObjectiveLensShapeCommand;
        public ICommand RemoveObjectiveLensShapeCommand
        {
            get
            {
                if (removeObjectiveLensShapeCommand == null)
                {
                    removeObjectiveLensShapeCommand = new RelayCommand(
                        () => RemoveObjectiveLensShape(),
                        () => IsRemoveObjectiveLensShapeInfo);
                }

                return removeObjectiveLensShapeCommand;
            }
        }

        RelayCommand addCorrectionCollarCommand;
        public ICommand AddCorrectionCollarCommand
        {
            get
            {
                if (addCorrectionCollarCommand == null)
                {
                    addCorrectionCollarCommand = new RelayCommand(() => AddCorrectionCollar());
                }

                return addCorrectionCollarCommand;
            }
        }
        RelayCommand removeCorrectionCollarCommand;
        public ICommand RemoveCorrectionCollarCommand
        {
            get
            {
                if (removeCorrectionCollarCommand == null)
                {
                    removeCorrectionCollarCommand = new RelayCommand(
                        () => RemoveCorrectionCollar(),
                        () => IsRemoveCorrectionCollar);
                }

                return removeCorrectionCollarCommand;
            }
        }
        #endregion


        public void Dispose()
        {
            // Releases every subscriber at once; after this, setting ProductName, Immersion or
            // BitValue throws because the event is invoked without a null check.
            ChangeKeyValue = null;
        }
    }
}
