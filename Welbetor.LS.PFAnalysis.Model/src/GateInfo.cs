/*
 * Models one gate and converts it to and from a namespaced XML element. GetInstance builds an
 * empty object and fills it from the attributes and the first child element. GetElement writes the
 * same attributes back and appends the parameter's own element, so reader and writer must agree on
 * attribute names. The parameter object is held through IGateParameter and exposed again through
 * typed accessors. Clone and the equality members treat the parameter as part of the value when it
 * is present.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class GateInfo : ICloneable, IEquatable<GateInfo>
    {
        public const string Element_Name = "GateInfo";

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

        /// <summary>
        /// Red is the default, and it stays when the XML being read has no Color attribute.
        /// </summary>
        private Color color = Colors.Red;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        private string parentNode;
        public string ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        private string graphName;
        public string GraphName
        {
            get { return graphName; }
            set { graphName = value; }
        }

        private GateAnalysisType gateAnalysis;
        public GateAnalysisType GateAnalysis
        {
            get { return gateAnalysis; }
            set { gateAnalysis = value; }
        }

        /// <summary>
        /// Holds one gate parameter of any concrete type; every typed property below reads this
        /// same field.
        /// </summary>
        private IGateParameter gateParamter;
        public IGateParameter GateParamter
        {
            get { return gateParamter; }
            set { gateParamter = value; }
        }

        /// <summary>
        /// Each typed accessor uses as, so it returns null unless the stored parameter is that type
        /// or derives from it. With a PolygonParameter stored, LinearParameter gives null and
        /// PolygonParameter gives the object.
        /// </summary>
        public LinearParameter LinearParameter
        {
            get { return gateParamter as LinearParameter; }
        }

        public QuadtreeParameter QuadtreeParameter
        {
            get { return gateParamter as QuadtreeParameter; }
        }

        public QuadtreeWithHingeParameter QuadtreeWithHingeParameter
        {
            get { return gateParamter as QuadtreeWithHingeParameter; }
        }

        public PolygonParameter PolygonParameter
        {
            get { return gateParamter as PolygonParameter; }
        }

        public RectangleParameter RectangleParameter
        {
            get { return gateParamter as RectangleParameter; }
        }

        public EllipseParameter EllipseParameter
        {
            get { return gateParamter as EllipseParameter; }
        }

        public LogicGateParameter LogicGateParameter
        {
            get { return gateParamter as LogicGateParameter; }
        }

        public MLImageParameter MLImageParameter
        {
            get { return gateParamter as MLImageParameter; }
        }

        public MLFeatureParameter MLFeatureParameter
        {
            get { return gateParamter as MLFeatureParameter; }
        }

        public DeepImageParameter DeepImageParameter
        {
            get { return gateParamter as DeepImageParameter; }
        }


        /// <summary>
        /// lightDataMode is passed down to the parameter's own reader.
        /// </summary>
        public static GateInfo GetInstance(XElement element, bool lightDataMode = false)
        {
            GateInfo instance = new GateInfo();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            // Color is written as text by ColorConverter and read back with ConvertFromString, so
            // the two must use the same text form.
            ColorConverter colorConv = new ColorConverter();

            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // SetAttributeValue with a null value writes no attribute, so a null Name, Caption,
            // ParentNode or GraphName is absent from the XML and reads back as null.
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "Color", colorConv.ConvertToString(this.Color));
            element.SetAttributeValue(ns + "ParentNode", this.ParentNode);
            element.SetAttributeValue(ns + "GraphName", this.GraphName);
            element.SetAttributeValue(ns + "GateAnalysis", this.GateAnalysis);
            // A gate without a parameter yields an element with attributes only, and reading that
            // element back leaves GateParamter null.
            if (gateParamter != null)
            { element.Add(gateParamter.GetElement(lightDataMode)); }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            var colorAtt = element.Attribute(ns + "Color");
            if (colorAtt != null)
            {
                this.Color = (Color)ColorConverter.ConvertFromString((string)colorAtt);
            }
            this.ParentNode = (string)element.Attribute(ns + "ParentNode");
            this.GraphName = (string)element.Attribute(ns + "GraphName");
            // GateAnalysis is required: reading fails here when the attribute is missing, and its
            // text must match a GateAnalysisType member name.
            this.GateAnalysis = (GateAnalysisType)Enum.Parse(typeof(GateAnalysisType), element.Attribute(ns + "GateAnalysis").Value);
            var baseType = typeof(IGateParameter);
            // Only the first child node is read, and it is expected to be the parameter element.
            var child = (XElement)element.FirstNode;
            if (child != null)
            {
                // The concrete type is found by the element's local name. An element named
                // PolygonParameter maps to a class of that name in the namespace IGateParameter is
                // declared in, and that class needs a parameterless constructor for
                // Activator.CreateInstance.
                var type = Type.GetType(baseType.Namespace + "." + child.Name.LocalName);
                this.GateParamter = (IGateParameter)Activator.CreateInstance(type);
                this.GateParamter.SetValuesFromXElement(child, ns, lightDataMode);
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies the strings, the enum and the value-type Color. Only the
            // parameter is cloned separately, so the copy does not share it.
            var obj = (MemberwiseClone() as GateInfo);
            obj.GateParamter = (this.GateParamter == null) ? null : (this.GateParamter.Clone() as IGateParameter);
            return obj;
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that EqualsWithoutParameter compares, so objects equal
            // under either rule get the same hash.
            return ParentNode.GetHashCode() ^ Name.GetHashCode() ^ GateAnalysis.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is GateInfo) && Equals((obj as GateInfo));
        }

        /// <summary>
        /// When this gate has a parameter, the parameter's Equals decides along with the three key
        /// fields. Otherwise only the key fields are compared.
        /// </summary>
        public bool Equals(GateInfo other)
        {
            // If gateParameter is null, compare without gateParameter.
            return (this.GateParamter != null) ? 
                (
                   (this.ParentNode == other.ParentNode)
                && (this.Name == other.Name)
                && (this.GateAnalysis == other.GateAnalysis)
                && (this.GateParamter.Equals(other.GateParamter))) :
                    EqualsWithoutParameter(other);
        }

        /// <summary>
        /// Compateability with 3.6.0 or earlier
        /// </summary>
        public bool EqualsWithoutParameter(GateInfo other)
        {
            // Caption, Color and GraphName take part in neither comparison, so gates that differ
            // only in those are equal.
            return (this.ParentNode == other.ParentNode)
                && (this.Name == other.Name)
                && (this.GateAnalysis == other.GateAnalysis);
        }
    }
}
