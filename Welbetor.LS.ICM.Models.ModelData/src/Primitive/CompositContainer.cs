using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 包含コンテナ
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class CompositContainer<T> : ICloneable
    {
        private T content;
        private List<CompositContainer<T>> children;

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public T Content
        {
            get { return this.content; }
            set { this.content = value; }
        }

        /// <summary>
        /// Gets or sets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public List<CompositContainer<T>> Children
        {
            get { return this.children; }
            set { this.children = value; }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Content is copied only as a reference or value, not cloned.
            CompositContainer<T> cloned = (CompositContainer<T>)this.MemberwiseClone();
            // Children may be null on a node; otherwise the copy recurses through the whole tree.
            if (this.Children != null)
            {
                cloned.Children = new List<CompositContainer<T>>();
                foreach (CompositContainer<T> item in this.Children)
                {
                    cloned.Children.Add((CompositContainer<T>)item.Clone());
                }
            }
            return cloned;
        }
    }
}
