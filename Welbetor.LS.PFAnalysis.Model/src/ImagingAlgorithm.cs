/*
 * Holds an ordered list of imaging methods together with a classifier choice and a mode, and
 * converts them to and from XML. The methods are the list's own items. They are written as child
 * elements in index order after the two attributes, and read back in document order. Clone builds
 * a fresh list and copies each method in turn.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class ImagingAlgorithm : List<ImagingMethod>, ICloneable
    {
        public const string Element_Name = "ImagingAlgorithm";

        private ClassifierType classifierName;
        public ClassifierType ClassifierName
        {
            get { return classifierName; }
            set { classifierName = value; }
        }

        /// <summary>
        /// Advance is the default, but reading always overwrites it from the required Mode
        /// attribute.
        /// </summary>
        private AlgorithmType mode = AlgorithmType.Advance;
        public AlgorithmType Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public static ImagingAlgorithm GetInstance(XElement element, bool lightDataMode = false)
        {
            ImagingAlgorithm instance = new ImagingAlgorithm();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "ClassifierName", this.ClassifierName);
            element.SetAttributeValue(ns + "Mode", this.Mode);

            for (var i = 0; i < Count; i++)
            {
                element.Add(this[i].GetElement(lightDataMode));
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // ClassifierName is optional; when it is missing the field keeps the enum's default
            // value.
            var classifierAtt = element.Attribute(ns + "ClassifierName");
            if (classifierAtt != null)
            {
                this.ClassifierName = (ClassifierType)Enum.Parse(typeof(ClassifierType), classifierAtt.Value);
            }
            this.Mode = (AlgorithmType)Enum.Parse(typeof(AlgorithmType), element.Attribute(ns + "Mode").Value);
            foreach (var childElement in element.Elements(ns + ImagingMethod.Element_Name))
            {
                Add(ImagingMethod.GetInstance(childElement, lightDataMode));
            }
        }

        public object Clone()
        {
            return Clone(false);
        }

        /// <summary>
        /// Builds a new instance rather than using MemberwiseClone, because a shallow copy of a
        /// List subclass would share its item storage. fullcopy is handed to each method's Clone,
        /// and the ICloneable Clone passes false.
        /// </summary>
        public ImagingAlgorithm Clone(bool fullcopy)
        {
            var obj = new ImagingAlgorithm();
            obj.Mode = this.Mode;
            obj.ClassifierName = this.ClassifierName;
            foreach (ImagingMethod method in this)
            {
                obj.Add(method.Clone(fullcopy));
            }
            return obj;
        }
    }
}
