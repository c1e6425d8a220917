/*
 * Keeps a root folder path, a subfolder search depth (default 2) and a history of root paths,
 * newest first and capped at 20 entries by AddRootPathHistory. It converts all of these to and
 * from an XML element in the PFSchemaUtil namespace. GetElement writes RootPath and
 * SearchSubfolderDepth as attributes and the history as a RootPathHistory child of Value elements,
 * and GetInstance reads the same layout back. GenDefault returns an instance whose RootPath is an
 * empty string rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class UserFolderInfo
    {
        #region 定数
        public const string Element_Name = "UserFolderInfo";
        public const string RootPathHistory_Element_Name = "RootPathHistory";
        public const string RootPathHistoryItem_Element_Name = "Value";
        #endregion

        /// <summary>
        /// The cap is enforced only by AddRootPathHistory. The RootPathHistory setter and XML
        /// loading accept longer lists, which stay that length until the next add trims them.
        /// </summary>
        private int maxHistoryCount = 20;
        #region プロパティ
        private string rootPath;
        public string RootPath { 
            get
            {
                return rootPath;
            }
            set
            {
                rootPath = value;
            }        
        }

        private int searchSubfolderDepth = 2;
        public int SearchSubfolderDepth
        {
            get
            {
                return searchSubfolderDepth;
            }
            set
            {
                searchSubfolderDepth = value;
            }
        }

        private List<string> rootPathHistory = new List<string>();
        public List<string> RootPathHistory 
        {
            get
            {
                return rootPathHistory;
            }
            set
            {
                rootPathHistory = value;
            }
        }

        public void AddRootPathHistory(string path)
        {
            if(path == null || path == "")
            {
                return;
            }

            // A path already in the list keeps its position rather than moving to the front, and
            // the match is exact and case-sensitive. For example, history [A, B] plus B stays [A,
            // B], while plus C becomes [C, A, B].
            if(!RootPathHistory.Contains(path))
            {
                RootPathHistory.Insert(0, path);
            }

            // Drops the oldest entries from the end. For example, adding a new path to 20 entries
            // gives 21, and the last one is removed.
            while(RootPathHistory.Count> maxHistoryCount)
            {
                RootPathHistory.RemoveAt(RootPathHistory.Count-1);
            }
        }
        /// <summary>
        /// Removes only the first matching entry; null or empty input is ignored, as in
        /// AddRootPathHistory.
        /// </summary>
        public void RemoveRootPathHistory(string path)
        {
            if (path == null || path == "")
            {
                return;
            }

            if (RootPathHistory.Contains(path))
            {
                RootPathHistory.Remove(path);
            }
        }
        #endregion

        #region メソッド

        #region s:XML
        #region s:static
        public static UserFolderInfo GetInstance(XElement element)
        {
            UserFolderInfo result = new UserFolderInfo();
            result.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return result;
        }
        #endregion

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "RootPath", this.RootPath);
            element.SetAttributeValue(ns + "SearchSubfolderDepth", this.SearchSubfolderDepth);
            element.Add(this.GetElementPathHistory(ns));

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.RootPath = (string)element.Attribute(ns + "RootPath");
            // Casting a missing attribute to int throws, so an element without
            // SearchSubfolderDepth cannot be loaded. A missing RootPath, in contrast, simply
            // becomes null.
            this.SearchSubfolderDepth = (int)element.Attribute(ns + "SearchSubfolderDepth");
            // If the RootPathHistory child is missing, GetInstancePathHistory receives null and
            // yields an empty history.
            this.RootPathHistory = GetInstancePathHistory(element.Element(ns + RootPathHistory_Element_Name));
        }
        #region s:履歴
        private XElement GetElementPathHistory(XNamespace ns)
        {
            XElement element = new XElement(ns + RootPathHistory_Element_Name);
            // Writes entries in list order, so index 0, the newest, becomes the first Value child
            // and reloads at index 0.
            for(int i=0; i<this.RootPathHistory.Count; i++)
            {
                element.Add(new XElement(ns + RootPathHistoryItem_Element_Name, this.RootPathHistory[i]));
            }
            return element;
            
        }
        #region s:static
        private static List<string> GetInstancePathHistory(XElement element)
        {
            List<string> pathHistory = new List<string>();
            if (element == null) return pathHistory;
            // Reads every child element regardless of its name, taking each one's text content.
            foreach(XElement e in  element.Elements())
            {
                pathHistory.Add((string)e);
            }
            return pathHistory;
        }
        #endregion
        #endregion
        #endregion

        #region s:static
        public static UserFolderInfo GenDefault()
        {
            UserFolderInfo userFolderInfo = new UserFolderInfo();
            userFolderInfo.RootPath = "";
            return userFolderInfo;
        }
        #endregion
        #endregion
    }


}
