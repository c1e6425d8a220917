/*
 * Writes the link numbers for each object. For every relation-tree key in targetLinks, it loads
 * the LinkTrees stored under "LinkTrees" plus that key. For each target name listed under that
 * key, it builds a column holding the UniqueID of the tree that each object index maps to. The ID
 * column comes from the array under LinkObjectIDName, and the rows go into tableName with no
 * shared static values.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBWriteLinkDataAction
    {
        private string linkObjectIDName;
                
        public string LinkObjectIDName
        {
            get { return linkObjectIDName; }
            set { linkObjectIDName = value; }
        }

        private FeatureDB db;
                
        public FeatureDB DB
        {
            get { return db; }
            set { db = value; }
        }

        //テーブル名
        private string tableName;

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        //関係木毎のキーに対して紐づける対象を登録
        private Dictionary<string, List<string>> targetLinks;

        public Dictionary<string, List<string>> TargetLinks
        {
            get { return targetLinks; }
            set { targetLinks = value; }
        }

        public void Execution(Dictionary<string, object> objectDic)
        {
            // Both database and table name are checked up front, but a null targetLinks is not
            // checked and fails later in CreateValues.
            if (db == null) throw new Exception("Set DB Property");
            if (tableName == null) throw new Exception("Set TableName Property");
            // No shared static values are passed, so every column comes from CreateValues.
            ResultObj resultObj = db.InsertData(tableName, (Dictionary<string, object>)null, CreateValues(objectDic));
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        private Dictionary<string, Array> CreateValues(Dictionary<string, object> objectDic)
        {
            Dictionary<string, Array> dic = new Dictionary<string, Array>();
            Array idArray = (Array)objectDic[LinkObjectIDName];
            dic.Add("ID", idArray);
            var enumerator = targetLinks.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LinkTrees linkTrees = (LinkTrees)objectDic["LinkTrees" + enumerator.Current.Key];
                var enumeratorInner = enumerator.Current.Value.GetEnumerator();
                while (enumeratorInner.MoveNext())
                {
                    // Each column starts at -1 for every object, so objects with no tree entry
                    // keep -1; 3 IDs with map {0: tree UniqueID 5, 2: tree UniqueID 8} give
                    // [5,-1,8].
                    long[] linkNos = new long[idArray.Length];
                    for (int i = 0; i < linkNos.Length; i++) { linkNos[i] = -1; }
                    // Each inner key is used as an index into the ID-length array, so it must lie
                    // in 0 to idArray.Length-1 or the write throws IndexOutOfRangeException.
                    foreach (KeyValuePair<int, LinkTree> kvp in linkTrees.TreeFromNodeIDDic[enumeratorInner.Current])
                    {
                        linkNos[kvp.Key] = kvp.Value.UniqueID;
                    }
                    // Add throws ArgumentException if the same target name appears under two
                    // relation-tree keys or is named "ID".
                    dic.Add(enumeratorInner.Current, linkNos);
                }
            }
            return dic;
        }

        public override string ToString()
        {
            return "Insert:" + tableName;
        }
    }
}
