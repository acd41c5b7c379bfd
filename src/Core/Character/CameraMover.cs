/*
 * At Start, attaches the serialized first-person camera to the animated head bone and the main
 * camera, then moves it to that bone every frame.
 */
using UnityEngine;

namespace Core.Character
{
    [RequireComponent(typeof(Animator))]
    public class CameraMover : MonoBehaviour
    {

        [SerializeField]
        private FPCamera _firstPersonCamera;

        private void Start()
        {
            Transform head = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
            Transform cameraTransform = Camera.main.transform;
            // Init has to run before the first PosChange, because PosChange uses the transforms
            // and Animator stored here.
            _firstPersonCamera.Init(head, cameraTransform);
        }

        private void Update()
        {
            _firstPersonCamera.PosChange();
        }
    }
}
