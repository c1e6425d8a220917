/*
 * Stores the Y channel label image as text together with its minimum and maximum, and converts it
 * to and from an XML element that keeps Min and Max as attributes and the image text in an Image
 * child.
 */
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 領域分割Yチャネルのラベル画像に関する情報
    /// </summary>
    [System.Serializable]
    public class YImageInfo : System.ICloneable
    {
        public const string Element_Name = "YImageInfo";
        /// <summary>
        /// ラベル画像Yチャネル
        /// </summary>
        private string image;

        public string Image { get => image; set => image = value; }

        /// <summary>
        /// Yチャネルの最小値
        /// </summary>
        private float min;

        public float Min { get => min; set => min = value; }

        /// <summary>
        /// Yチャネルの最大値
        /// </summary>
        private float max;

        public float Max { get => max; set => max = value; }
        public static YImageInfo GetInstance(XElement element)
        {
            var res = new YImageInfo();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + Element_Name);
            res.SetAttributeValue(ns + "Min", this.Min);
            res.SetAttributeValue(ns + "Max", this.Max);
            
            XElement imageEle = new XElement(PFSchemaUtil.NS + "Image");
            // Image must be set before GetElement is called, since assigning null to
            // XElement.Value throws ArgumentNullException.
            imageEle.Value = this.Image;
            res.Add(imageEle);

            return res;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Min = (float)(float)element.Attribute(ns + "Min");
            this.Max = (float)(float)element.Attribute(ns + "Max");
            // Min, Max and the Image child are all required when reading; a missing one throws.
            this.Image = element.Element(ns + "Image").Value;
        }
        public object Clone()
        {
            // A shallow copy is a full copy here, as the fields are floats and an immutable
            // string.
            return this.MemberwiseClone() as YImageInfo;
        }
    }
}
