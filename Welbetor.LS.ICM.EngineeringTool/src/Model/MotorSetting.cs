/*
 * Holds the AfSearchTopLimit_pulse value and reads or writes it through the generic Serializer,
 * first pointing Serializer's static DefaultPath at the given folder. Load logs a HandledException
 * carrying the folder path and returns null when loading throws, so callers must handle null;
 * GenDefault builds an instance with a fixed limit. Save lets exceptions through to the caller.
 */
using System;
using Welbetor.LS.ICM;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    [Serializable]
    public class MotorSetting
    {
        public int AfSearchTopLimit_pulse { get; set; }

        #region Save&Load

        public static MotorSetting Load(string folderPath)
        {
            Serializer<MotorSetting>.DefaultPath = folderPath;
            MotorSetting motor = null;
            try
            {
                motor = Serializer<MotorSetting>.Load();
            }
            catch (Exception e)
            {
                Provider.Current.WriteLog(new HandledException
                {
                    InnerException = e,
                    Information = "CommandServiceSettingのdeSerializeに失敗, " + folderPath
                });
                return null;
            }
            return motor;
        }

        public void Save(string folderPath)
        {
            Serializer<MotorSetting>.DefaultPath = folderPath;
            var serializer = new Serializer<MotorSetting>(this);
            serializer.Save();
        }

        public static MotorSetting GenDefault()
        { 
            return new MotorSetting() { AfSearchTopLimit_pulse = 0x3A980 };
        }

        #endregion
    }
}
