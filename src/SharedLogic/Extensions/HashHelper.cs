/*
 * Hashes byte arrays, strings, types and methods to int. It uses an xor-then-multiply loop over
 * bytes, followed by shift-and-add mixing. Type and method hashes go through the string hash,
 * whose results are cached. Two comparers and GetSharedMethods use these hashes to give a fixed
 * order that does not depend on reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using SharedLogic.Core;

namespace SharedLogic.Extensions {
    public static class HashHelper {
        /// <summary>
        /// вычисляет хеш массива, для защиты целостности данных, и валидации
        /// </summary>
        /// <param name="data">массив данных</param>
        /// <returns>хеш массива</returns>
        public static int ComputeHash(this byte[] data) {
            // The multiply depends on integer overflow wrapping. An empty array skips the loop,
            // and only the start value gets mixed.
            const int p = 16777619;
            var hash = unchecked((int) 2166136261);

            for (var i = 0; i < data.Length; i++)
                hash = (hash ^ data[i]) * p;

            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;

            return hash;
        }


        /// <summary>
        /// Same steps over a slice, so (data, 0, data.Length) matches the whole-array overload.
        /// </summary>
        public static int ComputeHash(this byte[] data, int offset, int length) {
            const int p = 16777619;
            var hash = unchecked((int) 2166136261);

            for (var i = offset; i < offset + length; i++)
                hash = (hash ^ data[i]) * p;

            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;

            return hash;
        }

        /// <summary>
        /// The hash is based on the type's string form, so types with the same string get the same
        /// hash.
        /// </summary>
        public static int ComputeHash(this Type type) {
            return type.ToString().ComputeHash();
        }

        /// <summary>
        /// Only the declaring type and the name are hashed, so overloads of one method share a
        /// hash.
        /// </summary>
        public static int ComputeHash(this MethodInfo mtd) {
            var fullName = mtd.DeclaringType + "." + mtd.Name;
            return fullName.ComputeHash();
        }

        static readonly ConcurrentDictionary<string, int> CalculatedHashses = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// A race between threads only recomputes the same value. Characters are encoded as
        /// big-endian UTF-16 before hashing.
        /// </summary>
        public static int ComputeHash(this string str) {
            if (!CalculatedHashses.ContainsKey(str))
                CalculatedHashses[str] = ComputeHash(Encoding.BigEndianUnicode.GetBytes(str));
            return CalculatedHashses[str];
        }
    }

    /// <summary>
    /// Sorts by descending hash; equal hashes compare as 0.
    /// </summary>
    public class MethodHashComparer : IComparer<MethodInfo> {
        public int Compare(MethodInfo x, MethodInfo y) {
            var xHash = x.ComputeHash();
            var yHash = y.ComputeHash();
            if (xHash > yHash)
                return -1;
            if (yHash > xHash)
                return 1;
            return 0;
        }
    }

    public static class ReflectionExtensions {
        internal static MethodInfo[] GetSharedMethods(this Type t) {
            // ~BindingFlags.Default sets every flag, so all methods marked with
            // SharedLogicCommandAttribute are found.
            var a = t.GetMethods(~BindingFlags.Default)
                .Where(c => c.GetCustomAttribute<SharedLogicCommandAttribute>() != null).ToArray();
            // Array.Sort is unstable, so methods whose hashes are equal have no fixed relative
            // order.
            Array.Sort(a, new MethodHashComparer());
            return a;
        }
    }

    public class TypeHashComparer : IComparer<Type> {
        public int Compare(Type x, Type y) {
            var xHash = x.ComputeHash();
            var yHash = y.ComputeHash();
            if (xHash > yHash)
                return -1;
            if (yHash > xHash)
                return 1;
            return 0;
        }
    }
}
