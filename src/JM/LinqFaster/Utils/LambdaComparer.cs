/*
 * Comparers that order items by a key: each item passes through the selector and the key comparer
 * decides; the reverse version hands over the keys in swapped order, sorting descending.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JM.LinqFaster.Utils
{
    internal sealed class LambdaComparer<T, U> : IComparer<T>
    {
        private IComparer<U> comparer;
        private Func<T, U> selector;

        public LambdaComparer(Func<T, U> selector, IComparer<U> comparer)
        {
            this.comparer = comparer;
            this.selector = selector;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Compare(T x, T y)
        {
            // The selector runs once per argument on every comparison, so keys are recomputed
            // rather than cached during a sort.
            return comparer.Compare(selector(x), selector(y));
        }
    }

    internal sealed class ReverseLambdaComparer<T, U> : IComparer<T>
    {
        private IComparer<U> comparer;
        private Func<T, U> selector;

        public ReverseLambdaComparer(Func<T, U> selector, IComparer<U> comparer)
        {
            this.comparer = comparer;
            this.selector = selector;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Compare(T x, T y)
        {
            return comparer.Compare(selector(y), selector(x));
        }
    }
}
