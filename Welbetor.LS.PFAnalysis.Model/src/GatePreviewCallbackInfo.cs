/*
 * Carries two maps keyed by name, one of long ID arrays and one of float score arrays, and turns
 * them into a compact binary file and back. Save builds the whole image in memory with GetStream
 * and copies it to disk. Load opens the file and rebuilds an instance with FromStream, which reads
 * fields in exactly the order GetStream writes them. Each map and each array is preceded by an int
 * flag, 1 when present and 0 when null. Null arrays therefore survive a round trip, while a null
 * map comes back empty because the constructor creates both maps.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// This is an class for gate preview callback function.
    /// </summary>
    public class GatePreviewCallbackInfo:System.EventArgs
    {
        /// <summary>
        /// Version of current gate preview callback info.
        /// </summary>
        internal const int Current_Version = 1;
        /// <summary>
        /// Version of current gate preview callback info Version1.
        /// </summary>
        internal const int Version1 = 1;

        /// <summary>
        /// Gate preview binary file name
        /// </summary>
        public const string File_Name = "GatePreviewBinary";

        /// <summary>
        /// Construct a new GatePreviewCallbackInfo.
        /// </summary>
        public GatePreviewCallbackInfo()
        {
            // Both maps start empty rather than null, so FromStream can add to them directly.
            GateDic = new Dictionary<string, long[]>();
            GateScoreDic = new Dictionary<string, float[]>();
        }

        /// <summary>
        /// Resutl Key is Gate Name, Value is a list of IDs.
        /// </summary>
        public Dictionary<string, long[]> GateDic { get; set; }

        /// <summary>
        /// Gate Data
        /// </summary>
        public Dictionary<string, float[]> GateScoreDic { get; set; }

        /// <summary>
        /// Save bytes to fild.
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // FileMode.Create replaces any existing file at the path.
            FileStream filestream = new FileStream(path, FileMode.Create);
            var stream = GetStream();
            stream.CopyTo(filestream);
            filestream.Close();
            stream.Close();

        }

        /// <summary>
        /// Load gate preview info from file.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static GatePreviewCallbackInfo Load(string path)
        {
            // FileMode.Open throws if the file is missing. The using block closes the file even
            // though FromStream's reader is told to leave it open.
            using (var filestream = new FileStream(path, FileMode.Open))
            {
                return FromStream(filestream);
            }

        }

        /// <summary>
        /// Get File bytes
        /// </summary>
        /// <returns></returns>
        private MemoryStream GetStream()
        {
            var memStream = new MemoryStream();
            // leaveOpen is true so that closing the writer below does not close memStream, which
            // is returned to the caller.
            var writer = new BinaryWriter(memStream, encoding, true);
            // Layout example: a map with key "A" holding {5}, plus an empty score map, takes 45
            // bytes. That is version 4, flag 4, count 4, name length 4, name 1, array flag 4,
            // array length 8 and value 8, then score flag 4 and score count 4.
            writer.Write(System.BitConverter.GetBytes(Current_Version));

            int hasgatedic = GateDic == null ? 0 : 1;
            writer.Write(hasgatedic);

            if (GateDic != null)
            {
                writer.Write(System.BitConverter.GetBytes(GateDic.Keys.Count));
                foreach (var kvp in GateDic)
                {
                    var namebytes = System.Text.Encoding.UTF8.GetBytes(kvp.Key);
                    // Names are stored as a byte count followed by UTF-8 bytes, so the stored
                    // length is in bytes, not characters.
                    writer.Write(System.BitConverter.GetBytes(namebytes.Length));
                    writer.Write(namebytes);
                    LongArrayToBinary(kvp.Value, writer);
                }
            }

            int hasscoredic = GateScoreDic == null ? 0 : 1;
            writer.Write(hasscoredic);
            if (GateScoreDic != null)
            {
                writer.Write(System.BitConverter.GetBytes(GateScoreDic.Keys.Count));
                foreach (var kvp in GateScoreDic)
                {
                    var namebytes = System.Text.Encoding.UTF8.GetBytes(kvp.Key);
                    writer.Write(System.BitConverter.GetBytes(namebytes.Length));
                    writer.Write(namebytes);
                    FloatArrayToBinary(kvp.Value, writer);
                }
            }
            writer.Close();
            writer.Dispose();
            // Rewinding the stream lets Save's CopyTo start from the first byte instead of the
            // end.
            memStream.Position = 0;
            return memStream;
        }

        private static GatePreviewCallbackInfo FromStream(Stream stream)
        {
            var reader = new BinaryReader(stream, encoding, true);
            var info = new GatePreviewCallbackInfo();
            // The version is read to move past the header; its value does not change how the rest
            // is parsed.
            int version = reader.ReadInt32();
            if (reader.ReadInt32() == 1)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var length = reader.ReadInt32();
                    var bytes = reader.ReadBytes(length);
                    string name = System.Text.Encoding.UTF8.GetString(bytes);
                    var values = IDsFromBinary(reader);
                    // Add throws on a repeated name, which a file written from a dictionary does
                    // not contain.
                    info.GateDic.Add(name, values);
                }
            }
            if (reader.ReadInt32() == 1)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var length = reader.ReadInt32();
                    var bytes = reader.ReadBytes(length);
                    string name = System.Text.Encoding.UTF8.GetString(bytes);
                    var values = ScoresFromBinary(reader);
                    info.GateScoreDic.Add(name, values);
                }

            }

            // The reader was created with leaveOpen, so closing it leaves the caller's stream
            // open.
            reader.Close();
            reader.Dispose();
            return info;
        }
        private static void LongArrayToBinary(long[] ids, System.IO.BinaryWriter writer)
        {
            int hasarray = ids == null ? 0 : 1;
            writer.Write(hasarray);
            if (ids == null)
                return;
            // Array lengths are written as 64-bit values and read back with ReadInt64.
            writer.Write(System.BitConverter.GetBytes((long)ids.Length));

            foreach (var i in ids)
            {
                writer.Write(i);
            }


        }
        private static void FloatArrayToBinary(float[] scores, System.IO.BinaryWriter writer)
        {
            int hasarray = scores == null ? 0 : 1;
            writer.Write(hasarray);
            if (scores == null)
                return;
            writer.Write(System.BitConverter.GetBytes((long)scores.Length));
            foreach (var s in scores)
            {
                writer.Write(s);
            }
        }

        private static long[] IDsFromBinary(System.IO.BinaryReader reader)
        {
            var hasarray = reader.ReadInt32();
            if (hasarray == 0)
                return null;
            var length = reader.ReadInt64();
            // The array is sized from the stored length before any values are read. Every element
            // that follows must be present, or ReadInt64 throws at the end of the stream.
            var result = new long[length];
            for (long i = 0; i < length; i++)
            {
                var id = reader.ReadInt64();
                result[i] = id;
            }
            return result;
        }

        private static float[] ScoresFromBinary(System.IO.BinaryReader reader)
        {
            var hasarray = reader.ReadInt32();
            if (hasarray == 0)
                return null;
            var length = reader.ReadInt64();
            var result = new float[length];
            for (long i = 0; i < length; i++)
            {
                var id = reader.ReadSingle();
                result[i] = id;
            }
            return result;
        }

        /// <summary>
        /// This is the encoding handed to BinaryWriter and BinaryReader; names are encoded
        /// separately with UTF-8 before they are written.
        /// </summary>
        static Encoding encoding = Encoding.UTF8;
    }
}
