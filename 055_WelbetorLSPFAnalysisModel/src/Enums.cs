namespace Welbetor.LS.PFAnalysis.Model
{
    public enum InputSelectionType
    {
        PreviousSameObjectType,
        UseReferenceNone = 1,
        ImageSourceOnly = 32,
        AllSameObjectType = 64,
        /// <summary>
        /// 65 is AllSameObjectType (64) plus UseReferenceNone (1), as 64 | 1.
        /// </summary>
        AllSameObjectTypeAndRefNone = 65,
        OnlySameObjectID = 128,
        RequireInput = 256,
    }

    public enum NodeType
    {
        Single,
        Link,
    }

    public enum RelationshipType
    {
        OneToOne,
        OneToMany,
    }

    public enum SectionType
    {
        S1 = 1,
        S2, S3, S4, 
    }
}
