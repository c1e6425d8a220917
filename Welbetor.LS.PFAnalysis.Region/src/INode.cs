/*
 * Declares a LinkTree node contract: type key, index lists and info key, tree, parent and child
 * links with a relationship kind, stream output, lookup by path, structure cloning into a tree,
 * and path-map filling.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    public interface INode
    {
        int NodeTypeKey { get; }
        List<long> FeatureDataIndices { get; set; }
        int InfoKey { get; set; }
        List<int> ObjectIndices { get; set; }
        List<long> UniqueIndices { get; set; }

        #region Tree
        LinkTree Tree { get; set; }

        INode Parent { get; set; }

        List<INode> Children { get; set; }

        RelationshipType Relationship { get; }
        #endregion

        #region 流出／流入
        void SetStream(Stream stream, Encoding encoding);
        #endregion

        INode GetNode(List<int> path, int index);

        INode CloneStructure(LinkTree tree);

        void SetNodePath(ref Dictionary<int, List<int>> nodePath);
    }
}
