/*
 * Converts objects to and from JSON strings with DataContractJsonSerializer, using UTF-8 for the
 * bytes in both directions.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;


namespace LiftingGear_Windows.Strings
{
    public class JSon
    {
        /// <summary>
        /// T must be a type the data-contract serializer can read; a null string throws in GetBytes
        /// before any parsing starts.
        /// </summary>
        public static T Deserialize<T>(string jsonString)
        {
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            var serializer = new DataContractJsonSerializer(typeof(T));
            var objResponse = (T)serializer.ReadObject(ms);
            return objResponse;
        }

        public static string Serializer<T>(T t)
        {
            var stream = new MemoryStream();
            var serializer = new DataContractJsonSerializer(typeof(T));
            serializer.WriteObject(stream, t);
            // MemoryStream.ToArray still works after Close, so the stream can be closed before its
            // bytes are read.
            stream.Close();
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
