/*
 * Holds laser-sensor settings (a serial port, a search range and a stored X, Y, Z position) and
 * persists them as an XML file in the settings folder. The loading constructor writes a default
 * from GenDefault when the file is missing, then reads the file. LoadOrDefault returns an unsaved
 * default instead. SaveParamsToXml stamps the update fields and then calls SaveParamsToXml_Main,
 * which writes the same layout that LoadParamsFromXml reads.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class LaserSensorParameter
    {
        public const string filename = "LaserSensorParameters.xml";
        public static string FilePath
        {
            get { return Path.Combine(FolderUtil.GetSS2000SettingFolder(), filename); }
        }
        public FileInformation FileInfo { get; set; }
        public string ComPort { get; set; }
        public int BaudRate { get; set; }
        public bool DummyDevice { get; set; }
        public int SearchRange { get; set; }
        
        /// <summary>
        /// Private setters: only GenDefault and LoadParamsFromXml set the position, and saving
        /// writes it back unchanged.
        /// </summary>
        public int PosX { get; private set; }
        public int PosY { get; private set; }
        public int PosZ { get; private set; }

        private XNamespace xns = ICMSchemaUtil.NS;
        private const string nsBase = "SS2kLaserSensorParameter";
        private const string nsFileInfo = "FileInformation";
        private const string nsCom = "ComPortInformation";
        private const string nsLaser = "LaserSensorParameter";

        /// <summary>
        /// With isLoadSetting false, FileInfo stays null, so SaveParamsToXml throws until FileInfo
        /// is set.
        /// </summary>
        public LaserSensorParameter(bool isLoadSetting = true)
        {
            if (isLoadSetting == false)
                return;

            if (File.Exists(FilePath) == false)
            {
                // Writing through SaveParamsToXml_Main leaves the new file without last-update
                // stamps.
                GenDefault().SaveParamsToXml_Main();
            }

            LoadParamsFromXml();
        }

        /// <summary>
        /// The stamp is applied in memory first, so it remains even if the write fails.
        /// </summary>
        public void SaveParamsToXml()
        {
            FileInfo.LastUpdateTime = DateTimeOffset.Now;
            FileInfo.LastUpdateUser = Environment.UserName;

            SaveParamsToXml_Main();
        }

        private void SaveParamsToXml_Main()
        {
            XElement root = new XElement(xns + nsBase);
            root.Add(FileInfo.GetElement(nsFileInfo));
            XElement comElement = new XElement(xns + nsCom);
            comElement.SetAttributeValue(xns + "ComPort", this.ComPort);
            comElement.SetAttributeValue(xns + "BaudRate", this.BaudRate);
            comElement.SetAttributeValue(xns + "DummyDevice", this.DummyDevice);
            root.Add(comElement);
            XElement laserElement = new XElement(xns + nsLaser);
            laserElement.SetAttributeValue(xns + "SearchRange", this.SearchRange);
            laserElement.SetAttributeValue(xns + "PosX", PosX);
            laserElement.SetAttributeValue(xns + "PosY", PosY);
            laserElement.SetAttributeValue(xns + "PosZ", PosZ);
            root.Add(laserElement);
            ICMSchemaUtil.Save(FilePath, root);
        }

        private void LoadParamsFromXml()
        {
            // Every attribute except ComPort is required: the int and bool conversions throw when
            // their attribute is missing, while a missing ComPort only gives null.
            XElement root = ICMSchemaUtil.Load(FilePath);
            this.FileInfo = FileInformation.GetInstance(root.Element(xns + nsFileInfo));
            XElement comele = root.Element(xns + nsCom);
            this.ComPort = (string)comele.Attribute(xns + "ComPort");
            this.BaudRate = (int)comele.Attribute(xns + "BaudRate");
            this.DummyDevice = (bool)comele.Attribute(xns + "DummyDevice");
            XElement laserele = root.Element(xns + nsLaser);
            this.SearchRange = (int)laserele.Attribute(xns + "SearchRange");
            this.PosX = (int)laserele.Attribute(xns + "PosX");
            this.PosY = (int)laserele.Attribute(xns + "PosY");
            this.PosZ = (int)laserele.Attribute(xns + "PosZ");
        }

        public static LaserSensorParameter LoadOrDefault()
        {
            LaserSensorParameter param;
            if (File.Exists(FilePath))
            {
                // Passing false skips the constructor's create-and-load path, so the file is read
                // only once, here.
                param = new LaserSensorParameter(false);
                param.LoadParamsFromXml();
            }
            else
            {
                param = GenDefault();
            }
            return param;
        }
        /// <summary>
        /// Fixed starting values built in memory; nothing is written until a save is called.
        /// </summary>
        public static LaserSensorParameter GenDefault()
        {
            return new LaserSensorParameter(false)
            {
                FileInfo = new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ComPort = "COM6",
                BaudRate = 9600,
                DummyDevice = false,
                SearchRange = 100000,
                PosX = 0,
                PosY = 0,
                PosZ = 140000,
            };
        }
    }
}
