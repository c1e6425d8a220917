/*
 * Carries one camera parameter file in memory and converts it to and from XML. GetElement writes a
 * root element named after the runtime type, with StructVersion as an attribute and the file
 * information, base specification and base property as children. SetElement reads the same parts
 * back. The two Fixed versions are excluded from XML serialization and are virtual, so a derived
 * parameter type can state its own expected versions.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera
{
    public class Parameter
    {
        /// <summary>
        /// INIファイルの構造バージョン
        /// </summary>
        [XmlIgnore]
        public virtual string FixedStructVersion { get; set; } = "1.0";
        /// <summary>
        /// INIファイルバージョン
        /// </summary>
        [XmlIgnore]
        public virtual string FixedFileVersion { get; set; } = "2019-05-01";

        public string StructVersion { get; set; }
        public FileInformation FileInformation { get; set; } = new FileInformation();
        public CameraBaseSpecification CameraBaseSpecification { get; set; }
        public CameraBaseProperty CameraBaseProperty { get; set; }

        /// <summary>
        /// elementへ出力
        /// </summary>
        /// <returns></returns>
        public virtual XElement GetElement()
        {
            // GetElement requires CameraBaseSpecification and CameraBaseProperty to be set, since
            // it calls GetElement on both.
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + this.GetType().Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            element.Add(FileInformation.GetElement());
            element.Add(this.CameraBaseSpecification.GetElement(ns));
            element.Add(this.CameraBaseProperty.GetElement(ns));
            return element;
        }

        /// <summary>
        /// elementから読込
        /// </summary>
        /// <param name="element"></param>
        public virtual void SetElement(XElement element)
        {
            var ns = ICMSchemaUtil.NS;
            // A missing StructVersion attribute leaves StructVersion null rather than throwing.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation.SetElement(element.Element(ns + "FileInformation"));
            this.CameraBaseSpecification = CameraBaseSpecification.GetInstance(element.Element(ns + "CameraBaseSpecification"), ns);
            this.CameraBaseProperty = CameraBaseProperty.GetInstance(element.Element(ns + "CameraBaseProperty"), ns);
        }
   }
}
