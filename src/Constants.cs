/*
 * Flags a pro build by matching the application identifier once, at static initialization.
 */
using UnityEngine;

public class Constants
{
    public static bool IsProVersion = Application.identifier == "com.renreZa.siepro";
}
