using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// One annotation file of a train setting and the image position it annotates. Path is
    /// relative to the train folder, e.g. "annotation\B0003R02C05T0001F0000Z0000.xml".
    /// </summary>
    [Serializable]
    public class AnnotationFile : ICloneable
    {
        public const string Element_Name = "AnnotationFile";

        public int BlockID { get; set; }
        public int WellID { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public string WellName { get; set; }
        public int FIndex { get; set; }
        public int TIndex { get; set; }
        public int ZIndex { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// The int casts throw when an attribute is missing or not an integer, so all seven number
        /// attributes are required. WellName and Path read as null when absent.
        /// </summary>
        public static AnnotationFile GetInstance(XElement element)
        {
            XNamespace ns = PFSchemaUtil.NS;
            return new AnnotationFile
            {
                BlockID = (int)element.Attribute(ns + "BlockID"),
                WellID = (int)element.Attribute(ns + "WellID"),
                Row = (int)element.Attribute(ns + "Row"),
                Column = (int)element.Attribute(ns + "Column"),
                WellName = (string)element.Attribute(ns + "WellName"),
                FIndex = (int)element.Attribute(ns + "FIndex"),
                TIndex = (int)element.Attribute(ns + "TIndex"),
                ZIndex = (int)element.Attribute(ns + "ZIndex"),
                Path = (string)element.Attribute(ns + "Path"),
            };
        }

        /// <summary>
        /// SetAttributeValue skips a null value, so a null WellName or Path writes no attribute and
        /// reads back as null again.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "BlockID", BlockID);
            element.SetAttributeValue(ns + "WellID", WellID);
            element.SetAttributeValue(ns + "Row", Row);
            element.SetAttributeValue(ns + "Column", Column);
            element.SetAttributeValue(ns + "WellName", WellName);
            element.SetAttributeValue(ns + "FIndex", FIndex);
            element.SetAttributeValue(ns + "TIndex", TIndex);
            element.SetAttributeValue(ns + "ZIndex", ZIndex);
            element.SetAttributeValue(ns + "Path", Path);
            return element;
        }

        public object Clone()
        {
            // All members are ints and strings, so a shallow copy shares nothing that can change.
            return MemberwiseClone();
        }
    }

    [Serializable]
    public class AnnotationFileList : List<AnnotationFile>, ICloneable
    {
        public const string Element_Name = "AnnotationFileList";

        public static AnnotationFileList GetInstance(XElement element)
        {
            var result = new AnnotationFileList();
            // Only direct children in the schema namespace count, in document order; with none the
            // list is empty.
            foreach (var item in element.Elements(PFSchemaUtil.NS + AnnotationFile.Element_Name))
            {
                result.Add(AnnotationFile.GetInstance(item));
            }
            return result;
        }

        public XElement GetElement()
        {
            var result = new XElement(PFSchemaUtil.NS + Element_Name);
            foreach (var item in this)
            {
                result.Add(item.GetElement());
            }
            return result;
        }

        public object Clone()
        {
            var ret = new AnnotationFileList();
            // Each entry is cloned, so editing the copy leaves this list's items alone.
            ret.AddRange(this.Select(item => item.Clone() as AnnotationFile));
            return ret;
        }
    }

    /// <summary>
    /// The part of the analysis the training images are clipped from: the link tree they belong to.
    /// </summary>
    [Serializable]
    public class TrainClipSetting : ICloneable
    {
        public const string Element_Name = "TrainClipSetting";

        public string TreeName { get; set; }

        public static TrainClipSetting GetInstance(XElement element)
        {
            // A missing attribute gives a null TreeName, which GetElement then leaves out.
            return new TrainClipSetting { TreeName = (string)element.Attribute(PFSchemaUtil.NS + "TreeName") };
        }

        public XElement GetElement()
        {
            var element = new XElement(PFSchemaUtil.NS + Element_Name);
            element.SetAttributeValue(PFSchemaUtil.NS + "TreeName", TreeName);
            return element;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
