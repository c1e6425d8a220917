/*
 * Groups the devices, models and settings that a Z-axis move action needs as read-write
 * properties, so a caller can set them up before the move runs, including optional backlash
 * control with a back distance in pulses.
 */
using System;
using Welbetor.LS.ICM.ActionList.Interface;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public interface IActionItemZMove
    { 
        Boolean DoZBackLashControl { get; set; }

        Int32 ZBackDistance_pulse { get; set; }

        ZMotorModel ZMotorModel { get; set; }

        StageModel StageModel { get; set; }

        IZMotor DeviceZMotor { get; set; }

        FootPrintCursor FootPrintCursor { get; set; }

        ZSetting ZSetting { get; set; }
    }
}
