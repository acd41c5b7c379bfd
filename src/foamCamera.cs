using UnityEngine;

/// <summary>
/// Camera drawing the island's foam texture. It stays off and draws only in the frames after an
/// island object appears or goes, which set NeedUpdate.
/// </summary>
public class foamCamera : MonoBehaviour
{
    public static bool NeedUpdate;

    private Camera _camera;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
        NeedUpdate = true;
    }

    private void LateUpdate()
    {
        _camera.enabled = NeedUpdate;
        NeedUpdate = false;
    }
}
