/*
 * Holds a list of Z move limits, each pairing a lens name with a pulse count, and reads or writes
 * it through the generic Serializer in a given folder. As in CameraToolSetting, Load and Save set
 * the static DefaultPath before acting, and Load logs any exception and returns null. Two factory
 * methods build a default with one entry; the two defaults differ only in their pulse value.
 */
using System;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    /// <summary>
    /// One entry of ZMoveLimits: a lens name paired with a pulse value.
    /// </summary>
    [Serializable]
    public class ZMoveLimit
    {
        public string LensName {  get; set; }
        public int Pulse {  get; set; }
    }


    [Serializable]
    public class CommandServiceSetting
    {
        public static CommandServiceSetting Load(string folderPath)
        {
            Serializer<CommandServiceSetting>.DefaultPath = folderPath;

            CommandServiceSetting setting = null; 
            try
            {
                setting = Serializer<CommandServiceSetting>.Load();

            }
            catch (Exception e)
            {
                Provider.Current.WriteLog(new HandledException { InnerException = e, Information = "CommandServiceSettingのdeSerializeに失敗, " + folderPath });
                return null;
            }
            return setting;
        }
        public void Save(string folderPath)
        {
            Serializer<CommandServiceSetting>.DefaultPath = folderPath;

            Serializer<CommandServiceSetting> serializer = new Serializer<CommandServiceSetting>(this);
            serializer.Save();
        }

        /// <summary>
        /// ZMoveLimits
        /// </summary>
        public ZMoveLimit[] ZMoveLimits { get; set; }

        /// <summary>
        /// Builds a setting with a single limit whose LensName is empty and whose Pulse is 198000.
        /// </summary>
        public static CommandServiceSetting GenDefault()
        {
            CommandServiceSetting cmdSetting = new CommandServiceSetting();
            cmdSetting.ZMoveLimits = new ZMoveLimit[] { new ZMoveLimit { LensName = String.Empty, Pulse =198000 } };//default
            return cmdSetting;
        }

        /// <summary>
        /// Same as GenDefault except that the single limit's Pulse is 247000.
        /// </summary>
        public static CommandServiceSetting GenDefaultCQV()
        {
            CommandServiceSetting cmdSetting = new CommandServiceSetting();
            cmdSetting.ZMoveLimits = new ZMoveLimit[] { new ZMoveLimit { LensName = String.Empty, Pulse =247000 } };//default
            return cmdSetting;
        }
    }
}
