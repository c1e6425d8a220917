/*
 * Builds the ordered start-up command strings for the C9100-13 and C9100-14 camera models from the
 * command groups of an ImagEM Parameter. Each list begins with the response setting and two status
 * queries. It continues with the remaining other settings, then readout mode, parameter settings
 * and image processing, in that order. CommandMisc.SendStartUpCommand sends such a list one entry
 * at a time in list order. Only the C9100-13 list changes with the firmware version.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ImagEM
{
  public class Command
  {
    #region　カメラのコマンド設定一覧

    /// <summary>
    /// Firmware below 2.0 gets 34 commands, and 2.0 or above gets 38. The check compares decimals,
    /// so 1.99 takes the short path and 2.0 the long one.
    /// </summary>
    public static List<string> GenC9100_13StartUpCommandList(decimal firmVer, Parameter camParam)
    {
      List<string> lst = new List<string>();

      lst.Add(camParam.OtherSettingCommands.RESponse);
      // These two queries are fixed strings rather than parameter values, so they are sent
      // whatever the ini file holds.
      lst.Add("?CAI T");
      lst.Add("?CAI N");
      lst.Add(camParam.OtherSettingCommands.ColerSWitch);
      lst.Add(camParam.OtherSettingCommands.FANcontrol);
      lst.Add(camParam.OtherSettingCommands.EMgainCalibration);
      // The three EM gain warning and protect commands go only to firmware 2.0 or newer.
      if (firmVer >= 2.0m)
      {
        lst.Add(camParam.OtherSettingCommands.EMgainwarningAlarm);
        lst.Add(camParam.OtherSettingCommands.EMgainwarningLevel);
        lst.Add(camParam.OtherSettingCommands.EMgainProtect);
      }
      lst.Add(camParam.ModeSettingCommands.AcquireMoDe);
      lst.Add(camParam.ModeSettingCommands.ExternalMoDe);
      lst.Add(camParam.ModeSettingCommands.ScanMoDe);
      lst.Add(camParam.ModeSettingCommands.AmpSelect);
      lst.Add(camParam.ModeSettingCommands.ScanSPeed);
      lst.Add(camParam.ParameterSettingCommands.LowLightSensitivitymode);
      lst.Add(camParam.ParameterSettingCommands.cameraACTion);
      lst.Add(camParam.ParameterSettingCommands.AcquirTriggerNumber);
      lst.Add(camParam.ParameterSettingCommands.AcquirCycleNumber);
      lst.Add(camParam.ParameterSettingCommands.AcquirTriggerPolarity);
      lst.Add(camParam.ParameterSettingCommands.AcquirExposureTime);
      lst.Add(camParam.ParameterSettingCommands.EMGain);
      lst.Add(camParam.ParameterSettingCommands.ContrastEnhancementGain);
      lst.Add(camParam.ParameterSettingCommands.SuperPixelX);
      lst.Add(camParam.ParameterSettingCommands.ScanVOffset);
      lst.Add(camParam.ParameterSettingCommands.ScanVWidth);
      lst.Add(camParam.ParameterSettingCommands.ScanHOffset);
      lst.Add(camParam.ParameterSettingCommands.ExternaltriggerSourCe);
      lst.Add(camParam.ParameterSettingCommands.OutputTriggerPolarity);
      lst.Add(camParam.ParameterSettingCommands.OutputTriggerDelay);
      lst.Add(camParam.ParameterSettingCommands.OutputTriggerWidth);
      // Firmware 2.0 or newer gets the image processing mode and frame averaging number; older
      // firmware gets the recursive filter setting instead. The recursive filter number and the
      // background and shading commands that follow are sent in both cases.
      if (firmVer >= 2.0m)
      {
        lst.Add(camParam.ImageProcessingCommands.ImagePRocessingmode);
        lst.Add(camParam.ImageProcessingCommands.frameAVeragingNumbers);
      }
      else
      {
        lst.Add(camParam.ImageProcessingCommands.RECursiveFilter);
      }
      lst.Add(camParam.ImageProcessingCommands.RCursivefilterNumbers);
      lst.Add(camParam.ImageProcessingCommands.BackGroundsubtractionControl);
      lst.Add(camParam.ImageProcessingCommands.BackGroundsubtractiondataPage);
      lst.Add(camParam.ImageProcessingCommands.BackGroundsubtractionOffset);
      lst.Add(camParam.ImageProcessingCommands.SHadingCorrection);
      lst.Add(camParam.ImageProcessingCommands.SHadingdataPage);

      return lst;
    }


    /// <summary>
    /// 本番用の設定コマンド
    /// </summary>
    public static List<string> GenC9100_14StartUpCommandList(decimal firmVer, Parameter camParam)
    {
      // Returns the same 38 commands, in the same order, as the C9100-13 list for firmware 2.0 or
      // newer, whatever firmVer is. The values come from camParam, so a parameter prepared by
      // Parameter.Initialize for C9100_14 sends SVW 1024 and AET 0.10330.
      return new List<string>()
      {
        camParam.OtherSettingCommands.RESponse,            //型式表示ON
        "?CAI T",                       //冷却温度
        "?CAI N",                       //外気温度
        camParam.OtherSettingCommands.ColerSWitch,         //Cooler SW on
        camParam.OtherSettingCommands.FANcontrol,          //FAN on
        camParam.OtherSettingCommands.EMgainCalibration,   //EM gaiin calibration OFF
        camParam.OtherSettingCommands.EMgainwarningAlarm,
        camParam.OtherSettingCommands.EMgainwarningLevel,
        camParam.OtherSettingCommands.EMgainProtect,
        //リードアウトモード グループ
        camParam.ModeSettingCommands.AcquireMoDe,          //window
        camParam.ModeSettingCommands.ExternalMoDe,          //trigger
        camParam.ModeSettingCommands.ScanMoDe,//Area scan mode
        camParam.ModeSettingCommands.AmpSelect,//select EM amplifier
        camParam.ModeSettingCommands.ScanSPeed, //High speed
        //パラメータ設定
        camParam.ParameterSettingCommands.LowLightSensitivitymode,//superpixel
        camParam.ParameterSettingCommands.cameraACTion,  //fast mode, ST-128
        camParam.ParameterSettingCommands.AcquirTriggerNumber,//1 frame/1 trigger
        camParam.ParameterSettingCommands.AcquirCycleNumber,
        camParam.ParameterSettingCommands.AcquirTriggerPolarity,//positive trigger
        camParam.ParameterSettingCommands.AcquirExposureTime,
        camParam.ParameterSettingCommands.EMGain,           //EM255
        camParam.ParameterSettingCommands.ContrastEnhancementGain,
        camParam.ParameterSettingCommands.SuperPixelX,  //1x1
        camParam.ParameterSettingCommands.ScanVOffset,  //Vertical start line position
        camParam.ParameterSettingCommands.ScanVWidth,  //512lines
        camParam.ParameterSettingCommands.ScanHOffset,   //Horizontal start line position
        camParam.ParameterSettingCommands.ExternaltriggerSourCe,//DC-12
        camParam.ParameterSettingCommands.OutputTriggerPolarity,//Positive Magnification output trigger
        camParam.ParameterSettingCommands.OutputTriggerDelay,
        camParam.ParameterSettingCommands.OutputTriggerWidth,
        //Background/Shading correction settings group    
        camParam.ImageProcessingCommands.ImagePRocessingmode,      //Signal Processing mode
        camParam.ImageProcessingCommands.frameAVeragingNumbers,  //Frame averaging mode
        camParam.ImageProcessingCommands.RCursivefilterNumbers,  //Recursive filter
        camParam.ImageProcessingCommands.BackGroundsubtractionControl,  //Background subtraction OFF
        camParam.ImageProcessingCommands.BackGroundsubtractiondataPage,  //Data Page of Background subtraction
        camParam.ImageProcessingCommands.BackGroundsubtractionOffset,  //Offset
        camParam.ImageProcessingCommands.SHadingCorrection,        //Shading correction OFF
        camParam.ImageProcessingCommands.SHadingdataPage           //Shading correction Data page
      };
    }
    #endregion
  }
}
