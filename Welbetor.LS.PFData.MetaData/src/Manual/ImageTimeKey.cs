/*
 * Value key of well ID, field, Z index and channel; equality compares all four numbers, so keys
 * that differ only in Z are kept apart.
 */
namespace Welbetor.LS.PFData.MetaData.Manual
{
    class ImageTimeKey : System.IEquatable<ImageTimeKey> 
    {
        int wellID;
        int field;
        int z;
        int ch;

        public ImageTimeKey(int wellID, int field,  int z, int ch)
        {
            this.wellID = wellID;
            this.field = field;
            this.z = z;
            this.ch = ch;
        }
        /// <summary>
        /// Changing a property of a key already stored in a hash collection changes its hash and
        /// loses the entry.
        /// </summary>
        public int WellID
        {
            get { return wellID; }
            set { wellID = value; }
        }

        public int Field
        {
            get { return field; }
            set { field = value; }
        }

        public int Z
        {
            get { return z; }
            set { z = value; }
        }

        public int Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        public override string ToString()
        {
            return "Well" + wellID + " F" + field + " Z" + z + " C" + ch;
        }


        public override int GetHashCode()
        {
            // Well ID, field and Z are shifted by 27, 16 and 5 bits before the XOR so each mostly
            // occupies its own bit range; any collision only slows lookup, since Equals decides.
            return (wellID << 27).GetHashCode() ^ (field << 16).GetHashCode() ^ (z << 5).GetHashCode() ^ ch.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A null or differently typed object fails the is test and compares unequal.
            if (!(obj is ImageTimeKey)) return false;
            return Equals((ImageTimeKey)obj);
        }

        public bool Equals(ImageTimeKey other)
        {
            return wellID == other.wellID && field == other.field && z == other.z && ch == other.ch;
        }

    }
}
