using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Tree node: a content value and a list of child nodes of the same type.
    /// </summary>
    [Serializable]
    public class CompositContainer<T>:ICloneable 
    {
        /// <summary>
        /// Content.
        /// </summary>
        public T Content
        {
            get { return this.content; }
            set { this.content = value; }
        }
        private T content = default(T);

        /// <summary>
        /// Children.
        /// </summary>
        public List<CompositContainer<T>> Children
        {
            get { return this.children; }
            set { this.children = value; }
        }
        private List<CompositContainer<T>> children = null;

        #region ICloneable メンバ
        /// <summary>
        /// 複製を取得.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            CompositContainer<T> newInstance = new CompositContainer<T>();

            //自身のメンバのコピー.
            newInstance = (CompositContainer<T>)this.MemberwiseClone();

            //Children.
            newInstance.Children = new List<CompositContainer<T>>();
            // A null Children list, its initial value, is cloned as an empty list.
            // Content is copied by reference.
            foreach (var child in this.Children ?? new List<CompositContainer<T>>())
            {
                // Recursive, so the whole subtree is copied; a cycle in the tree would recurse
                // without end.
                newInstance.Children.Add((CompositContainer<T>)child.Clone());
            }
            return newInstance;
        }
        #endregion
    }
}
