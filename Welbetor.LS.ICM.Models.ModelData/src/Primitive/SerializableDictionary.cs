using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// XMLシリアライズ可能なDictionary
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    public class SerializableDictionary<Tkey, Tvalue> : Dictionary<Tkey, Tvalue>, IXmlSerializable
    {
        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            // No schema is supplied; the XML shape is defined only by ReadXml and WriteXml.
            return null;
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void ReadXml(XmlReader reader)
        {
            // A single serializer handles every pair; each pair is written and read as its own
            // KeyValue element.
            var serializer = new XmlSerializer(typeof(KeyValue));
            bool wasEmpty = reader.IsEmptyElement;
            // Reading past the start tag must happen before the empty check, so that an empty
            // element is consumed and the reader is left after it.
            reader.Read();
            if (wasEmpty)
            {
                return;
            }
            // Reads pairs until the wrapper's end tag; a duplicate key makes Add throw and stops
            // the load.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                var pair = serializer.Deserialize(reader) as KeyValue;
                if (pair != null)
                {
                    Add(pair.Key, pair.Value);
                }
            }
            // Consumes the wrapper's end tag so the caller's reader continues with the next
            // sibling.
            reader.Read();
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            var serializer = new XmlSerializer(typeof(KeyValue));

            // Pairs are written in dictionary enumeration order, which is what the reader sees on
            // load.
            foreach (Tkey key in this.Keys)
            {
                serializer.Serialize(writer, new KeyValue(key, this[key]));
            }
        }

        /// <summary>
        /// IXmlSerializabeなクラスが使用するKeyValue
        /// </summary>
        public class KeyValue
        {
            private Tkey key;
            private Tvalue value;

            /// <summary>
            /// Initializes a new instance of the <see cref="KeyValue"/> class.
            /// </summary>
            public KeyValue()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KeyValue"/> class.
            /// </summary>
            /// <param name="key">The key.</param>
            /// <param name="value">The value.</param>
            public KeyValue(Tkey key, Tvalue value)
            {
                this.Key = key;
                this.Value = value;
            }

            /// <summary>
            /// Gets or sets the key.
            /// </summary>
            /// <value>The key.</value>
            public Tkey Key
            {
                get { return this.key; }
                set { this.key = value; }
            }

            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            /// <value>The value.</value>
            public Tvalue Value
            {
                get { return this.value; }
                set { this.value = value; }
            }
        }
    }
}
