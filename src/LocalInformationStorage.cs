/*
 * Static wrapper over PlayerPrefs for floats, ints and bools, storing bools as 1 or 0 under an int
 * key.
 */
using UnityEngine;

public static class LocalInformationStorage
{
    public static void SaveFloat(string name, float value)
    {
        PlayerPrefs.SetFloat(name, value);
    }

    public static void SaveInt(string name, int value)
    {
        PlayerPrefs.SetInt(name, value);
    }

    public static void SaveBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
    }

    /// <summary>
    /// A missing key reads as PlayerPrefs' default of 0.
    /// </summary>
    public static float GetFloat(string name)
    {
        return PlayerPrefs.GetFloat(name);
    }

    public static int GetInt(string name)
    {
        return PlayerPrefs.GetInt(name);
    }

    public static bool GetBool(string name)
    {
        // Any stored value other than 1, including 0 for a missing key, reads as false.
        switch (PlayerPrefs.GetInt(name))
        {
            case (0):
                return false;
            case (1):
                return true;
            default:
                return false;
        }
    }
}
