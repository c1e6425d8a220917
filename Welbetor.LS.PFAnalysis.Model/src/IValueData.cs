/*
 * A named IValueObject that also exposes its runtime Type, its value as an object, and a
 * parameterless XML serializer.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;

    public interface IValueData : IValueObject
    {
        string Name { get; set; }
        Type ValueType { get; }
        object ValueObj { get; }
        XElement GetElement();
    }
}
