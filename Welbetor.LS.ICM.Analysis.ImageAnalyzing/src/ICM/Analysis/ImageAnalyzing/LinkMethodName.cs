/*
 * Names link methods: tree creation, plus inclusion and neighbor, each with a to-many form.
 */
namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public enum LinkMethodName
    {
        CreateLinkTrees,
        Include,
        IncludeToMany,
        Neighbor,
        NeighborToMany
    }
}
