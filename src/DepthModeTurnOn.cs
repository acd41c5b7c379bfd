using UnityEngine;

// attach to a camera, to turn-on its depthTextureMode
[ExecuteInEditMode]
public class DepthModeTurnOn : MonoBehaviour
{
    /// <summary>
    /// Start runs once, so swapping the camera later does not turn on depth for the new one.
    /// </summary>
    public Camera camera;

    void Start()
    {
        // ExecuteInEditMode makes this also run in the editor, so shaders that sample the depth
        // texture work there too.
        camera.depthTextureMode = DepthTextureMode.Depth;
    }

    void Update()
    {
    }
}
