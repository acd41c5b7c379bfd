/*
 * Helpers for lists and enumerables that pick or remove random items with Unity's random
 * generator, check index bounds and swap elements.
 */
using System.Collections.Generic;
using System.Linq;

public static class ArraysExtensions
{
    public static T PeekRandomItem<T>(this List<T> list)
    {
        if (list.IsNullOrEmpty()) return default;

        // The int overload of Range excludes its maximum, so the index falls in 0..Count-1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T PopRandomItem<T>(this List<T> list)
    {
        T elemento = list.PeekRandomItem();
        // Remove drops the first element equal to the pick, which is not necessarily the one at
        // the chosen index.
        list.Remove(elemento);
        return elemento;
    }

    public static bool IsNullOrEmpty<T>(this List<T> list)
    {
        return list == null || list.Count == 0;
    }

    public static bool IsInRange<T>(this IList<T> list, int idx)
    {
        return idx >= 0 && idx <  list.Count;
    }

    public static void Swap<T>(this IList<T> list, int indexA, int indexB)
    {
        // If either index is out of range, nothing is swapped.
        if (list.IsInRange(indexA) && list.IsInRange(indexB))
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
        }
    }

    public static T PeekRandomItem<T>(this IEnumerable<T> collection) =>
        collection.ElementAtOrDefault(UnityEngine.Random.Range(0, collection.Count()));
}
