/*
 * Stores a single dummy-camera flag and reads or writes it through the generic Serializer in a
 * given folder. Load and Save both set the static DefaultPath first, so each call uses the folder
 * it was passed.
 */
using System;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    [Serializable]
    public class CameraToolSetting
    {

        private bool useDummyCamera;
        public bool UseDummyCamera
        {
            get { return this.useDummyCamera; }
            set { this.useDummyCamera = value; }
        }

        /// <summary>
        /// Returns null when deserialization throws, after logging the exception together with the
        /// folder path, so callers must handle a null result.
        /// </summary>
        public static CameraToolSetting Load(string folderPath)
        {
            Serializer<CameraToolSetting>.DefaultPath = folderPath;

            CameraToolSetting setting = null; 
            try
            {
                setting = Serializer<CameraToolSetting>.Load();
            }
            catch (Exception e)
            {
                Provider.Current.WriteLog(new HandledException { InnerException = e, Information = "CameraToolSettingのdeSerializeに失敗, " + folderPath });
                return null;
            }
            return setting;
        }
        public void Save(string folderPath)
        {
            Serializer<CameraToolSetting>.DefaultPath = folderPath;

            Serializer<CameraToolSetting> serializer = new Serializer<CameraToolSetting>(this);
            serializer.Save();
        }        
    }
}
