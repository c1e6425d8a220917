/*
 * Stores a gate's name, caption, parent and group name plus a list of long pairs, and moves them
 * to and from a stream. GetInstanceFromBinary and SetStream handle the four strings, then pass the
 * same stream to private helpers for the pair list, so strings and pairs must be read in the order
 * they are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// GateName
    /// GateCaption
    /// Parent
    /// GroupName
    /// </summary>
    public class ObjectsInGate
    {
        private string gateName = null;
        private string gateCaption = null;
        private string parent = null;
        private string groupName = null;
        /// <summary>
        /// Each entry is a pair of long values, serialized as Item1 then Item2.
        /// </summary>
        private List<Tuple<long, long>> indices = new List<Tuple<long, long>>();

        public string GateName { get { return gateName; } set { gateName = value; } }
        public string GateCaption { get { return gateCaption; } set { gateCaption = value; } }
        public string Parent { get { return parent; } set { parent = value; } }
        public string GroupName { get { return groupName; } set { groupName = value; } }
        public List<Tuple<long, long>> Indices { get { return indices; } set { indices = value; } }

        public override string ToString()
        {
            return "Name:" + gateName + ", Caption:" + gateCaption + ", ID Count:" + indices.Count;
        }

        /// <summary>
        /// A length of 0 reads back as null, so a null or empty string comes back as null; the pair
        /// list is then read from where the strings end.
        /// </summary>
        internal static ObjectsInGate GetInstanceFromBinary(Stream stream, Encoding encoding)
        {
            // Get Instance
            ObjectsInGate instance = new ObjectsInGate();

            // Reader
            BinaryReader brRead = new BinaryReader(stream, encoding, leaveOpen: true);

            int lenGateName = brRead.ReadInt32();
            instance.GateName = lenGateName == 0 ? null : encoding.GetString(brRead.ReadBytes(lenGateName));
            int lenGateCaption = brRead.ReadInt32();
            instance.GateCaption = lenGateCaption == 0 ? null : encoding.GetString(brRead.ReadBytes(lenGateCaption));
            int lenParent = brRead.ReadInt32();
            instance.Parent = lenParent == 0 ? null : encoding.GetString(brRead.ReadBytes(lenParent));
            int lenGroupName = brRead.ReadInt32();
            instance.GroupName = lenGroupName == 0 ? null : encoding.GetString(brRead.ReadBytes(lenGroupName));
            instance.FromStreamOfIndices(stream, encoding);

            /* dispose */
            brRead.Dispose();
            return instance;
        }

        /// <summary>
        /// Lengths go out through Write(int), four little-endian bytes that ReadInt32 reads back,
        /// and the string bytes are skipped when the length is 0. Example: a two-byte gate name
        /// writes length 2 then two bytes, and a null name writes four zero bytes. The pair list
        /// follows through a second writer on the same stream.
        /// </summary>
        internal void SetStream(Stream stream, Encoding encoding)
        {
            // Writer
            BinaryWriter brWrite = new BinaryWriter(stream, encoding, leaveOpen: true);

            // Write Data
            var gateName = this.gateName == null ? new byte[0] : encoding.GetBytes(this.gateName);
            brWrite.Write(gateName.Length);
            if (gateName.Length != 0) { brWrite.Write(gateName); }

            var gateCaption = this.gateCaption == null ? new byte[0] : encoding.GetBytes(this.gateCaption);
            brWrite.Write(gateCaption.Length);
            if (gateCaption.Length != 0) { brWrite.Write(gateCaption); }

            var parent = this.parent == null ? new byte[0] : encoding.GetBytes(this.parent);
            brWrite.Write(parent.Length);
            if (parent.Length != 0) { brWrite.Write(parent); }

            var groupName = this.groupName == null ? new byte[0] : encoding.GetBytes(this.groupName);
            brWrite.Write(groupName.Length);
            if (groupName.Length != 0) { brWrite.Write(groupName); }

            // ID 部分
            SetStreamOfIndices(stream, encoding);

            /* dispose */
            brWrite.Flush();
            brWrite.Dispose();
        }

        /// <summary>
        /// Appends to Indices rather than replacing it; when called from GetInstanceFromBinary the
        /// list starts empty.
        /// </summary>
        private void FromStreamOfIndices(Stream stream, Encoding encoding)
        {
            // Reader
            BinaryReader brRead = new BinaryReader(stream, encoding, leaveOpen: true);

            // Read Object Count
            int count = brRead.ReadInt32();

            // Read Object
            for (int i = 0; i < count; i++)
            {
                // C# evaluates constructor arguments left to right, so the first Int64 read
                // becomes Item1, matching the write order.
                Indices.Add(new Tuple<long, long>(brRead.ReadInt64(), brRead.ReadInt64()));
            }

            /* dispose */
            brRead.Dispose();
        }

        /// <summary>
        /// Writes an Int32 count and then each pair as two eight-byte values. Example: two pairs
        /// take 4 + 2 × 16 = 36 bytes.
        /// </summary>
        private void SetStreamOfIndices(Stream stream, Encoding encoding)
        {
            // Writer
            BinaryWriter brWrite = new BinaryWriter(stream, encoding, leaveOpen: true);

            // Write Data
            brWrite.Write(BitConverter.GetBytes(Indices.Count));
            foreach (var obj in Indices)
            {
                brWrite.Write(BitConverter.GetBytes(obj.Item1));
                brWrite.Write(BitConverter.GetBytes(obj.Item2));
            }

            /* dispose */
            brWrite.Flush();
            brWrite.Dispose();
        }
    }
}
