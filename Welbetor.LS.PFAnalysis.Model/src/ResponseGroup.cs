/*
 * Holds one response group (name, caption, display color and an analysis range setting) and maps
 * it to and from XML. Name, Caption and Color are attributes, and the range setting is a child
 * element. The color is stored as text produced by WPF's ColorConverter and parsed back with the
 * same converter. Clone copies the name, caption and color struct and gives the copy its own range
 * setting object.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Windows.Media;
    using System.Xml.Linq;
    using Welbetor.LS.PF.ModelCommon;
    
    [Serializable]
    public class ResponseGroup : ICloneable
    {
        #region [constructor]

        #endregion

        #region [public property]

        public const string Element_Name = "ResponseGroup";

        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private string caption;
        public string Caption 
        {
            get { return this.caption; }
            set { this.caption = value; }
        }
        
        private Color color;
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        private AnalysisRangeSetting analysisRangeSetting;
        public AnalysisRangeSetting AnalysisRangeSetting
        {
            get { return this.analysisRangeSetting; }
            set { this.analysisRangeSetting = value; }
        }
        
        #endregion

        #region [public method]

        //XML 읽어들이는 method
        public static ResponseGroup  GetInstance(XElement element)
        {
            ResponseGroup ret = new ResponseGroup();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;
        }

        //XML 생성하는 method
        public XElement GetElement()
        {
            ColorConverter converter = new ColorConverter();
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);
            ret.SetAttributeValue(ns + "Name", this.Name);
            ret.SetAttributeValue(ns + "Caption", this.Caption);
            ret.SetAttributeValue(ns + "Color", converter.ConvertToString(this.Color));

            // AnalysisRangeSetting has no default value, so it must be set before this call. Clone
            // has the same requirement.
            ret.Add(this.AnalysisRangeSetting.GetElement());

            return ret;
        }

        //XML 설정하는 method
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");

            XAttribute colorElement = element.Attribute(ns + "Color");

            // A missing Color attribute leaves Color at its default value instead of failing. The
            // range setting, by contrast, is looked up and passed on even when its child is
            // absent, in which case it is passed as null.
            if(colorElement != null)
            {
                this.Color = (Color)ColorConverter.ConvertFromString((string)colorElement);
            }

            XElement analysisRangeSettingElement = element.Element(ns + "AnalysisRangeSetting");

            this.AnalysisRangeSetting = AnalysisRangeSetting.GetInstance(analysisRangeSettingElement);
        }
        #endregion
        
        public object Clone()
        {
            ResponseGroup clone = this.MemberwiseClone() as ResponseGroup;
            clone.AnalysisRangeSetting = this.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            return clone;
        }
    }
}
