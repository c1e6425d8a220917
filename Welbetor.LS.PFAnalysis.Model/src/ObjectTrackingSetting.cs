using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Object Tracking a designated Node setting object includes parameter.
    /// </summary>
    [Serializable]
    public class ObjectTrackingSetting : ICloneable
    {
        #region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
        public const string Element_Name = "ObjectTrackingSetting";
        /// <summary>
        /// Target Node Name
        /// </summary>
        /// <remarks>It depends a node name. always the reference node or object node.</remarks>
        private string targetNode;
        /// <summary>
        /// Target Node Type
        /// </summary>
		private NodeType targetNodeType;
        
        /// <summary>
        /// Target gate or ROI object designated by TargetNode
        /// </summary>
        private TimeAnalysisType tTarget;
        /// <summary>
        /// Object Region Parameter for gating or ROIParameter
        /// </summary>
        /// <see cref="GatingSetting.GatingType"/>
		private ObjectRegionTrackingParameter objectRegionTrackingParameter;

        #endregion

        #region Preperty

        /// <summary>
        /// Target Node Name
        /// </summary>
        /// <remarks>It depends a node name. always the reference node or object node.</remarks>
		public string TargetNode
        {
            get
            {
                return targetNode;
            }
            set
            {
                targetNode = value;
            }
        }
        /// <summary>
        /// Target Node Type
        /// </summary>
        public NodeType TargetNodeType
        {
            get
            {
                return targetNodeType;
            }
            set
            {
                targetNodeType = value;
            }
        }
        /// <summary>
        /// Target gate or ROI object designated by TargetNode
        /// </summary>
        public TimeAnalysisType TTarget
        {
            get { return tTarget; }
            set { tTarget = value; }
        }

        /// <summary>
        /// Object Region TrackingParameter for gating or ROIParameter
        /// </summary>
        /// <see cref="GatingSetting.GatingType"/>
        public ObjectRegionTrackingParameter ObjectRegionTrackingParameter
        {
            get
            {
                return objectRegionTrackingParameter;
            }
            set
            {
                objectRegionTrackingParameter = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static ObjectTrackingSetting GetInstance(XElement element)
        {
            // The new instance is filled in place, so a missing TargetNodeType or TTarget
            // attribute throws from Value rather than returning null as the summary says.
            ObjectTrackingSetting setting = new ObjectTrackingSetting();
            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return setting;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "TargetNode", TargetNode);
            element.SetAttributeValue(ns + "TargetNodeType", TargetNodeType);
            element.SetAttributeValue(ns + "TTarget", TTarget);
            if (this.ObjectRegionTrackingParameter != null)
            {
                element.Add(this.ObjectRegionTrackingParameter.GetElement());
            }
            return element;
        }

        /// <summary>
        /// An object set method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.TargetNode = (string)element.Attribute(ns + "TargetNode");
            // Enum.Parse is case-sensitive and throws on an unknown name, so renaming a NodeType
            // or TimeAnalysisType member breaks loading of files saved earlier.
            this.TargetNodeType = (NodeType)Enum.Parse(typeof(NodeType), element.Attribute(ns + "TargetNodeType").Value);
            this.TTarget = (TimeAnalysisType)Enum.Parse(typeof(TimeAnalysisType), element.Attribute(ns + "TTarget").Value);
            XElement objectTrackingParameterElement = element.Element(ns + "ObjectRegionTrackingParameter");
            // A missing ObjectRegionTrackingParameter element reads back as null, matching
            // GetElement, which writes the child only when it is set.
            this.ObjectRegionTrackingParameter = objectTrackingParameterElement != null ? ObjectRegionTrackingParameter.GetInstance(objectTrackingParameterElement) : null;
        }

        public object Clone()
        {
            // MemberwiseClone copies the strings and enums as they are; only the tracking
            // parameter is reference-shared, so it alone is cloned.
            ObjectTrackingSetting cp = this.MemberwiseClone() as ObjectTrackingSetting;
            cp.ObjectRegionTrackingParameter = this.ObjectRegionTrackingParameter == null ? null : this.ObjectRegionTrackingParameter.Clone() as ObjectRegionTrackingParameter;
            return cp;
        }

        #endregion
    }
}
