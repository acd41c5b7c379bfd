using UnityEngine;

public class foamCamera : MonoBehaviour
{
    public static bool NeedUpdate;
}
