/*
 * Extension shortcuts that forward to Serializer, so a byte array can deserialize itself and any
 * object can write itself to a stream.
 */
using System.IO;

namespace SharedLogic.Extensions {
    public static class SerializerExtensions {
        public static T Deserialize<T>(this byte[] data) {
            return Serializer.Deserialize<T>(data);
        }

        public static void SerializeUnsafeToStream<T>(this T obj, Stream stream) {
            Serializer.SerializeUnsafeToStream(obj, stream);
        }
    }
}
