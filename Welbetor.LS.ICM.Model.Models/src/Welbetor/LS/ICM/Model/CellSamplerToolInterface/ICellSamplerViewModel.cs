/*
 * Declares the view-model contract for cell sampling: handling-device access, protocol and
 * recording status managers, target position and selection, preview callbacks, removal commands,
 * and initialization, restore and read-only copy operations. Callers supply behavior through the
 * settable delegates, and the model reports report-folder changes through an event.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.Model.CellSamplerToolInterface
{
    public interface ICellSamplerViewModel
    {
        IHandlingDeviceAccessor IHandlingAccessor { get; set; }
        StatusManager<EHandlingProtocolStatus> HandlingProtocolStatus { get; set; }
        Func<bool> IsAvailableAllChannel { get; set; }
        GalaSoft.MvvmLight.CommandWpf.RelayCommand NoSamplingTargetRemoveCommand { get; }
        StatusManager<EProtocolStatus> ProtocolStatus { get; set; }
        StatusManager<ERecordingMode> RecordingMode { get; set; }
        CellSamplingMode SamplingMode { get; }
        ISamplingRestrictedModel SamplingRestrictedModel { get; set; }
        bool SnapCompletedFlag { get; set; }
        int? TargetFieldIndex { get; set; }
        /// <summary>
        /// The preview delegates share two ints and three decimals, while the color-and-correction
        /// variant adds a third int, two bools and a PositionCorrectMode.
        /// </summary>
        Action<int, int, decimal, decimal, decimal> TargetPreview { get; set; }
        Action<int, int, decimal, decimal, decimal> TargetPreviewColor { get; set; }
        Action<int, int, int, decimal, decimal, decimal, bool, bool, PositionCorrectMode> TargetPreviewColorAndCorrection { get; set; }
        Action<int, int, decimal, decimal, decimal> TargetPreviewWithoutZMove { get; set; }
        GalaSoft.MvvmLight.CommandWpf.RelayCommand TargetRemoveAllCommand { get; }
        GalaSoft.MvvmLight.CommandWpf.RelayCommand TargetRemoveCommand { get; }
        System.Windows.Input.ICommand TargetUpdateCommand { get; }
        int? TargetWellID { get; set; }
        /// <summary>
        /// Target coordinates are nullable, so no target position can be represented.
        /// </summary>
        decimal? TargetXPosInWell_um { get; set; }
        decimal? TargetYPosInWell_um { get; set; }
        decimal? TargetZPosInWell_um { get; set; }
        event Action<string, string> UpdateReportFolder;
        int SelectedTargetWellID { get; }
        decimal SelectedTargetTipOffsetCoordX_um { get; }
        decimal SelectedTargetTipOffsetCoordY_um { get; }
        bool DoPool { get; }


        void InitializeLaserSensor();
        void InitializeTipLoader(ITipLoaderViewModel vm);
        /// <summary>
        /// Returns a string and reports success through the ref bool. The overload below takes a
        /// nullable cell ID and a registration time and returns nothing.
        /// </summary>
        string AddSamplingTarget(int wellID, int fieldIndex, int cellID, decimal locX, decimal locY, decimal locZ, string note, bool doPosCorrection, ref bool result);
        void AddSamplingTarget(int well, int field, int? cellID, decimal coordX_um, decimal coordY_um, decimal coordZ_um, string note, DateTime regTime);
        void SelectTarget(int index);
        void ClearCellSamplingItemAtChangeFolder(bool isAllClear);
        void IntiializeParameter(ProtocolProvider protocol);
        bool Is40xDryLens();
        /// <summary> Show CAUTION! For FAIL.</summary>
        bool ShowCautionMessage();

        /// <summary>
        /// The bool chooses whether the target list is reset in the returned instance.
        /// </summary>
        ICellSamplerViewModel GetReadOnlyInstance(bool isResetTargetList);

        void Restore(string samplingInfoFile);
    }
}
