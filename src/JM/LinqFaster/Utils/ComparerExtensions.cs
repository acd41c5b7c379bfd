/*
 * Reverses a comparer by wrapping it in one that calls the original with its two arguments
 * swapped.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JM.LinqFaster.Utils
{
    internal static class ComparerExtensions
    {
        public static IComparer<T> Reverse<T>(this IComparer<T> comparer)
        {
            return new ComparerReverser<T>(comparer);
        }
    }

    internal sealed class ComparerReverser<T> : IComparer<T>
    {
        private readonly IComparer<T> wrappedComparer;

        public ComparerReverser(IComparer<T> wrappedComparer)
        {
            this.wrappedComparer = wrappedComparer;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Compare(T x, T y)
        {
            // Swapping arguments instead of negating the result avoids overflow when the wrapped
            // comparer returns int.MinValue.
            return wrappedComparer.Compare(y, x);
        }
    }
}
