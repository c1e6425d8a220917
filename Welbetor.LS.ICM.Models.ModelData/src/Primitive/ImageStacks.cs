/*
 * Nested dictionaries hold image data. The outer stacks map a string or int key to an ImageStack,
 * and each ImageStack maps an int key to one image. NumberOfZStacks and NumberOfKeys are stored
 * values that nothing here derives from the contents, so whoever fills a stack must set them.
 * LabelInfo is a sortable, hashable pair of Z and label that reads and writes itself as an 8-byte
 * record.
 */
using System.Collections.Generic;
using System;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// キーにひとつのオステージ数情報を持っているインスタンスへのアクセスを
    /// 提供する辞書クラス。
    /// </summary>
    public class DetectImageStack<T> : Dictionary<string, ImageStack<T>>, IImageStack
    {
        /// <summary>
        /// オステージの個数を返す
        /// </summary>
        public int NumberOfZStacks { get; set; }

        /// <summary>
        /// キーの個数を返す
        /// </summary>
        public int NumberOfKeys { get; set; }
    }

    /// <summary>
    /// キーに対物レンズ番号と対応させているオステージ数情報を持っているインスタンス
    /// へのアクセスを提供する辞書クラス。
    /// </summary>
    public class ChannelImageStack<T> : Dictionary<int, ImageStack<T>>, IImageStack
    {
        /// <summary>
        /// オステージの個数を返す
        /// </summary>
        public int NumberOfZStacks { get; set; }

        /// <summary>
        /// キーの個数を返す
        /// </summary>
        public int NumberOfKeys { get; set; }
    }

    /// <summary>
    /// キーにオステージに対応させたインスタンスへのアクセスを
    /// 提供する辞書クラス。
    /// </summary>
    public class ImageStack<T> : Dictionary<int, T>
    {
        /// <summary>
        /// The getter returns this field and not the entry at key 0, so writing or removing key 0
        /// directly leaves MIPImage unchanged.
        /// </summary>
        T mipImage;
        /// <summary>
        /// MIP画像
        /// </summary>
        public T MIPImage
        {
            get
            {
                return this.mipImage;
            }
            // Keeps key 0 in step with the MIP image: a non-null value overwrites key 0 and null
            // removes it, so key 0 is not free for other images.
            set
            {
                this.mipImage = value;
                // For a value-type T this test is always true, so even a default value is stored
                // at key 0.
                if(value!=null)
                {
                    this[0] = value;
                }
                else if (value == null)
                {
                    if (this.ContainsKey(0))
                    {
                        this.Remove(0);
                    }
                }
            }
        }

        /// <summary>
        /// Held only in this field; unlike MIPImage, it is never placed in the dictionary.
        /// </summary>
        T sumImage;
        public T SumImage
        {
            get { return sumImage; }
            set { sumImage = value; }
        }
    }

    [Serializable]
    public struct LabelInfo : IComparable<LabelInfo>, IEquatable<LabelInfo>
    {
        /// <summary>
        /// オステージ番目号
        /// </summary>
        public readonly int Z;
        /// <summary>
        /// ラベル番目号
        /// </summary>
        public readonly uint Label2D;

        public LabelInfo(int z, uint label)
        {
            this.Z = z;
            this.Label2D = label;
        }

        /// <summary>
        /// 他のインスタンスと比較し、大小を決定。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(LabelInfo other)
        {
            // Orders by Z first and by label only on a tie, so (1, 9) sorts before (2, 0).
            int ret;
            int compare = this.Z.CompareTo(other.Z);
            if (compare != 0)
            {
                ret = compare;
            }
            else
            {
                ret = this.Label2D.CompareTo(other.Label2D);
            }
            return ret;
        }

        /// <summary>
        /// 等価性の比較
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(LabelInfo other)
        {
            return this.Z.Equals(other.Z) && this.Label2D.Equals(other.Label2D);
        }

        /// <summary>
        /// ハッシュコードを返す。
        /// </summary>
        /// <returns>
        /// int型のハッシュコードを返す。
        /// </returns>
        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so Z moves into the upper bits before it is mixed with
            // the label hash.
            return this.Z << 22 ^ this.Label2D.GetHashCode();
        }

        /// <summary>
        /// Writes Z and then Label2D as four bytes each, and GetInstanceFromStream reads them back
        /// in the same order.
        /// </summary>
        public void SetStream(System.IO.BinaryWriter writer)
        {
            writer.Write(System.BitConverter.GetBytes(Z));
            writer.Write(System.BitConverter.GetBytes(Label2D));
        }

        public static LabelInfo GetInstanceFromStream(System.IO.BinaryReader reader)
        {
            return new LabelInfo(reader.ReadInt32(), reader.ReadUInt32());
        }
    }
}
