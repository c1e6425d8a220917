/*
 * Records which emission filter a channel uses: an optional filter wheel index and position, a
 * filter name, and a runtime EmissionFilter reference that is never written to XML. The optional
 * values are nullable so that their absence survives a write and read: GetElement omits null ones,
 * and SetValuesFromXElement leaves them null when the attribute is missing.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class EmissionFilterSetting : ICloneable
    {
        #region X書き込みのためのメンバ
        public  const string Element_Name = "EmissionFilterSetting";

        #endregion
    

        #region プロパティ
        public int? FilterWheelIndex
        {
            set { this.filterWheelIndex = value; }
            get { return this.filterWheelIndex; }
        }

        public int? FilterWheelPosition
        {
            set { this.filterWheelPosition = value; }
            get { return this.filterWheelPosition; }
        }

        /// <summary>
        /// フィルター名（＆型番など）
        /// </summary>
        public string Name
        { 
            set { this.name = value; }
            get { return this.name; }
        }

        [XmlIgnore]
        public EmissionFilter Target
        {
            set { this.target = value; }
            get { return this.target; }
        }

        /// <summary>
        /// Read from the linked EmissionFilter on each access; with no Target the result is 0.
        /// </summary>
        [XmlIgnore]
        public int WaveLength
        {
            get 
            {
                if (this.target != null)
                {
                    return this.target.WaveLength;
                }
                return 0; 
            }
        }
        #endregion

        #region publicメソッド
        public static EmissionFilterSetting GetInstance(XElement element)
        {
            EmissionFilterSetting ret = new EmissionFilterSetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Name is always passed, but a null Name leaves the attribute out, because
        /// SetAttributeValue with null removes it; it loads back as null.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            if (this.FilterWheelIndex.HasValue)
            {
                element.SetAttributeValue(ns + "FilterWheelIndex", this.FilterWheelIndex);
            }

            if (this.FilterWheelPosition.HasValue)
            {
                element.SetAttributeValue(ns + "FilterWheelPosition", this.FilterWheelPosition);
            }

            element.SetAttributeValue(ns + "Name", this.Name);

            return element;
        }
        /// <summary>
        /// Present wheel attributes must hold integers or the cast throws; a missing one keeps the
        /// property null rather than 0.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute atWheelIdx = element.Attribute(ns + "FilterWheelIndex");
            if (atWheelIdx != null) this.FilterWheelIndex = (int)atWheelIdx;

            XAttribute atWheelPos = element.Attribute(ns + "FilterWheelPosition");
            if (atWheelPos != null) this.FilterWheelPosition = (int)atWheelPos;

            this.Name = (string)element.Attribute(ns + "Name");
        }

        /// <summary>
        /// A shallow copy duplicates the nullable ints and shares the immutable name string, but
        /// the copy also shares the same Target object.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Memberメソッド
        #endregion

        private int? filterWheelIndex;

        /// <summary>
        /// FWSPXのみ利用
        /// </summary>
        private int? filterWheelPosition;

        /// <summary>
        /// フィルター名（＆型番など）
        /// </summary>
        private string name;

        private EmissionFilter target;

        
    }
}
