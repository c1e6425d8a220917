using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// FV Data
    /// </summary>
    [Serializable]
    public class FeatureVector : ICloneable
    {
        #region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
        public const string Element_Name = "FeatureVector";
        public const string Value_Element_Name = "Value";

        /// <summary>
        /// ラベル
        /// </summary>
        private int label;
        /// <summary>
        /// サンプル番号
        /// </summary>
        private int sampleIndex;
        /// <summary>
        /// データ
        /// </summary>
        private List<float> dataList = new List<float>();
        #endregion

        #region Methods
        /// <summary>
        /// ラベル
        /// </summary>
        public int Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
        /// <summary>
        /// サンプル番号
        /// </summary>
		public int SampleIndex
        {
            get
            {
                return sampleIndex;
            }
            set
            {
                sampleIndex = value;
            }
        }
        /// <summary>
        /// データ
        /// </summary>
		public List<float> DataList
        {
            get
            {
                return dataList;
            }
            set { dataList = value; }
        }
        /// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static FeatureVector GetInstance(XElement element)
        {
            FeatureVector vector = new FeatureVector();
            vector.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return vector;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Label", this.Label);
            element.SetAttributeValue(ns + "SampleIndex", this.SampleIndex);
            // The values are written as child elements after the attributes, one Value element per
            // item, in list order.
            SetElementDataList(element);
            return element;
        }

        /// <summary>
        /// An object set method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Label = (int)element.Attribute(ns + "Label");
            this.SampleIndex = (int)element.Attribute(ns + "SampleIndex");
            this.DataList = GetInstanceDataList(element);
        }
        /// <summary>
        /// マージ
        /// </summary>
        /// <param name="element"></param>
        private void SetElementDataList(XElement element)
        {
            for (int i = 0; i < this.DataList.Count; i++)
            {
                XElement node = new XElement(PFSchemaUtil.NS + Value_Element_Name);
                // Values are written in the invariant culture so a file reads back under any culture;
                // load still accepts values that older files wrote in the current culture.
                node.Value = this.DataList[i].ToString(CultureInfo.InvariantCulture);
                element.Add(node);
            }
        }
        private static List<float> GetInstanceDataList(XElement element)
        {
            List<float> dataList = new List<float>();
            // Every child element is taken as a value whatever its name or namespace, so any other
            // child added to FeatureVector would be parsed as a float and fail.
            foreach (XElement node in element.Elements())
            {
                // An empty or non-numeric value throws FormatException and aborts the whole load.
                float value;
                if (!Single.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    value = Single.Parse(node.Value);
                }
                dataList.Add(value);
            }
            return dataList;
        }

        public object Clone()
        {
            FeatureVector cp = this.MemberwiseClone() as FeatureVector;
            // A new list is made so the copy's data can change without touching the original; the
            // floats are values, so copying each one is enough.
            cp.DataList = new List<float>();
            foreach (float f in DataList)
            {
                cp.DataList.Add(f);
            }
            return cp;
        }

        #endregion
    }
}
