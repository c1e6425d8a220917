/*
 * Declares tip and sample loader state: handling access, cleaning command, tip-type change event,
 * sync timer action, selected attachment, container and holder, and nullable tip type.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.CellSamplerToolInterface
{
    public interface ITipSampleLoaderViewModel
    {
        IHandlingDeviceAccessor IHandlingAccessor { get; set; }
        RelayCommand<object> CleaningCommand { get; set; }
        event Action<SamplingTipType?> ChangeSelectedTipType;
        Action SyncEnvironmentTimerAction { get; set; }
        CollectionAttachment SelectedAttachment { get; set; }
        HandlingSampleContainer SelectedContainer { get; set; }
        EHandlingSampleContainerType SelectedHolder { get; }
        SamplingTipType? SelectedTipType { get; }
    }
}
