/*
 * Cloneable value that writes itself to an XML element under a name the caller supplies.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;

    public interface IValueObject : ICloneable
    {
        XElement GetElement(string elementName);
    }
}
