namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Define the interface of ProjectionParameter.
    /// ProjectionParameter class should contain these functions or properties.
    /// </summary>
    public interface IProjectionParameter : ICloneable
    {
        /// <summary>
        /// Target says whether this parameter applies to Z, field or time point.
        /// </summary>
        ParameterTarget Target { get; }
        bool IsPriorityToFile { get; set; }
        XElement GetElement();
    }
}
