/*
 * Holds an address and a size as two 64-bit values and moves them through a binary stream as a
 * 16-byte record, Address first.
 */
using System.IO;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public struct AddressInfo
    {
        public long Address { get; set; }// アドレス値
        public long Size { get; set; }// アドレス先の使用容量

        public void SetStream(BinaryWriter writer)
        {
            writer.Write(System.BitConverter.GetBytes(Address));
            writer.Write(System.BitConverter.GetBytes(Size));
        }

        /// <summary>
        /// Must read in the same order that SetStream writes.
        /// </summary>
        public static AddressInfo GetInstanceFromStream(BinaryReader reader)
        {
            return new AddressInfo()
            {
                Address = reader.ReadInt64(),
                Size = reader.ReadInt64()
            };
        }
    }
}
