/*
 * Wraps MessagePackSerializer with the resolver order set once in the static constructor. It can
 * return a fresh array or a copy of the library's reusable buffer, write straight to a stream, or
 * hash exactly the bytes written.
 */
using System;
using MessagePack;
using MessagePack.Resolvers;
using SharedLogic.Extensions;

namespace SharedLogic {
    public class Serializer {
        /// <summary>
        /// Runs once before first use, making this composite resolver the library default.
        /// </summary>
        static Serializer() {
            CompositeResolver.RegisterAndSetAsDefault(
                MessagePack.Resolvers.GeneratedResolver.Instance,
                BuiltinResolver.Instance,
                AttributeFormatterResolver.Instance,
                PrimitiveObjectResolver.Instance);
        }

        public static byte[] Serialize<T>(T obj) {
            return MessagePackSerializer.Serialize(obj);
        }

        /// <summary>
        /// SerializeUnsafe returns a segment of a buffer the library reuses, so the bytes are
        /// copied out before another call can overwrite them.
        /// </summary>
        public static byte[] SerializeUnsafe<T>(T obj) {
            var serialize = MessagePackSerializer.SerializeUnsafe(obj);
            var result = new byte[serialize.Count];
            for (var i = 0; i < serialize.Count; i++) {
                result[i] = serialize.Array[serialize.Offset + i];
            }

            return result;
        }

        /// <summary>
        /// Writes straight from the reused buffer, so no intermediate array is made.
        /// </summary>
        public static void SerializeUnsafeToStream<T>(T obj, System.IO.Stream stream) {
            var serialize = MessagePackSerializer.SerializeUnsafe(obj);
            if (serialize.Array != null)
                stream.Write(serialize.Array, serialize.Offset, serialize.Count);
        }

        /// <summary>
        /// The hash covers exactly the bytes written; it is 0 when nothing was produced.
        /// </summary>
        public static void SerializeUnsafeToStream<T>(T obj, System.IO.Stream stream, out int hash) {
            var result = MessagePackSerializer.SerializeUnsafe(obj);
            if (result.Array != null) {
                stream.Write(result.Array, result.Offset, result.Count);
                hash = HashHelper.ComputeHash(result.Array, result.Offset, result.Count);
            } else {
                hash = 0;
            }
        }

        public static T Deserialize<T>(byte[] data) {
            return MessagePackSerializer.Deserialize<T>(data);
        }
    }
}
