/*
 * Holds eleven AddressInfo records, each an offset and size that locate one block of 2D
 * blob-feature data in a binary stream. SetStream writes the records one after another in a fixed
 * order, and CreateInstance reads them back in that same order. The two lists must therefore stay
 * in step: adding, removing or reordering a field in only one of them shifts every record that
 * follows. Both methods leave the caller's stream open and read or write at its current position.
 */
using System.IO;
using System.Text;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    internal struct OcvImageDataFeature2DAddressInfo
    {
        public AddressInfo LabelInfoListAddress;
        public AddressInfo BlobsMinXAddress;
        public AddressInfo BlobsMaxXAddress;
        public AddressInfo BlobsMinYAddress;
        public AddressInfo BlobsMaxYAddress;
        public AddressInfo BlobsContourPolygonAddress;
        public AddressInfo BlobsInternalContourPolygonAddress;
        public AddressInfo BlobsAreaAddress;
        public AddressInfo BlobsSumXAddress;
        public AddressInfo BlobsSumYAddress;
        public AddressInfo BlobsSumZAddress;
        /// <summary>
        /// Writes every record at the current stream position in declaration order. A reader must
        /// call CreateInstance at that same position to get the fields back.
        /// </summary>
        public void SetStream(Stream stream)
        {
            // The writer is created with leaveOpen true, so disposing it here does not close the
            // caller's stream.
            using (BinaryWriter bw = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                LabelInfoListAddress.SetStream(bw);
                BlobsMinXAddress.SetStream(bw);
                BlobsMaxXAddress.SetStream(bw);
                BlobsMinYAddress.SetStream(bw);
                BlobsMaxYAddress.SetStream(bw);
                BlobsContourPolygonAddress.SetStream(bw);
                BlobsInternalContourPolygonAddress.SetStream(bw);
                BlobsAreaAddress.SetStream(bw);
                BlobsSumXAddress.SetStream(bw);
                BlobsSumYAddress.SetStream(bw);
                BlobsSumZAddress.SetStream(bw);

                // Flushes so that the bytes are in the stream before it is handed back to the
                // caller.
                bw.Flush();
            }
        }
        /// <summary>
        /// Reads the records in exactly the order SetStream wrote them, so the stream must already
        /// be positioned at the start of the record block.
        /// </summary>
        public static OcvImageDataFeature2DAddressInfo CreateInstance(Stream stream)
        {
            OcvImageDataFeature2DAddressInfo info = new OcvImageDataFeature2DAddressInfo();
            // leaveOpen true keeps the caller's stream usable after the reader is disposed.
            using (BinaryReader br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                info.LabelInfoListAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsMinXAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsMaxXAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsMinYAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsMaxYAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsContourPolygonAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsInternalContourPolygonAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsAreaAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsSumXAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsSumYAddress = AddressInfo.GetInstanceFromStream(br);
                info.BlobsSumZAddress = AddressInfo.GetInstanceFromStream(br);
            }
            return info;
        }
    }
}
