/*
 * Holds an ordered list of ImagingMethod entries together with an AlgorithmType mode, and maps
 * them to and from one XML element: the mode as an attribute, each method as a child built by its
 * own GetElement. Reading falls back to Advance when Mode is missing, the same default a new
 * instance starts with. Clone copies the mode and clones each method.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ImagingAlgorithm : List<ImagingMethod>, ICloneable
    {
        public const string Element_Name = "ImagingAlgorithm";

        AlgorithmType mode = AlgorithmType.Advance;

        public ImagingAlgorithm()
        { }

        public ImagingAlgorithm(IEnumerable<ImagingMethod> imagingMethod)
        {
            // A null sequence gives an empty list instead of the ArgumentNullException that
            // AddRange would throw.
            if (imagingMethod != null)
            {
                this.AddRange(imagingMethod);
            }
        }

        public AlgorithmType Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public static ImagingAlgorithm GetInstance(XElement element)
        {
            var p = new ImagingAlgorithm();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Mode", this.Mode);

            for (int i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var modeAttr = element.Attribute(ns + "Mode");
            // Enum.Parse throws ArgumentException for a present Mode value that names no
            // AlgorithmType member.
            this.Mode = modeAttr != null ? (AlgorithmType)Enum.Parse(typeof(AlgorithmType), modeAttr.Value) : AlgorithmType.Advance;

            // Every child element is passed to ImagingMethod.GetInstance whatever its name; unlike
            // ChannelList, there is no name filter here.
            foreach (var e in element.Elements())
            {
                this.Add(ImagingMethod.GetInstance(e));
            }
        }

        #region ICloneable メンバー

        public object Clone()
        {
            var r = new ImagingAlgorithm()
            {
                mode = this.mode
            };

            foreach (var item in this)
            {
                // Each method is cloned through its own Clone, so the copy's entries are separate
                // objects from the original's.
                r.Add((ImagingMethod)item.Clone());
            }

            return r;
        }

        #endregion
    }
}
