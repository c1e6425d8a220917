/*
 * Cloneable contract for a target node with a fixed name and relationship, plus an editable
 * caption and TrgetNode string.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    public interface ITargetNode : ICloneable
    {
        string Name { get; }
        string Caption { get; set; }
        string TrgetNode { get; set; }
        RelationshipType Relationship { get; }
    }
}
