/*
 * Contract shared by RootNode, SubNode and ManyNode for the nodes of a LinkTree. Each node has
 * parallel index, object and unique ID lists and parent and child links. It supports lookup by a
 * path of child indices, structure cloning, XML output and adding itself to a name-to-path map.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public interface INode
    {
        string Name { get; set; }

        List<int> IndexIndices { get; set; }
        List<int> ObjectIndices { get; set; }
        List<int> UniqueIndices { get; set; }

        LinkTree Tree { get; set; }

        INode Parent { get; set; }

        List<INode> Children { get; set; }

        RelationshipType Relationship { get; }

        XElement GetElement();

        INode GetNode(List<int> path, int index);

        INode CloneStructure(LinkTree tree);

        void SetNodePath(ref Dictionary<string, List<int>> nodePath);
    }
}
