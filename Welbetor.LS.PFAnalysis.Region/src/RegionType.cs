/*
 * Defines region kinds and parent-child cardinality as explicit integer codes.
 */
namespace Welbetor.LS.PFAnalysis.Region
{
    public enum RegionType
    {
        Binary = 0x1,
        Label = 0x2,
    }
    public enum RelationshipType
    {
        OneToOne = 0x0,
        OneToMany = 0x1,
    }
}
