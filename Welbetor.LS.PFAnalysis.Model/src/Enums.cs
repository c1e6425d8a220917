/*
 * Declares four enums whose members have fixed numbers, some explicit and some implicit.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum InputSelectionType
    {
        /// <summary>
        /// PreviousSameObjectType takes the implicit value 0, so an unset InputSelectionType field
        /// reads as it.
        /// </summary>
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
        ApplyBlurFilterImage = 512,
        ApplySmoothingImage = 1024,
        PrevReferenceChannel = 4096,
    }

    public enum NodeType
    {
        Single,
        Link,
        Object,
    }

    public enum RelationshipType
    {
        OneToOne,
        OneToMany,
        Link = 12,
        Include = 13,
    }

    public enum SectionType
    {
        /// <summary>
        /// S2, S3 and S4 follow on as 2, 3 and 4, so no member is 0 and a default SectionType
        /// matches none of them.
        /// </summary>
        S1 = 1,
        S2, S3, S4,
    }
}
