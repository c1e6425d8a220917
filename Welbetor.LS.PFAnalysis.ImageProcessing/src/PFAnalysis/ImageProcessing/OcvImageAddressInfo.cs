/*
 * Saves and restores a set of storage locations as a binary record: a count of image entries, that
 * many AddressInfo entries, then five single AddressInfo entries in a fixed order. SetStream and
 * CreateInstance must keep exactly the same field order, because nothing in the record labels its
 * fields. Both leave the caller's stream open, so one stream can carry this record followed by
 * other data.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 保存格納先を格納する構造体で保存／復元を行うカスタムクラスです。
    /// </summary>
    internal struct OcvImageAddressInfo
    {
        /// <summary>
        /// 読み込み用のイメージの保存情報
        /// </summary>
        public AddressInfo[] ImageAddress;

        /// <summary>
        /// ２次元素性値の保存情報
        /// </summary>
        public AddressInfo Feature2DAddress;

        /// <summary>
        /// 厳密領域のレーベル情報の保存情報
        /// </summary>
        public AddressInfo RepLabelAddress;

        /// <summary>
        /// Z方向の連結情報つまり領域ラベルリンクの保存情報
        /// </summary>
        public AddressInfo ZstackLinkAddress;

        /// <summary>
        /// Z方向及びチャネル方向の親子付けのラベリング結果の保存情報
        /// </summary>
        public AddressInfo ParentLabelAddress;

        /// <summary>
        /// チャネル間の領域ラベリング結果の保存情報
        /// </summary>
        public AddressInfo ChannelLinkAddress;

        /// <summary>
        /// ストリームに書き込みます。
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void SetStream(Stream stream)
        {
            // The leaveOpen argument set to true stops disposing the writer from closing the
            // caller's stream.
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // The count goes out as the four raw bytes from BitConverter, and CreateInstance
                // reads it back with ReadInt32.
                writer.Write(System.BitConverter.GetBytes(this.ImageAddress.Length));

                for (var i = 0; i < this.ImageAddress.Length; i++)
                {
                    this.ImageAddress[i].SetStream(writer);
                }

                // These five entries follow the image list in this order, and CreateInstance reads
                // them in the same order.
                this.Feature2DAddress.SetStream(writer);
                this.RepLabelAddress.SetStream(writer);
                this.ZstackLinkAddress.SetStream(writer);
                this.ParentLabelAddress.SetStream(writer);
                this.ChannelLinkAddress.SetStream(writer);

                // Flushing before the using block ends pushes any buffered bytes into the stream,
                // which stays open afterwards.
                writer.Flush();
            }
        }

        /// <summary>
        /// ストリームからインスタンスを作成します。
        /// </summary>
        /// <param name="stream">ストリーム</param>
        /// <returns>インスタンス</returns>
        public static OcvImageAddressInfo CreateInstance(Stream stream)
        {
            var info = default(OcvImageAddressInfo);

            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var length = reader.ReadInt32();
                // A negative count is rejected at once, before any loop or allocation.
                if (length < 0)
                {
                    throw new InvalidDataException("Invalid image address count.");
                }

                // On a seekable stream, a count larger than the number of bytes left cannot be
                // valid, so reading stops here before any entries are parsed.
                if (stream.CanSeek && length > stream.Length - stream.Position)
                {
                    throw new EndOfStreamException();
                }

                var imageAddress = new List<AddressInfo>();
                for (var i = 0; i < length; i++)
                {
                    imageAddress.Add(AddressInfo.GetInstanceFromStream(reader));
                }

                info.ImageAddress = imageAddress.ToArray();

                info.Feature2DAddress = AddressInfo.GetInstanceFromStream(reader);
                info.RepLabelAddress = AddressInfo.GetInstanceFromStream(reader);
                info.ZstackLinkAddress = AddressInfo.GetInstanceFromStream(reader);
                info.ParentLabelAddress = AddressInfo.GetInstanceFromStream(reader);
                info.ChannelLinkAddress = AddressInfo.GetInstanceFromStream(reader);
            }

            return info;
        }
    }
}
