/*
 * Copies an object graph through a binary round trip in memory, so every object reached must be
 * serializable; NonSerialized fields, such as PostProcess's PropertyChanged handlers, come back
 * empty in the copy.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Welbetor.LS.CVPP.CVPPUtil
{
    /// <summary>
    /// Deep copy of a [Serializable] object through binary serialization.
    /// </summary>
    public static class Clone
    {
        public static T DeepCopy<T>(T target)
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, target);
                // Serialize leaves the stream at its end, so it is rewound before reading back.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
