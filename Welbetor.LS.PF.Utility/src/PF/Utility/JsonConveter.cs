/*
 * Converts objects to and from JSON with DataContractJsonSerializer, always as UTF-8. It can
 * produce a string or an HTTP StringContent, and it can read a string back into a requested type.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;

namespace Welbetor.LS.PF.Utility
{
    public static class JsonConveter
    {
        public static string Serialize(Object graph)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                //オブジェクトをjsonに変換
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(graph.GetType());
                serializer.WriteObject(ms, graph);

                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static System.Net.Http.StringContent SerializeFormatStringContent(Object graph)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(graph.GetType());
                serializer.WriteObject(ms, graph);

                var message = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                // Marks the body as application/json in UTF-8 so it can be sent directly as an
                // HTTP request body.
                return new System.Net.Http.StringContent(message, Encoding.UTF8, @"application/json");
            }
        }

        public static T Deserialize<T>(string message)
        {
            // The string is turned back into UTF-8 bytes because the serializer reads only from a
            // stream.
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(message)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                // The JSON must fit T's data contract; otherwise ReadObject throws.
                return (T)serializer.ReadObject(ms);
            }
        }
    }
}
