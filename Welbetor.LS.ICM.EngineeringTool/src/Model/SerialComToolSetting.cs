/*
 * Holds serial-communication options, two dummy-mode switches plus a baud rate and a port name,
 * and stores them through the generic Serializer in the folder passed to Load or Save. Load logs a
 * HandledException and returns null when reading throws, so callers must handle null; Save leaves
 * exceptions to the caller.
 */
using System;
using Welbetor.LS.ICM;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    /// <summary>
    /// シリアル通信ツールのXMLファイルです
    /// <para>通信 ボー、ポート番号、ダミー通信等を入力します</para>
    /// </summary>
    [Serializable]
    public class SerialComToolSetting
    {
        private bool useDummySerial = false;
        private bool useDummySerialForEMT = false;
        public bool UseDummySerial { get { return this.useDummySerial; } set { this.useDummySerial = value; } }
        public bool UseDummySerialForEMT { get { return this.useDummySerialForEMT; } set { this.useDummySerialForEMT = value; } }

        private int baudRate2 = 115200;
        private string serialPort2 = "COM99";

        public int BaudRate2 { get { return this.baudRate2; } set { this.baudRate2 = value; } }
        public string SerialPort2 { get { return this.serialPort2; } set { serialPort2 = value; } }

        #region Save&Load

        public static SerialComToolSetting Load(string folderPath)
        {
            // DefaultPath is static per closed generic type, so every
            // Serializer<SerialComToolSetting> use shares it, and it is set again before each Load
            // and Save.
            Serializer<SerialComToolSetting>.DefaultPath = folderPath;
            SerialComToolSetting sett = null;
            try
            {
                sett = Serializer<SerialComToolSetting>.Load();
            }
            catch (Exception e)
            {
                // The logged text carries the folder path so a failed read can be traced; the null
                // return tells the caller that no setting was read.
                Provider.Current.WriteLog(new HandledException
                {
                    InnerException = e,
                    Information = "MeasurementSettingのdeSerializeに失敗, " + folderPath
                });
                return null;
            }
            return sett;
        }
        public void Save(string folderPath)
        {
            Serializer<SerialComToolSetting>.DefaultPath = folderPath;
            var serializer = new Serializer<SerialComToolSetting>(this);
            serializer.Save();
        }

        #endregion
    }
}
