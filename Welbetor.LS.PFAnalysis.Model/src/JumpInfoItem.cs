/*
 * Holds node, tree and source names, the integers F, WellID, T and Z, and two sets of long IDs.
 * Clone first copies every scalar field through MemberwiseClone. It then replaces both sets with
 * new ones holding the same IDs, so the clone's sets can be edited without affecting the original.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.Model
{
    public class JumpInfoItem : ICloneable
    {
        #region メンバ変数
        private string nodeName;
        private string treeName;
        private string sourceName;
        private int f;
        private int wellID;
        private int t;
        private int z;
        /// <summary>
        /// Starts empty rather than null. Clone iterates both sets, so neither may be null when
        /// Clone is called.
        /// </summary>
        private HashSet<long> objectIds = new HashSet<long>();
        private HashSet<long> trackIDs = new HashSet<long>();
        #endregion

        #region プロパティ
        public string NodeName {
            get
            {
                return this.nodeName;
            }
            set
            {
                nodeName = value;
            }
        }
        public string TreeName { get
            {
                return this.treeName;
            }
            set
            {
                treeName = value;
            }
        }
        public string SourceName { get
            {
                return this.sourceName;
            }
            set
            {
                sourceName = value;
            }
        }
        public int F { get
            {
                return this.f;
            }
            set
            {
                f = value;
            }
        }
        public int WellID { get
            {
                return this.wellID;
            }
            set
            {
                wellID = value;
            }
        }
        public int T { get
            {
                return this.t;
            }
            set
            {
                t = value;
            }
        }
        public int Z { get
            {
                return this.z;
            }
            set
            {
                z = value;
            }
        }
        /// <summary>
        /// The setter stores the given set itself, so the caller and this item share it afterwards.
        /// </summary>
        public HashSet<long> ObjectIDs { get
            {
                return this.objectIds;
            }
            set
            {
                objectIds = value;
            }
        }
        public HashSet<long> TrackIDs { get
            {
                return this.trackIDs;
            }
            set
            {
                trackIDs = value;
            }
        }

        #endregion

        #region メソッド
        public object Clone()
        {
            // MemberwiseClone copies the strings and integers, but at this point the two sets are
            // still references shared with the original.
            JumpInfoItem item = this.MemberwiseClone() as JumpInfoItem;
            // Assigning fresh sets breaks that sharing, so adding or removing IDs on the clone
            // leaves the original untouched. For example, an original ObjectIDs of {3, 7} yields a
            // clone {3, 7} held in a different set.
            item.ObjectIDs = new HashSet<long>();
            foreach (long id in this.ObjectIDs)
            {
                item.ObjectIDs.Add(id);
            }
            item.TrackIDs = new HashSet<long>();
            foreach (long id in this.TrackIDs)
            {
                item.TrackIDs.Add(id);
            }

            return item;
        }
        #endregion
    }
}
