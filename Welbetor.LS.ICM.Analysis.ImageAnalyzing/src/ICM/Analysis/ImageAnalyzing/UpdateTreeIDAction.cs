/*
 * Copies generated unique and object IDs onto link trees and their nodes, and indexes the trees by
 * those IDs. It reads the template tree, a template path dictionary and the LinkTrees entry at
 * ObjectKey from the object dictionary. It also reads the UID and OID arrays stored for the
 * template tree's name and for each object named through LinkNameToObjectName. So it must run
 * after ID generation for those objects.
 */
using Welbetor.LS.ICM.Models.ModelData.Data;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    internal class UpdateTreeIDAction : IUpdateObjectDicAction
    {
        private string objectKey;

        public string ObjectKey
        {
            get
            {
                return this.objectKey;
            }
            set
            {
                this.objectKey = value;
            }
        }
        private Dictionary<string, string> linkNameToObjectName;
        public Dictionary<string, string> LinkNameToObjectName
        {
            get
            {
                return this.linkNameToObjectName;
            }
            set
            {
                this.linkNameToObjectName = value;
            }
        }
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            LinkTree templateTree = objectDic["TemplateTree"] as LinkTree;
            Dictionary<string, List<int>> templatePath = objectDic["TemplatePath"] as Dictionary<string, List<int>>;
            LinkTrees linkTrees = objectDic[this.objectKey] as LinkTrees;

            int[] uIDs = objectDic["UID" + templateTree.Name] as int[];
            int[] oIDs = objectDic["OID" + templateTree.Name] as int[];

            // Trees are looked up by keys 0 to Count - 1, and tree i takes the i-th generated IDs,
            // e.g. UIDs starting at 500 give tree 2 the UniqueID 502.
            for (int i = 0; i < linkTrees.TreeFromLinkIIDDic.Count; i++)
            {
                LinkTree tree = linkTrees.TreeFromLinkIIDDic[i];
                tree.UniqueID = uIDs[i];
                tree.ObjectID = oIDs[i];
                // Add throws on an existing ID, so running this twice on the same LinkTrees fails.
                linkTrees.TreeFromLinkUIDDic.Add(tree.UniqueID, tree);
                linkTrees.TreeFromLinkOIDDic.Add(tree.ObjectID, tree);
            }
            foreach (KeyValuePair<string, List<int>> pair in templatePath)
            {
                string tableName = pair.Key;
                List<int> path = pair.Value;
                // Each path key is a table name, mapped to the object name whose UID and OID
                // arrays are indexed by a node's IndexIndices.
                string objName = this.linkNameToObjectName[tableName];
                int[] objUIDs = objectDic["UID" + objName] as int[];
                int[] objOIDs = objectDic["OID" + objName] as int[];
                Dictionary<int, LinkTree> uIDDic = linkTrees.TreeFromNodeUIDDic[tableName];
                Dictionary<int, LinkTree> oIDDic = linkTrees.TreeFromNodeOIDDic[tableName];
                for (int i = 0; i < linkTrees.TreeFromLinkIIDDic.Count; i++)
                {
                    LinkTree tree = linkTrees.TreeFromLinkIIDDic[i];
                    INode node = tree.GetNode(path);
                    // New lists replace any earlier IDs; a node with IndexIndices [0, 3] gets
                    // objUIDs[0] and objUIDs[3] in that order.
                    node.UniqueIndices = new List<int>();
                    node.ObjectIndices = new List<int>();
                    foreach (int idx in node.IndexIndices)
                    {
                        node.UniqueIndices.Add(objUIDs[idx]);
                        node.ObjectIndices.Add(objOIDs[idx]);
                        // Each listed object maps back to its tree; the same object index in two
                        // trees makes Add throw on the repeated ID.
                        uIDDic.Add(objUIDs[idx], tree);
                        oIDDic.Add(objOIDs[idx], tree);
                    }
                }
            }
        }
        public override string ToString()
        {
            return "UpdateTreeIDAction Key:" + objectKey;
        }
    }
}
