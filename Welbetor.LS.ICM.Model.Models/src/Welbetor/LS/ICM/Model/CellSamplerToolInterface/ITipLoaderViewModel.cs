/*
 * Declares tip-loader state: device accessor, equipment provider, selected tip type with a change
 * event, and a door-open check.
 */
using System;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.CellSamplerToolInterface
{
    public interface ITipLoaderViewModel
    {
        ICscmDeviceAccessor ICscmDevice { get; set; }
        EquipmentProvider EquipmentProvider { get; set; }
        SamplingTipType SelectedTipType { get; set; }
        event Action<SamplingTipType?> ChangeSelectedTipType;

        void CheckDoorOpen();
    }
}
