/*
 * Identifies an image by timeline index, field and channel, with value equality and hashing so it
 * can act as a key in hash-based collections.
 */
using System;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
    class ImageSizeKey : IEquatable<ImageSizeKey>
    {
        private int timelineIndex;
        private int field;
        private int ch;

        public ImageSizeKey(int timelineIndex, int field, int ch)
        {
            this.timelineIndex = timelineIndex;
            this.field = field;
            this.ch = ch;
        }

        /// <summary>
        /// All three properties are settable, so changing one on a key already stored in a
        /// dictionary or set alters its hash and leaves that entry unreachable.
        /// </summary>
        public int TimelineIndex
        {
            get { return timelineIndex; }
            set { timelineIndex = value; }
        }
        public int Field
        {
            get { return field; }
            set { field = value; }
        }
        public int Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        public override string ToString()
        {
            return "TL" + timelineIndex + " F" + field + " C" + ch;
        }


        public override int GetHashCode()
        {
            // For (1, 2, 3) this gives 16777216 ^ 8192 ^ 3 = 16785411; a field or channel of 4096
            // or more overlaps the neighbouring bits, so distinct keys may share a hash.
            return ((timelineIndex << 24).GetHashCode() ^ (field << 12).GetHashCode() ^ ch.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            return obj is ImageSizeKey && Equals((ImageSizeKey)obj);
        }

        public bool Equals(ImageSizeKey other)
        {
            return (timelineIndex == other.timelineIndex &&
                field == other.field &&
                ch == other.ch);
        }
    }
}
