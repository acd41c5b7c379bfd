using UnityEngine.SceneManagement;

/// <summary>
/// Read from the engine, so it already names the new scene inside activeSceneChanged handlers
/// whatever order they were added in.
/// </summary>
public static class SceneNames
{
    public static string CurrentScene => SceneManager.GetActiveScene().name;
}
