using System;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// Marks a property that has to be set before the object is used; NeedsObject names the
    /// type of the object it needs. Written from its one caller (UdpController).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MustBeInitializedAttribute : Attribute
    {
        public Type NeedsObject { get; set; }
    }
}
