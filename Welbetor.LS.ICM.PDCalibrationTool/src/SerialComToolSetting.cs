/*
 * Loads and saves the UseDummySerial flag through the generic Serializer, rooted at a given
 * folder. Load and Save both set the serializer's static DefaultPath before using it, so each call
 * overwrites that shared path.
 */
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.PDCalibrationTool
{
    using System;

    [Serializable]
    public class SerialComToolSetting
    {
        private bool useDummySerial;
        public static SerialComToolSetting Load(string folderPath)
        {
            Welbetor.LS.ICM.Util.Serializer<SerialComToolSetting>.DefaultPath = folderPath;
            SerialComToolSetting setting = null;
            try
            {
                setting = Welbetor.LS.ICM.Util.Serializer<SerialComToolSetting>.Load();
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException()
                {
                    InnerException = ex,
                    Information = "SerialComToolSettingのdeSerializeに失敗, " + folderPath
                });
                // Any load failure is logged with the folder path and returned as null, so callers
                // must check for null instead of catching an exception.
                return null;
            }
            return setting;
        }

        public void Save(string folderPath)
        {
            // Unlike Load, Save catches nothing, so a failure reaches the caller.
            Welbetor.LS.ICM.Util.Serializer<SerialComToolSetting>.DefaultPath = folderPath;
            var serializer = new Welbetor.LS.ICM.Util.Serializer<SerialComToolSetting>(this);
            serializer.Save();
        }

        public bool UseDummySerial
        {
            get { return this.useDummySerial; }
            set { this.useDummySerial = value; }
        }
    }
}
