/*
 * Each frame, rotates the object so its forward and up match the main camera's.
 */
using UnityEngine;

namespace GALMEZA
{
    public class Billboard : MonoBehaviour
    {
        void Update()
        {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
        }
    }
}
