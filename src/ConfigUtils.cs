/*
 * Evaluates a comparison named by a config between two integers, with countTo on the left. For
 * example, Greater with 5 and 3 returns true.
 */
using System;

public class ConfigUtils
{
    /// <summary>
    /// Comparison kinds that configs can name. None and Never are not accepted by CompareByType.
    /// </summary>
    public enum CompareType
    {
        None = 0,
        Less = 1,
        LessEqual = 2,
        Equal = 3,
        Greater = 4,
        GreaterEqual = 5,
        NotEqual = 6,
        Never = 7,
    }
    
    public static bool CompareByType(CompareType howCompare, int countTo, int countWith)
    {
        switch (howCompare)
        {
            case CompareType.Less:
                return countTo < countWith;
            case CompareType.LessEqual:
                return countTo <= countWith;
            case CompareType.Equal:
                return countTo == countWith;
            case CompareType.Greater:
                return countTo > countWith;
            case CompareType.GreaterEqual:
                return countTo >= countWith;
            case CompareType.NotEqual:
                return !(countTo == countWith);
            // None, Never and any undefined enum value land here and throw.
            default:
                throw new Exception("Compare Type is not valid!");
        }
    }
}
