/*
 * Key of well ID, field and channel that compares by value, so two separately built keys with the
 * same three numbers find the same entry in a dictionary or hash set.
 */
namespace Welbetor.LS.PFData.MetaData.Manual
{
    class ImageSizeKey : System.IEquatable<ImageSizeKey> 
    {
        int wellID;
        int field;
        int ch;

        public ImageSizeKey(int wellID, int field, int ch)
        {
            this.wellID = wellID;
            this.field = field;
            this.ch = ch;
        }
        /// <summary>
        /// The setters change the hash, so a key already stored in a hash collection must not be
        /// modified.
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

        public int Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        public override string ToString()
        {
            return "Well" + wellID + " F" + field + " C" + ch;
        }


        public override int GetHashCode()
        {
            // Well ID and field are shifted by 24 and 12 bits before the XOR so the numbers mostly
            // fall in separate bit ranges; equal keys always hash equally.
            return (wellID << 24).GetHashCode() ^ (field << 12).GetHashCode() ^ ch.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A null or differently typed object fails the is test and compares unequal.
            if (!(obj is ImageSizeKey)) return false;
            return Equals((ImageSizeKey)obj);
        }

        public bool Equals(ImageSizeKey other)
        {
            return wellID == other.wellID && field == other.field && ch == other.ch;
        }
    }
}
