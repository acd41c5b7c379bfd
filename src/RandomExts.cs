/*
 * Scales Random.NextDouble into [min, max); with min 2 and max 5, a draw of 0.5 gives 3.5.
 */
using System;

public static class RandomExts
{
    public static double NextDouble(this Random @this, double min, double max)
    {
        return (@this.NextDouble() * (max - min)) + min;
    }

    public static float NextFloat(this Random @this, float min, float max)
    {
        return (float)@this.NextDouble(min, max);
    }
}
