using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// A graph parameter object.
    /// </summary>
    [Serializable]
    public class GraphParameter : ICloneable
    {
        #region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string Element_Name = "GraphParameter";
		/// <summary>
        /// XML File Element Name
        /// </summary>
		public const string XAxisFeature_Element_Name = "XAxisFeature";
		 /// <summary>
        /// XML File Element Name
        /// </summary>
		public const string YAxisFeature_Element_Name = "YAxisFeature";
		/// <summary>
        /// XML File Element Name
        /// </summary>
		public const string XAxis_Element_Name = "XAxis";
		/// <summary>
        /// XML File Element Name
        /// </summary>
		public const string YAxis_Element_Name = "YAxis";
        /// <summary>
        /// X横軸属性
        /// </summary>
        private FeatureSetting xAxisFeature;
        /// <summary>
        /// Y横軸属性
        /// </summary>
		private FeatureSetting yAxisFeature;
		/// <summary>
        /// X横軸最大・最小値
        /// </summary>
		private MinMax<decimal> xAxis;
        /// <summary>
        /// Y横軸最大・最小値
        /// </summary>
		private MinMax<decimal> yAxis;
		/// <summary>
		/// X横軸Log Scaleか
		/// </summary>
		private GraphScaleType graphScaleX;
		/// <summary>
		/// Y横軸Log Scaleか
		/// </summary>
		private GraphScaleType? graphScaleY;
        #endregion

		#region Properties

		/// <summary>
        /// X横軸属性
        /// </summary>
		public FeatureSetting XAxisFeature
        {
            get
            {
                return this.xAxisFeature;
            }
            set
            {
                this.xAxisFeature = value;
            }
        }
		/// <summary>
        /// Y横軸属性
        /// </summary>
		public FeatureSetting YAxisFeature
        {
            get
            {
                return this.yAxisFeature;
            }
            set
            {
                this.yAxisFeature = value;
            }
        }
		/// <summary>
        /// X横軸最大・最小値
        /// </summary>
		public MinMax<decimal> XAxis
        {
            get
            {
                return this.xAxis;
            }
            set
            {
                this.xAxis = value;
            }
        }

		/// <summary>
        /// Y横軸最大・最小値
        /// </summary>
		public MinMax<decimal> YAxis
        {
            get
            {
                return this.yAxis;
            }
            set
            {
                this.yAxis = value;
            }
        }
		/// <summary>
		/// X横軸Log Scaleか
		/// </summary>
		public GraphScaleType GraphScaleX
        {
            get
            {
                return graphScaleX;
            }
            set
            {
                graphScaleX = value;
            }
        }
		/// <summary>
		/// Y横軸Log Scaleか
		/// </summary>
        public GraphScaleType? GraphScaleY
        {
            get
            {
                return graphScaleY;
            }
            set
            {
                graphScaleY = value;
            }
        }
		#endregion
        
        #region Methods
        /// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static GraphParameter GetInstance(XElement element)
        {
            GraphParameter parameter = new GraphParameter();
            parameter.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return parameter;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
			element.SetAttributeValue(ns + "GraphScaleX", this.GraphScaleX);
			// GraphScaleY is nullable, so an unset Y scale writes no attribute, and on load a
			// missing attribute leaves it null.
			if (this.GraphScaleY.HasValue)
			{
				element.SetAttributeValue(ns + "GraphScaleY", this.GraphScaleY);
			}
			// The X feature and X axis are required and throw if null; the Y parts are optional,
			// which allows a one-axis graph such as the linear gate.
			element.Add(this.XAxisFeature.GetElement(XAxisFeature_Element_Name));
            if (this.YAxisFeature != null)
            {
                element.Add(this.YAxisFeature.GetElement(YAxisFeature_Element_Name));
            }
			element.Add(this.XAxis.GetElement(XAxis_Element_Name));
            if (this.YAxis != null)
            {
                element.Add(this.YAxis.GetElement(YAxis_Element_Name));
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
			this.GraphScaleX = (GraphScaleType)Enum.Parse(typeof(GraphScaleType), element.Attribute(ns + "GraphScaleX").Value);
			// An absent GraphScaleY leaves the default null rather than picking a scale.
			if (element.Attribute(ns + "GraphScaleY") != null)
			{
				this.GraphScaleY = (GraphScaleType)Enum.Parse(typeof(GraphScaleType), element.Attribute(ns + "GraphScaleY").Value);
			}

			// XAxisFeature and XAxis are always read; the Y counterparts become null when their
			// elements are missing, which mirrors GetElement.
			this.XAxisFeature = FeatureSetting.GetInstance(element.Element(ns + XAxisFeature_Element_Name));
            XElement yAxisFeatureElement = element.Element(ns + YAxisFeature_Element_Name);
            this.YAxisFeature = yAxisFeatureElement != null ? FeatureSetting.GetInstance(yAxisFeatureElement) : null;
            this.XAxis = MinMax<decimal>.GetInstance(element.Element(ns + XAxis_Element_Name));
            XElement yAxisElement = element.Element(ns + YAxis_Element_Name);
            this.YAxis = yAxisElement != null ? MinMax<decimal>.GetInstance(yAxisElement) : null;
        }

        public object Clone()
        {
            // The scale enums are copied by MemberwiseClone; the features and axis ranges are
            // cloned, with a null staying null.
            GraphParameter cp = this.MemberwiseClone() as GraphParameter;
            cp.XAxisFeature = this.XAxisFeature == null ? null : this.XAxisFeature.Clone() as FeatureSetting;
            cp.YAxisFeature = this.YAxisFeature == null ? null : this.YAxisFeature.Clone() as FeatureSetting;
            cp.XAxis = this.XAxis == null ? null : this.XAxis.Clone() as MinMax<decimal>;
            cp.YAxis = this.YAxis == null ? null : this.YAxis.Clone() as MinMax<decimal>;
            return cp;
        }

        #endregion
    }
}
