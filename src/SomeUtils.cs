/*
 * Holds two small helpers: an in-place list shuffle that uses one shared System.Random, and a
 * generic Clamp extension for IComparable types.
 */
using System.Collections.Generic;

public static class SomeUtils
{
    private static System.Random _random = new System.Random();
    
    /// <summary>
    /// Swaps each position with a random index drawn from the whole list, changing and returning
    /// the same list. Empty and single-item lists come back unchanged.
    /// </summary>
    public static List<T> RandomChilds<T>(List<T> someList)
    {
        for (int i = 0; i < someList.Count; i++)
        {
            int randIndex = _random.Next(0, someList.Count);
         
            T someObj = someList[randIndex];
            someList[randIndex] = someList[i];
            someList[i] = someObj;
        }
        return someList;
    }
    
    
    /// <summary>
    /// For example, 5.Clamp(0, 3) returns 3 and -1.Clamp(0, 3) returns 0. The min check comes
    /// first, so if min exceeds max, a value below min still gets min.
    /// </summary>
    public static T Clamp<T>(this T val, T min, T max) where T : System.IComparable<T>
    {
        if (val.CompareTo(min) < 0) return min;
        else if (val.CompareTo(max) > 0) return max;
        else return val;
    }
}
