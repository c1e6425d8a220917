/*
 * Turns link-tree results held in an object dictionary into column arrays and inserts them into
 * one feature table. Execution builds the columns with CreateValues and passes them, with
 * TableName, to a FeatureDBInsertAction on the same FeatureDB. The dictionary must hold an int ID
 * array under LinkObjectIDName and a LinkTrees entry under "LinkTrees" plus each TargetLinks key.
 */
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Models.ModelData.Data;
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    internal class FeatureDBWriteLinkDataAction
    {
        private string linkObjectIDName;
        public string LinkObjectIDName
        {
            get
            {
                return this.linkObjectIDName;
            }
            set
            {
                this.linkObjectIDName = value;
            }
        }

        private FeatureDB db;
        public FeatureDB DB
        {
            get
            {
                return this.db;
            }
            set
            {
                this.db = value;
            }
        }

        private string tableName;
        public string TableName
        {
            get
            {
                return this.tableName;
            }
            set
            {
                this.tableName = value;
            }
        }

        private Dictionary<string, List<string>> targetLinks;
        public Dictionary<string, List<string>> TargetLinks
        {
            get
            {
                return targetLinks;
            }
            set
            {
                this.targetLinks = value;
            }
        }
        public void Execution(Dictionary<string, object> objectDic)
        {
            if (this.db == null)
            {
                throw new Exception("Set DB Property");
            }
            if (this.tableName == null)
            {
                throw new Exception("Set InputParameter Property");
            }
            FeatureDBInsertAction usingInsertAction = new FeatureDBInsertAction();
            usingInsertAction.DB = db;
            // The insert action receives the table name, a null second parameter, then the column
            // dictionary, in that order.
            usingInsertAction.InputParameter = new object[] { tableName, null, CreateValues(objectDic) };
            usingInsertAction.Execution();
        }

        /// <summary>
        /// Builds an ID column plus one column per link name listed in TargetLinks, each as long as
        /// the ID array. An entry holds the UniqueID of the tree mapped to that object index, or -1
        /// if none is mapped.
        /// </summary>
        private Dictionary<string, Array> CreateValues(Dictionary<string, object> objectDic)
        {
            Dictionary<string, Array> valuesDic = new Dictionary<string, Array>();
            int[] idArray = (int[])objectDic[this.LinkObjectIDName];
            valuesDic.Add("ID", idArray);
            foreach (KeyValuePair<string, List<string>> pair in targetLinks)
            {
                LinkTrees linkTrees = (LinkTrees)objectDic["LinkTrees" + pair.Key];
                foreach (string item in pair.Value)
                {
                    // With 4 IDs and a tree dictionary {1: tree with UniqueID 7}, the column ends
                    // as [-1, 7, -1, -1].
                    int[] linkIDArray = new int[idArray.Length];
                    for (int i = 0; i < linkIDArray.Length; i++)
                    {
                        linkIDArray[i] = -1;
                    }
                    foreach (KeyValuePair<int, LinkTree> itemTree in linkTrees.TreeFromNodeIIDDic[item])
                    {
                        // Dictionary keys serve as array indices, so each must lie in 0 to
                        // idArray.Length - 1.
                        linkIDArray[itemTree.Key] = itemTree.Value.UniqueID;
                    }
                    // Dictionary.Add rejects duplicates, so a link name listed twice or equal to
                    // "ID" throws ArgumentException.
                    valuesDic.Add(item, linkIDArray);
                }
            }
            return valuesDic;
        }
        public override string ToString()
        {
            return "Insert:" + tableName;
        }
    }
}
