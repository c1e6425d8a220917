/*
 * Describes one object detection setup and reads and writes it as XML. The setup holds names, a
 * reference channel, an optional description and the imaging algorithm. The algorithm is a
 * required child element, and lightDataMode flows from GetElement and GetInstance down into it. A
 * static InvalidObject instance is kept beside the ordinary instances.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class ObjectDetectSetting : ICloneable
    {
        public const string Element_Name = "ObjectDetectSetting";
        /// <summary>
        /// InvalidObject uses this text for both its Name and its Caption.
        /// </summary>
        public const string INVALIDOBJECT = "Invalid";

        /// <summary>
        /// Empty Object Describe
        /// </summary>
        public static readonly ObjectDetectSetting InvalidObject = new ObjectDetectSetting()
        {
            Name = ObjectDetectSetting.INVALIDOBJECT
          , Caption = ObjectDetectSetting.INVALIDOBJECT
          , ReferenceChannel = 1
          , ImagingAlgorithm = new ImagingAlgorithm()
        };

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private int referenceChannel;
        public int ReferenceChannel
        {
            get { return referenceChannel; }
            set { referenceChannel = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Starts as an empty algorithm, so GetElement can add the child even for an object built
        /// in code.
        /// </summary>
        private ImagingAlgorithm imagingAlgorithm = new ImagingAlgorithm();
        public ImagingAlgorithm ImagingAlgorithm
        {
            get { return imagingAlgorithm; }
            set { imagingAlgorithm = value; }
        }

        public static ObjectDetectSetting GetInstance(XElement element, bool lightDataMode = false)
        {
            ObjectDetectSetting instance = new ObjectDetectSetting();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "ReferenceChannel", this.ReferenceChannel);
            // Description is left out when it is null or when writing in light data mode, and
            // reading then yields null for it.
            if (Description != null && lightDataMode == false)
            { element.SetAttributeValue(ns + "Description", this.Description); }

            element.Add(this.ImagingAlgorithm.GetElement(lightDataMode));

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            // ReferenceChannel is required: the int conversion fails on a missing attribute or on
            // text that is not an integer.
            this.ReferenceChannel = (int)element.Attribute(ns + "ReferenceChannel");
            this.Description = (string)element.Attribute(ns + "Description");
            // The ImagingAlgorithm child must be present, since its GetInstance reads attributes
            // from the element directly.
            this.ImagingAlgorithm = ImagingAlgorithm.GetInstance(element.Element(ns + ImagingAlgorithm.Element_Name), lightDataMode);
        }

        public object Clone()
        {
            var obj = (MemberwiseClone() as ObjectDetectSetting);
            // The algorithm goes through its ICloneable Clone, which copies it with fullcopy
            // false.
            obj.ImagingAlgorithm = (this.ImagingAlgorithm == null) ? null : (this.ImagingAlgorithm.Clone() as ImagingAlgorithm);
            return obj;
        }
    }
}
