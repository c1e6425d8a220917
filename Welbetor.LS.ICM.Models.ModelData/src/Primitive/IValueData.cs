/*
 * Named, cloneable value that exposes its runtime type and boxed value and writes itself to XML.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public interface IValueData : IValueObject, ICloneable
    {
        string Name { get; set; }
        Type ValueType { get; }
        object ValueObj { get; }

        XElement GetElement();
    }
}
