/*
 * Cloneable value that writes itself into an XML element with a given name.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public interface IValueObject : ICloneable
    {
        XElement GetElement(string elementName);
    }
}
