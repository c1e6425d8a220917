/*
 * Holds serial-port settings for an incubator jig and a sample-rack jig, keeps one shared instance
 * of them, and persists them as an XML file in the settings folder. GetCurrentInstance creates
 * that instance on its first call. The constructor writes a default file from
 * GenerateDefaultParams when none exists, then loads the values from the file. SaveParamsToXml
 * writes the current values back in the same layout that LoadParamsFromXml reads.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class JigParameters
    {
        public const string filename = "JigParameters.xml";
        /// <summary>
        /// Set on the first GetCurrentInstance call and never reset, so the file is read only on
        /// that call and later edits to it are not picked up.
        /// </summary>
        private static JigParameters currentInstance = null;

        /// <summary>
        /// An instance field initializer runs before the constructor body, so this is already set
        /// when the constructor calls GenerateDefaultParams and LoadParamsFromXml.
        /// </summary>
        private XNamespace xns = ICMSchemaUtil.NS;
        private const string nsBase = "SS2kJigParameter";
        private const string nsFileInfo = "FileInformation";
        private const string nsIncubator = "IncubatorJig";
        private const string nsSampleRack = "SampleRackJig";

        public static string FilePath
        {
            get
            {
                return Path.Combine(FolderUtil.GetSS2000SettingFolder(), filename);
            }
        }

        public FileInformation FileInfo { get; set; }
        public string IncComPort { get; set; }
        public int IncBaudRate { get; set; }
        public bool IncDummyDevice { get; set; }
        public string SampleComPort { get; set; }
        public int SampleBaudRate { get; set; }
        public bool SampleDummyDevice { get; set; }

        private JigParameters()
        {
            if (File.Exists(FilePath) == false)
            {
                // FileInfo must be set before GenerateDefaultParams, which writes it;
                // LoadParamsFromXml then replaces it with the copy read from the file.
                FileInfo = new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                };
                // This first write carries no last-update stamp, unlike a write through
                // SaveParamsToXml.
                ICMSchemaUtil.Save(FilePath, GenerateDefaultParams());
            }

            LoadParamsFromXml();
        }

        public static JigParameters GetCurrentInstance()
        {
            if (currentInstance == null)
                currentInstance = new JigParameters();
            return currentInstance;
        }

        public void SaveParamsToXml()
        {
            XElement root = new XElement(xns + nsBase);
            // Stamps the update time and user on the in-memory FileInfo before building the
            // element, so the stamp stays even if the save fails.
            FileInfo.LastUpdateTime = DateTimeOffset.Now;
            FileInfo.LastUpdateUser = Environment.UserName;
            root.Add(FileInfo.GetElement(nsFileInfo));
            XElement incElement = new XElement(xns + nsIncubator);
            incElement.SetAttributeValue(xns + "ComPort", this.IncComPort);
            incElement.SetAttributeValue(xns + "BaudRate", this.IncBaudRate);
            incElement.SetAttributeValue(xns + "DummyDevice", this.IncDummyDevice);
            root.Add(incElement);
            XElement sampleElement = new XElement(xns + nsSampleRack);
            sampleElement.SetAttributeValue(xns + "ComPort", this.SampleComPort);
            sampleElement.SetAttributeValue(xns + "BaudRate", this.SampleBaudRate);
            sampleElement.SetAttributeValue(xns + "DummyDevice", this.SampleDummyDevice);
            root.Add(sampleElement);

            ICMSchemaUtil.Save(FilePath, root);
        }

        private XElement GenerateDefaultParams()
        {
            XElement root = new XElement(xns + nsBase);
            root.Add(FileInfo.GetElement(nsFileInfo));
            XElement incElement = new XElement(xns + nsIncubator);
            incElement.SetAttributeValue(xns + "ComPort", "COM80");
            incElement.SetAttributeValue(xns + "BaudRate", 9600);
            incElement.SetAttributeValue(xns + "DummyDevice", true);
            root.Add(incElement);
            XElement sampleElement = new XElement(xns + nsSampleRack);
            sampleElement.SetAttributeValue(xns + "ComPort", "COM90");
            sampleElement.SetAttributeValue(xns + "BaudRate", 9600);
            sampleElement.SetAttributeValue(xns + "DummyDevice", true);
            root.Add(sampleElement);

            return root;
        }

        private void LoadParamsFromXml()
        {
            // Both elements and the BaudRate and DummyDevice attributes are required, since the
            // explicit int and bool conversions throw when one is missing; a missing ComPort
            // attribute only gives null.
            XElement root = ICMSchemaUtil.Load(FilePath);
            this.FileInfo = FileInformation.GetInstance(root.Element(xns + nsFileInfo));
            var incele = root.Element(xns + nsIncubator);
            this.IncComPort = (string)incele.Attribute(xns + "ComPort");
            this.IncBaudRate = (int)incele.Attribute(xns + "BaudRate");
            this.IncDummyDevice = (bool)incele.Attribute(xns + "DummyDevice");
            var sampleele = root.Element(xns + nsSampleRack);
            this.SampleComPort = (string)sampleele.Attribute(xns + "ComPort");
            this.SampleBaudRate = (int)sampleele.Attribute(xns + "BaudRate");
            this.SampleDummyDevice = (bool)sampleele.Attribute(xns + "DummyDevice");
        }
    }
}
