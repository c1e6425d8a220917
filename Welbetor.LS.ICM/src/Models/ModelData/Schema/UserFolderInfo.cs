/*
 * Keeps the user folder root path and a most-recent-first history of root paths capped at twenty
 * entries, and saves both in a UserFolderInfo element with the history as Value children.
 * AddRootPathHistory and RemoveRootPathHistory maintain the history and raise
 * ChangeRootPathHistory, which also fires whenever the whole list is replaced. Loading goes
 * through GetInstance, which reads the root path and the history and replaces the list through the
 * property setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ユーザーフォルダー情報
    /// </summary>
    [Serializable]
    public class UserFolderInfo
    {
        public const string Element_Name = "UserFolderInfo";

        public const string RootPathHistory_Element_Name = "RootPathHistory";
        public const string RootPathHistoryItem_Element_Name = "Value";

        /// <summary>
        /// 最大履歴数
        /// </summary>
        private int maxHistoryCount = 20;

        /// <summary>
        /// ユーザーフォルダーのルートパス
        /// </summary>
        private string rootPath;

        /// <summary>
        /// ルートパス履歴の変更
        /// </summary>
        public event Action ChangeRootPathHistory = () => { };

        /// <summary>
        /// ユーザーフォルダーのルートパス
        /// </summary>
        public string RootPath
        {
            get
            {
                return this.rootPath;
            }

            set
            {
                this.rootPath = value;
            }
        }

        /// <summary>
        /// ルートパスの履歴
        /// </summary>
        private List<string> rootPathHistory = new List<string>();
        /// <summary>
        /// Edits made directly on the returned list do not raise ChangeRootPathHistory; only the
        /// setter and the Add and Remove methods do. The setter takes the list as given, without
        /// applying the twenty-entry cap.
        /// </summary>
        public List<string> RootPathHistory
        {
            get
            {
                return this.rootPathHistory;
            }

            set
            {
                this.rootPathHistory = value;
                // The event starts with an empty handler, so it can be invoked here without a null
                // check.
                this.ChangeRootPathHistory();
            }
        }


        /// <summary>
        /// ルートパスを追加する。
        /// </summary>
        /// <param name="path"></param>
        public void AddRootPathHistory(string path)
        {
            // Null or empty paths are ignored and raise no event.
            if (path == null || path == "")
            {
                return;
            }

            // A path already present is not moved to the front. For example, with history A, B,
            // adding B leaves A, B, and adding C gives C, A, B. Comparison is plain string
            // equality, so paths that differ only in case are separate entries.
            if (!this.RootPathHistory.Contains(path))
            {
                this.RootPathHistory.Insert(0, path);
            }

            // Trims the oldest entries from the end, so with twenty entries, adding a new path
            // drops the last one.
            while (this.RootPathHistory.Count > this.maxHistoryCount)
            {
                this.RootPathHistory.RemoveAt(this.RootPathHistory.Count - 1);
            }

            // Raised even when the path was already present and nothing changed.
            this.ChangeRootPathHistory();
        }

        /// <summary>
        /// ルートパスを削除
        /// </summary>
        /// <param name="path"></param>
        public void RemoveRootPathHistory(string path)
        {
            if (path == null || path == "")
            {
                return;
            }

            if (this.RootPathHistory.Contains(path))
            {
                // Removes the first match; the event fires only when a removal actually happened.
                this.RootPathHistory.Remove(path);
                this.ChangeRootPathHistory();
            }

        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static UserFolderInfo GetInstance(XElement element)
        {
            var value = new UserFolderInfo();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // A null RootPath writes no attribute and reads back as null.
            element.SetAttributeValue(ns + "RootPath", this.RootPath);
            element.Add(GetElementPathHistory(ns));

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.RootPath = (string)element.Attribute(ns + "RootPath");
            // A missing history element gives an empty list, and the setter raises the event
            // during loading.
            this.RootPathHistory = GetInstancePathHistory(element.Element(ns + RootPathHistory_Element_Name));
        }

        private XElement GetElementPathHistory(XNamespace ns)
        {
            var element = new XElement(ns + RootPathHistory_Element_Name);

            for (var i = 0; i < this.RootPathHistory.Count; i++)
            {
                // Items are written in list order, so the most recent path comes first and is read
                // back first.
                element.Add(new XElement(ns + RootPathHistoryItem_Element_Name, RootPathHistory[i]));
            }

            return element;
        }

        /// <summary>
        /// Every child is read whatever its name or namespace. A missing RootPathHistory element
        /// passes null here and yields an empty history.
        /// </summary>
        private static List<string> GetInstancePathHistory(XElement element)
        {
            var list = new List<string>();
            if (element == null) return list;

            foreach (var item in element.Elements())
            {
                list.Add((string)item);
            }

            return list;
        }

        public static UserFolderInfo GenDefault()
        {
            // Starts with a null root path and an empty history.
            var ret = new UserFolderInfo();

            return ret;
        }
    }
}
