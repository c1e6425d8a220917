namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Define the interface of region information.
    /// Region information class should contain these functions or properties.
    /// </summary>
    public interface IRegionInfo : ICloneable, IEquatable<IRegionInfo>
    {
        XElement GetElement();
        /// <summary>
        /// Fills this instance from an XML element, reading names in namespace ns.
        /// </summary>
        void SetValuesFromXElement(XElement element, XNamespace ns);
    }
}
