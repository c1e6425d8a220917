using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFData.MetaData.CQ1;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// The user's defaults for converting measurement data into metadata.
    /// </summary>
    [Serializable]
    public class ConvertParameter : ICloneable
    {
        public const string Element_Name = "ConvertParameter";

        /// <summary>
        /// Initialised so GetElement, which dereferences it, works on a new instance; set to null,
        /// GetElement and Clone throw.
        /// </summary>
        public CQ1ConvertParameter CQ1ConvertParameter { get; set; } = new CQ1ConvertParameter();

        public static ConvertParameter GetInstance(XElement element)
        {
            var parameter = new ConvertParameter();
            var cq1 = element.Element(PFSchemaUtil.NS + CQ1ConvertParameter.Element_Name);
            // A missing child keeps the default instance instead of null.
            if (cq1 != null)
            {
                parameter.CQ1ConvertParameter = CQ1ConvertParameter.GetInstance(cq1);
            }
            return parameter;
        }

        public XElement GetElement()
        {
            return new XElement(PFSchemaUtil.NS + Element_Name, CQ1ConvertParameter.GetElement());
        }

        public static ConvertParameter GenDefault()
        {
            return new ConvertParameter();
        }

        public object Clone()
        {
            // Copies the nested parameter too, so the clone can change on its own.
            return new ConvertParameter { CQ1ConvertParameter = CQ1ConvertParameter.Clone() as CQ1ConvertParameter };
        }
    }

    /// <summary>
    /// The time mode a CQ1 measurement is converted with unless the user picks another.
    /// </summary>
    [Serializable]
    public class CQ1ConvertParameter : ICloneable
    {
        public const string Element_Name = "CQ1ConvertParameter";

        public CQ1MetaDataConvertParameter.ImagingTimeMode DefaultImagingTimeMode { get; set; }

        public static CQ1ConvertParameter GetInstance(XElement element)
        {
            var parameter = new CQ1ConvertParameter();
            var mode = element.Attribute(PFSchemaUtil.NS + "DefaultImagingTimeMode");
            // A missing attribute leaves the enum's zero value. Enum.Parse is case-sensitive and
            // throws on an unknown name; GetElement writes the member name, so saved files parse
            // back.
            if (mode != null)
            {
                parameter.DefaultImagingTimeMode = (CQ1MetaDataConvertParameter.ImagingTimeMode)Enum.Parse(typeof(CQ1MetaDataConvertParameter.ImagingTimeMode), mode.Value);
            }
            return parameter;
        }

        public XElement GetElement()
        {
            return new XElement(PFSchemaUtil.NS + Element_Name, new XAttribute(PFSchemaUtil.NS + "DefaultImagingTimeMode", DefaultImagingTimeMode));
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
